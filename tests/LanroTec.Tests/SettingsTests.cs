using System.IO;
using System.Linq;
using System.Threading;
using LanroTec.ViewModels;
using LanroTec.Views;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class SettingsTests
    {
        /// <summary>
        /// Makes the server's pictures, audio and video of this test run a few MB large, so the
        /// captions count whole MB. Trailing bytes leave each file readable.
        /// </summary>
        public static void EnlargeMedia()
        {
            foreach (var (file, megabytes) in new[] { ("media/images/treppenhaus.jpg", 1), ("media/audio/goethehaus.wav", 2), ("media/video/rundgang.mp4", 2) })
            {
                var path = Path.Combine(TestPhone.ServerData, file);
                if (new FileInfo(path).Length < megabytes * 1024 * 1024)
                    File.AppendAllText(path, new string('x', megabytes * 1024 * 1024 + 4096));
            }
        }

        /// <summary>
        /// The device's main thread: what the tapped command posts to it (its continuations, the
        /// download progress) runs one at a time, as on Android's UI thread.
        /// </summary>
        sealed class MainThread : SynchronizationContext
        {
            readonly object gate = new object();

            public override void Post(SendOrPostCallback callback, object state) => ThreadPool.QueueUserWorkItem(_ => Send(callback, state));

            public override void Send(SendOrPostCallback callback, object state)
            {
                lock (gate)
                {
                    var previous = Current;
                    SetSynchronizationContext(this);
                    try { callback(state); }
                    finally { SetSynchronizationContext(previous); }
                }
            }
        }

        static void TapAndWait(SettingsPage page, string button)
        {
            var vm = (SettingsViewModel)page.BindingContext;
            var target = Ui.Find<Button>(page, b => b.StyleId == button);
            // The buttons are enabled again just after the previous run clears its flag.
            TestPhone.WaitUntil(() => target.IsEnabled);
            var testThread = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new MainThread());
            try
            {
                Ui.Tap(target);
            }
            finally
            {
                SynchronizationContext.SetSynchronizationContext(testThread);
            }
            TestPhone.WaitUntil(() => vm.LoadingDialogVisible);
            // While one runs, no other load or delete can start.
            Assert.All(TestPhone.Descendants(page).OfType<Button>().Where(b => b.StyleId != "CancelButton"), b => Assert.False(b.IsEnabled, b.StyleId));
            TestPhone.WaitUntil(() => !vm.LoadingDialogVisible && !vm.IsCommandRunning);
        }

        static string Caption(SettingsPage page, string button) => Ui.Find<Button>(page, b => b.StyleId == button).Text;

        [Fact]
        public void LoadsAndDeletesObjectsAudioAndVideoWithPercentCaptions()
        {
            EnlargeMedia();
            // The study's picture shows the staircase's file too: two pictures share one file.
            using var sharedFile = TestPhone.ChangeServerFile("objects.json", "media/images/arbeitszimmer.jpg", "media/images/treppenhaus.jpg");
            var main = Ui.OpenMainPage();
            Ui.TapMenu(main, "Datenmanagement");
            var page = Ui.WaitForShown<SettingsPage>(main);
            TestPhone.WaitUntil(() => Caption(page, "LoadAudioButton") == "Laden (0.0% von 2MB)");
            Assert.Equal("Laden", Caption(page, "LoadObjectsButton"));
            Assert.Equal("Laden", Caption(page, "LoadVideoButton"));

            TapAndWait(page, "LoadObjectsButton");
            Assert.Equal("Laden (100.0% von 1MB)", Caption(page, "LoadObjectsButton"));
            Assert.Equal("Laden (0.0% von 2MB)", Caption(page, "LoadVideoButton"));
            Assert.Equal("Download abgeschlossen", Ui.Find<Label>(page, l => l.StyleId == "DialogInfo").Text);
            Assert.True(((SettingsViewModel)page.BindingContext).Progress > 0);

            TapAndWait(page, "LoadVideoButton");
            Assert.Equal("Laden (100.0% von 2MB)", Caption(page, "LoadVideoButton"));
            TapAndWait(page, "LoadAudioButton");
            Assert.Equal("Laden (100.0% von 2MB)", Caption(page, "LoadAudioButton"));

            TapAndWait(page, "DeleteVideoButton");
            Assert.Equal("Alle Videos gelöscht", Ui.Find<Label>(page, l => l.StyleId == "DialogProgress").Text);
            Assert.Equal("Laden (0.0% von 2MB)", Caption(page, "LoadVideoButton"));
            TapAndWait(page, "DeleteAudioButton");
            Assert.Equal("Laden (0.0% von 2MB)", Caption(page, "LoadAudioButton"));
            TapAndWait(page, "DeleteObjectsButton");
            Assert.Equal("Laden (0.0% von 1MB)", Caption(page, "LoadObjectsButton"));

            // The server has lost the audio file: the dialog says the download failed.
            var audio = Path.Combine(TestPhone.ServerData, "media/audio/goethehaus.wav");
            File.Move(audio, audio + ".moved");
            try
            {
                TapAndWait(page, "LoadAudioButton");
            }
            finally
            {
                File.Move(audio + ".moved", audio);
            }
            Assert.Equal("Download fehlgeschlagen", Ui.Find<Label>(page, l => l.StyleId == "DialogTitle").Text);
            Assert.Equal("Laden (0.0% von 2MB)", Caption(page, "LoadAudioButton"));
        }
    }
}
