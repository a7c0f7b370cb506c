/*
 * Keeps a tree of PopupNode entries and shows one popup at a time: the current one is the first
 * root in priority order, followed through first children down to a leaf. Popup.Show calls
 * ShowPopup, which adds a queued node and, unless a transition is running, shows it or first moves
 * the current popup out. Moves run through the EasyTween, and their completion runs only when
 * TweenActionComplete is called. ClosePopup marks a node and its subtree; nodes not tied to the
 * current popup are removed at once, and the others after the current popup moves out. Two
 * progress flags make calls made during a transition only record their change, and TryShowNext
 * picks that change up later.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Garravel;

/// <summary>
/// PopupManager. Works on top of common 2d UI system. Popups are simple GameObjects.
/// Popups are simply showed one over another, while PopupManager knows what's on top. To display new popup use
/// method popup.Show(popupManager), to hide popup use method popup.Close().
/// </summary>
public class PopupManager : MonoBehaviour
{
    /// <summary>
    /// Each popup's own container GameObject is parented here, and the popup goes inside that
    /// container.
    /// </summary>
    public Transform popupContainer;

    public GameObject popupShadow;

    public IPopupTweenProvider popupTweenProvider;
    public IPopupShadowTweenProvider popupShadowTweenProvider;

    public Action onPopupsListChange;

    /// <summary>
    /// All move-in and move-out animation goes through this one tween; its rectTransform is pointed
    /// at the moving popup each time.
    /// </summary>
    public EasyTween popupTween;
    /// <summary>
    /// Completion for the move in progress. Only one is held, and TweenActionComplete runs it after
    /// a delay.
    /// </summary>
    private Action currentTweenAction;

    private int popupLayerBaseDepth;
    /// <summary>
    /// Copied from the manager's own layer in InitializeInternal and given to each new container.
    /// </summary>
    private int displayLayer;

    private bool isInitialized;
    /// <summary>
    /// True from MovePopupIn or MovePopupOut until the delayed TweenActionComplete callback. While
    /// it is set, ShowPopup and ClosePopup only record their change.
    /// </summary>
    private bool popupChangeInProgress;
    /// <summary>
    /// Set while the manager calls a popup's state callbacks, so a handler that opens another popup
    /// only queues it instead of starting a second transition.
    /// </summary>
    private bool checkingNextPopupToShowInProgress;
    /// <summary>
    /// Tells TryShowNext and CheckAndCloseMarkedToClosePopups that marked nodes remain to be swept.
    /// </summary>
    private bool somePopupsWasMarkedToClose;

    /// <summary>
    /// Tree entry for one popup. Children are held strongly in childs and the parent only weakly,
    /// so ownership runs downward from the popups list. state is the manager's view of the popup
    /// and is kept in step with the popup's own callbacks.
    /// </summary>
    private class PopupNode
    {
        public PopupState state;
        public string popupName;

        /// <summary>
        /// Set to the node's list position just before sorting and used as the tie-breaker for
        /// equal priority, so a sort keeps the existing order of same-priority siblings.
        /// </summary>
        public int inQueueIndex;

        private WeakReference weakParent;

        public GameObject container;
        public Popup popup;

        public readonly List<PopupNode> childs = new List<PopupNode>();
        public object data;

        public bool shouldBeClosed;


        public PopupNode rootNode
        {
            get
            {
                PopupNode _parent = parent;
                return _parent != null ? _parent.rootNode : this;
            }
        }

        public PopupNode parent
        {
            get
            {
                // Returns null once the weak target has been collected. RemovePopup also sets this
                // to null when a node leaves the tree.
                return weakParent != null && weakParent.IsAlive ? weakParent.Target as PopupNode : null;
            }
            set
            {
                if(value != null)
                {
                    weakParent = new WeakReference(value);
                }
                else
                {
                    weakParent = null;
                }
            }
        }
    }

    private PopupNode currentPopupNode;

    private readonly List<PopupNode> popups = new List<PopupNode>();

    public List<Popup> GetAllOpenedPopups()
    {
        if (popups == null)
        {
            return new List<Popup>(0);
        }

        // Popups already marked to close are left out, even though their nodes are still in the
        // tree. Children follow the roots, level by level.
        var result = new List<Popup>(popups.Count);
        var nodes = new List<PopupNode>(popups);
        for (int i = 0; i < nodes.Count; i++)
        {
            var node = nodes[i];
            // The list grows as it is walked and the loop bound is re-read on each pass, so every
            // descendant gets visited.
            nodes.AddRange(node.childs);
            if (node.shouldBeClosed || node.popup == null)
            {
                continue;
            }

            result.Add(node.popup);
        }

        return result;
    }

    /// <summary>
    /// True as soon as a node is chosen as current, including while it is still moving in or out.
    /// </summary>
    public bool AnyPopupIsShowed
    {
        get
        {
            return currentPopupNode != null;
        }
    }

    public Popup CurrentPopup 
    {
        get
        {
            return currentPopupNode != null ? currentPopupNode.popup : null;
        }
    }

    public int PopupBaseDepth
    {
        get
        {
            return popupLayerBaseDepth;
        }
    }

    public Popup GetParentPopup(Popup childPopup)
    {
        if(childPopup == null)
        {
            return null;
        }

        var childPopupNode = FindPopupNode(childPopup);
        // Returns null for a root popup or for a popup that is not in the tree.
        if(childPopupNode != null && childPopupNode.parent != null)
        {
            return childPopupNode.parent.popup;
        }

        return null;
    }

    /// <summary>
    /// Show popup.
    /// </summary>
    /// <param name="popup">Instance of popup</param>
    /// <param name="parentPopup">Opened popup to show this popup as its child</param>
    public void ShowPopup(Popup popup, Popup parentPopup = null)
    {
        // The whole tree is searched, so a popup already queued as any node's child is refused
        // too.
        var inQueuePopupNode = FindPopupNode(popup);
        if(inQueuePopupNode != null)
        {
            Debug.LogError("This popup is opened. Can't open it second time.");
            return;
        }

        PopupNode parentPopupNode = null;
        if(parentPopup != null)
        {
            // A parent that is marked to close but not yet removed is still found and accepted.
            parentPopupNode = FindPopupNode(parentPopup);
            if(parentPopupNode == null)
            {
                Debug.LogError("Can't open popups as child of another popup as parent. Selected parent popup is not opened.");
                return;
            }
        }

        //popup
        var node = new PopupNode();

        // The container starts inactive and only MovePopupIn activates it. The popup therefore
        // stays hidden while queued, even though its own GameObject is set active below.
        node.container = new GameObject("container");
        node.container.layer = displayLayer;
        node.container.SetActive(false);
        node.popup = popup;
        node.popupName = popup.gameObject.name;
        // The node keeps the data reference the popup held at this moment; a later reassignment of
        // popup.data does not reach the node.
        node.data = popup.data;

        if(parentPopupNode != null)
        {
            node.parent = parentPopupNode;
            parentPopupNode.childs.Add(node);
            // The new node takes the last inQueueIndex, so sorting places it after same-priority
            // siblings but ahead of any sibling with a larger priority value. Example: roots [A
            // (priority 2)] plus a new B (priority 1) sort to [B, A], and B becomes the next
            // candidate.
            SortPopupNodesList(parentPopupNode.childs);
        }
        else
        {
            popups.Add(node);
            SortPopupNodesList(popups);
        }
       
        var popupGameObject = popup.gameObject;

        //container
        node.container.transform.SetParent(popupContainer, false);

        //popup
        popupGameObject.transform.SetParent(node.container.transform, false);
        popupGameObject.SetActive(true);

        // Exceptions from OnQueued or its onQueued handlers are logged and swallowed, so the node
        // stays in the tree either way.
        try
        {
            //first we tell popup, that its queued
            node.state = PopupState.Queued;
            popup.OnQueued();
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }

        //we don't want to make alot of changes in time!!! 
	    //still, we need to pre-atart popup so it can preatare itself for display
        if (popupChangeInProgress || checkingNextPopupToShowInProgress)
        {
            return;
        }

        // A new node that does not become the candidate, such as a root sorted after the first one
        // or a child in another branch, just waits in the tree.
        var newCurrentNodeCandidate = GetNewCurrentNodeCandidate();
        if (newCurrentNodeCandidate == currentPopupNode)
        {
            return;
        }

        if (currentPopupNode == null)
	    {
		    //nobody is displayed, action start ant this point
			TryShowNext();
	    }
        else
        {
            //this method helps to oprimize things, if we was in display proccess of another popup
            MoveOutCurrentPopupAndShowNext();
        }
    }

    public void ClosePopup(Popup popup)
    {
        if (popups.Count <= 0)
        {
            Debug.LogWarning("Any popups is not opened.");
            return;
        }

        var closePopupNode = FindPopupNode(popup);
        if(closePopupNode == null)
        {
            Debug.LogWarning("Can't close popup. Popup is not opened.");
            return;
        }

        somePopupsWasMarkedToClose = true;
        // Marks the node and its subtree. Children that opt out through DeatachOnParentClose are
        // re-parented instead of marked.
        MarkToClose(closePopupNode, true, false);

        // During a tween the marks stay in place and are swept once the move finishes. After a
        // move-in, CheckAndCloseMarkedToClosePopups sweeps them; after a move-out, TryShowNext
        // does.
        if (popupChangeInProgress)
        {
            //if popup display/clearing proccess is in progress we need to wait until it will be get finished,
            return;
        }

        // Related means the node is the current popup or one of its ancestors.
        bool closePopupNodeIsCurrentPopupOrNodeIsRelatedWithCurrentPopup = PopupNodeIsRelatedWithCurrentPopup(closePopupNode);

        if (!closePopupNodeIsCurrentPopupOrNodeIsRelatedWithCurrentPopup)
        {
            //if popup that should be closed is not related with current popup, it can disapear safety (in background)
            CheckAndRemovePopup(closePopupNode);
        }
        else
        {
            // The current popup is forced through Showed to Hideing, whatever step it was at, so
            // that its state checks accept the hide.
            checkingNextPopupToShowInProgress = true;

            //we need to tell current popup, that it will be hiden instantly, so it will update current popup state.
            if (currentPopupNode.state == PopupState.Showing)
            {
                currentPopupNode.state = PopupState.Showed;
                currentPopupNode.popup.OnShowed();
            }

            if (currentPopupNode.state == PopupState.Showed)
            {
                currentPopupNode.state = PopupState.Hideing;
                currentPopupNode.popup.OnPrepareToHide();
            }

            checkingNextPopupToShowInProgress = false;

            //move out current popup
            MovePopupOut(currentPopupNode, () =>
            {
                //after popup was moved out, tell, that it has been hidden
                checkingNextPopupToShowInProgress = true;
                if (currentPopupNode.state == PopupState.Hideing)
                {
                    currentPopupNode.state = PopupState.Queued;
                    currentPopupNode.popup.OnHiden();
                }

                // The current node is cleared before removal, because RemoveChildPopups throws if
                // it meets the current node among the children being removed.
                currentPopupNode = null;

                CheckAndRemovePopup(closePopupNode);

                checkingNextPopupToShowInProgress = false;

                TryShowNext();
            });

        }
    }

    private bool PopupNodeIsRelatedWithCurrentPopup(PopupNode node)
    {
        if(node == currentPopupNode)
        {
            return true;
        }

        var childs = node.childs;
        // Recursive search of the subtree. With no current popup it finds nothing, since no node
        // equals null.
        for (int i = 0, len = childs.Count; i < len; i++)
        {
            var childNode = childs[i];
            if(PopupNodeIsRelatedWithCurrentPopup(childNode))
            {
                return true;
            }
        }

        return false;
    }

    public void Initialize()
    {
        InitializeInternal();
    }

    public void CloseAllPopups(bool instantly = true)
    {
        if(instantly)
        {
            // The popup on screen goes first, as it may be a child of a root, and a pending tween
            // completion has nothing left to finish. RemovePopup takes the node out of popups, so
            // the loop ends.
            if (currentPopupNode != null)
            {
                RemovePopup(currentPopupNode);
            }
            currentPopupNode = null;
            currentTweenAction = null;
            while (popups.Count > 0)
            {
                RemovePopup(popups[0]);
            }

            // Clearing currentTweenAction and popupChangeInProgress lets new popups start at once.
            // A tween already running can still call TweenActionComplete, which then has no action
            // to run.
            somePopupsWasMarkedToClose = false;
            popupChangeInProgress = false;

            if (popupShadowTweenProvider != null)
            {
                popupShadowTweenProvider.HideInstantly();
            }
        }
        else
        {
            // The gradual path marks every node with closeAll set, so no child detaches. It
            // removes at once all nodes not tied to the current popup, then closes the current
            // popup with its move-out animation.
            somePopupsWasMarkedToClose = true;

            foreach (var popup in popups)
            {
                MarkToClose(popup, false, true);
            }

            CloseAllScheduledToClosePopups();

            if (currentPopupNode != null)
            {
                ClosePopup(currentPopupNode.popup);
            }

            if (popupShadowTweenProvider != null)
            {
                popupShadowTweenProvider.Hide(null);
            }
        }
    }

    private void MarkToClose(PopupNode node, bool isRoot, bool closeAll)
    {
        // A non-root child that opts out through DeatachOnParentClose, outside a close-all and not
        // yet marked, is lifted above every marked ancestor instead of being marked, and its own
        // subtree is left untouched. Example: in the tree R > P > C with C detaching, closing P
        // marks P. The walk then stops at the unmarked R with recommendedNewParent P, so C leaves
        // P.childs and is inserted into R.childs at P's position.
        if (!closeAll && !isRoot && !node.shouldBeClosed && node.popup != null && node.popup.DeatachOnParentClose)
        {
            var originalParent = node.parent;
            var firstClosedParentCandidate = originalParent;
            var recommendedNewParent = node;

            while (firstClosedParentCandidate != null && firstClosedParentCandidate.shouldBeClosed)
            {
                recommendedNewParent = firstClosedParentCandidate;
                firstClosedParentCandidate = firstClosedParentCandidate.parent;
            }

            if (originalParent != firstClosedParentCandidate)
            {
                if(originalParent != null)
                {
                    originalParent.childs.Remove(node);
                }
                node.parent = firstClosedParentCandidate;
                //the rest of code resolves "New parent",(which is null by default)
                if (firstClosedParentCandidate != null)
                {
                    int index = firstClosedParentCandidate.childs.IndexOf(recommendedNewParent);
                    if(index < 0)
                    {
                        Debug.LogWarning("Something goes wrong!!!!");
                    }
                    // A missing anchor falls back to the front of the list. The re-sort renumbers
                    // inQueueIndex by position, so among equal-priority siblings the node takes
                    // the place of the ancestor it escaped.
                    firstClosedParentCandidate.childs.Insert(Math.Max(0, index), node);
                    SortPopupNodesList(firstClosedParentCandidate.childs);
                }
                else
                {
                    int index = popups.IndexOf(recommendedNewParent);
                    if (index < 0)
                    {
                        Debug.LogWarning("Something goes wrong!!!!");
                    }
                    // Without an unmarked ancestor the node becomes a root, placed in popups the
                    // same way.
                    popups.Insert(Math.Max(0, index), node);
                    SortPopupNodesList(popups);
                }
            }

            return;
        }

        node.shouldBeClosed = true;

        // A copy, as a detaching child leaves node.childs while the loop runs.
        var childs = node.childs.ToArray();
        for (int i = 0, len = childs.Length; i < len; i++)
        {
            MarkToClose(childs[i], false, closeAll);
        }
    }

    private void CloseAllScheduledToClosePopups()
    {
        CloseAllScheduledToClosePopupsHelper(popups);
    }

    /// <summary>
    /// The parameter shadows the field and is the list being walked: first the roots, then the
    /// childs of each unmarked node.
    /// </summary>
    private void CloseAllScheduledToClosePopupsHelper(List<PopupNode> popups)
    {
        for (int i = 0, count = popups.Count; i < count; i++)
        {
            var node = popups[i];
            if(node.shouldBeClosed)
            {
                if (!PopupNodeIsRelatedWithCurrentPopup(node))
                {
                    // RemovePopup takes the node out of this very list, so the index and the bound
                    // step back to visit the item that slid into its place.
                    CheckAndRemovePopup(node);
                    --i;
                    --count;
                }
                else
                {
                    // A marked node tied to the current popup waits for that popup's move-out; the
                    // flag keeps it pending for a later sweep.
                    somePopupsWasMarkedToClose = true;
                }
            }
            else
            {
                // Only unmarked nodes are searched deeper, since removing a marked node takes its
                // whole subtree with it.
                CloseAllScheduledToClosePopupsHelper(node.childs);
            }
        }
    }

    private void TryShowNext()
    {
        // Every caller clears the current popup before calling, so this sweep removes every marked
        // node.
        if (somePopupsWasMarkedToClose)
        {
            somePopupsWasMarkedToClose = false;
            CloseAllScheduledToClosePopups();
        }

		currentPopupNode = GetNewCurrentNodeCandidate();

		if (currentPopupNode != null)
		{
            if (currentPopupNode.shouldBeClosed)
            {
                Debug.LogError("PopupManager: something goes wrong, new current popup node has should be closed set to true");
            }

            // The shadow is shown on each pass that finds a candidate and hidden when none is
            // left.
            ShowShadow();

                //notify about popup that hase been got hiden
                checkingNextPopupToShowInProgress = true;
			// A candidate still in Hideing is brought back to Queued first, because
			// OnPrepareToShow accepts only Queued or Showing.
			if (currentPopupNode.state == PopupState.Hideing)
			{
				currentPopupNode.state = PopupState.Queued;
                currentPopupNode.popup.OnHiden();
			}

            if (currentPopupNode.state == PopupState.Queued)
            {
                //notify, that its priority has been changed
                currentPopupNode.state = PopupState.Showing;
                currentPopupNode.popup.OnPrepareToShow();
            }

            checkingNextPopupToShowInProgress = false;

            //move in new current popup
            MovePopupIn(currentPopupNode, () =>
			{
				//after show complete is called, notify popup that it has actually been shown
                checkingNextPopupToShowInProgress = true;
                    if (currentPopupNode.state == PopupState.Showing)
                    {
                        currentPopupNode.state = PopupState.Showed;
                        if (currentPopupNode.popup != null)
                        {
                            currentPopupNode.popup.OnShowed();
                        }
                    }

                // Closes marked nodes that waited for the tween. If the current popup itself is
                // marked, this starts its move-out, which sets popupChangeInProgress and blocks
                // the second move-out below.
                CheckAndCloseMarkedToClosePopups();

                checkingNextPopupToShowInProgress = false;

                var realNewCurrentNodeCandidate = GetNewCurrentNodeCandidate();

                // Popups queued during the move-in were deferred by ShowPopup. If one of them now
                // sorts ahead, or the current popup is marked, the current popup is moved out and
                // TryShowNext picks again.
                if(currentPopupNode == null || currentPopupNode.shouldBeClosed || currentPopupNode != realNewCurrentNodeCandidate)
                {
                    if(currentPopupNode == null)
                    {
                        Debug.LogWarning("This should never happend – currently popup node was released during move in.");
                        TryShowNext();
                    }
                    else if(!popupChangeInProgress)
                    {
                        MoveOutCurrentPopupAndShowNext();
                    }
                }
			});
		}
        else
        {
            HideShadow();
        }
    }

    private void CheckAndCloseMarkedToClosePopups()
    {
        if (somePopupsWasMarkedToClose)
        {
            if (currentPopupNode != null && currentPopupNode.shouldBeClosed)
            {
                // ClosePopup finds the node already marked and, with no tween running, starts
                // moving the current popup out.
                ClosePopup(currentPopupNode.popup);
            }

            somePopupsWasMarkedToClose = false;
            CloseAllScheduledToClosePopups();
        }
    }

    private void CheckAndRemovePopup(PopupNode popupNode)
    {
        RemovePopup(popupNode);
    }


    private void RemovePopup(PopupNode popupNode)
    {
        //remove childs
        RemoveChildPopups(popupNode);

        //remove self from hierarchy
        var parentNode = popupNode.parent;
        if (parentNode != null)
        {
            parentNode.childs.Remove(popupNode);
        }
        else
        {
            popups.Remove(popupNode);
        }

        //remove popup itself
        if (popupNode.popup)
        {
            //stop ui tweens
            NGUIUtils.DisableUITweens(popupNode.popup.gameObject, true);

            //for safety reasons, we can remove only opened popups,
            //we need to hide them one by one, closing one or more at the time
            if (popupNode.state == PopupState.Showing)
            {
                popupNode.state = PopupState.Showed;
                popupNode.popup.OnShowed();
            }

            if (popupNode.state == PopupState.Showed)
            {
                popupNode.state = PopupState.Hideing;
                popupNode.popup.OnPrepareToHide();
            }

            if (popupNode.state == PopupState.Hideing)
            {
                popupNode.state = PopupState.Queued;
                popupNode.popup.OnHiden();
            }

            //hide and remove popup
            popupNode.popup.gameObject.SetActive(false);
            popupNode.popup.transform.SetParentWithoutLoosingLocalTransforms(null);
            popupNode.popup.RemoveSelf();
        }

        //update node state
        popupNode.state = PopupState.Closed;

        //clear node (it will be needed to init again)
        if (popupNode.container)
        {
            // The popup was unparented above, so only the container is destroyed here; the popup
            // is destroyed by its own RemoveSelf.
            Destroy(popupNode.container);
        }
        popupNode.container = null;
        popupNode.popup = null;
        popupNode.parent = null;
    }

    private void RemoveChildPopups(PopupNode parent)
    {
        var childs = parent.childs;
        for (int i = 0, len = childs.Count; i < len; i++)
        {
            var node = childs[i];
            if(currentPopupNode == node)
            {
                throw new InvalidOperationException("Removed child popup is current popup. Thats mean currently removed popup is related with currently displayed popup.");
            }

            //remove child of this node, before resetting any field
            RemoveChildPopups(node);

            if (node.popup)
            {
                node.popup.gameObject.SetActive(false);
                node.popup.transform.SetParentWithoutLoosingLocalTransforms(null);
                node.popup.RemoveSelf();
            }

            if (node.container)
            {
                Destroy(node.container);
            }

            node.container = null;
            node.popup = null;
            node.parent = null;
        }

        // The list is cleared in one step after the loop, so no entry is removed while it is being
        // iterated.
        parent.childs.Clear();
    }

    /// <summary>
    /// Requires a current node. The hide steps mirror ClosePopup, but nothing is removed, so the
    /// moved-out popup stays queued and TryShowNext may show it again.
    /// </summary>
    private void MoveOutCurrentPopupAndShowNext()
    {
        //we need to tell current popup, that it will be hiden instantly, so it will update current popup state.
        checkingNextPopupToShowInProgress = true;
        if (currentPopupNode.state == PopupState.Showing)
        {
            currentPopupNode.state = PopupState.Showed;
            currentPopupNode.popup.OnShowed();
        }

        if (currentPopupNode.state == PopupState.Showed)
        {
            currentPopupNode.state = PopupState.Hideing;
            currentPopupNode.popup.OnPrepareToHide();
        }
        checkingNextPopupToShowInProgress = false;

        //move out current popup
        MovePopupOut(currentPopupNode, () =>
        {
            //after popup was moved out, tell, that it has been hidden
            checkingNextPopupToShowInProgress = true;
            if (currentPopupNode.state == PopupState.Hideing)
            {
                currentPopupNode.state = PopupState.Queued;
                currentPopupNode.popup.OnHiden();
            }

            checkingNextPopupToShowInProgress = false;

            currentPopupNode = null;

            TryShowNext();
        });
    }

    //perform popups tween animation

    private void MovePopupIn(PopupNode node, Action onComplete)
    {
        currentTweenAction = onComplete;

        popupChangeInProgress = true;
        popupTween.rectTransform = node.popup.gameObject.GetComponent<RectTransform>();
        // The popup is placed at anchored position (0, 800) before the tween starts. The container
        // is activated only after the animation begins, which is what first makes the popup
        // visible.
        popupTween.rectTransform.anchoredPosition = new Vector2(0, 800);
        popupTween.animationParts.ObjectState = UITween.AnimationParts.State.CLOSE;
        popupTween.OpenCloseObjectAnimation();
        node.container.SetActive(true);

    }

    public void TweenActionComplete()
    {
        // Waits for three end-of-frame points, then clears popupChangeInProgress and runs the
        // stored completion.
        ExecuteOnNextFrame(() =>
        {
            popupChangeInProgress = false;

            if (currentTweenAction != null)
            {
                currentTweenAction();
            }
        }, 3);
    }

    private void MovePopupOut(PopupNode node, Action onComplete)
    {
        currentTweenAction = onComplete;

        popupChangeInProgress = true;
        // Unlike MovePopupIn, this sets no start position.
        popupTween.rectTransform = node.popup.gameObject.GetComponent<RectTransform>();
        popupTween.animationParts.ObjectState = UITween.AnimationParts.State.OPEN;
        popupTween.OpenCloseObjectAnimation();
    }

    private void HideShadow(bool animated = true)
    {
        if (popupShadowTweenProvider != null)
        {
            popupShadowTweenProvider.Hide(null);
        }
    }

    private void ShowShadow(bool animated = true)
    {
        if (popupShadowTweenProvider != null)
        {
            popupShadowTweenProvider.Show(null);
        }
    }

    private void Awake()
    {
        InitializeInternal();
    }

    private void InitializeInternal()
    {
        // Guarded so it runs once, whether Initialize or Awake comes first. A provider assigned
        // before then is kept; otherwise a default is created.
        if (isInitialized)
        {
            return;
        }

        isInitialized = true;
        displayLayer = gameObject.layer;

        if(popupTweenProvider == null)
        {
            popupTweenProvider = new BouncyScalePopupTween();
        }

        if (popupShadowTweenProvider == null)
        {
            popupShadowTweenProvider = new FadeInOutPopupShadowTween();
        }

        popupTweenProvider.Initialize();
        popupShadowTweenProvider.Initialize(popupShadow);
    }

	void Start ()
    {
	
	}

    private void OnEnable()
    {

    }

    private void OnDisable()
    {

    }

    private PopupNode FindPopupNode(Popup popup)
    {
        return FindPopupNodeHelper(popup, popups);
    }

    private PopupNode FindPopupNodeHelper(Popup popup, List<PopupNode> popupNodes)
    {
        // Depth-first: each node's subtree is searched before its later siblings. Returns null if
        // the popup is not in the tree.
        for (int i = 0, count = popupNodes.Count; i < count; i++)
        {
            var node = popupNodes[i];
            if (node.popup != popup)
            {
                var foundNode = FindPopupNodeHelper(popup, node.childs);
                if(foundNode != null)
                {
                    return foundNode;
                }
                
                continue;
            }

            return node;
        }

        return null;
    }

    private static void SortPopupNodesList(List<PopupNode> popups)
    {
        // Renumbering first makes the current order the tie-breaker. Example: [A(2), B(1), C(2)]
        // gets indices 0, 1, 2 and sorts to [B, A, C].
        for (int i = 0, len = popups.Count; i < len; i++)
        {
            popups[i].inQueueIndex = i;
        }

        popups.Sort(SortByPriority);
    }

    private static int SortByPriority(PopupNode a, PopupNode b)
    {
        //First order by priority
        var priorityA = (int)a.popup.Priority;
        var priorityB = (int)b.popup.Priority;

        if (priorityA != priorityB)
        {
            return priorityA < priorityB ? -1 : 1;
        }

        //Then order by addition order (queue)
        var indexA = a.inQueueIndex;
        var indexB = b.inQueueIndex;

        if (indexA != indexB)
        {
            return indexA < indexB ? -1 : 1;
        }

        return 0;
    }

    private PopupNode GetNewCurrentNodeCandidate()
    {
        if (popups.Count <= 0)
        {
            return null;
        }

        // The candidate is the first root, followed down through first children to a leaf, so a
        // child always covers its parent. Example: roots [R] with R.childs [C1, C2] and C1.childs
        // [G] give G.
        PopupNode result = popups[0];

        while (result.childs.Count > 0)
        {
            result = result.childs[0];
        }

        return result;
    }

    private void ExecuteOnNextFrame(Action action, int framesCount = 1)
    {
        // Runs as a coroutine on this manager, so deactivating its GameObject stops the wait and
        // the action never runs.
        StartCoroutine(ExecuteOnNextFrameOperation(action, framesCount));
    }

    private IEnumerator ExecuteOnNextFrameOperation(Action action, int framesCount)
    {
        int toSkip = 0;
        while(toSkip < framesCount)
        {
            yield return new WaitForEndOfFrame();
            ++toSkip;
        }

        // With framesCount 0 or less, the action runs at once inside StartCoroutine.
        action();
    }
}
