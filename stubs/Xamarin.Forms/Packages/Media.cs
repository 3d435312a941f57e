// Stand-in for Xam.Plugin.Media (CrossMedia camera): the "camera" writes a small blank PNG as <data folder>/photos/<Directory>/<Name> and returns it.
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;

namespace Plugin.Media
{
    public static class CrossMedia
    {
        public static IMedia Current { get; } = new MediaImplementation();
    }

    internal sealed class MediaImplementation : IMedia
    {
        // An 8x8 white greyscale PNG.
        static readonly byte[] BlankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAgAAAAICAAAAADhZOFXAAAADklEQVR42mP4DwUMlDEA98A/wa9cD80AAAAASUVORK5CYII=");

        public Task<bool> Initialize() => Task.FromResult(true);
        public bool IsCameraAvailable => true;
        public bool IsTakePhotoSupported => true;

        /// <summary>
        /// This always writes and returns a blank photo at once. The plugin's real camera returns
        /// null when the user cancels.
        /// </summary>
        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default)
        {
            token.ThrowIfCancellationRequested();
            var dir = Path.Combine(Xamarin.Essentials.AppData.Folder, "photos", options?.Directory ?? "");
            Directory.CreateDirectory(dir);
            // The name is a path under the directory, as on the device: a '/' in it points into a folder that is not there.
            var name = options?.Name ?? "";
            if (name == "") name = "IMG_" + DateTime.Now.ToString("yyyyMMdd_HHmmss");
            name = Path.ChangeExtension(name, null);
            var path = Path.Combine(dir, name + ".png");
            for (var i = 1; File.Exists(path); i++) path = Path.Combine(dir, $"{name}_{i}.png");
            File.WriteAllBytes(path, BlankPng);
            return Task.FromResult(new MediaFile(path, () => File.OpenRead(path)));
        }
    }
}

namespace Plugin.Media.Abstractions
{
    public interface IMedia
    {
        Task<bool> Initialize();
        bool IsCameraAvailable { get; }
        bool IsTakePhotoSupported { get; }
        Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options, CancellationToken token = default);
    }

    public enum PhotoSize { Small, Large, Full }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }
        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public PhotoSize PhotoSize { get; set; } = PhotoSize.Full;
        public int CompressionQuality { get; set; } = 100;
    }

    public sealed class MediaFile
    {
        readonly Func<Stream> streamGetter;

        public MediaFile(string path, Func<Stream> streamGetter)
        {
            Path = path;
            this.streamGetter = streamGetter;
        }

        public string Path { get; }

        // A fresh readable stream on each call.
        public Stream GetStream()
        {
            return streamGetter();
        }
    }
}
