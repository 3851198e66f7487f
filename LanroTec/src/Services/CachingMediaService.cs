/*
 * Mirrors the content server's media in four folders under the database's data folder: images,
 * thumbnails, audio and video. The file lists are built from database rows, and each URL is paired
 * with a local path derived from it; a file counts as present when that path exists. Lookups
 * return the local path when the file is there and the URL otherwise. The size methods add up the
 * sizes stored in the rows. A download is written to a .part file and renamed only after the
 * transfer finishes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LanroTec.Models;
using Xamarin.Forms;

namespace LanroTec.Services
{
    /// <summary>
    /// Keeps images, thumbnails, audio and video of the content server in folders of the app, for
    /// use without a connection. A file counts as cached only once it is complete.
    /// </summary>
    public class CachingMediaService
    {
        /// <summary>
        /// A file of the server, where its cached copy goes, and its size as the server reports it.
        /// </summary>
        class MediaFile
        {
            public string Url;
            public string CachePath;
            public long Size;
            /// <summary>
            /// Checked on every read, so it shows the disk as it is now, not as it was when the
            /// entry was built.
            /// </summary>
            public bool IsCached => File.Exists(CachePath);
        }

        /// <summary>
        /// Downloads are written to CachePath plus this suffix, so an unfinished file never sits at
        /// the path that IsCached and the lookups test.
        /// </summary>
        const string PartialSuffix = ".part";

        readonly ImpulsDataBase database;
        readonly ImpulsRestClient restClient;
        readonly string imageFolder;
        readonly string thumbnailFolder;
        readonly string audioFolder;
        readonly string videoFolder;

        public CachingMediaService()
        {
            database = DependencyService.Get<ImpulsDataBase>();
            restClient = DependencyService.Get<ImpulsRestClient>();
            // CreateDirectory makes each folder if it is missing and otherwise returns the
            // existing one, so building the service again leaves cached files in place.
            var mediaFolder = Path.Combine(ImpulsDataBase.DataFolder, "media");
            imageFolder = Directory.CreateDirectory(Path.Combine(mediaFolder, "images")).FullName;
            thumbnailFolder = Directory.CreateDirectory(Path.Combine(mediaFolder, "thumbnails")).FullName;
            audioFolder = Directory.CreateDirectory(Path.Combine(mediaFolder, "audio")).FullName;
            videoFolder = Directory.CreateDirectory(Path.Combine(mediaFolder, "video")).FullName;
        }

        /// <summary>
        /// The cached image or thumbnail of the URL, else the URL itself; null without a URL.
        /// </summary>
        public ImageSource GetImageSource(string url)
        {
            if (string.IsNullOrEmpty(url))
                return null;
            // Images are checked before thumbnails, so a URL found in both folders gives the image
            // copy.
            foreach (var folder in new[] { imageFolder, thumbnailFolder })
            {
                var path = CachePath(folder, url);
                if (File.Exists(path))
                    return ImageSource.FromFile(path);
            }
            // The image is not cached, so it is loaded over the network; a URL that is not
            // absolute has already failed in CachePath, because new Uri throws for it.
            return ImageSource.FromUri(new Uri(url));
        }

        /// <summary>
        /// The cached file of the audio item, else its URL.
        /// </summary>
        public async Task<string> GetAudioFile(string audioId)
        {
            // The player gets either a local path or the URL, depending on whether the file is in
            // the audio folder.
            var audio = await database.GetImpulsAudioWithChildren(audioId);
            return CachedOrUrl(audioFolder, audio.RelPath.AddBaseUrl());
        }

        /// <summary>
        /// The cached file of the video, else its URL.
        /// </summary>
        public async Task<string> GetVideoFile(string videoId)
        {
            var video = await database.GetImpulsVideo(videoId);
            return CachedOrUrl(videoFolder, video.RelPath.AddBaseUrl());
        }

        /// <summary>
        /// Each size method reads the database and checks the disk again. The sums use the sizes
        /// stored in the rows, not the sizes of files on disk. For each kind, the downloaded and
        /// not-downloaded sums add up to the total.
        /// </summary>
        public async Task<long> GetSizeOfAllImagesAsync() => (await ImageFiles()).Sum(f => f.Size);
        public async Task<long> GetSizeOfAllDownloadedImagesAsync() => (await ImageFiles()).Where(f => f.IsCached).Sum(f => f.Size);
        public async Task<long> GetSizeOfAllNotDownloadedImagesAsync() => (await ImageFiles()).Where(f => !f.IsCached).Sum(f => f.Size);

        public async Task<long> GetSizeOfAllAudiosAsync() => (await AudioFiles()).Sum(f => f.Size);
        public async Task<long> GetSizeOfAllDownloadedAudiosAsync() => (await AudioFiles()).Where(f => f.IsCached).Sum(f => f.Size);
        public async Task<long> GetSizeOfAllNotDownloadedAudiosAsync() => (await AudioFiles()).Where(f => !f.IsCached).Sum(f => f.Size);

        public async Task<long> GetSizeOfAllVideosAsync() => (await VideoFiles()).Sum(f => f.Size);
        public async Task<long> GetSizeOfAllDownloadedVideosAsync() => (await VideoFiles()).Where(f => f.IsCached).Sum(f => f.Size);
        public async Task<long> GetSizeOfAllNotDownloadedVideosAsync() => (await VideoFiles()).Where(f => !f.IsCached).Sum(f => f.Size);

        /// <summary>
        /// Downloads every picture and thumbnail that is not cached; the bytes of each chunk go to
        /// progress.
        /// </summary>
        public async Task DownloadAllNotCachedImagesAsync(IProgress<int> progress, CancellationToken token) =>
            await Download(await ImageFiles(), progress, token);

        public async Task DownloadAllNotCachedAudiosAsync(IProgress<int> progress, CancellationToken token) =>
            await Download(await AudioFiles(), progress, token);

        public async Task DownloadAllNotCachedVideosAsync(IProgress<int> progress, CancellationToken token) =>
            await Download(await VideoFiles(), progress, token);

        public void EmptyImageFolder() => EmptyFolder(imageFolder);
        public void EmptyThumbnailFolder() => EmptyFolder(thumbnailFolder);
        public void EmptyAudioFolder() => EmptyFolder(audioFolder);
        public void EmptyVideoFolder() => EmptyFolder(videoFolder);

        async Task Download(IEnumerable<MediaFile> files, IProgress<int> progress, CancellationToken token)
        {
            // Where is evaluated lazily, so IsCached is tested right before each file. An entry
            // whose path an earlier pass already filled, such as a second audio row with the same
            // URL, is skipped.
            foreach (var file in files.Where(f => !f.IsCached))
            {
                // Cancellation is checked between files, and files already moved into place stay
                // cached.
                token.ThrowIfCancellationRequested();
                var partialPath = file.CachePath + PartialSuffix;
                await restClient.DownloadAsync(file.Url, partialPath, progress, token);
                // The file gets its final name only after it has fully arrived, and that rename is
                // what makes it count as cached.
                File.Move(partialPath, file.CachePath);
            }
        }

        async Task<List<MediaFile>> ImageFiles()
        {
            var pictures = await database.GetEntities<ImpulsMediaPicture>();
            var objects = await database.GetEntities<ImpulsObject>();
            // Pictures go to the image folder and object thumbnails to the thumbnail folder;
            // objects with no thumbnail path are left out. Grouping by CachePath keeps the first
            // entry for each local file, so rows that share a URL in one folder are counted and
            // downloaded once.
            return pictures.Select(p => ToMediaFile(imageFolder, p.AbsPath, p.Size))
                .Concat(objects.Where(o => !string.IsNullOrEmpty(o.ThumbRelPath)).Select(o => ToMediaFile(thumbnailFolder, o.ThumbAbsPath, o.ThumbSize)))
                .GroupBy(f => f.CachePath).Select(g => g.First()).ToList();
        }

        /// <summary>
        /// Audio and video lists are not grouped, so every row that shares a URL adds its size to
        /// the sums again.
        /// </summary>
        async Task<List<MediaFile>> AudioFiles() =>
            (await database.GetEntities<ImpulsMediaAudio>()).Select(a => ToMediaFile(audioFolder, a.RelPath.AddBaseUrl(), a.Size)).ToList();

        async Task<List<MediaFile>> VideoFiles() =>
            (await database.GetEntities<ImpulsMediaVideo>()).Select(v => ToMediaFile(videoFolder, v.RelPath.AddBaseUrl(), v.Size)).ToList();

        static MediaFile ToMediaFile(string folder, string url, long size) =>
            new MediaFile { Url = url, CachePath = CachePath(folder, url), Size = size };

        static string CachedOrUrl(string folder, string url)
        {
            // For example, a URL whose path is /media/img/a.jpg maps to media_img_a.jpg in the
            // folder. The host and query are dropped, so URLs that differ only in those parts
            // share one file.
            var path = CachePath(folder, url);
            return File.Exists(path) ? path : url;
        }

        /// <summary>
        /// The file of a URL in a cache folder: its path on the server, with '/' made '_'.
        /// </summary>
        static string CachePath(string folder, string url) =>
            Path.Combine(folder, new Uri(url).AbsolutePath.Trim('/').Replace('/', '_'));

        /// <summary>
        /// Deletes only the files directly inside the folder, including leftover .part files; the
        /// folder itself stays for later downloads.
        /// </summary>
        static void EmptyFolder(string folder)
        {
            foreach (var file in Directory.GetFiles(folder))
                File.Delete(file);
        }
    }
}
