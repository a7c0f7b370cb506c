/*
 * UI slot for one pen. Init stores the pen description and the data bank, works out the status,
 * then loads the normal or locked sprite from Resources; SetStatus relies on Init having stored
 * both.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;

public class PenSlot : MonoBehaviour
{
    public Image penImage;
    public PenSelectorPopup.PenStatus penStatus;
    public GameObject lockImage;
    
    private ResourceDescription _penDescription;
    private DataBank dataBank;
    private bool isLock;

    public void Init (ResourceDescription penDesc)
    {
        _penDescription = penDesc;
        
        dataBank = ApplicationManager.instance.DataBank;
        SetStatus();

        if (isLock)
        {
            // Locked art is the generic view name plus "_locked", for example "Pens/pen3_locked".
            penImage.sprite = Resources.Load ("Pens/" + penDesc.genericView + "_locked", typeof(Sprite)) as Sprite;
        }
        else
        {
            penImage.sprite = Resources.Load ("Pens/" + penDesc.genericView, typeof(Sprite)) as Sprite;
        }
    }


    /// <summary>
    /// Checks run in priority order: the active pen is CURRENT even if owned, an owned pen is
    /// UNLOCK, one whose unlock requirements pass is BUY, and anything else is LOCK.
    /// </summary>
    public void SetStatus()
    {
        // Hidden first so that a re-check clears the lock icon unless the pen is still locked.
        lockImage.SetActive(false);
        
        if(DataBank.userModel.ActivePenModel == _penDescription)
        {
            penStatus = PenSelectorPopup.PenStatus.CURRENT;
        }
        else if(dataBank.getResourceCountByTypeId(_penDescription.typeId) > 0)
        {
            penStatus = PenSelectorPopup.PenStatus.UNLOCK;
        }
        else if(dataBank.checkUnlockRequirements(_penDescription))
        {
            penStatus = PenSelectorPopup.PenStatus.BUY;
        }
        else
        {
            penStatus = PenSelectorPopup.PenStatus.LOCK;
            lockImage.SetActive(true);
            isLock = true;
        }
    }

    public ResourceDescription penDescription
    {
        get
        {
            return _penDescription;
        }
    }
}
