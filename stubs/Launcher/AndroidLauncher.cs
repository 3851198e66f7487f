// Stand-in for what Android does when the user opens the app: it creates the MainLauncher
// activity of the Android head and runs its lifecycle (OnCreate, OnStart, OnResume), and later
// pauses and resumes it when the user leaves and comes back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using Android.App;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace AndroidLauncher
{
    public static class Launcher
    {
        public static FormsAppCompatActivity Launch() => Show(Create());

        /// <summary>Creates the MainLauncher activity: OnCreate.</summary>
        public static FormsAppCompatActivity Create()
        {
            var activityType = typeof(LanroTec.Droid.MainActivity).Assembly.GetTypes()
                .Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true);
            var activity = (FormsAppCompatActivity)Activator.CreateInstance(activityType);
            Call(activity, "OnCreate", new object[] { null });
            return activity;
        }

        /// <summary>Brings the activity to the screen: OnStart, OnResume.</summary>
        public static FormsAppCompatActivity Show(FormsAppCompatActivity activity)
        {
            Call(activity, "OnStart");
            Call(activity, "OnResume");
            return activity;
        }

        /// <summary>The user leaves the app.</summary>
        public static void Pause(Activity activity) => Call(activity, "OnPause");

        /// <summary>The user comes back to the app.</summary>
        public static void Resume(Activity activity) => Call(activity, "OnResume");

        /// <summary>The element's children, grandchildren and so on, as the page holds them.</summary>
        public static IEnumerable<Element> Descendants(Element element) =>
            ((IElementController)element).LogicalChildren.SelectMany(child => new[] { child }.Concat(Descendants(child)));

        /// <summary>A port of 127.0.0.1 that no one listens on.</summary>
        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        static void Call(Activity activity, string method, object[] args = null) =>
            activity.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(activity, args);
    }
}
