/*
 * Base MonoBehaviour for a popup that a PopupManager shows. It stores payload data, tracks its own
 * lifecycle state and raises an event at each main step. Show registers the popup with the manager
 * and wires the close button. Close drops the manager reference and asks the manager to close the
 * popup. The manager then drives the On* callbacks, and each one checks the current state first:
 * the order Queued, Showing, Showed, Hideing, back to Queued, then Closed through RemoveSelf must
 * be kept, or InvalidOperationException is thrown.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Garravel;

public class Popup : MonoBehaviour
{
    //payload data
    public object data;

    //user can't touch anything right now
    protected bool ignoreInput = false;

    //buttons
    public Button closeButton;

    public delegate void PopupAction(Popup popup);

    public event PopupAction onQueued;
    public event PopupAction onShowed;
    public event PopupAction onHiden;
    public event PopupAction onClosed;

    public string customTweenProviderClassName = null;

    /// <summary>
    /// Shared by every popup and keyed by class name. A name that does not resolve is cached as
    /// null, so the lookup is not retried, though the error is logged on each read.
    /// </summary>
    private static readonly Dictionary<string, Type> customTweenCache = new Dictionary<string, Type>();

    public Garravel.PopupState popupState
    {
        get;
        private set;
    }

    protected PopupManager popupManager
    {
        get;
        private set;
    }

    private PopupPriority _priority = PopupPriority.Normal;

    /// <summary>
    /// Actual property value is overridable in subclasses.
    /// </summary>
    public virtual PopupPriority Priority
    {
        get
        {
            return _priority;
        }
    }

    private IPopupTweenProvider _customTweenProvider;
    public IPopupTweenProvider customTweenProvider
    {
        get
        {
            // Each read with a class name set builds a new instance through
            // Activator.CreateInstance, which needs a public parameterless constructor. With no
            // name set, the last stored instance is returned, which is null unless one was built
            // earlier.
            if (!string.IsNullOrEmpty(customTweenProviderClassName))
            {
                Type type;
                if (!customTweenCache.TryGetValue(customTweenProviderClassName, out type))
                {
                    type = Type.GetType(customTweenProviderClassName);
                    customTweenCache[customTweenProviderClassName] = type;
                }

                if (type != null)
                {
                    // A type that does not implement IPopupTweenProvider yields null here, and
                    // that null replaces any instance built by an earlier read.
                    _customTweenProvider = Activator.CreateInstance(type) as IPopupTweenProvider;
                    if (_customTweenProvider == null)
                    {
                        Debug.LogError("Invalid custom tween provider class name - type exists but doesn't implements IPopupTweenProvider.");
                    }
                }
                else
                {
                    Debug.LogError("Invalid custom tween provider class name - type doesn't exists.");
                }
            }

            return _customTweenProvider;
        }
    }

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    /// <summary>
    /// ShowPopup copies data into the manager's node, so Init must run before Show for the node to
    /// hold it.
    /// </summary>
    public virtual void Init(object data)
    {
        this.data = data;
    }

    /// <summary>
    /// Initiate popup display.
    /// </summary>
    /// <param name="popupManager">PopupManager which will be displaying this popup.</param>
    public virtual void Show(PopupManager popupManager, Popup parentPopup = null)
    {
        // With a null manager nothing happens: there is no state change and no close-button
        // listener.
        if (popupManager != null)
        {
            this.popupManager = popupManager;

            popupManager.ShowPopup(this, parentPopup);

            if (closeButton != null)
            {
                closeButton.onClick.AddListener(() =>
                {
                    OnCloseButtonTouchHandler();
                });
            }
        }
    }

    /// <summary>
    /// Virtual callback method, that handling popups close button touch event.
    /// </summary>
    public virtual void OnCloseButtonTouchHandler()
    {
        Close();
    }

    /// <summary>
    /// Method, that should be called when specific popup needs to be closed.
    /// </summary>
    public virtual void Close()
    {
        ignoreInput = true;

        if (popupManager != null)
        {
            // The field is cleared before ClosePopup runs. A second Close therefore does not ask
            // the manager again, and ParentPopup returns null from now on.
            var localPopupManager = popupManager;
            popupManager = null;
            localPopupManager.ClosePopup(this);
        }
        
        if(closeButton != null)
        {
            // RemoveAllListeners drops every listener added at runtime to this button, not only
            // the one added by Show.
            closeButton.onClick.RemoveAllListeners();
        }
    }

    ///popup shows a process of its displaying
    public virtual void OnPrepareToShow()
    {
        ignoreInput = true;

        CheckCurrentState(PopupState.Showing, PopupState.Queued);
        ChangeState(PopupState.Showing);
    }

    //popup is asked to show itself
    public virtual void OnQueued()
    {
        ignoreInput = true;

        CheckCurrentState(PopupState.Queued, PopupState.New, PopupState.Closed);
        ChangeState(PopupState.Queued);

        if (onQueued != null)
        {
            onQueued(this);
        }
    }

    //popup appeared
    public virtual void OnShowed()
    {
        // This is the only place input is enabled again; every other transition sets ignoreInput
        // to true or leaves it as it is.
        ignoreInput = false;

        CheckCurrentState(PopupState.Showed, PopupState.Showing);
        ChangeState(PopupState.Showed);

        if (onShowed != null)
        {
            onShowed(this);
        }
    }

    //popup  hiding
    public virtual void OnPrepareToHide()
    {
        ignoreInput = true;

        CheckCurrentState(PopupState.Hideing, PopupState.Showed);
        ChangeState(PopupState.Hideing);
    }

    //popup has hidden
    public virtual void OnHiden()
	{
        // Hiding returns the popup to Queued rather than Closed, because the manager may pick it
        // as current again later; closing happens separately through RemoveSelf.
        CheckCurrentState(PopupState.Queued, PopupState.Hideing);
        ChangeState(PopupState.Queued);

        if (onHiden != null)
        {
            onHiden(this);
        }
    }

    protected virtual void OnClosed()
    {
        CheckCurrentState(PopupState.Closed, PopupState.Queued);
        ChangeState(PopupState.Closed);

        if (onClosed != null)
        {
            onClosed(this);
        }
    }

    public virtual void OnEscapeButton()
    {

    }

    public virtual bool DeatachOnParentClose
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// OnClosed accepts only Queued or Closed, so the manager's RemovePopup steps a node forward to
    /// Queued before calling this. Unity defers Destroy itself to the end of the frame.
    /// </summary>
    public virtual void RemoveSelf()
    {
        OnClosed();
        Destroy(gameObject);
    }

    protected void ChangeState(PopupState newState)
    {
        popupState = newState;
    }

    /// <summary>
    /// nextState is used only in the message; the current state must be one of validStates.
    /// Example: OnShowed while Queued throws "Can't change state to 'Showed' from current
    /// 'Queued'".
    /// </summary>
    protected void CheckCurrentState(PopupState nextState, params PopupState[] validStates)
    {
        var currentState = popupState;
        for (int i = 0, len = validStates.Length; i < len; i++)
        {
            var validState = validStates[i];
            if (validState == currentState)
            {
                return;
            }
        }

        throw new InvalidOperationException(string.Format("Can't change state to '{0}' from current '{1}'", nextState, popupState));
    }

    public Popup ParentPopup
    {
        get
        {
            if(popupManager != null)
            {
                return popupManager.GetParentPopup(this);
            }

            return null;
        }
    }

    protected virtual void OnEnable()
    {
    }

    protected virtual void OnDisable()
    {
    }

    /// <summary>
    /// Dropping all subscribers keeps the destroyed popup from holding references to their
    /// handlers.
    /// </summary>
    protected virtual void OnDestroy()
    {
        onQueued = null;
        onShowed = null;
        onHiden = null;
        onClosed = null;
    }
}
