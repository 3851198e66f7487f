// Stand-in for MediaManager.Forms.VideoView: the view that the platform player draws video into.
using Xamarin.Forms;

namespace MediaManager.Forms
{
    public enum VideoAspectMode { None, AspectFit, AspectFill }

    /// <summary>
    /// Nothing draws video into this view here, whereas in MediaManager.Forms a platform renderer
    /// shows the player's video.
    /// </summary>
    public class VideoView : View
    {
        public static readonly BindableProperty ShowControlsProperty =
            BindableProperty.Create(nameof(ShowControls), typeof(bool), typeof(VideoView), true);
        public static readonly BindableProperty SourceProperty =
            BindableProperty.Create(nameof(Source), typeof(object), typeof(VideoView));
        public static readonly BindableProperty VideoAspectProperty =
            BindableProperty.Create(nameof(VideoAspect), typeof(VideoAspectMode), typeof(VideoView), VideoAspectMode.AspectFit);

        public bool ShowControls { get => (bool)GetValue(ShowControlsProperty); set => SetValue(ShowControlsProperty, value); }
        public object Source { get => GetValue(SourceProperty); set => SetValue(SourceProperty, value); }
        public VideoAspectMode VideoAspect { get => (VideoAspectMode)GetValue(VideoAspectProperty); set => SetValue(VideoAspectProperty, value); }
    }
}
