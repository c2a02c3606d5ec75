// Stand-in for Xam.Plugin.Media (not served here), with only the members the app calls. The phone
// that runs the app sets Current to its own camera and gallery.
using System;
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Full,
        Small,
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
        public bool SaveToAlbum { get; set; }
        public PhotoSize PhotoSize { get; set; }
    }

    public sealed class MediaFile : IDisposable
    {
        private readonly Func<Stream> streamGetter;
        private readonly System.Collections.Generic.List<Stream> streams = new System.Collections.Generic.List<Stream>();

        public MediaFile(Func<Stream> streamGetter)
        {
            this.streamGetter = streamGetter;
        }

        public Stream GetStream()
        {
            var stream = streamGetter();
            streams.Add(stream);
            return stream;
        }

        /// <summary>
        /// Closes the streams handed out.
        /// </summary>
        public void Dispose()
        {
            streams.ForEach(s => s.Dispose());
        }
    }

    public interface IMedia
    {
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        bool IsPickPhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options);
        Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null);
    }
}

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; set; }
    }
}
