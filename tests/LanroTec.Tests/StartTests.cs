using System.Linq;
using LanroTec.Services;
using LanroTec.Views;
using Xamarin.Forms;
using Xunit;

namespace LanroTec.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartLoadsTheContentAndShowsTheIntro()
        {
            TestPhone.Start();

            var intro = Assert.IsType<IntroPage>(Application.Current.MainPage);
            Assert.True(DependencyService.Get<ImpulsDataBase>().IsDBInitialized());
            Assert.Contains("FOLGE DEN SPUREN", TestPhone.Descendants(intro).OfType<Button>().Select(b => b.Text));
        }
    }
}
