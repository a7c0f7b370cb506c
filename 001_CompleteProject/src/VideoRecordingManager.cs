/*
 * Wraps Everyplay gameplay recording for the scene. Start calls Init, which initializes Everyplay
 * and sets a 50 fps target. The other methods check Everyplay support before acting, so they do
 * nothing on unsupported devices. Pause and resume go through a private flag, so ResumeRecording
 * is called only after this class itself paused a running recording.
 */
using UnityEngine;

public class VideoRecordingManager : MonoBehaviour 
{
    private bool _pauseRecordingVideo = false;

    void Start() {
        Init();
    }

    public void Init() {
        Everyplay.Initialize();
        Everyplay.SetTargetFPS(50);
    }

    public bool IsAvaliable() {
        // The user flag from DataBank.userModel is checked first, so IsSupported runs only when
        // recording is enabled for the user.
        return DataBank.userModel.IsVideoRecordingAvaliable && IsSupported() ? true : false;
    }

    public bool IsSupported() {
        if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported()) {
            return true;
        }
        return false;
    }

    public void StartRecording() {
        if (Everyplay.IsSupported()) {
            Everyplay.SetMetadata("username", DataBank.userModel.UserName);
            Everyplay.StartRecording();
        }
    }

    public void StopRecording() {
        if (Everyplay.IsSupported() && Everyplay.IsRecording()) {
            Everyplay.StopRecording();
        }
    }

    /// <summary>
    /// True pauses only a recording in progress and sets the flag. False resumes only if that flag
    /// is set, then clears it, so an unpaired resume is ignored.
    /// </summary>
    public void PauseRecording(bool status) {
        if (Everyplay.IsSupported() == false) {
            return;
        }
        if (status) {
            if (Everyplay.IsRecording()) {
                Everyplay.PauseRecording();
                _pauseRecordingVideo = true;
            }
        }
        else {
            if (_pauseRecordingVideo) {
                _pauseRecordingVideo = false;
                Everyplay.ResumeRecording();
            }
        }
    }

    public void ShowPreviewViewController() {
        if (Everyplay.IsSupported()) {
            Everyplay.ShowSharingModal();
        }
    }
}
