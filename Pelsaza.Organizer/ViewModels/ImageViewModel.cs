/*
 * Lets the user take a photo or pick one from the gallery, shows it in Image, and keeps its bytes
 * for upload against RealEstateId. Each capture command checks device support and permissions,
 * sets IsActivityRunning while the camera or picker is open, and clears it at the end on every
 * path. Saving is a separate step through ExecuteSaveCommand. A successful save clears the preview
 * and the stored bytes, so the same photo cannot be sent twice without being chosen again.
 */
using Acr.UserDialogs;
using Pelsaza.Organizer.Common.Utilities;
using Pelsaza.Organizer.Domains.Infrastructure;
using Pelsaza.Organizer.Utils;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Plugin.Permissions.Abstractions;
using System;
using System.IO;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Pelsaza.Organizer.ViewModels
{
	public class ImageViewModel : BaseViewModel
	{
		private readonly IUserDialogs userDialogs;
		private readonly IImageService imageService;

		private bool _isActivityRunning;
		/// <summary>
		/// Bytes of the most recently taken or picked photo. Both the preview and the upload read
		/// them, and a successful save sets them back to null.
		/// </summary>
		private byte[] imageForSave;

		public INavigation Navigation { get; set; }

		public ImageViewModel(IUserDialogs userDialogs, IImageService imageService)
		{
			this.userDialogs = userDialogs;
			this.imageService = imageService;

			Image = new Xamarin.Forms.Image();
			Title = "Прикачи снимка";

			TakePhotoButtonCommand = new Command(async () =>
			{
				// The camera is tried only when the device has one and can take photos.
				if (CrossMedia.Current.IsCameraAvailable && CrossMedia.Current.IsTakePhotoSupported)
				{
					var statusCamera = await PermissionUtils.CheckPermissions(Permission.Camera);
					if (statusCamera == PermissionStatus.Granted)
					{
						IsActivityRunning = true;
						await ExecuteTakePhotoButtonCommand();
					}
					else
					{
						await userDialogs.AlertAsync("Не е разрешен достъпа до камерата на устройството");
					}
				}
				else
				{
					await userDialogs.AlertAsync("Липсва хардуерна камера или приложението няма достъп до нея");
				}
				// Reached after a denied permission or a missing camera too, so the flag is always
				// reset.
				IsActivityRunning = false;
			});

			OpenGalleryButtonCommand = new Command(async () =>
			{
				// When picking isn't supported nothing is shown; only the activity flag is reset.
				if (CrossMedia.Current.IsPickPhotoSupported)
				{
					var statusMediaLibrary = await PermissionUtils.CheckPermissions(Permission.MediaLibrary);
					var statusStorage = await PermissionUtils.CheckPermissions(Permission.Storage);
					// The gallery needs both media-library and storage permission; either one
					// missing gives the same alert.
					if (statusMediaLibrary == PermissionStatus.Granted && statusStorage == PermissionStatus.Granted)
					{
						IsActivityRunning = true;
						await ExecuteOpenGalleryButtonCommand();
					}
					else
					{
						await userDialogs.AlertAsync("Не е разрешен достъпа до файловата система на устройството");
					}
				}
				IsActivityRunning = false;
			});

			ExecuteSaveCommand = new Command(async () => await ExecuteSave());
		}

		/// <summary>
		/// Has no change notification and serves only to make a second tap return while an upload
		/// is running.
		/// </summary>
		public bool IsSaving { get; private set; }

		public Command ExecuteSaveCommand { get; set; }

		public Command TakePhotoButtonCommand { get; set; }

		public Command OpenGalleryButtonCommand { get; set; }

		public string RealEstateId { get; set; }

		public bool IsActivityRunning
		{
			get => _isActivityRunning;
			// Raises PropertyChanged on every assignment, even when the value is the same.
			set { _isActivityRunning = value; OnPropertyChanged(nameof(IsActivityRunning)); }
		}

		public Xamarin.Forms.Image Image { get; set; }

		private async Task ExecuteSave()
		{
			// With nothing taken or picked yet, a save tap does nothing.
			if (imageForSave == null || imageForSave.Length == 0)
			{
				return;
			}

			if (IsSaving)
			{
				return;
			}

			IsSaving = true;
			var oldTitle = Title;
			Title = "Записване...";

			try
			{
				// A false result is turned into an exception so that it reaches the same error
				// alert as a failed request.
				if (!await imageService.SaveImageAsync(imageForSave, RealEstateId, false))
				{
					throw new InvalidOperationException("The upload was refused.");
				}
				await userDialogs.AlertAsync("Успешен запис");
				// Clearing the preview and bytes makes a repeated tap return at the null check
				// above.
				Image.Source = null;
				imageForSave = null;
			}
			catch (Exception)
			{
				await userDialogs.AlertAsync("Настъпи грешка. Моля опитайте отново!");
			}
			finally
			{
				IsSaving = false;
				// The title was swapped to a progress text and is restored on both success and
				// failure.
				Title = oldTitle;
			}
		}

		private async Task ExecuteTakePhotoButtonCommand()
		{
			// The GUID name keeps photos from overwriting each other, and a copy also goes to the
			// device album under "Pelsaza".
			var options = new StoreCameraMediaOptions
			{
				Name = $@"pelsaza_organizer_{Guid.NewGuid()}.jpg",
				PhotoSize = PhotoSize.Small,
				SaveToAlbum = true,
				Directory = "Pelsaza"
			};
			var file = await CrossMedia.Current.TakePhotoAsync(options);

			try
			{
				if (file != null)
				{
					// The bytes are read before the finally disposes the file, so the preview
					// doesn't depend on the file staying open.
					imageForSave = file.GetStream().ToByteArray();
					// The factory builds a new MemoryStream over the stored bytes each time the
					// image source is read.
					Image.Source = ImageSource.FromStream(() => new MemoryStream(imageForSave));
					OnPropertyChanged(nameof(Image));
				}
			}
			finally
			{
				file?.Dispose();
			}
		}

		private async Task ExecuteOpenGalleryButtonCommand()
		{
			var options = new PickMediaOptions() { PhotoSize = PhotoSize.Small };

			var file = await CrossMedia.Current.PickPhotoAsync(options);
			try
			{
				// A null file, as when the user cancels, leaves any earlier photo and bytes in
				// place.
				if (file != null)
				{
					imageForSave = file.GetStream().ToByteArray();
					Image.Source = ImageSource.FromStream(() => new MemoryStream(imageForSave));
					OnPropertyChanged(nameof(Image));
				}
			}
			finally
			{
				file?.Dispose();
			}
		}
	}
}
