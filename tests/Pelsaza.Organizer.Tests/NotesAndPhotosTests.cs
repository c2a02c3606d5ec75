/*
 * End-to-end tests of the note and photo screens reached from an offer's options. Each test
 * creates a note, dictates into one, or takes or picks a photo, then checks what the server stored
 * or the message shown. OpenOption launches the app and opens a client first only when a client is
 * named. Otherwise it uses the offer list already on screen, so later calls rely on the previous
 * step having returned there. Failures are caused by applying an expired token to the resolved
 * HTTP client service before sending.
 */
using System;
using System.IO;
using System.Linq;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Models;
using Pelsaza.Organizer.Tests.Support;
using Pelsaza.Organizer.ViewModels;
using Pelsaza.Organizer.ViewModels.Base;
using Pelsaza.Organizer.Views;
using Plugin.Permissions.Abstractions;
using StandInPhone;
using Xunit;

namespace Pelsaza.Organizer.Tests
{
    public class NotesAndPhotosTests
    {
        /// <summary>
        /// The note editor's placeholder text, which Phone.Enter uses to find the field.
        /// </summary>
        private const string NoteField = "Въведете бележката тук или я продиктувайте след задържане на червния бутон";
        /// <summary>
        /// Glyphs of the record, camera and gallery buttons, which are tapped or held by their
        /// text.
        /// </summary>
        private const string RecordIcon = "\uE029";
        private const string CameraIcon = "\uE439";
        private const string GalleryIcon = "\uE251";

        private static T OpenOption<T>(string option, string client = null) where T : Xamarin.Forms.Page
        {
            if (client != null)
            {
                TestPhone.Launch();
                Phone.Tap("Клиенти");
                var clients = (ClientsViewModel)TestPhone.UntilVisible<ClientsPage>().BindingContext;
                TestPhone.Until(() => !clients.IsBusy && clients.Items.Any());
                Phone.Tap(client);
            }

            TestPhone.UntilVisible<RealEstatesPage>();
            TestPhone.Until(() => !((RealEstatesViewModel)Phone.VisiblePage.BindingContext).IsBusy);
            // In a Debug build the offer row is found by 01; otherwise it is found by the Продава
            // offer type.
            Phone.Tap("Опции", row: TestPhone.IsDebug ? "01" : "Продава");
            TestPhone.Answer("Създай", option);
            return TestPhone.UntilVisible<T>();
        }

        /// <summary>
        /// Copies erp.jpg from the app project's Media folder, found five folders above the test
        /// output, over camera.jpg on each call. The returned file therefore always has the same
        /// bytes, which the byte comparison in PhotoIsTakenOrPickedAndUploaded relies on.
        /// </summary>
        private static string PhotoFile()
        {
            var path = Path.Combine(Phone.AppDataFolder, "camera.jpg");
            File.Copy(Path.Combine(AppContext.BaseDirectory, "..", "..", "..", "..", "..", "Pelsaza.Organizer", "Media", "erp.jpg"), path, true);
            return path;
        }

        [ReleaseFact]
        public void TypedNoteIsSentForTheOffer()
        {
            var page = OpenOption<NotePage>("Бележка", "Иван Петров");
            // The note is opened from the client list rather than the call log, so it has no call
            // log item.
            Assert.False(((NoteViewModel)page.BindingContext).HasCallLogItem);
            var notes = TestPhone.Stored("Note").Length;

            // Creating with an empty note keeps the page open.
            Phone.Tap("Създай");
            Assert.Same(page, Phone.VisiblePage);
            Phone.Enter(NoteField, "Иска оглед в събота");
            Phone.Tap("Създай");
            TestPhone.UntilVisible<RealEstatesPage>();
            var note = TestPhone.Stored("Note").Last()["Note"];
            Assert.Equal(notes + 1, TestPhone.Stored("Note").Length);
            // The stored note must carry the typed text and link to client-1 and offer-1.
            Assert.Equal(("Иска оглед в събота", "client-1", "offer-1"), ((string)note["Description"], (string)note["Client"]["Id"], (string)note["Offer"]["Id"]));

            OpenOption<NotePage>("Бележка");
            Phone.Enter(NoteField, "Без запис");
            // Cancel discards the typed note, so the stored count stays the same.
            Phone.Tap("Отказ");
            TestPhone.UntilVisible<RealEstatesPage>();
            Assert.Equal(notes + 1, TestPhone.Stored("Note").Length);

            OpenOption<NotePage>("Бележка");
            Phone.Enter(NoteField, "Без връзка");
            // Applying an expired token makes the create fail with an error dialog, and nothing is
            // stored.
            ViewModelLocator.Resolve<IHttpClientService>().ApplyTokenAuthorization("expired-token");
            Phone.Tap("Създай");
            TestPhone.Answer("Настъпи грешка. Моля опитайте отново!", "OK");
            Assert.Equal(notes + 1, TestPhone.Stored("Note").Length);
        }

        [ReleaseFact]
        public void NoteFromACallIsSentAsAnEvent()
        {
            // The call is written to the device log before launch. Opening offers from that call's
            // row must make the note go out as an Event carrying the call's data.
            var call = new CallLogItem { DisplayName = "Иван мобилен", Phone = "0888000001", CallType = "2", Date = new DateTime(2026, 12, 3, 14, 5, 0), Duration = "42" };
            TestPhone.WriteCallLog(call);
            TestPhone.Launch();
            Phone.Tap("Повиквания");
            TestPhone.UntilVisible<CallLogPage>();
            var log = (CallLogViewModel)Phone.VisiblePage.BindingContext;
            TestPhone.Until(() => !log.IsBusy && log.Items.Any());
            Phone.Tap("Оферти", row: "Иван Петров");

            var page = OpenOption<NotePage>("Бележка");
            // The page shows the client's name and number, followed by the caller name from the
            // call log in parentheses.
            Assert.Contains(Phone.Elements().OfType<Xamarin.Forms.Label>(), l => l.Text.Contains("Иван Петров 0888000001 (Иван мобилен)"));
            Phone.Enter(NoteField, "Обади се за цената");
            Phone.Tap("Създай");
            TestPhone.UntilVisible<RealEstatesPage>();

            var sent = TestPhone.Stored("Event").Last()["Event"];
            // DisplayName comes from the client, while Phone joins the number with the call log's
            // display name. The call date must arrive unchanged.
            Assert.Equal(("Обади се за цената", "0888000001 (Иван мобилен)", "Иван Петров", "2", "42", "offer-1"),
                ((string)sent["Description"], (string)sent["Phone"], (string)sent["DisplayName"], (string)sent["CallType"], (string)sent["Duration"], (string)sent["Offer"]["Id"]));
            Assert.Equal(call.Date, (DateTime)sent["Date"]);
        }

        [ReleaseFact]
        public void DictationAppendsTheRecognisedText()
        {
            var viewModel = (NoteViewModel)OpenOption<NotePage>("Бележка", "Иван Петров").BindingContext;
            Phone.Enter(NoteField, "Оглед");

            // A press released at once must leave nothing processing.
            Phone.Hold(RecordIcon, true);
            Phone.Hold(RecordIcon, false);
            Assert.False(viewModel.IsProcessing);

            Phone.Hold(RecordIcon, true);
            // The countdown starts at 00:14. Waiting until 00:12 records two seconds, and the
            // recognised text is then appended after the existing text.
            Assert.Equal("00:14", viewModel.TimeElapsedString);
            TestPhone.Until(() => viewModel.TimeElapsedString == "00:12", "two seconds of recording");
            Phone.Hold(RecordIcon, false);
            TestPhone.Until(() => !viewModel.IsActivityRunning && viewModel.Description != "Оглед");
            Assert.StartsWith("Оглед. Запис от 2.", viewModel.Description);
            // The recording is written to note.wav in the app data folder.
            Assert.True(File.Exists(Path.Combine(Phone.AppDataFolder, "note.wav")));

            // A third press released at once must send no speech-to-text request, so the stored
            // count stays the same.
            var recognised = TestPhone.Stored("SpeechToText").Length;
            Phone.Hold(RecordIcon, true);
            Phone.Hold(RecordIcon, false);
            TestPhone.Until(() => !viewModel.IsActivityRunning);
            Assert.Equal(recognised, TestPhone.Stored("SpeechToText").Length);

            // With the microphone denied, holding the button shows a refusal. The permission is
            // allowed again at the end.
            Phone.Deny(Permission.Microphone);
            Phone.Hold(RecordIcon, true);
            TestPhone.Answer("Не е разрешен достъпа до микрофона на устройството", "OK");
            Phone.Allow(Permission.Microphone);
        }

        [ReleaseFact]
        public void PhotoIsTakenOrPickedAndUploaded()
        {
            var viewModel = (ImageViewModel)OpenOption<ImagesPage>("Снимка", "Иван Петров").BindingContext;
            var attachments = TestPhone.Stored("Attachment").Length;
            // Saving with no photo sends nothing.
            Phone.Tap("Запис");
            Assert.Equal(attachments, TestPhone.Stored("Attachment").Length);

            Phone.NextPhoto = PhotoFile();
            Phone.Tap(GalleryIcon);
            TestPhone.Until(() => viewModel.Image.Source != null, "the picked photo");
            var picked = viewModel.Image.Source;
            // Tapping the camera before another photo is queued leaves the same image source in
            // place.
            Phone.Tap(CameraIcon);
            Assert.Same(picked, viewModel.Image.Source);

            Phone.NextPhoto = PhotoFile();
            Phone.Tap(CameraIcon);
            TestPhone.Until(() => viewModel.Image.Source != null, "the camera's photo");
            Phone.Tap("Запис");
            TestPhone.Answer("Успешен запис", "OK");
            // A successful save clears the image. The stored file must match the queued photo byte
            // for byte.
            TestPhone.Until(() => viewModel.Image.Source == null);
            var stored = TestPhone.Stored("Attachment").Last();
            Assert.Equal(("offer-1", "Image"), ((string)stored["ObjectId"], (string)stored["AttachmentType"]));
            Assert.Equal(File.ReadAllBytes(PhotoFile()), File.ReadAllBytes((string)stored["File"]));
        }

        [ReleaseFact]
        public void PhotoRefusalsAndAFailedUploadAreShown()
        {
            OpenOption<ImagesPage>("Снимка", "Иван Петров");

            // Each refusal is set, checked through its message and then undone, so the next check
            // starts with a camera and all permissions available.
            Phone.HasCamera = false;
            Phone.Tap(CameraIcon);
            TestPhone.Answer("Липсва хардуерна камера или приложението няма достъп до нея", "OK");
            Phone.HasCamera = true;

            Phone.Deny(Permission.Camera);
            Phone.Tap(CameraIcon);
            TestPhone.Answer("Не е разрешен достъпа до камерата на устройството", "OK");
            Phone.Allow(Permission.Camera);
            Phone.Deny(Permission.Storage);
            Phone.Tap(GalleryIcon);
            TestPhone.Answer("Не е разрешен достъпа до файловата система на устройството", "OK");
            Phone.Allow(Permission.Storage);

            Phone.NextPhoto = PhotoFile();
            Phone.Tap(CameraIcon);
            // The photo is taken before the token is applied, so only the upload fails.
            ViewModelLocator.Resolve<IHttpClientService>().ApplyTokenAuthorization("expired-token");
            Phone.Tap("Запис");
            TestPhone.Answer("Настъпи грешка. Моля опитайте отново!", "OK");
        }

        /// <summary>
        /// Debug build only, on the client whose name ends in ERP. Two presses in a row let the
        /// recording run until the countdown reaches 00:00, with a longer wait limit of 20000. The
        /// recognised text is expected to start with the Lorem Ipsum sample, and a photo save must
        /// succeed.
        /// </summary>
        [DebugFact]
        [Trait("Build", "Debug")]
        public void NotesAndPhotosOnTheMocks()
        {
            var viewModel = (NoteViewModel)OpenOption<NotePage>("Бележка", "Иван Петров ERP").BindingContext;
            Phone.Hold(RecordIcon, true);
            Phone.Hold(RecordIcon, true);
            TestPhone.Until(() => viewModel.Description != null, "the recording to stop by itself at 00:00", 20000);
            Assert.StartsWith("Lorem Ipsum is simply dummy text", viewModel.Description);
            Phone.Tap("Създай");
            TestPhone.UntilVisible<RealEstatesPage>();

            var images = (ImageViewModel)OpenOption<ImagesPage>("Снимка").BindingContext;
            Phone.NextPhoto = PhotoFile();
            Phone.Tap(CameraIcon);
            Phone.Tap("Запис");
            TestPhone.Answer("Успешен запис", "OK");
            TestPhone.Until(() => images.Image.Source == null);
        }
    }
}
