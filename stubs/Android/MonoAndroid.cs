// Stand-in for the Mono.Android members that the Android head calls. There is no device here:
// an activity is a plain object, the application context keeps the device's state (installed
// packages, started activities, audio routing), and views are plain objects that hold what is set;
// as on Android, only the thread that made a view hierarchy may touch its image views.
using System;
using System.Collections.Generic;
using System.Threading;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using Android.Views;

namespace Java.Lang
{
    public class Object : IDisposable
    {
        public Object() { }
        public Object(IntPtr handle, Android.Runtime.JniHandleOwnership transfer) { }
        /// <summary>
        /// Dispose does nothing in this stub, whereas the binding's Dispose releases the object's
        /// reference to its Java peer.
        /// </summary>
        public void Dispose() { }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership { DoNotTransfer = 0, TransferLocalRef = 1, TransferGlobalRef = 2 }

    public static class ResourceIdManager
    {
        /// <summary>Resource ids are compiled in, so there is nothing to update.</summary>
        public static void UpdateIdValues() { }
    }
}

namespace Android.OS
{
    public class Bundle { }
}

namespace Android.Net
{
    public class Uri
    {
        readonly string text;
        Uri(string text) { this.text = text; }
        public string Scheme => text.Contains(":") ? text.Substring(0, text.IndexOf(':')) : null;
        public static Uri Parse(string uriString) => new Uri(uriString);
        public override string ToString() => text;
    }
}

namespace Android.Media
{
    public enum Mode { Normal = 0, InCommunication = 3 }

    public class AudioManager : Java.Lang.Object
    {
        public Mode Mode { get; set; } = Mode.Normal;
        public bool SpeakerphoneOn { get; set; }
    }
}

namespace Android.Content.PM
{
    [Flags]
    public enum PackageInfoFlags { Activities = 1 }

    public enum ScreenOrientation { Unspecified = -1, Portrait = 1 }

    [Flags]
    public enum ConfigChanges { Orientation = 128, ScreenSize = 1024, UiMode = 512, ScreenLayout = 256, SmallestScreenSize = 2048 }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
    }

    /// <summary>
    /// The device's installed packages and the URI schemes each one opens. A new device has the
    /// store app (market:) and a browser (http:, https:).
    /// </summary>
    public class PackageManager : Java.Lang.Object
    {
        readonly Dictionary<string, string[]> packages = new Dictionary<string, string[]>
        {
            ["com.android.vending"] = new[] { "market" },
            ["com.android.chrome"] = new[] { "http", "https" },
        };

        public class NameNotFoundException : System.Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags)
        {
            if (!packages.ContainsKey(packageName))
                throw new NameNotFoundException(packageName);
            return new PackageInfo { PackageName = packageName };
        }

        public void InstallPackage(string packageName, params string[] schemes) => packages[packageName] = schemes;

        internal bool CanOpen(string scheme)
        {
            foreach (var schemes in packages.Values)
                if (Array.IndexOf(schemes, scheme) >= 0)
                    return true;
            return false;
        }
    }
}

namespace Android.Content
{
    [Flags]
    public enum ActivityFlags { NewTask = 0x10000000, ResetTaskIfNeeded = 0x200000 }

    public class ActivityNotFoundException : System.Exception
    {
        public ActivityNotFoundException(string message) : base(message) { }
    }

    public class Intent : Java.Lang.Object
    {
        public const string ActionView = "android.intent.action.VIEW";

        public Intent(string action, Android.Net.Uri uri)
        {
            Action = action;
            Data = uri;
        }

        public string Action { get; }
        public Android.Net.Uri Data { get; }
        public ActivityFlags Flags { get; private set; }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }
        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }
    }

    public class Context : Java.Lang.Object
    {
        public const string AudioService = "audio";

        static readonly AudioManager audioManager = new AudioManager();
        static readonly PackageManager packageManager = new PackageManager();
        static readonly List<Intent> startedActivities = new List<Intent>();

        public virtual string PackageName => "de.lanrotec.app";
        public PackageManager PackageManager => packageManager;

        /// <summary>The intents the device has started, oldest first.</summary>
        public IReadOnlyList<Intent> StartedActivities => startedActivities;

        /// <summary>
        /// Only the audio service exists in this stub and any other name gives null, whereas
        /// Android returns the system service that the name stands for.
        /// </summary>
        public Java.Lang.Object GetSystemService(string name) => name == AudioService ? audioManager : null;

        /// <summary>Starts what an installed package opens for the intent's URI scheme.</summary>
        public void StartActivity(Intent intent)
        {
            // Only the URI scheme is checked here; the action and flags are ignored, whereas
            // Android matches the intent against the filters of installed activities, action
            // included.
            if (!packageManager.CanOpen(intent.Data?.Scheme))
                throw new ActivityNotFoundException("No activity found to handle " + intent.Data);
            startedActivities.Add(intent);
        }
    }
}

namespace Android.App
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ActivityAttribute : Attribute
    {
        public string Label { get; set; }
        public string Icon { get; set; }
        public string Theme { get; set; }
        public bool MainLauncher { get; set; }
        public ConfigChanges ConfigurationChanges { get; set; }
        public ScreenOrientation ScreenOrientation { get; set; }
    }

    public class Application : Context
    {
        public static Context Context { get; } = new Application();
    }

    public class Activity : Context
    {
        public ScreenOrientation RequestedOrientation { get; set; } = ScreenOrientation.Unspecified;
        public LayoutInflater LayoutInflater => new LayoutInflater(this);

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnResume() { }
        protected virtual void OnPause() { }
    }
}

namespace Android.Graphics
{
    /// <summary>An image: the bytes it was decoded from, or the text it was drawn with.</summary>
    public class Bitmap : Java.Lang.Object
    {
        public Bitmap(byte[] bytes, string text = null) { Bytes = bytes; Text = text; }
        public byte[] Bytes { get; }
        public string Text { get; }
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object { }
}

namespace Android.Views
{
    public class ViewGroup : View
    {
        public ViewGroup(Context context) : base(context) { }
    }

    public class View : Java.Lang.Object
    {
        readonly Dictionary<int, View> children = new Dictionary<int, View>();
        Thread thread = Thread.CurrentThread;

        public View(Context context) { Context = context; }
        public Context Context { get; }

        /// <summary>The child view with the id; the same view for the same id.</summary>
        public T FindViewById<T>(int id) where T : View
        {
            // An id not seen before makes a new view of type T bound to this view's thread,
            // whereas Android gives null for an id missing from the hierarchy.
            if (!children.TryGetValue(id, out var view))
            {
                children[id] = view = (View)Activator.CreateInstance(typeof(T), Context);
                view.thread = thread;
            }
            return (T)view;
        }

        protected void CheckThread()
        {
            if (Thread.CurrentThread != thread)
                throw new InvalidOperationException("Only the original thread that created a view hierarchy can touch its views.");
        }
    }

    public class LayoutInflater : Java.Lang.Object
    {
        readonly Context context;
        public LayoutInflater(Context context) { this.context = context; }

        /// <summary>
        /// The resource and root are ignored and the result is an empty view group, whereas Android
        /// builds the layout from the resource and attaches it to a root that is not null.
        /// </summary>
        public View Inflate(int resource, ViewGroup root) => new ViewGroup(context);
    }
}

namespace Android.Widget
{
    public class ImageView : View
    {
        public ImageView(Context context) : base(context) { }
        public int ImageResource { get; private set; }
        public Bitmap ImageBitmap { get; private set; }

        public void SetImageResource(int resId) { CheckThread(); ImageResource = resId; ImageBitmap = null; }
        public void SetImageBitmap(Bitmap bitmap) { CheckThread(); ImageBitmap = bitmap; ImageResource = 0; }
    }

    public class TextView : View
    {
        public TextView(Context context) : base(context) { }
        public string Text { get; set; }
    }
}
