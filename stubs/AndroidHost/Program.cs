// Stand-in for the phone that runs the app (launcher, screen, touch): it reads the app's
// AndroidManifest.xml, starts the launcher activity through the Android stand-in (or, with
// --open FILE.gdc, hands the file to the activity that declares the VIEW filter), shows the
// current page as text and takes typed touches on stdin:
//   tap N, type N TEXT, back, menu, wait SECONDS, show, quit.
// `type` on an entry focuses it, sets the text and completes it; on a slider it sets the value and
// ends the drag. What each shown canvas drew is saved as a PNG in the data folder's screen/.
// Addresses handed to other apps, intents for other apps and composed mails are printed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Acr.UserDialogs;
using Android.App;
using Android.Content;
using Android.OS;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using AView = Android.Views.View;
using AViewGroup = Android.Views.ViewGroup;
using Application = Xamarin.Forms.Application;

namespace AndroidHost
{
    public static class Program
    {
        private static readonly XNamespace android = "http://schemas.android.com/apk/res/android";
        private static readonly HashSet<string> mails = new HashSet<string>();
        private static string outbox;
        private static string screen;
        private static int canvases;

        public static int Main(string[] args)
        {
            string broadcast = null;
            string open = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                switch (args[i])
                {
                    case "--broadcast": broadcast = args[i + 1]; break;
                    case "--open": open = Path.GetFullPath(args[i + 1]); break;
                }
            }
            string data = System.Environment.GetEnvironmentVariable("SMARTKEYPAD_DATA");
            data = string.IsNullOrEmpty(data) ? Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), ".local", "share", "SmartKeyPad") : data;
            outbox = Path.Combine(data, "outbox");
            screen = Path.Combine(data, "screen");
            ReportMails(false);
            Xamarin.Essentials.Launcher.Opened += uri => Console.WriteLine("[opened by another app] " + uri);
            ActivityThread.OtherAppStarted += intent => Console.WriteLine("[another app started] " + intent.Action + " " + intent.Data);

            XDocument manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "AndroidManifest.xml"));
            Context context = Android.App.Application.Context;
            Intent start;
            if (open == null)
            {
                start = new Intent(context, ActivityDeclaring("category", "android.intent.category.LAUNCHER", manifest));
            }
            else
            {
                start = new Intent(context, ActivityDeclaring("action", Intent.ActionView, manifest)) { Action = Intent.ActionView };
                start.SetData(Android.Net.Uri.Parse(new Uri(open).AbsoluteUri));
            }
            context.StartActivity(start);
            DateTime end = DateTime.Now.AddSeconds(30);
            while (!OnMain(() => Application.Current?.MainPage != null) && DateTime.Now < end)
            {
                Thread.Sleep(100);
            }
            if (broadcast != null)
            {
                OnMain(() => SmartKeyPad.Common.AppPreferencesData.DiscoveryBroadcastAddress = broadcast);
            }
            Settle();
            Show();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                {
                    continue;
                }
                Console.WriteLine("> " + line.Trim());
                try
                {
                    switch (words[0])
                    {
                        case "quit":
                            return 0;
                        case "show":
                            break;
                        case "wait":
                            Thread.Sleep(TimeSpan.FromSeconds(double.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture)));
                            break;
                        case "back":
                            OnMain(() => ActivityThread.CurrentActivity?.OnBackPressed());
                            break;
                        case "menu":
                            OnMain(() =>
                            {
                                if (SmartKeyPad.App.BurgerMenuMasterPage == null)
                                {
                                    Console.WriteLine("no menu yet");
                                    return;
                                }
                                SmartKeyPad.App.BurgerMenuMasterPage.IsPresented = true;
                            });
                            break;
                        case "tap":
                            Console.Write(OnMain(() => Tap(int.Parse(words[1]))));
                            break;
                        case "type":
                            Console.Write(OnMain(() => Type(int.Parse(words[1]), words.Length > 2 ? words[2] : string.Empty)));
                            break;
                        default:
                            Console.WriteLine("commands: tap N, type N TEXT, back, menu, wait SECONDS, show, quit");
                            continue;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("error: " + e.Message);
                }
                Settle();
                Show();
            }
            return 0;
        }

        /// <summary>
        /// The activity class whose intent filter holds the action or category.
        /// </summary>
        private static System.Type ActivityDeclaring(string element, string name, XDocument manifest)
        {
            string typeName = manifest.Descendants("activity")
                .First(activity => activity.Descendants(element).Any(e => (string)e.Attribute(android + "name") == name))
                .Attribute(android + "name").Value;
            for (string assembly = typeName; assembly.Contains('.'); assembly = assembly.Substring(0, assembly.LastIndexOf('.')))
            {
                try
                {
                    return Assembly.Load(assembly).GetType(typeName, true);
                }
                catch (FileNotFoundException)
                {
                }
            }
            throw new TypeLoadException(typeName);
        }

        /// <summary>
        /// Runs the work on the main thread and waits for its result.
        /// </summary>
        private static T OnMain<T>(Func<T> work)
        {
            var done = new TaskCompletionSource<T>();
            new Handler(Looper.MainLooper).Post(() =>
            {
                try
                {
                    done.SetResult(work());
                }
                catch (Exception e)
                {
                    done.SetException(e);
                }
            });
            return done.Task.GetAwaiter().GetResult();
        }

        private static void OnMain(Action work)
        {
            OnMain(() =>
            {
                work();
                return true;
            });
        }

        /// <summary>
        /// Gives the app a moment to finish what the last touch started.
        /// </summary>
        private static void Settle()
        {
            Thread.Sleep(500);
            OnMain(() => true);
        }

        private static void Show()
        {
            ReportMails(true);
            Console.Write(OnMain(() =>
            {
                if (ActivityThread.CurrentActivity == null)
                {
                    return "(the app has no activity on the screen)" + System.Environment.NewLine;
                }
                Page page = CurrentPage();
                var text = new System.Text.StringBuilder();
                text.AppendLine("== " + (page?.Title ?? page?.GetType().Name) + " ==");
                List<(string Text, Func<string> Tap, Action<string> Type)> items = Screen();
                for (int i = 0; i < items.Count; i++)
                {
                    text.AppendLine(string.Format("{0,3}. {1}", i + 1, items[i].Text));
                }
                foreach (ShownDialog dialog in UserDialogs.Shown)
                {
                    text.AppendLine("-- dialog: " + string.Join(" / ", new[] { dialog.Title, dialog.Message }.Where(t => !string.IsNullOrEmpty(t))).Replace("\n", " / "));
                    for (int i = 0; i < dialog.Buttons.Count; i++)
                    {
                        text.AppendLine(string.Format("{0,5}. [{1}]", i + 1, dialog.Buttons[i]));
                    }
                }
                return text.ToString();
            }));
        }

        private static void ReportMails(bool print)
        {
            if (!Directory.Exists(outbox))
            {
                return;
            }
            foreach (string mail in Directory.GetFiles(outbox, "*.txt").OrderBy(f => f).Where(mails.Add))
            {
                if (print)
                {
                    Console.WriteLine("[mail composed] " + mail + System.Environment.NewLine + File.ReadAllText(mail));
                }
            }
        }

        /// <summary>
        /// The page the user looks at: the top modal page or the main page, down through the
        /// navigation pages and the burger menu (its master while it is open, else its detail).
        /// </summary>
        private static Page CurrentPage()
        {
            Page page = Application.Current?.MainPage;
            page = page?.Navigation.ModalStack.LastOrDefault() ?? page;
            while (true)
            {
                if (page is FlyoutPage flyout)
                {
                    page = flyout.IsPresented ? flyout.Flyout : flyout.Detail;
                }
                else if (page is IPageContainer<Page> container && container.CurrentPage != null)
                {
                    page = container.CurrentPage;
                }
                else
                {
                    return page;
                }
            }
        }

        private static string Tap(int number)
        {
            ShownDialog dialog = UserDialogs.Shown.LastOrDefault();
            if (dialog != null)
            {
                if (dialog.Buttons.Count == 0)
                {
                    return "busy: " + dialog.Title + System.Environment.NewLine;
                }
                dialog.Answer(number - 1);
                return string.Empty;
            }
            Func<string> tap = Screen()[number - 1].Tap;
            return tap == null ? "nothing to tap there" + System.Environment.NewLine : tap();
        }

        private static string Type(int number, string text)
        {
            Action<string> type = Screen()[number - 1].Type;
            if (type == null)
            {
                return "not an entry or slider" + System.Environment.NewLine;
            }
            type(text);
            return string.Empty;
        }

        /// <summary>
        /// The visible things of the current page in screen order.
        /// </summary>
        private static List<(string Text, Func<string> Tap, Action<string> Type)> Screen()
        {
            var items = new List<(string, Func<string>, Action<string>)>();
            canvases = 0;
            Walk(CurrentPage(), items, false);
            return items;
        }

        private static void Walk(Element element, List<(string Text, Func<string> Tap, Action<string> Type)> items, bool inTappable)
        {
            var visual = element as VisualElement;
            if (visual != null && !visual.IsVisible)
            {
                return;
            }
            string disabled = visual != null && !visual.IsEnabled ? " (disabled)" : string.Empty;
            Func<string> Enabled(Action action) => () =>
            {
                if (disabled.Length == 0)
                {
                    action();
                    return string.Empty;
                }
                return "disabled" + System.Environment.NewLine;
            };
            TapGestureRecognizer gesture = (element as View)?.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault();
            if (gesture != null)
            {
                items.Add(("tappable: " + string.Join(" | ", Texts(element)) + disabled, Enabled(() => gesture.SendTapped((View)element)), null));
                inTappable = true;
            }
            else
            {
                switch (element)
                {
                    case Label label when !inTappable:
                        if (Texts(label).Any())
                        {
                            items.Add(("label: " + Texts(label).First(), null, null));
                        }
                        break;
                    case Button button:
                        items.Add(("button [" + (string.IsNullOrEmpty(button.Text) ? button.ImageSource?.ToString() : button.Text) + "]" + disabled, Enabled(() => Press(button)), null));
                        break;
                    case Entry entry:
                        items.Add(("entry [" + entry.Text + "] " + entry.Placeholder + disabled, null, text =>
                        {
                            // A finger on the box focuses it before the keyboard types.
                            ((IElementController)entry).SetValueFromRenderer(VisualElement.IsFocusedPropertyKey, true);
                            // A phone keyboard changes Text once per key, raising TextChanged each
                            // time; here the whole text arrives in one change.
                            entry.Text = text;
                            entry.SendCompleted();
                        }));
                        break;
                    case Slider slider:
                        items.Add(("slider [" + slider.Value + "] " + slider.Minimum + " ... " + slider.Maximum + disabled, null, disabled.Length > 0 ? null : text =>
                        {
                            // A finger drag raises DragStarted before the value moves; here only
                            // the value change and DragCompleted happen.
                            slider.Value = double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
                            ((ISliderController)slider).SendDragCompleted();
                        }));
                        break;
                    case SKCanvasView canvas when !inTappable:
                        items.Add(("drawing: " + Texts(canvas).First(), null, null));
                        break;
                    case Switch toggle:
                        items.Add(("switch [" + (toggle.IsToggled ? "on" : "off") + "]" + disabled, Enabled(() => toggle.IsToggled = !toggle.IsToggled), null));
                        break;
                    case CheckBox box:
                        items.Add(("check box [" + (box.IsChecked ? "x" : " ") + "]" + disabled, Enabled(() => box.IsChecked = !box.IsChecked), null));
                        break;
                    case ListView list:
                        if (!WalkNativeList(list, items, disabled))
                        {
                            WalkList(list, items);
                        }
                        return;
                    case CarouselView carousel:
                        // The screen shows the item at the carousel's position.
                        if (carousel.ItemsSource is System.Collections.IList shown && carousel.Position < shown.Count && shown[carousel.Position] is Element item)
                        {
                            Walk(item, items, inTappable);
                        }
                        return;
                }
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
            {
                Walk(child, items, inTappable);
            }
        }

        /// <summary>
        /// A finger's tap on a button: down and up on the view its renderer draws, if it has one.
        /// </summary>
        private static void Press(Button button)
        {
            AView native = (Platform.GetRenderer(button)?.View as AViewGroup)?.GetChildAt(0);
            if (native == null)
            {
                // Only Clicked is raised (and the command run), so Pressed and Released handlers
                // do not run, unlike a finger on a button in Xamarin.Forms.
                button.SendClicked();
                return;
            }
            native.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Down, 0, 0, Android.Views.MetaKeyStates.None));
            native.DispatchTouchEvent(Android.Views.MotionEvent.Obtain(0, 0, Android.Views.MotionEventActions.Up, 0, 0, Android.Views.MetaKeyStates.None));
        }

        /// <summary>
        /// The rows of a list its renderer draws as a native list: the texts of the views its
        /// adapter makes; a tap on a row is the native list's item click.
        /// </summary>
        private static bool WalkNativeList(ListView list, List<(string Text, Func<string> Tap, Action<string> Type)> items, string disabled)
        {
            var native = (Platform.GetRenderer(list)?.View as AViewGroup)?.GetChildAt(0) as Android.Widget.ListView;
            if (native?.Adapter == null)
            {
                return false;
            }
            for (int i = 0; i < native.Adapter.Count; i++)
            {
                int position = i;
                AView row = native.Adapter.GetView(position, null, native);
                items.Add(("item: " + string.Join(" | ", NativeTexts(row)) + disabled, () =>
                {
                    if (disabled.Length > 0)
                    {
                        return "disabled" + System.Environment.NewLine;
                    }
                    native.PerformItemClick(row, position, native.Adapter.GetItemId(position));
                    return string.Empty;
                }, null));
            }
            return true;
        }

        private static IEnumerable<string> NativeTexts(AView view)
        {
            if (view.Visibility != Android.Views.ViewStates.Visible)
            {
                return Enumerable.Empty<string>();
            }
            if (view is Android.Widget.TextView text)
            {
                return string.IsNullOrWhiteSpace(text.Text) ? Enumerable.Empty<string>() : new[] { text.Text.Trim() };
            }
            var group = view as AViewGroup;
            return Enumerable.Range(0, group?.ChildCount ?? 0).SelectMany(i => NativeTexts(group.GetChildAt(i)));
        }

        /// <summary>
        /// The rows of a list (with the group headers); a tap on a row is a finger's tap: the list
        /// selects the row and raises ItemSelected and ItemTapped.
        /// </summary>
        private static void WalkList(ListView list, List<(string Text, Func<string> Tap, Action<string> Type)> items)
        {
            var templated = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            int groups = list.IsGroupingEnabled ? templated.Count : 1;
            for (int g = 0; g < groups; g++)
            {
                var rows = list.IsGroupingEnabled ? templated.GetGroup(g) : templated;
                if (list.IsGroupingEnabled)
                {
                    items.Add(("group: " + string.Join(" | ", CellTexts(rows.HeaderContent)), null, null));
                    if (rows.HeaderContent is ViewCell header && header.View != null)
                    {
                        Walk(header.View, items, false);
                    }
                }
                for (int i = 0; i < rows.Count; i++)
                {
                    Cell cell = rows[i];
                    int group = g;
                    int row = i;
                    items.Add(("item: " + string.Join(" | ", CellTexts(cell)), () =>
                    {
                        list.NotifyRowTapped(group, row, cell);
                        return string.Empty;
                    }, null));
                    if (cell is ViewCell viewCell && viewCell.View != null)
                    {
                        Walk(viewCell.View, items, true);
                    }
                }
            }
        }

        private static IEnumerable<string> CellTexts(Cell cell)
        {
            switch (cell)
            {
                case TextCell textCell:
                    return new[] { textCell.Text, textCell.Detail }.Where(t => !string.IsNullOrEmpty(t));
                case ViewCell viewCell when viewCell.View != null:
                    return Texts(viewCell.View);
                default:
                    return Enumerable.Empty<string>();
            }
        }

        /// <summary>
        /// Saves what the canvas drew last as screen/PAGE-N.png (N counts the canvases shown)
        /// and names the file.
        /// </summary>
        private static string Drawing(SKCanvasView canvas)
        {
            if (canvas.LastSnapshot == null)
            {
                return "(nothing drawn)";
            }
            Directory.CreateDirectory(screen);
            string file = Path.Combine(screen, CurrentPage()?.GetType().Name + "-" + ++canvases + ".png");
            using (SKData png = canvas.LastSnapshot.Encode(SKEncodedImageFormat.Png, 100))
            {
                File.WriteAllBytes(file, png.ToArray());
            }
            return "(" + file + ")";
        }

        /// <summary>
        /// The texts of the visible labels in and under the element, with the images' files and
        /// the radio buttons' states.
        /// </summary>
        private static IEnumerable<string> Texts(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
            {
                return Enumerable.Empty<string>();
            }
            if (element is Label label)
            {
                string text = label.FormattedText?.ToString() ?? label.Text;
                return string.IsNullOrWhiteSpace(text) ? Enumerable.Empty<string>() : new[] { text.Trim().Replace("\n", " / ") };
            }
            if (element is Image image)
            {
                return new[] { "(" + Path.GetFileName((image.Source as FileImageSource)?.File) + ")" };
            }
            if (element is RadioButton radio)
            {
                return new[] { radio.IsChecked ? "(o)" : "( )" };
            }
            if (element is SKCanvasView canvas)
            {
                return new[] { Drawing(canvas) };
            }
            return ((IElementController)element).LogicalChildren.SelectMany(Texts);
        }
    }
}
