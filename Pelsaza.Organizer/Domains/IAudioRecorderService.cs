namespace Pelsaza.Organizer.Domains
{
    /// <summary>
    /// The phone's audio recorder; the platform head registers it in DependencyService. It writes
    /// the recording to Constants.AudioFilename in the app's data folder.
    /// </summary>
    public interface IAudioRecorderService
    {
        void StartRecording();

        void StopRecording();

        int GetSampleRateHertz();
    }
}
