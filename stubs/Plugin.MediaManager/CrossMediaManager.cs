// Stand-in for Plugin.MediaManager: a media player is a device, so this player decodes nothing.
// Its state and position follow the calls, and a clock advances the position while it plays.
// The length of a RIFF/WAVE file is read from its header; other media report no length.
using System;
using System.ComponentModel;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using MediaManager.Library;
using MediaManager.Media;
using MediaManager.Playback;
using MediaManager.Player;

namespace MediaManager
{
    public static class CrossMediaManager
    {
        static readonly Lazy<IMediaManager> current = new Lazy<IMediaManager>(() => new MediaManagerImplementation());

        public static IMediaManager Current => current.Value;
    }

    public interface IMediaManager : INotifyPropertyChanged
    {
        MediaPlayerState State { get; }
        TimeSpan Position { get; }
        TimeSpan Duration { get; }

        event EventHandler<StateChangedEventArgs> StateChanged;
        event EventHandler<BufferedChangedEventArgs> BufferedChanged;
        event EventHandler<PositionChangedEventArgs> PositionChanged;
        event EventHandler<MediaItemEventArgs> MediaItemFinished;
        event EventHandler<MediaItemEventArgs> MediaItemChanged;

        Task<IMediaItem> Play(string uri);
        Task Pause();
        Task PlayPause();
        Task Stop();
        Task SeekTo(TimeSpan position);
        Task<bool> PlayNext();
        Task<bool> PlayPreviousOrSeekToStart();
    }

    class MediaManagerImplementation : IMediaManager
    {
        static readonly HttpClient http = new HttpClient();
        readonly object gate = new object();
        readonly Timer clock;
        IMediaItem item;
        TimeSpan position;
        DateTime playingSince;

        public MediaManagerImplementation()
        {
            clock = new Timer(_ => Tick(), null, Timeout.Infinite, Timeout.Infinite);
        }

        public MediaPlayerState State { get; private set; } = MediaPlayerState.Stopped;
        public TimeSpan Duration => item?.Duration ?? TimeSpan.Zero;

        public TimeSpan Position
        {
            get
            {
                lock (gate)
                {
                    // Position is worked out from the wall clock since the last start or seek,
                    // capped at Duration when Duration is known. For example, a track paused at 4
                    // s, resumed, and then played for 2.5 s gives 6.5 s. In Plugin.MediaManager
                    // the position is read from the platform player instead.
                    var now = State == MediaPlayerState.Playing ? position + (DateTime.UtcNow - playingSince) : position;
                    return Duration > TimeSpan.Zero && now > Duration ? Duration : now;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<StateChangedEventArgs> StateChanged;
        public event EventHandler<BufferedChangedEventArgs> BufferedChanged;
        public event EventHandler<PositionChangedEventArgs> PositionChanged;
        public event EventHandler<MediaItemEventArgs> MediaItemFinished;
        public event EventHandler<MediaItemEventArgs> MediaItemChanged;

        /// <summary>
        /// Unlike Plugin.MediaManager, which hands the URI to the platform player, this stub reads
        /// the whole file or HTTP response into memory and decodes nothing. It takes a length only
        /// from a WAVE header, so any other format reports a zero Duration and never raises
        /// MediaItemFinished.
        /// </summary>
        public async Task<IMediaItem> Play(string uri)
        {
            await Stop();
            SetState(MediaPlayerState.Loading);
            byte[] data = Uri.TryCreate(uri, UriKind.Absolute, out var u) && (u.Scheme == "http" || u.Scheme == "https")
                ? await http.GetByteArrayAsync(u)
                : File.ReadAllBytes(uri);
            item = new MediaItem { MediaUri = uri, Duration = WaveLength(data) };
            BufferedChanged?.Invoke(this, new BufferedChangedEventArgs(item.Duration));
            MediaItemChanged?.Invoke(this, new MediaItemEventArgs(item));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Duration)));
            Start();
            return item;
        }

        public Task Pause()
        {
            if (State == MediaPlayerState.Playing)
            {
                lock (gate)
                {
                    position += DateTime.UtcNow - playingSince;
                    clock.Change(Timeout.Infinite, Timeout.Infinite);
                }
                SetState(MediaPlayerState.Paused);
            }
            return Task.CompletedTask;
        }

        public Task PlayPause()
        {
            if (State == MediaPlayerState.Playing)
                return Pause();
            if (item != null)
                Start();
            return Task.CompletedTask;
        }

        public Task Stop()
        {
            lock (gate)
            {
                clock.Change(Timeout.Infinite, Timeout.Infinite);
                position = TimeSpan.Zero;
            }
            if (State != MediaPlayerState.Stopped)
                SetState(MediaPlayerState.Stopped);
            return Task.CompletedTask;
        }

        public Task SeekTo(TimeSpan newPosition)
        {
            lock (gate)
            {
                position = newPosition;
                playingSince = DateTime.UtcNow;
            }
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(Position));
            return Task.CompletedTask;
        }

        /// <summary>The queue holds the one item that was played, so there is no next item.</summary>
        public Task<bool> PlayNext() => Task.FromResult(false);

        /// <summary>With no previous item in the queue this seeks to the start.</summary>
        public async Task<bool> PlayPreviousOrSeekToStart()
        {
            await SeekTo(TimeSpan.Zero);
            return true;
        }

        void Start()
        {
            lock (gate)
            {
                playingSince = DateTime.UtcNow;
                clock.Change(100, 100);
            }
            SetState(MediaPlayerState.Playing);
        }

        void Tick()
        {
            var now = Position;
            PositionChanged?.Invoke(this, new PositionChangedEventArgs(now));
            if (Duration > TimeSpan.Zero && now >= Duration)
            {
                var finished = item;
                Stop();
                MediaItemFinished?.Invoke(this, new MediaItemEventArgs(finished));
            }
        }

        void SetState(MediaPlayerState state)
        {
            State = state;
            StateChanged?.Invoke(this, new StateChangedEventArgs(state));
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
        }

        /// <summary>Length of RIFF/WAVE data from its byte rate and data size; zero for anything else.</summary>
        static TimeSpan WaveLength(byte[] data)
        {
            if (data.Length < 44 || data[0] != 'R' || data[1] != 'I' || data[2] != 'F' || data[3] != 'F' || data[8] != 'W')
                return TimeSpan.Zero;
            int byteRate = BitConverter.ToInt32(data, 28);
            int pos = 12;
            while (pos + 8 <= data.Length)
            {
                int size = BitConverter.ToInt32(data, pos + 4);
                if (data[pos] == 'd' && data[pos + 1] == 'a' && data[pos + 2] == 't' && data[pos + 3] == 'a')
                    return byteRate > 0 ? TimeSpan.FromSeconds((double)size / byteRate) : TimeSpan.Zero;
                pos += 8 + size;
            }
            return TimeSpan.Zero;
        }
    }
}

namespace MediaManager.Library
{
    public interface IMediaItem
    {
        string MediaUri { get; }
        TimeSpan Duration { get; }
    }

    public class MediaItem : IMediaItem
    {
        public string MediaUri { get; set; }
        public TimeSpan Duration { get; set; }
    }
}

namespace MediaManager.Player
{
    public enum MediaPlayerState { Stopped, Loading, Buffering, Playing, Paused, Failed }
}

namespace MediaManager.Media
{
    public class MediaItemEventArgs : EventArgs
    {
        public MediaItemEventArgs(IMediaItem mediaItem) { MediaItem = mediaItem; }
        public IMediaItem MediaItem { get; }
    }
}

namespace MediaManager.Playback
{
    public class StateChangedEventArgs : EventArgs
    {
        public StateChangedEventArgs(MediaPlayerState state) { State = state; }
        public MediaPlayerState State { get; }
    }

    public class PositionChangedEventArgs : EventArgs
    {
        public PositionChangedEventArgs(TimeSpan position) { Position = position; }
        public TimeSpan Position { get; }
    }

    public class BufferedChangedEventArgs : EventArgs
    {
        public BufferedChangedEventArgs(TimeSpan buffered) { Buffered = buffered; }
        public TimeSpan Buffered { get; }
    }
}
