/*
 * A BaseCommand that loads the prefab at "Popups/" plus the given name from Resources,
 * instantiates it, passes it the data and shows it through the PopupManager found on the
 * "-GameManagers" object. When the popup's onClosed fires, the command reports success and cleans
 * up.
 */
using UnityEngine;
using System;

public class ShowBasePopupCommand : BaseCommand
{
    private Popup popup;
    private String prefabResourcePath = "Popups/";
    private object _data;

    public ShowBasePopupCommand(string popupName, object data = null)
    {
        // Example: the name "Shop" gives the path "Popups/Shop".
        prefabResourcePath += popupName;
        _data = data;
    }

    public override GameObject Execute(Popup parentPopup = null)
    {
        var popupPrefab = Resources.Load<GameObject>(prefabResourcePath);
        var popupGameObject = GameObject.Instantiate(popupPrefab);
        IsOpened = true;

        popup = popupGameObject.GetComponent<Popup>();
        // Init runs before Show so that the manager's node copies the data.
        popup.Init(_data);
        popup.onClosed += OnClosed;
        popup.Show(GameObject.Find("-GameManagers").GetComponent<PopupManager>(), parentPopup);

        return popupGameObject;
    }

    public Popup Popup
    {
        get
        {
            return popup;
        }
    }

    public bool IsOpened { get; private set; }

    public override void Cancel()
    {
        Cleanup();
    }

    protected override void Cleanup()
    {
        IsOpened = false;

        if (popup != null)
        {
            // Unsubscribing before Close means a cancelled command does not report success.
            popup.onClosed -= OnClosed;
            popup.Close();
            popup = null;
        }

        base.Cleanup();
    }

    private void OnClosed(Popup popup)
    {
        NotifyCommandSuccess();
        Cleanup();
    }
}
