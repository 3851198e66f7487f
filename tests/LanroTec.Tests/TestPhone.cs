using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using AndroidLauncher;
using ImpulsServer;
using LanroTec.Services;
using LanroTec.Views.ContentViews;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LanroTec.Tests
{
    /// <summary>
    /// The phone the tests use: one content server stand-in per test run on its own port, serving
    /// a copy of the sample data in this run's own folder, and the app started as Android starts it.
    /// </summary>
    public static class TestPhone
    {
        static readonly string runFolder = Directory.CreateTempSubdirectory("lanrotec-tests-").FullName;
        static int phones;

        public static readonly string ServerData = Path.Combine(runFolder, "server");
        public static readonly ContentServer Server;

        static TestPhone()
        {
            CopyFolder(ContentServer.DefaultDataFolder, ServerData);
            Server = new ContentServer(ServerData, Launcher.FreePort());
            Server.Start();
            Environment.SetEnvironmentVariable("IMPULS_BASE_URL", Server.BaseUrl);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(runFolder, "app"));
        }

        /// <summary>
        /// Opens the app and waits until the intro page's loading overlay is gone. A new phone
        /// has an empty data folder: the app's database and media cache start empty.
        /// </summary>
        public static FormsAppCompatActivity Start(bool newPhone = true)
        {
            if (newPhone)
                NewDataFolder();
            var activity = Launcher.Launch();
            WaitUntil(() => !Descendants(Application.Current.MainPage).OfType<LoadingView>().Any());
            return activity;
        }

        public static void NewDataFolder()
        {
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(runFolder, "phone" + ++phones));
            // The services are the app's singletons: they are made anew on the new data folder.
            Xamarin.Forms.Forms.Init(Android.App.Application.Context, null);
            DependencyService.RegisterSingleton(new ImpulsDataBase());
            DependencyService.RegisterSingleton(new ImpulsRestClient());
            DependencyService.RegisterSingleton(new CachingMediaService());
            DependencyService.RegisterSingleton(new ObjectSynchronizationService());
        }

        /// <summary>Replaces a text in a file of the server's data until the result is disposed.</summary>
        public static IDisposable ChangeServerFile(string name, string oldText, string newText)
        {
            var file = Path.Combine(ServerData, name);
            var original = File.ReadAllText(file);
            File.WriteAllText(file, original.Replace(oldText, newText));
            return new Restore(() => File.WriteAllText(file, original));
        }

        sealed class Restore : IDisposable
        {
            readonly Action restore;
            public Restore(Action restore) { this.restore = restore; }
            public void Dispose() => restore();
        }

        public static void WaitUntil(Func<bool> condition, int seconds = 10)
        {
            var deadline = DateTime.UtcNow.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.UtcNow > deadline)
                    throw new TimeoutException("The condition was not met in time.");
                Thread.Sleep(20);
            }
        }

        public static IEnumerable<Element> Descendants(Element element) => Launcher.Descendants(element);

        static void CopyFolder(string from, string to)
        {
            foreach (var file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(to, Path.GetRelativePath(from, file));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
        }
    }
}
