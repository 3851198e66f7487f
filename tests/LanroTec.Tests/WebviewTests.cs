/*
 * Opens a menu page that shows server HTML and returns the HTML given to its web view. One test
 * expects the Info text and the font rule to be present. The other removes the Impressum entry
 * from the server's webviews.json, expects the could-not-load message, and writes the original
 * file back in finally.
 */
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using LanroTec.Views;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class WebviewTests
    {
        static string OpenWebview(string menuItem)
        {
            var main = Ui.OpenMainPage();
            Ui.TapMenu(main, menuItem);
            var page = Ui.WaitForShown<Webview>(main);
            // The cast requires the web view's source to be HTML text rather than a URL.
            return ((HtmlWebViewSource)Ui.Find<WebView>(page).Source).Html;
        }

        [Fact]
        public void InfoShowsItsHtmlWithThePlatformStyle()
        {
            var html = OpenWebview("Info");

            Assert.Contains("Auf den Spuren der Romantik durch das Rhein-Main-Gebiet.", html);
            Assert.Contains("src: url('fonts/OpenSansRegular.ttf');", html);
        }

        [Fact]
        public void MissingContentShowsThatItCouldNotBeLoaded()
        {
            var file = Path.Combine(TestPhone.ServerData, "webviews.json");
            var original = File.ReadAllText(file);
            var webviews = JsonNode.Parse(original).AsArray();
            // Single throws unless exactly one entry has this Id.
            webviews.Remove(webviews.Single(w => (string)w["Id"] == "Impressum"));
            File.WriteAllText(file, webviews.ToJsonString());
            try
            {
                Assert.Contains("Die Daten konnten nicht geladen werden", OpenWebview("Impressum"));
            }
            finally
            {
                // Restored even when the assertion fails, so later tests read the full file.
                File.WriteAllText(file, original);
            }
        }
    }
}
