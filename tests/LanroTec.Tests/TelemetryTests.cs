/*
 * Captures console output to check the telemetry lines that the app writes. It opens an object
 * detail and expects the start and detail-event lines. It then points the server address variable
 * at an invalid value, starts again, and waits for the error line. The finally block restores the
 * address and the console even when an assertion fails.
 */
using System;
using System.IO;
using AndroidLauncher;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class TelemetryTests
    {
        [Fact]
        public void StartDetailViewsAndAtoZErrorsAreReported()
        {
            var console = Console.Out;
            var output = new StringWriter();
            // Synchronized because the app can write from other threads while the test reads the
            // text.
            Console.SetOut(TextWriter.Synchronized(output));
            try
            {
                ObjectDetailTests.OpenDetail("Goethe-Haus", out _);
                Assert.Contains("AppCenter: started Analytics, Crashes", output.ToString());
                Assert.Contains("AppCenter event: DetailPage_Loaded DetailPage_Item=Goethe-Haus", output.ToString());

                // A broken server address makes the A-Z list fail to build its thumbnails.
                Environment.SetEnvironmentVariable("IMPULS_BASE_URL", "no address");
                // Same data folder, started after the variable changed, so this start uses the
                // broken address.
                TestPhone.Start(newPhone: false);
                Ui.Tap(Ui.Find<Button>(Application.Current.MainPage, b => b.Text == "FOLGE DEN SPUREN"));
                // The error is reported asynchronously, so it is polled for rather than asserted.
                TestPhone.WaitUntil(() => output.ToString().Contains("AppCenter error: System.UriFormatException"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("IMPULS_BASE_URL", TestPhone.Server.BaseUrl);
                Console.SetOut(console);
            }
        }
    }
}
