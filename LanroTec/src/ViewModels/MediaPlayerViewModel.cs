/*
 * Drives a playback screen for one audio or video item, identified by a reference id and a media
 * type, on the single shared MediaManager player. After construction, InitializeAsync reads the
 * title and texts from the database, resolves a local file through the caching service and starts
 * playback. From then on the player's state, position and duration events feed the bindable
 * properties. Progress is a 0 to 1 fraction that both follows the playback position and, while the
 * user drags the slider, drives it; the isDragging flag decides which direction wins. Commands
 * forward play, pause, skip, seek and speaker changes to the player and the audio settings.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using LanroTec.Misc;
using LanroTec.Models;
using LanroTec.Services;
using MediaManager;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;
using Xamarin.Forms;
using PositionChangedEventArgs = MediaManager.Playback.PositionChangedEventArgs;

namespace LanroTec.ViewModels
{
    public class MediaPlayerViewModel : BaseViewModel
    {
        private IMediaItem _mediaItem;
        private ImageSource _image;
        private TimeSpan _totalLength = TimeSpan.Zero;
        private TimeSpan _elapsedLength = TimeSpan.Zero;
        private double _progress;
        private string _videoSource;
        private bool _isVideoMode;
        private bool _loading;
        private bool _playing;
        private string _mediaTitle;
        private string _copyright;
        private string _description;
        private bool _speakerOn;
        /// <summary>
        /// Key used both for the database lookup and for the caching service call that resolves the
        /// local media file.
        /// </summary>
        private readonly string referenceId;
        /// <summary>
        /// True from DragStarted until DragCompleted finishes; while it is set, position events
        /// from the player no longer overwrite Progress, so the slider thumb stays where the user
        /// holds it.
        /// </summary>
        private bool isDragging;
        /// <summary>
        /// Selects the audio or video branch of InitializeAsync; any value other than Audio is
        /// handled as video.
        /// </summary>
        private readonly ImpulsMediaType mediaType;

        private readonly ImpulsDataBase database;
        private readonly CachingMediaService cachingMediaService;
        private readonly IAudioSettings audioSettings;

        public IMediaItem MediaItem { get => _mediaItem; set => SetProperty(ref _mediaItem, value); }

        public ImageSource Image { get => _image; set => SetProperty(ref _image, value); }
        public TimeSpan TotalLength { get => _totalLength; set => SetProperty(ref _totalLength, value); }
        public TimeSpan ElapsedLength { get => _elapsedLength; set => SetProperty(ref _elapsedLength, value); }


        /// <summary>
        /// Fraction of TotalLength played, from 0 to 1; UpdateProgress writes it from player
        /// positions, and the slider binding writes it while dragging.
        /// </summary>
        public double Progress {
            get => _progress;
            set => SetProperty(ref _progress, value);
        }
        public string VideoSource { get => _videoSource; set => SetProperty(ref _videoSource, value); }
        public bool IsVideoMode { get => _isVideoMode; set => SetProperty(ref _isVideoMode, value); }
        
        public bool Loading { get => _loading; set => SetProperty(ref _loading, value); }
        public bool Playing { get => _playing; set => SetProperty(ref _playing, value); }
        public string MediaTitle { get => _mediaTitle; set => SetProperty(ref _mediaTitle, value); }
        public string Copyright { get => _copyright; set => SetProperty(ref _copyright, value); }
        public string Description { get => _description; set => SetProperty(ref _description, value); }
        public bool SpeakerOn { get => _speakerOn; set => SetProperty(ref _speakerOn, value); }

        public IAsyncCommand PlayPauseCommand { get; private set; }
        public IAsyncCommand ToggleSpeakerCommand { get; private set; }
        public IAsyncCommand StopCommand { get; private set; }
        public IAsyncCommand PreviousCommand { get; private set; }
        public IAsyncCommand NextCommand { get; private set; }
        public IAsyncCommand DragCompletedCommand { get; private set; }
        public ICommand DragStartedCommand { get; private set; }

        /// <summary>
        /// Every instance talks to the same static player, which is why the event subscriptions
        /// have to be removed again.
        /// </summary>
        private IMediaManager MediaPlayer => CrossMediaManager.Current;

        /// <summary>
        /// The player events are subscribed here and removed by Stop, which the page runs when it
        /// goes away, so a view model of a closed page no longer follows the shared player.
        /// </summary>
        public MediaPlayerViewModel(string referenceId, ImpulsMediaType mediaType)
        {
            this.referenceId = referenceId;
            this.mediaType = mediaType;

            PlayPauseCommand = new AsyncCommand(PlayPause);
            ToggleSpeakerCommand = new AsyncCommand(ToggleSpeaker);
            StopCommand = new AsyncCommand(Stop);
            PreviousCommand = new AsyncCommand(Previous);
            NextCommand = new AsyncCommand(Next);
            DragCompletedCommand = new AsyncCommand(DragCompleted);
            DragStartedCommand = new Command(DragStarted);

            cachingMediaService = DependencyService.Get<CachingMediaService>();
            database = DependencyService.Get<ImpulsDataBase>();
            audioSettings = DependencyService.Get<IAudioSettings>();

            MediaPlayer.StateChanged += StateChanged;
            MediaPlayer.BufferedChanged += BufferedChanged;
            MediaPlayer.PositionChanged += PositionChanged;
            MediaPlayer.MediaItemFinished += MediaItemFinished;
            MediaPlayer.MediaItemChanged += MediaItemChanged;
            MediaPlayer.PropertyChanged += OnPropertyChanged;

            // The view model's own Progress changes go to the same handler as the player's
            // Duration changes; OnPropertyChanged tells them apart by property name.
            PropertyChanged += OnPropertyChanged;

            // Loading is started without awaiting, so properties fill in after construction, on
            // the main thread that shows them.
            Device.BeginInvokeOnMainThread(async () => await InitializeAsync());
        }

        public async Task InitializeAsync()
        {
            // The speaker flag is set before any await, so it is in place even if the loading
            // below fails.
            EvaluateSpeakerOn();
            if (mediaType == ImpulsMediaType.Audio)
            {
                IsVideoMode = false;
                ImpulsMediaAudio impulsMedia = await database.GetImpulsAudioWithChildren(referenceId);
                MediaTitle = impulsMedia.Title;
                Copyright = impulsMedia.Copyright;
                Description = impulsMedia.Description;
                // The picture is optional; without one, Image stays null.
                if (impulsMedia?.Picture != null)
                {
                    Image = cachingMediaService.GetImageSource(impulsMedia.Picture.AbsPath);
                }
                string audioFile = await cachingMediaService.GetAudioFile(referenceId);
                // Play starts the local file and yields the media item, which is kept for binding;
                // TotalLength is filled by the MediaItemChanged and Duration handlers, not from
                // this result.
                MediaItem = await MediaPlayer.Play(audioFile);

            }
            else
            {
                IsVideoMode = true;
                ImpulsMediaVideo impulsMedia = await database.GetImpulsVideo(referenceId);
                MediaTitle = impulsMedia.Title;
                Copyright = impulsMedia.Copyright;
                // Video entries show no description and no picture here, so Description is cleared
                // and Image is left untouched.
                Description = "";
                string videoFile = await cachingMediaService.GetVideoFile(referenceId);
                MediaItem = await MediaPlayer.Play(videoFile);
            }
        }

        /// <summary>
        /// SpeakerOn is true exactly when the current output is not SpeakerSettings.Speaker, so the
        /// flag is the inverse of the speaker setting.
        /// </summary>
        private void EvaluateSpeakerOn()
        {
            if (audioSettings.CurrentSpeaker == SpeakerSettings.Speaker)
            {
                SpeakerOn = false;
            } else
            {
                SpeakerOn = true;
            }
        }

        private void DragStarted()
        {
            isDragging = true;
        }

        private async Task DragCompleted()
        {
            // The seek target is the slider fraction applied to the total length; for example,
            // 0.25 of a 200-second item gives 50 seconds.
            TimeSpan newTime = TimeSpan.FromMilliseconds(TotalLength.TotalMilliseconds * Progress);
            await MediaPlayer.SeekTo(newTime);
            // The flag is cleared only after the seek completes, so position events raised before
            // the player has jumped cannot pull Progress back to the old position.
            isDragging = false;
        }

        private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Duration arrives through the player's PropertyChanged, and Progress through this
            // view model's own PropertyChanged, since both events use this handler.
            if (e.PropertyName.Equals(nameof(IMediaManager.Duration)))
            {
                TotalLength = MediaPlayer.Duration;
            } else if (e.PropertyName.Equals(nameof(Progress)))
            {
                // Only user drags recompute the elapsed label from Progress; when UpdateProgress
                // sets Progress, ElapsedLength already holds the matching player position.
                if (isDragging)
                {
                    ElapsedLength = TimeSpan.FromMilliseconds(Progress * TotalLength.TotalMilliseconds);
                }
            }
        }

        private void MediaItemChanged(object sender, MediaItemEventArgs e)
        {
            // A new item supplies its duration here; a later Duration property change can
            // overwrite TotalLength, and whichever comes last wins.
            TotalLength = e.MediaItem.Duration;
        }

        private void MediaItemFinished(object sender, MediaItemEventArgs e)
        {
        }

        private void PositionChanged(object sender, PositionChangedEventArgs e)
        {

            // During a drag the elapsed time follows the slider, not the player; for example,
            // Progress 0.5 on a 4-minute item shows 2 minutes.
            if (isDragging)
            {
                ElapsedLength = TimeSpan.FromMilliseconds(Progress * TotalLength.TotalMilliseconds);
            }
            else
            {
                ElapsedLength = e.Position;
                // Progress is derived from the position only when not dragging, which keeps the
                // two-way slider binding from fighting the user.
                UpdateProgress();
            }
        }

        private void BufferedChanged(object sender, BufferedChangedEventArgs e)
        {
        }

        private void StateChanged(object sender, StateChangedEventArgs e)
        {

            switch (e.State)
            {
                // Buffering and Loading both show the busy indicator; states not listed here leave
                // Playing and Loading unchanged.
                case MediaPlayerState.Buffering:
                    Loading = true; 
                    break;

                case MediaPlayerState.Loading:
                    Loading = true;
                    break;

                case MediaPlayerState.Playing:
                    Playing = true;
                    Loading = false;
                    break;

                case MediaPlayerState.Paused:
                    Playing = false;
                    Loading = false;
                    break;

                case MediaPlayerState.Stopped:
                    Playing = false;
                    Loading = false;
                    // Progress is reset explicitly because UpdateProgress skips a zero elapsed
                    // time and would otherwise leave the slider at its last value.
                    Progress = 0;
                    break;
            }
        }

        private void UpdateProgress()
        {
            // A zero total would yield an infinite or NaN fraction; with a zero elapsed time,
            // Progress keeps its previous value. For example, 30 s elapsed of 120 s gives 0.25.
            if (TotalLength > TimeSpan.Zero && ElapsedLength > TimeSpan.Zero)
            {
                Progress = ElapsedLength.TotalMilliseconds / TotalLength.TotalMilliseconds;
            }
        }

        private async Task PlayPause()
        {
            await MediaPlayer.PlayPause();

        }

        private async Task Stop()
        {
            // Playback is stopped first; then each handler added in the constructor is removed one
            // for one. A handler left attached would keep this instance reachable from the shared
            // player and keep updating it.
            await MediaPlayer.Stop();
            MediaPlayer.StateChanged -= StateChanged;
            MediaPlayer.BufferedChanged -= BufferedChanged;
            MediaPlayer.PositionChanged -= PositionChanged;
            MediaPlayer.MediaItemFinished -= MediaItemFinished;
            MediaPlayer.MediaItemChanged -= MediaItemChanged;
            MediaPlayer.PropertyChanged -= OnPropertyChanged;
        }

        private async Task Previous()
        {
            await MediaPlayer.PlayPreviousOrSeekToStart();
        }

        private async Task Next()
        {
            await MediaPlayer.PlayNext();
        }

        private async Task ToggleSpeaker()
        {
            // The flag is flipped at once so the button reacts before the platform call returns.
            SpeakerOn = !SpeakerOn;
            // The platform toggle runs on a worker thread so the UI thread is not held up.
            await Task.Run(audioSettings.ToggleSpeaker);
            // Reading the setting back makes the actual output decide the final value, undoing the
            // early flip if the toggle did not take effect.
            EvaluateSpeakerOn();
        }
    }
}
