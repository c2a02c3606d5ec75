// Stand-ins for the devices the Android head registers: the call log, the audio recorder, the photo
// library, the camera and gallery, the permissions and the user's dialogs.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using Newtonsoft.Json;
using Pelsaza.Organizer.Domains;
using Pelsaza.Organizer.Models;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;

namespace StandInPhone
{
    /// <summary>
    /// Reads the phone's call log from calllog.json in the app's data folder (a JSON list of
    /// CallLogItem); a phone without the file has an empty log.
    /// </summary>
    internal sealed class CallLogService : ICallLogService
    {
        public const string FileName = "calllog.json";

        public Task<List<CallLogItem>> GetCallLogAsync()
        {
            var path = Path.Combine(Phone.AppDataFolder, FileName);
            return Task.FromResult(File.Exists(path)
                ? JsonConvert.DeserializeObject<List<CallLogItem>>(File.ReadAllText(path)) ?? new List<CallLogItem>()
                : new List<CallLogItem>());
        }
    }

    /// <summary>
    /// Records for as long as the button is held and writes a 16-bit mono PCM WAV of that length
    /// to note.wav in the app's data folder.
    /// </summary>
    internal sealed class AudioRecorderService : IAudioRecorderService
    {
        private const int SampleRate = 16000;
        private DateTime startedAt;

        public int GetSampleRateHertz() => SampleRate;

        public void StartRecording() => startedAt = DateTime.UtcNow;

        public void StopRecording()
        {
            var samples = (int)((DateTime.UtcNow - startedAt).TotalSeconds * SampleRate);
            using var writer = new BinaryWriter(File.Create(Path.Combine(Phone.AppDataFolder, Constants.AudioFilename)));
            writer.Write("RIFF".ToCharArray());
            writer.Write(36 + samples * 2);
            writer.Write("WAVEfmt ".ToCharArray());
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)1);
            writer.Write(SampleRate);
            writer.Write(SampleRate * 2);
            writer.Write((short)2);
            writer.Write((short)16);
            writer.Write("data".ToCharArray());
            writer.Write(samples * 2);
            for (var i = 0; i < samples; i++)
            {
                // A quiet 440 Hz tone stands in for the voice.
                writer.Write((short)(1000 * Math.Sin(2 * Math.PI * 440 * i / SampleRate)));
            }
        }
    }

    /// <summary>
    /// Saves photos under the folder of that name in the app's data folder.
    /// </summary>
    internal sealed class PhotoLibrary : IPhotoLibrary
    {
        public async Task<bool> SavePhotoAsync(byte[] data, string folder, string filename)
        {
            var directory = Directory.CreateDirectory(Path.Combine(Phone.AppDataFolder, folder));
            await File.WriteAllBytesAsync(Path.Combine(directory.FullName, filename), data);
            return true;
        }
    }

    /// <summary>
    /// The camera and the gallery give the photo file the user named (Phone.NextPhoto); none named
    /// means the user cancelled.
    /// </summary>
    internal sealed class Media : IMedia
    {
        public bool IsCameraAvailable => Phone.HasCamera;

        // As on Android, the phone can take photos through a camera app whether or not it has a
        // camera, and taking one without a camera fails.
        public bool IsTakePhotoSupported => true;

        public bool IsPickPhotoSupported => true;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options) =>
            Phone.HasCamera ? Task.FromResult(TakeNamedPhoto()) : throw new NotSupportedException("The phone has no camera.");

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null) => Task.FromResult(TakeNamedPhoto());

        private static MediaFile TakeNamedPhoto()
        {
            var path = Phone.NextPhoto;
            Phone.NextPhoto = null;
            return path == null ? null : new MediaFile(() => File.OpenRead(path));
        }
    }

    /// <summary>
    /// A permission is granted when the app asks for it, unless the user denied it.
    /// </summary>
    internal sealed class Permissions : IPermissions
    {
        private readonly ConcurrentDictionary<Permission, PermissionStatus> statuses = new ConcurrentDictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(statuses.TryGetValue(permission, out var status) ? status : PermissionStatus.Unknown);

        public int Requests { get; private set; }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            Requests++;
            return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => statuses[p] =
                Phone.DeniedPermissions.Contains(p) ? PermissionStatus.Denied : PermissionStatus.Granted));
        }

        public void Deny(Permission permission) => statuses[permission] = PermissionStatus.Denied;

        public void Allow(Permission permission) => statuses.TryRemove(permission, out _);
    }

    /// <summary>
    /// Shows Acr's alerts, confirms and prompts as dialogs and waits for the user's answer.
    /// </summary>
    internal sealed class UserDialogs : IUserDialogs
    {
        public void Alert(AlertConfig config) => Phone.Show("alert", config.Title, config.Message, config.OkText);

        public Task AlertAsync(string message) => Phone.Show("alert", null, message, "OK").Answer;

        public Task AlertAsync(AlertConfig config) => Phone.Show("alert", config.Title, config.Message, config.OkText).Answer;

        public async Task<bool> ConfirmAsync(ConfirmConfig config) =>
            await Phone.Show("confirm", config.Title, config.Message, config.OkText, config.CancelText).Answer == config.OkText;

        public async Task<PromptResult> PromptAsync(PromptConfig config)
        {
            var dialog = Phone.Show("prompt", config.Title, config.Placeholder, config.OkText, config.CancelText);
            return new PromptResult(await dialog.Answer == config.OkText, dialog.Text);
        }
    }
}
