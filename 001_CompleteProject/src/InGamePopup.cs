/*
 * Base for in-game popups: when a show or hide starts, it plays sounds and dispatches showEvent or
 * hideEvent through GarraVel.Evt. Each transition can play two sounds: the one from the
 * overridable Get*Sound and Get*SoundDelay methods, and the one set in the inspector fields. Any
 * sound equal to SoundType.none is skipped.
 */
using UnityEngine;

public class InGamePopup : Popup {
    public const string showEvent = "InGamePopupShow";
    public const string hideEvent = "InGamePopupHide";

    public SoundType onShowSound;
    public SoundType onHideSound;
    public float onShowSoundDelay;
    public float onHideSoundDelay;

    public virtual SoundType GetInSound() {
        return SoundType.ui_popup_show;
    }

    public virtual SoundType GetOutSound() {
        return SoundType.ui_popup_hide;
    }

    public virtual float GetInSoundDelay() {
        return 0.1f;
    }

    public virtual float GetOutSoundDelay() {
        return 0.1f;
    }

    public override void OnPrepareToShow() {
        base.OnPrepareToShow();
        PlayInSound();
        GarraVel.Evt.Dispatch(showEvent);
    }

    public override void OnPrepareToHide() {
        base.OnPrepareToHide();
        PlayOutSound();
        GarraVel.Evt.Dispatch(hideEvent);
    }

    /// <summary>
    /// No sound plays when there is no SoundManager; both sounds are requested, and PlaySound drops
    /// any that are none.
    /// </summary>
    private void PlayInSound() {
        SoundManager sm = SoundManager.instance;
        if (sm) {
            PlaySound(GetInSound(), GetInSoundDelay());
            PlaySound(onShowSound, onShowSoundDelay);
        }
    }

    private void PlayOutSound() {
        SoundManager sm = SoundManager.tryInstance;
        if (sm) {
            PlaySound(GetOutSound(), GetOutSoundDelay());
            PlaySound(onHideSound, onHideSoundDelay);
        }
    }

    /// <summary>
    /// A positive delay schedules the sound, for example 0.1 plays it a tenth of a second later; a
    /// delay of zero or below plays it at once.
    /// </summary>
    private void PlaySound(SoundType sound, float delay) {
        SoundManager sm = SoundManager.tryInstance;
        if (sound != SoundType.none) {
            if (delay > 0) {
                sm.PlaySoundAfterDelay(delay, sound);
            }
            else {
                sm.PlaySound(sound);
            }
        }
    }
}
