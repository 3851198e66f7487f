/*
 * Checks how the synchronization service, the database and the caching media service fetch, keep
 * and refresh object data, using the services the app registers with DependencyService. Each test
 * starts the test phone and then works through the server, the database or both. Offline points
 * the app's base URL at a local address where nothing answers, so only stored data can be used,
 * and afterwards puts the test server's URL back. CancelOnFirstBytes cancels a download as soon as
 * it reports progress.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using LanroTec.Services;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class DataTests
    {
        /// <summary>
        /// Both properties are resolved from DependencyService on every access instead of being
        /// kept in a field.
        /// </summary>
        static ObjectSynchronizationService Sync => DependencyService.Get<ObjectSynchronizationService>();
        static ImpulsDataBase Database => DependencyService.Get<ImpulsDataBase>();

        /// <summary>Runs the action while the content server cannot be reached.</summary>
        static void Offline(Action action)
        {
            Environment.SetEnvironmentVariable("IMPULS_BASE_URL", "http://127.0.0.1:9/");
            try
            {
                action();
            }
            finally
            {
                // This runs in finally, so the test server's URL is back even when an assert
                // inside the action fails.
                Environment.SetEnvironmentVariable("IMPULS_BASE_URL", TestPhone.Server.BaseUrl);
            }
        }

        [Fact]
        public async Task ObjectDetailsComeFromTheServerOnceAndThenFromTheDatabase()
        {
            TestPhone.Start();
            // Before any fetch, the database holds object 4 without its details.
            Assert.False((await Database.GetObjectWithDetailsAsync("4")).HasDetails);

            // The first call fetches from the server: object 4 comes with two images and eight
            // references.
            var fromServer = await Sync.GetObjectSmartly(4);
            Assert.Equal(2, fromServer.Images.Count);
            Assert.Equal(8, fromServer.References.Count);

            Offline(() =>
            {
                // Offline takes a plain Action, so the task is waited on with Result; with the
                // server unreachable, this data can only come from the database.
                var stored = Sync.GetObjectSmartly(4).Result;
                Assert.Equal(new[] { "p4a", "p4b" }, stored.Images.ConvertAll(i => i.Id));
                Assert.Equal("Foto Arbeitszimmer", stored.References.Find(r => r.Type == Models.ImpulsMediaType.Picture).Picture.Copyright);
                Assert.Single(stored.Videos);
                // Object 5 was never fetched, so offline there is nothing to return and the result
                // is null.
                Assert.Null(Sync.GetObjectSmartly(5).Result);
            });
        }

        [Fact]
        public async Task ResyncHappensOnlyWhenTheServersDataChanged()
        {
            TestPhone.Start();
            await Sync.GetObjectSmartly(4);

            // The server's data has not changed, so the resync keeps the stored details of object
            // 4.
            await Sync.ReSyncIfNeccessary();
            Assert.True((await Database.GetObjectWithDetailsAsync("4")).HasDetails);

            // The edit to objects.json lasts only for the using block; it renames the entry
            // "Kloster Eberbach".
            using (TestPhone.ChangeServerFile("objects.json", "\"Kloster Eberbach\"", "\"Kloster Eberbach im Rheingau\""))
            {
                await Sync.ReSyncIfNeccessary();
                Assert.Equal("Kloster Eberbach im Rheingau", (await Database.GetObjectWithDetailsAsync("6")).Title);
                // Only object 6 changed on the server, yet object 4 loses its details too: a
                // resync of changed data replaces all stored objects.
                Assert.False((await Database.GetObjectWithDetailsAsync("4")).HasDetails);
            }
        }

        /// <summary>Cancels the download as soon as the first bytes arrive.</summary>
        class CancelOnFirstBytes : IProgress<int>
        {
            public readonly CancellationTokenSource Source = new CancellationTokenSource();
            /// <summary>
            /// Every report cancels the source; reports after the first find it cancelled already.
            /// </summary>
            public void Report(int value) => Source.Cancel();
        }

        [Fact]
        public async Task CancelledDownloadDoesNotCountAndResumes()
        {
            SettingsTests.EnlargeMedia();
            TestPhone.Start();
            var media = DependencyService.Get<CachingMediaService>();
            // All objects are synced first, so the media service has every object's video entries
            // to size and download.
            await Sync.SyncAllObjects();
            Assert.True(Sync.IsAllObjectsCached());
            long total = await media.GetSizeOfAllVideosAsync();

            var cancel = new CancelOnFirstBytes();
            // The first progress report cancels the token, and the download ends with an
            // OperationCanceledException or a subclass of it.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => media.DownloadAllNotCachedVideosAsync(cancel, cancel.Source.Token));
            // The partly loaded video does not count: downloaded size stays 0 and the
            // not-downloaded size still equals the total.
            Assert.Equal(0, await media.GetSizeOfAllDownloadedVideosAsync());
            Assert.Equal(total, await media.GetSizeOfAllNotDownloadedVideosAsync());

            // A second run with no progress reporter and no cancellation loads everything;
            // afterwards "v1" resolves to the local video file.
            await media.DownloadAllNotCachedVideosAsync(null, CancellationToken.None);
            Assert.Equal(total, await media.GetSizeOfAllDownloadedVideosAsync());
            Assert.EndsWith("media_video_rundgang.mp4", await media.GetVideoFile("v1"));
        }
    }
}
