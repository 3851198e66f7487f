/*
 * Acts as a user on the app's pages and reads what they show. Taps go through Xamarin.Forms' own
 * raise paths such as SendClicked, NotifyRowTapped or a command's Execute, so the app's handlers
 * run as they would for a real tap. Texts and views are found by walking an element's descendants
 * through the launcher. OpenMainPage keeps the started activity in CurrentActivity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using LanroTec.Views;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace LanroTec.Tests
{
    /// <summary>
    /// What a user does and sees: taps as the platform sends them, and the texts shown.
    /// </summary>
    public static class Ui
    {
        public static Xamarin.Forms.Platform.Android.FormsAppCompatActivity CurrentActivity { get; private set; }

        /// <summary>Opens the app on a new phone and taps "FOLGE DEN SPUREN".</summary>
        public static MainPage OpenMainPage()
        {
            // Each call starts a new phone with empty data.
            CurrentActivity = TestPhone.Start();
            Tap(Find<Button>(Application.Current.MainPage, b => b.Text == "FOLGE DEN SPUREN"));
            return (MainPage)Application.Current.MainPage;
        }

        /// <summary>Taps the side menu entry with this title.</summary>
        public static void TapMenu(MainPage main, string title)
        {
            // The primary menu is searched before the secondary one, and the first menu with an
            // entry containing the title is tapped; if neither has one, an ArgumentException names
            // the title.
            foreach (var name in new[] { "PrimaryListView", "SecondaryListView" })
            {
                var menu = Find<ListView>(main.Master, l => l.StyleId == name);
                if (Rows(menu).Any(c => Texts(c).Contains(title)))
                {
                    TapRow(menu, c => Texts(c).Contains(title));
                    return;
                }
            }
            throw new ArgumentException(title);
        }

        /// <summary>
        /// The cast requires the detail to be a NavigationPage.
        /// </summary>
        public static Page Shown(MainPage mainPage) => ((NavigationPage)mainPage.Detail).CurrentPage;

        public static T WaitForShown<T>(MainPage mainPage) where T : Page
        {
            TestPhone.WaitUntil(() => Shown(mainPage) is T);
            return (T)Shown(mainPage);
        }

        /// <summary>
        /// First throws when nothing matches; a null match takes the first element of the type.
        /// </summary>
        public static T Find<T>(Element root, Func<T, bool> match = null) where T : Element =>
            TestPhone.Descendants(root).OfType<T>().First(e => match == null || match(e));

        /// <summary>
        /// Null and empty labels are dropped, so positions in the tests' expected arrays count only
        /// labels with text.
        /// </summary>
        public static IEnumerable<string> Texts(Element root) =>
            TestPhone.Descendants(root).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t));

        /// <summary>The rows of a list, each made from its template as the platform makes it.</summary>
        public static List<Cell> Rows(ListView listView)
        {
            // TemplatedItems creates each cell from the item template; the internal interface
            // exposes it.
            var items = ((ITemplatedItemsView<Cell>)listView).TemplatedItems;
            return Enumerable.Range(0, items.Count).Select(i => items[i]).ToList();
        }

        public static void TapRow(ListView listView, int index) => listView.NotifyRowTapped(index, Rows(listView)[index]);

        public static void TapRow(ListView listView, Func<Cell, bool> match)
        {
            var rows = Rows(listView);
            // No matching row gives index -1, which makes the indexer throw.
            TapRow(listView, rows.FindIndex(c => match(c)));
        }

        public static void Tap(View view)
        {
            switch (view)
            {
                case Button button:
                    button.SendClicked();
                    break;
                case ImageButton imageButton:
                    // The image button's command is executed directly; its Clicked handlers are
                    // not raised.
                    imageButton.Command.Execute(imageButton.CommandParameter);
                    break;
                default:
                    // The first tap recognizer is used: its command if set, otherwise its Tapped
                    // event.
                    var tap = view.GestureRecognizers.OfType<TapGestureRecognizer>().First();
                    if (tap.Command != null)
                        tap.Command.Execute(tap.CommandParameter);
                    else
                        tap.SendTapped(view);
                    break;
            }
        }

        /// <summary>Taps the first view of a row that reacts to a tap.</summary>
        public static void TapInRow(Cell cell) =>
            Tap(TestPhone.Descendants(cell).OfType<View>().First(v => v.GestureRecognizers.Any()));

        public static void Execute(ICommand command, object parameter = null) => command.Execute(parameter);
    }
}
