/*
 * Tests the media player page for audio and video: play and pause, seeking with the slider,
 * progress while dragging, the speaker toggle, stopping when the page is left, and sleep and
 * resume of the app. OpenPlayer opens the "Goethe-Haus" detail page, and TapMedia taps its first
 * reference of the given type, waits for the player page and then until the view model reports
 * playing. TapImage taps the Image whose tap gesture is bound to the named view-model command, so
 * the tests go through the tap the user makes. CrossMediaManager.Current gives the player's real
 * position and state to compare with the view model.
 */
using System;
using System.Linq;
using AndroidLauncher;
using LanroTec.Models;
using LanroTec.ViewItems;
using LanroTec.ViewModels;
using LanroTec.Views;
using MediaManager;
using MediaManager.Player;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class PlayerTests
    {
        static MediaPlayerPage OpenPlayer(ImpulsMediaType type, out MainPage main)
        {
            return TapMedia(ObjectDetailTests.OpenDetail("Goethe-Haus", out main), type, main);
        }

        static MediaPlayerPage TapMedia(Page detail, ImpulsMediaType type, MainPage main)
        {
            var list = Ui.Find<ListView>(detail);
            Ui.TapInRow(Ui.Rows(list).First(c => ((ObjectDetailReference)c.BindingContext).Type == type));
            var page = Ui.WaitForShown<MediaPlayerPage>(main);
            var vm = (MediaPlayerViewModel)page.BindingContext;
            // Every test starts from a player that is already playing.
            TestPhone.WaitUntil(() => vm.Playing);
            return page;
        }

        static void TapImage(MediaPlayerPage page, string command) =>
            Ui.Tap(TestPhone.Descendants(page).OfType<Image>().First(i => i.GestureRecognizers.OfType<TapGestureRecognizer>()
                .Any(t => t.Command == typeof(MediaPlayerViewModel).GetProperty(command).GetValue(page.BindingContext))));

        [Fact]
        public void AudioPlaysPausesSeeksAndStopsWhenThePageGoes()
        {
            var page = OpenPlayer(ImpulsMediaType.Audio, out var main);
            var vm = (MediaPlayerViewModel)page.BindingContext;

            TapImage(page, nameof(MediaPlayerViewModel.PlayPauseCommand));
            TestPhone.WaitUntil(() => !vm.Playing);
            Assert.Contains("Hörstück Goethe-Haus", Ui.Texts(page));
            Assert.Contains("Ein Gang durch das Haus am Großen Hirschgraben.", Ui.Texts(page));
            Assert.Contains("Copyright: Ton Beispiel", Ui.Texts(page));
            Assert.Contains("00:03", Ui.Texts(page));
            Assert.IsType<UriImageSource>(TestPhone.Descendants(page).OfType<Image>().First(i => i.IsVisible).Source);

            var slider = Ui.Find<Slider>(page);
            ((ISliderController)slider).SendDragStarted();
            slider.Value = 0.5;
            Assert.Equal(TimeSpan.FromSeconds(1.5), vm.ElapsedLength);
            ((ISliderController)slider).SendDragCompleted();
            TestPhone.WaitUntil(() => CrossMediaManager.Current.Position == TimeSpan.FromSeconds(1.5));

            // The first ImageButton on the page returns the player to position zero.
            Ui.Tap(TestPhone.Descendants(page).OfType<ImageButton>().First());
            TestPhone.WaitUntil(() => CrossMediaManager.Current.Position == TimeSpan.Zero);

            TapImage(page, nameof(MediaPlayerViewModel.PlayPauseCommand));
            TestPhone.WaitUntil(() => vm.Playing);
            // Leaving the page stops the player, and the view model stops reporting playing.
            main.Detail.Navigation.PopAsync();
            TestPhone.WaitUntil(() => CrossMediaManager.Current.State == MediaPlayerState.Stopped && !vm.Playing);

            // The player opened again: the closed page's view model no longer follows it.
            TapMedia(Ui.Shown(main), ImpulsMediaType.Audio, main);
            Assert.False(vm.Playing);
        }

        [Fact]
        public void ProgressFollowsThePlayerButNotWhileDragging()
        {
            var page = OpenPlayer(ImpulsMediaType.Audio, out _);
            var vm = (MediaPlayerViewModel)page.BindingContext;

            // Playback must have moved the progress before it is checked.
            TestPhone.WaitUntil(() => vm.Progress > 0);
            TapImage(page, nameof(MediaPlayerViewModel.PlayPauseCommand));
            TestPhone.WaitUntil(() => !vm.Playing);
            System.Threading.Thread.Sleep(200);
            // After a pause and a short settle time, progress equals elapsed over total time, e.g.
            // 1.5 s of 3 s gives 0.5.
            Assert.Equal(vm.ElapsedLength.TotalMilliseconds / vm.TotalLength.TotalMilliseconds, vm.Progress, 6);

            TapImage(page, nameof(MediaPlayerViewModel.PlayPauseCommand));
            TestPhone.WaitUntil(() => vm.Playing);
            // While a drag runs, the player's updates do not overwrite the progress for 300 ms,
            // and the elapsed time follows the value: 0.9 × 3 s = 2.7 s.
            vm.DragStartedCommand.Execute(null);
            vm.Progress = 0.9;
            System.Threading.Thread.Sleep(300);
            Assert.Equal(0.9, vm.Progress);
            Assert.Equal(TimeSpan.FromSeconds(2.7), vm.ElapsedLength);
        }

        [Fact]
        public void SpeakerToggleRoutesAudioToTheEarpieceAndBack()
        {
            var page = OpenPlayer(ImpulsMediaType.Audio, out _);
            var vm = (MediaPlayerViewModel)page.BindingContext;
            var audio = (Android.Media.AudioManager)Android.App.Application.Context.GetSystemService(Android.Content.Context.AudioService);
            // The starting audio mode is kept, so the second tap can be checked to restore it.
            var mode = audio.Mode;

            TapImage(page, nameof(MediaPlayerViewModel.ToggleSpeakerCommand));
            TestPhone.WaitUntil(() => audio.Mode != mode);
            // The earpiece counts as used when the mode is InCommunication; the speakerphone is
            // then off.
            bool earpiece = audio.Mode == Android.Media.Mode.InCommunication;
            Assert.Equal(earpiece, !audio.SpeakerphoneOn);
            // The toggle has finished: a tap while it runs is not taken.
            TestPhone.WaitUntil(() => vm.SpeakerOn == earpiece && vm.ToggleSpeakerCommand.CanExecute());

            TapImage(page, nameof(MediaPlayerViewModel.ToggleSpeakerCommand));
            // The second tap restores the starting mode, flips the speakerphone setting and flips
            // SpeakerOn again.
            TestPhone.WaitUntil(() => audio.Mode == mode);
            Assert.Equal(earpiece, audio.SpeakerphoneOn);
            TestPhone.WaitUntil(() => vm.SpeakerOn == !earpiece);
        }

        [Fact]
        public void VideoPlaysInTheVideoView()
        {
            var page = OpenPlayer(ImpulsMediaType.Video, out _);
            var vm = (MediaPlayerViewModel)page.BindingContext;

            Assert.True(Ui.Find<MediaManager.Forms.VideoView>(page).IsVisible);
            Assert.Contains("Rundgang im Goethe-Haus", Ui.Texts(page));
            Assert.Contains("Copyright: Film Beispiel", Ui.Texts(page));
            TestPhone.WaitUntil(() => vm.MediaItem != null);
            // The media item is built from the video's path on the server.
            Assert.EndsWith("media/video/rundgang.mp4", vm.MediaItem.MediaUri);
        }

        [Fact]
        public void SleepPausesPlaybackAndResumeAfterHalfAnHourShowsTheIntro()
        {
            OpenPlayer(ImpulsMediaType.Audio, out _);
            var activity = Ui.CurrentActivity;

            // Pausing the activity, as when the app goes to sleep, pauses playback.
            Launcher.Pause(activity);
            TestPhone.WaitUntil(() => CrossMediaManager.Current.State == MediaPlayerState.Paused);

            Launcher.Resume(activity);
            // A resume right after the pause keeps the main page.
            Assert.IsType<MainPage>(Application.Current.MainPage);

            Launcher.Pause(activity);
            // The app measures the time away from the moment it went to sleep.
            var sleptAt = typeof(App).GetField("sleptAt", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            // The private field "sleptAt" of App is set by reflection to 31 minutes ago, more than
            // half an hour, so resuming shows the intro page; a renamed field makes GetField
            // return null and the test fail.
            sleptAt.SetValue(Application.Current, DateTime.Now.AddMinutes(-31));
            Launcher.Resume(activity);
            TestPhone.WaitUntil(() => Application.Current.MainPage is IntroPage);
        }
    }
}
