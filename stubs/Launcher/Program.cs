// Starts the content server stand-in and the app through its MainActivity, waits until the intro
// page's loading overlay is gone and prints the page shown: its title, labels and buttons.
using System;
using System.Linq;
using System.Threading;
using AndroidLauncher;
using ImpulsServer;
using LanroTec.Views.ContentViews;
using Xamarin.Forms;

int port = args.Length > 0 ? int.Parse(args[0]) : Launcher.FreePort();
using var server = new ContentServer(ContentServer.DefaultDataFolder, port);
server.Start();
Environment.SetEnvironmentVariable("IMPULS_BASE_URL", server.BaseUrl);
Console.WriteLine("Content server: " + server.BaseUrl);

Launcher.Launch();
var page = Application.Current.MainPage;
var deadline = DateTime.UtcNow.AddSeconds(60);
while (Launcher.Descendants(page).OfType<LoadingView>().Any() && DateTime.UtcNow < deadline)
    Thread.Sleep(100);

Console.WriteLine("Page shown: " + page.GetType().Name + " \"" + page.Title + "\"");
foreach (var element in Launcher.Descendants(page))
{
    if (element is Label label && !string.IsNullOrEmpty(label.Text))
        Console.WriteLine("  Label:  " + label.Text);
    else if (element is Button button)
        Console.WriteLine("  Button: " + button.Text);
}
