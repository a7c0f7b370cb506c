// Stand-in for the Everyplay video recording plug-in: recording is supported unless a test says
// otherwise (StandInSupported); it keeps the recording state, the metadata and how often the
// sharing screen was opened.
using System.Collections.Generic;

public static class Everyplay
{
    public static bool StandInSupported = true;
    public static readonly Dictionary<string, object> Metadata = new Dictionary<string, object>();
    public static int SharingModalShown { get; private set; }
    public static int Recordings { get; private set; }
    static bool recording, paused;

    public static void Initialize() { }
    public static void SetTargetFPS(int fps) { }
    public static bool IsSupported() { return StandInSupported; }
    public static bool IsRecordingSupported() { return StandInSupported; }
    public static void SetMetadata(string key, object value) { Metadata[key] = value; }
    public static void StartRecording() { recording = true; paused = false; Recordings++; }
    public static void StopRecording() { recording = false; paused = false; }
    public static bool IsRecording() { return recording; }
    public static bool IsPaused() { return paused; }
    public static void PauseRecording() { paused = true; }
    public static void ResumeRecording() { paused = false; }
    public static void ShowSharingModal() { SharingModalShown++; }
}
