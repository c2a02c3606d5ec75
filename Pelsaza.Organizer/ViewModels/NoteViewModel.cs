/*
 * Backs the new-note page, where the user dictates by holding a record button and the recognized
 * speech is appended to the note text. RecordPressed starts the platform audio recorder and a
 * one-second timer counting down from 14 seconds. Either the user's release or the countdown
 * reaching zero runs RecordReleased, which stops recording, sends the audio file to the speech
 * service and appends the best transcript to Description. ExecuteSaveCommand then stores the note
 * with the selected call and real estate and leaves the page.
 */
using Acr.UserDialogs;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Extensions;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Views;
using Plugin.Permissions;
using Plugin.Permissions.Abstractions;
using System;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels
{
    public class NoteViewModel : BaseViewModel
    {
        private const short MAX_RECORD_SECONDS = 14;
        private const short MIN_RECORD_SECONDS = 1;

        private readonly ISpeechService speechService;
        private readonly INotesService notesService;

        public NoteViewModel(ISpeechService speechService, INotesService notesService)
        {
            Title = "Нова бележка";
            this.speechService = speechService;
            this.notesService = notesService;

            SaveCommand = new Command(async () => await ExecuteSaveCommand());
            CancelCommand = new Command(async () => await ExecuteCancelCommand());
        }

        public Command RecognizeSpeechCommand { get; set; }
        public Command SaveCommand { get; set; }
        public Command CancelCommand { get; set; }

        public bool HasCallLogItem => App.SelectedCall != null;
        /// <summary>
        /// Missing parts, such as no selected call, appear as empty text in the interpolated
        /// string.
        /// </summary>
        public string CallLogInfo => $"{RealEstate?.Client?.Name} {App.SelectedCall?.Phone} {App.SelectedCall?.Date}";

        #region Properties

        private string description;
        public string Description
        {
            get => description;
            set
            {
                if (value == description)
                    return;

                description = value;
                OnPropertyChanged(nameof(Description));
            }
        }

        /// <summary>
        /// Depends on IsProcessing, so the IsProcessing setter raises a change for it too.
        /// </summary>
        public string ButtonColor => IsProcessing ? "darkred" : "red";

        private bool isRecording = false;
        private DateTime timeElapsed;
        private bool isProcessing = false;
        private bool isActivityRunning = false;
        /// <summary>
        /// Set by the first RecordReleased call under releaseLock and cleared again by
        /// RecordPressed.
        /// </summary>
        private bool timesUp;
        private readonly object releaseLock = new object();

        public bool IsProcessing
        {
            get => isProcessing;
            set
            {
                if (value == isProcessing)
                    return;

                isProcessing = value;
                OnPropertyChanged(nameof(IsProcessing));
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        public bool IsActivityRunning
        {
            get => isActivityRunning;
            set
            {
                if (value == isActivityRunning)
                    return;

                isActivityRunning = value;
                OnPropertyChanged(nameof(IsActivityRunning));
                OnPropertyChanged(nameof(ButtonColor));
            }
        }

        public DateTime TimeElapsed
        {
            get => timeElapsed;
            set
            {
                if (value == timeElapsed)
                    return;

                timeElapsed = value;
                OnPropertyChanged(nameof(TimeElapsed));
                OnPropertyChanged(nameof(TimeElapsedString));
            }
        }

        /// <summary>
        /// TimeElapsed holds the time left as a DateTime on day one, so this shows a countdown such
        /// as 00:14.
        /// </summary>
        public string TimeElapsedString => TimeElapsed.ToString("mm:ss");

        public RealEstate RealEstate { get; internal set; }

        public bool IsSaving { get; private set; }

        private System.Timers.Timer recordTimer;
        #endregion

        public void RecordPressed()
        {
            timesUp = false;
            var audioRecorderService = DependencyService.Get<IAudioRecorderService>();
            IsProcessing = true;
            audioRecorderService.StartRecording();
            // The countdown starts at 00:00:14, and each timer tick takes one second off.
            TimeElapsed = new DateTime(1, 1, 1, 0, 0, MAX_RECORD_SECONDS);

            // Elapsed fires every 1000 ms on a thread-pool thread until RecordReleased stops the
            // timer.
            recordTimer = new System.Timers.Timer(1000);
            recordTimer.Elapsed += OnTimedEvent;
            recordTimer.AutoReset = true;
            recordTimer.Enabled = true;
        }

        private void OnTimedEvent(Object source, System.Timers.ElapsedEventArgs e)
        {
            TimeElapsed = TimeElapsed.AddSeconds(-1);

            // After 14 ticks the seconds reach zero and recording ends as if the button had been
            // released.
            if (TimeElapsed.Second == 0)
            {
                IsProcessing = false;
                IsActivityRunning = false;
                // RecordReleased sets timesUp as it starts, so a later release by the user returns
                // early.
                RecordReleased();
            }
        }

        public async void RecordReleased()
        {
            // The timer and the user's release can both come when the countdown reaches zero; the
            // first stops the recording and disposes the timer, and a second stop must not run.
            lock (releaseLock)
            {
                if (timesUp)
                    return;
                timesUp = true;
            }

            recordTimer.Stop();

            try
            {
                var audioRecorderService = DependencyService.Get<IAudioRecorderService>();
                audioRecorderService.StopRecording();
                // Recorded length is 14 minus the seconds left, and at least one second is needed.
                // Example: releasing with 00:11 left gives 3 and is recognized; releasing before
                // the first tick gives 0 and the speech service is not called.
                if (MAX_RECORD_SECONDS - TimeElapsed.Second >= MIN_RECORD_SECONDS)
                {
                    // The recorder's file is read from the directory stored in the application
                    // properties under external_app_directory.
                    var filePath = System.IO.Path.Combine(Application.Current.Properties["external_app_directory"] as string, Constants.AudioFilename);
                    using (var fileStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open))
                    {
                        var result = await speechService.RecognizeSpeechAsync(fileStream, audioRecorderService.GetSampleRateHertz());
                        if (result != null)
                        {
                            // Each result contributes its highest-confidence alternative, or an
                            // empty string when it has none, and the pieces are joined with
                            // spaces.
                            var concatenated = string.Join(" ", result.Select(x => x.Alternatives.OrderByDescending(y => y.Confidence)?.FirstOrDefault()?.Transcript ?? string.Empty));

                            if (!string.IsNullOrWhiteSpace(concatenated))
                            {
                                // The first letter is upper-cased, and when Description already
                                // holds text the new sentence follows a period, so two dictations
                                // read as "First. Second".
                                var sentence = string.Concat(char.ToUpper(concatenated[0]).ToString(), concatenated.Substring(1));
                                Description += string.IsNullOrEmpty(Description) ? sentence : $". {sentence}";
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure, such as a missing file or a speech-service error, is shown with its
                // message and stack trace; disposal and flag reset below still run afterwards.
                UserDialogs.Instance.Alert(new AlertConfig
                {
                    OkText = "Добре",
                    Message = "Настъпи грешка, моля опитайте отново." + ex.Message + ex.StackTrace,
                    Title = "Грешка",
                });
            }

            recordTimer.Dispose();

            IsProcessing = false;
            IsActivityRunning = false;
        }

        #region Methods

        public async Task ExecuteSaveCommand()
        {
            if (string.IsNullOrWhiteSpace(Description))
            {
                return;
            }

            // Stops a second save from starting while one is still running, for example after a
            // double tap.
            if (IsSaving)
                return;

            IsSaving = true;
            var oldTitle = Title;
            // The title shows a saving message meanwhile and is restored in the finally block.
            Title = "Записване...";

            try
            {
                var note = new Note
                {
                    Description = Description,
                    CallLogItem = App.SelectedCall,
                    RealEstate = RealEstate,
                };
                await notesService.SaveAsync(note);

                // The page is left only after a successful save; if the save throws, the error is
                // shown, the note stays on the page, and the finally block restores Title and
                // IsSaving.
                await App.Navigation.PopAsync();
            }
            catch (Exception)
            {
                await UserDialogs.Instance.AlertAsync("Настъпи грешка. Моля опитайте отново!");
            }
            finally
            {
                IsSaving = false;
                Title = oldTitle;
            }
        }

        /// <summary>
        /// Leaves the page without storing the note.
        /// </summary>
        public async Task ExecuteCancelCommand()
        {
            await App.Navigation.PopAsync();
        }

        #endregion
    }
}
