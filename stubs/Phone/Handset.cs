// Stand-in for the phone: starts the app's App on the platform stand-in (Platform.cs), puts each
// page on screen as a platform does, answers the app's alerts, carries out a person's typing and
// taps, and shows the screen as text. Program.cs drives it from standard input; the tests drive it
// the same way.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using ixvitor;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using ZXing.Net.Mobile.Forms;

namespace Phone
{
    public sealed class Handset : IDisposable
    {
        readonly MainThread main;
        readonly List<string> alerts = new List<string>();
        List<Page> shown = new List<Page>();
        volatile bool stopped;

        /// <param name="quit">What ending the app does (Application.Quit).</param>
        public Handset(Action quit)
        {
            main = new MainThread(ShowPages, e => Console.Error.WriteLine("CRASH " + e));
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create);
            Xamarin.Forms.Device.PlatformServices = new PlatformServices(main, quit, () => stopped);
            Xamarin.Forms.Device.Info = new PhoneDeviceInfo();
            DependencyService.RegisterSingleton<ISystemResourcesProvider>(new SystemResources());
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
            {
                lock (alerts)
                    alerts.Add(alert.Title + " | " + alert.Message);
                alert.SetResult(true);
            });
            main.Send(_ => new App(), null);
            WaitIdle();
        }

        /// <summary>The alerts shown since the last call, as "title | message".</summary>
        public List<string> TakeAlerts()
        {
            lock (alerts)
            {
                var shown = alerts.ToList();
                alerts.Clear();
                return shown;
            }
        }

        /// <summary>
        /// Carries out "type NAME TEXT", "tap NAME", "pick NAME N" or "item NAME N" and waits until
        /// the app is idle; returns what went wrong, or null.
        /// </summary>
        public string Command(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3);
            string verb = words[0];
            if (!new[] { "type", "tap", "pick", "item" }.Contains(verb) || words.Length < 2)
                return "unknown command: " + line.Trim();
            string argument = words.Length > 2 ? words[2] : "";
            string error = null;
            main.Send(_ =>
            {
                var target = Find(words[1]);
                error = target == null ? "nothing named " + words[1] + " on screen" : Act(verb, target, argument);
            }, null);
            WaitIdle();
            return error;
        }

        static string Act(string verb, Element target, string argument)
        {
            switch (verb)
            {
                case "type" when target is InputView input:
                    input.Text = argument;
                    return null;
                case "tap" when target is Button button:
                    if (!button.IsEnabled)
                        return "the button is disabled";
                    button.SendClicked();
                    return null;
                case "tap" when target is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().Any():
                    view.GestureRecognizers.OfType<TapGestureRecognizer>().First().SendTapped(view);
                    return null;
                case "pick" when target is Picker picker:
                    if (!int.TryParse(argument, out int choice) || choice < 0 || choice >= picker.Items.Count)
                        return "no item " + argument + " in the picker";
                    picker.SelectedIndex = choice;
                    return null;
                case "item" when target is ListView list:
                    if (!int.TryParse(argument, out int row) || row < 0 || row >= Rows(list).Count)
                        return "no row " + argument + " in the list";
                    list.NotifyRowTapped(row, null);
                    return null;
                default:
                    return "cannot " + verb + " a " + target.GetType().Name;
            }
        }

        /// <summary>Waits until the app has been idle a moment; false if it was still busy at the limit.</summary>
        public bool WaitIdle(int limitSeconds = 30)
        {
            var deadline = DateTime.UtcNow.AddSeconds(limitSeconds);
            var quietSince = DateTime.UtcNow;
            while (DateTime.UtcNow < deadline)
            {
                if (main.Busy)
                    quietSince = DateTime.UtcNow;
                else if (DateTime.UtcNow - quietSince > TimeSpan.FromMilliseconds(100))
                    return true;
                Thread.Sleep(10);
            }
            return false;
        }

        /// <summary>The pages on screen, outermost first, and what each shows.</summary>
        public string Screen()
        {
            var text = new StringBuilder();
            main.Send(_ =>
            {
                var names = Names();
                foreach (var page in OnScreen())
                {
                    text.AppendLine("== " + page.GetType().Name);
                    if (page is ContentPage content)
                        Describe(content.Content, names, text);
                }
            }, null);
            return text.ToString();
        }

        static void Describe(Element element, Dictionary<Element, string> names, StringBuilder text)
        {
            if (element == null || element is VisualElement visual && !visual.IsVisible)
                return;
            names.TryGetValue(element, out string name);
            switch (element)
            {
                case Label label:
                    if (!string.IsNullOrWhiteSpace(label.Text))
                        text.AppendLine("  " + label.Text.Trim());
                    return;
                case InputView input:
                    text.AppendLine("  " + (name ?? input.Placeholder) + " = " + input.Text);
                    return;
                case Button button:
                    text.AppendLine("  " + (name == null ? "" : name + " ") + "[" + button.Text?.Trim() + "]" + (button.IsEnabled ? "" : " (disabled)"));
                    return;
                case Picker picker:
                    text.AppendLine("  " + name + ": " + string.Join(" | ", picker.Items.Select((item, i) => i == picker.SelectedIndex ? "[" + item + "]" : item)));
                    return;
                case ListView list:
                    text.AppendLine("  " + name + ":");
                    var rows = Rows(list);
                    for (int i = 0; i < rows.Count; i++)
                        text.AppendLine("    " + i + ": " + string.Join(" | ", RowTexts(list, rows[i])));
                    return;
                case ZXingBarcodeImageView barcode:
                    text.AppendLine("  " + name + ": barcode " + barcode.BarcodeValue);
                    return;
            }
            foreach (var child in ((IElementController)element).LogicalChildren)
                Describe(child, names, text);
        }

        static List<object> Rows(ListView list) => (list.ItemsSource ?? new object[0]).Cast<object>().ToList();

        /// <summary>The label texts of one row, from the list's ItemTemplate with the item bound.</summary>
        static IEnumerable<string> RowTexts(ListView list, object item)
        {
            var cell = (ViewCell)list.ItemTemplate.CreateContent();
            cell.BindingContext = item;
            return Descendants(cell.View).OfType<Label>().Where(label => !string.IsNullOrWhiteSpace(label.Text)).Select(label => label.Text.Trim());
        }

        static IEnumerable<Element> Descendants(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));
        }

        /// <summary>Application.MainPage, and for a flyout page its flyout and detail, down to the page shown.</summary>
        IEnumerable<Page> OnScreen()
        {
            var pages = new List<Page>();
            void Add(Page page)
            {
                if (page == null)
                    return;
                pages.Add(page);
                if (page is FlyoutPage flyout)
                {
                    Add(flyout.Flyout);
                    Add(flyout.Detail);
                }
                else if (page is NavigationPage navigation)
                    Add(navigation.CurrentPage);
            }
            Add(Application.Current?.MainPage);
            return pages;
        }

        /// <summary>
        /// A page taken off screen disappears, and a page put on screen is enabled and appears, as a
        /// platform does after each piece of work.
        /// </summary>
        void ShowPages()
        {
            var now = OnScreen().ToList();
            foreach (var page in shown.Except(now))
                page.SendDisappearing();
            foreach (var page in now)
            {
                page.IsPlatformEnabled = true;
                page.SendAppearing();
            }
            shown = now;
        }

        /// <summary>
        /// A field of the page shown (looked at first) or of the flyout page; a button that has no
        /// field is found by its text, as a person reads it.
        /// </summary>
        Element Find(string name)
        {
            foreach (var page in OnScreen().Reverse())
            {
                var field = page.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (field?.GetValue(page) is Element element)
                    return element;
            }
            return OnScreen().OfType<ContentPage>().SelectMany(page => Descendants(page.Content))
                .OfType<Button>().FirstOrDefault(button => button.IsVisible && button.Text?.Trim() == name);
        }

        Dictionary<Element, string> Names()
        {
            var names = new Dictionary<Element, string>();
            foreach (var page in OnScreen())
                foreach (var field in page.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                    if (field.GetValue(page) is Element element)
                        names[element] = field.Name;
            return names;
        }

        public void Dispose()
        {
            stopped = true;
            MessagingCenter.Unsubscribe<Page, AlertArguments>(this, Page.AlertSignalName);
            main.Stop();
        }
    }
}
