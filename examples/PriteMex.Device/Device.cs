// The start of the game on this machine: does the host's part (starts the launcher activity, acts on views as a
// finger would, prints the screen) on the Android stand-in. Program.cs reads its commands; tests drive it directly.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using Android.App;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using AndroidX.ViewPager.Widget;
using Google.Android.Material.Slider;
using Google.Android.Material.Tabs;

namespace PriteMex.Device
{
    public class Device
    {
        /// <summary>
        /// Exceptions reported through Host.OnError collect here until the next Screen call prints
        /// and clears them.
        /// </summary>
        public readonly List<string> Errors = new List<string>();

        /// <summary>
        /// Points the app's API helper at api, sets the app assembly and data directory on Host,
        /// and resets Host. All of this happens before Start launches anything.
        /// </summary>
        public Device(string api, string dataDir)
        {
            PriteMex.Helpers.ApiHelper.apiHost = api;
            Host.AppAssembly = typeof(PriteMex.SplashScreen).Assembly;
            Host.DataDir = dataDir;
            Host.OnError = e => Errors.Add(e.ToString());
            Host.Reset();
        }

        /// <summary>
        /// Starts the launcher activity found in the app assembly, then returns the first screen.
        /// </summary>
        public string Start()
        {
            Host.Start(Host.Launcher(Host.AppAssembly));
            return Screen();
        }

        /// Runs one command and answers the screen after it.
        public string Do(string line)
        {
            // At most three words: the command, a target id, and the rest kept whole. For example,
            // "tap list 2 ok_btn" gives tap, list and "2 ok_btn". A blank line or "screen" only
            // prints.
            var words = line.Trim().Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0 || words[0] == "screen") return Screen();
            // Toasts and outside-app entries are cleared for each command, so the printout lists
            // only what this command caused.
            Host.Toasts.Clear();
            Host.Outside.Clear();
            // The action goes through Host.Run, and Host.RunUntilIdle is called before the screen
            // is read.
            Host.Run(() => Act(words));
            Host.RunUntilIdle();
            return Screen();
        }

        void Act(string[] w)
        {
            switch (w[0])
            {
                // With two words, the view with that id is tapped.
                case "tap" when w.Length == 2:
                    Tap(Find(w[1]));
                    break;
                // With three words, the rest starts with a row index. "tap list 2 ok_btn" taps
                // ok_btn inside row 2. "tap list 2" clicks the row through the AdapterView or, for
                // a RecyclerView, clicks the row's item view.
                case "tap":
                    var rest = w[2].Split(' ');
                    var row = Row(Find(w[1]), int.Parse(rest[0]));
                    if (rest.Length > 1) Tap(Find(rest[1], row));
                    else if (Find(w[1]) is AdapterView list) list.ClickRow(int.Parse(rest[0]));
                    else row.PerformClick();
                    break;
                // "type id text" sets the text. With no third word it clears the field.
                case "type":
                    ((TextView)Find(w[1])).Text = w.Length > 2 ? w[2] : "";
                    break;
                // The index selects a spinner entry, a tab, or a ViewPager page, in that order of
                // checks.
                case "pick":
                    var v = Find(w[1]);
                    var index = int.Parse(w[2]);
                    if (v is AbsSpinner spinner) spinner.SetSelection(index);
                    else if (v is TabLayout tabs) tabs.GetTabAt(index).Select();
                    else ((ViewPager)v).SetCurrentItem(index);
                    break;
                case "check":
                    ((CompoundButton)Find(w[1])).PerformClick();
                    break;
                case "slide":
                    var view = Find(w[1]);
                    // Values are parsed with the invariant culture, so 2.5 works and 2,5 does not.
                    // A SeekBar takes only the first value, truncated, so 2.5 becomes 2. A
                    // BaseSlider gets them all.
                    var values = w[2].Split(' ').Select(x => float.Parse(x, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
                    if (view is SeekBar seek) seek.Progress = (int)values[0];
                    else ((BaseSlider)view).Slide(values);
                    // A Down then an Up touch event follows the value change, as when a finger
                    // lifts off.
                    view.DispatchTouchEvent(new MotionEvent { Action = MotionEventActions.Down });
                    view.DispatchTouchEvent(new MotionEvent { Action = MotionEventActions.Up });
                    break;
                // The third word must be an ImeAction member name, for example Done.
                case "key":
                    ((TextView)Find(w[1])).PerformEditorAction(Enum.Parse<Android.Views.InputMethods.ImeAction>(w[2]));
                    break;
                case "button":
                    // Words after the command are rejoined, so "button Try again" presses "Try
                    // again" on the newest shown AlertDialog that has it. Last throws if none
                    // does.
                    var text = string.Join(" ", w.Skip(1));
                    Host.Shown.OfType<AlertDialog>().Last(d => d.HasButton(text)).Press(text);
                    break;
                case "back":
                    // Back closes the topmost dialog or fragment only if it is cancelable, so the
                    // SetCancelable(false) warnings stay. With nothing shown, it goes to the top
                    // activity's OnBackPressed.
                    var top = Host.Shown.LastOrDefault();
                    if (top != null) { if (top.Fragment != null) { if (top.Fragment.Cancelable) top.Fragment.Dismiss(); } else if (top.Cancelable) top.Dismiss(); }
                    else Host.Top?.OnBackPressed();
                    break;
                default:
                    throw new ArgumentException("unknown command: " + string.Join(" ", w));
            }
        }

        /// A finger's tap: the view itself, else the nearest parent that handles clicks.
        static void Tap(View v)
        {
            // Climbs parents until one has a click listener or is a CompoundButton. If no view
            // qualifies, v itself is clicked.
            var target = v;
            while (target != null && !target.HasOnClickListeners && !(target is CompoundButton)) target = target.Parent as View;
            (target ?? v).PerformClick();
        }

        static IEnumerable<View> Layers()
        {
            // Newest dialog first and the activity last, so Find resolves an id in the topmost
            // layer.
            foreach (var d in Enumerable.Reverse(Host.Shown)) if (d.ContentView != null) yield return d.ContentView;
            if (Host.Top?.ContentView != null) yield return Host.Top.ContentView;
        }

        public static View Find(string id, View root = null)
        {
            var roots = root != null ? new[] { root } : Layers();
            // Matches by the id's resource name among visible views only. The first hit in layer
            // order wins; with none, an ArgumentException is thrown.
            var v = roots.SelectMany(Visible).FirstOrDefault(x => x.Id != 0 && Host.IdName(x.Id) == id);
            return v ?? throw new ArgumentException("no visible view " + id);
        }

        static View Row(View list, int index) => list switch
        {
            RecyclerView r => r.Holders[index].ItemView,
            AdapterView a => a.Rows[index],
            _ => throw new ArgumentException("not a list: " + Host.IdName(list.Id))
        };

        /// <summary>
        /// Depth-first, parent before children. A view that is not Visible hides its whole subtree.
        /// </summary>
        static IEnumerable<View> Visible(View v)
        {
            if (v == null || v.Visibility != ViewStates.Visible) yield break;
            yield return v;
            foreach (var c in v.Children) foreach (var x in Visible(c)) yield return x;
        }

        public string Screen()
        {
            var sb = new StringBuilder();
            var top = Host.Top;
            // The header names the top activity and the back stack joined with ">".
            sb.AppendLine("== " + (top?.GetType().Name ?? "(no activity)") + "   back stack: " + string.Join(" > ", Host.Stack.Select(a => a.GetType().Name)));
            if (top?.ContentView != null) Print(sb, top.ContentView, "");
            foreach (var d in Host.Shown)
            {
                sb.AppendLine("-- " + (d.Fragment != null ? d.Fragment.GetType().Name + ": " : "dialog: ") + d.Describe());
                if (d.ContentView != null) Print(sb, d.ContentView, "  ");
            }
            foreach (var t in Host.Toasts) sb.AppendLine("-- toast: " + t);
            foreach (var o in Host.Outside) sb.AppendLine("-- outside the app: " + o);
            // Only each error's first line goes on screen, and the full text goes to stderr.
            // Clearing the list means each error is reported once.
            foreach (var e in Errors) { sb.AppendLine("!! " + e.Split('\n')[0]); Console.Error.WriteLine(e); }
            Errors.Clear();
            return sb.ToString();
        }

        static void Print(StringBuilder sb, View v, string indent)
        {
            // A hidden view prints nothing, including its children.
            if (v.Visibility != ViewStates.Visible) return;
            var id = v.Id != 0 ? Host.IdName(v.Id) : null;
            var text = Describe(v);
            // Views with neither an id nor a description are not printed, but their children still
            // are.
            if (id != null || text != "")
            {
                sb.Append(indent).Append(id ?? "-").Append("  ").Append(v.GetType().Name);
                if (text != "") sb.Append("  ").Append(text);
                sb.AppendLine();
            }
            // RecyclerViews and non-spinner AdapterViews print their rows as [i] blocks, then up
            // to ChildCount of their own children. Spinners fall through and print like any other
            // group.
            if (v is RecyclerView || v is AdapterView && !(v is AbsSpinner))
            {
                var rows = v is RecyclerView r ? r.Holders.Select(h => h.ItemView).ToList() : ((AdapterView)v).Rows;
                for (int i = 0; i < rows.Count; i++)
                {
                    sb.Append(indent).Append("  [").Append(i).AppendLine("]");
                    Print(sb, rows[i], indent + "    ");
                }
                foreach (var c in ((ViewGroup)v).ChildCount > 0 ? v.Children.Take(((ViewGroup)v).ChildCount) : Enumerable.Empty<View>()) Print(sb, c, indent + "  ");
                return;
            }
            foreach (var c in v.Children) Print(sb, c, indent + "  ");
        }

        static string Describe(View v)
        {
            var parts = new List<string>();
            // Newlines in text are escaped so each view stays on one line. The hint shows only
            // when the text is empty.
            if (v is TextView t && t.Text != "") parts.Add("\"" + t.Text.Replace("\n", "\\n") + "\"");
            if (v is TextView h && h.Text == "" && !string.IsNullOrEmpty(h.Hint)) parts.Add("hint \"" + h.Hint + "\"");
            if (v is CompoundButton cb) parts.Add(cb.Checked ? "[x]" : "[ ]");
            if (v is ImageView img && img.Image != null) parts.Add("image " + img.Image);
            if (v is AbsSpinner sp && sp.SelectedItem != null) parts.Add("selected \"" + sp.SelectedItem + "\"");
            if (v is BaseSlider sl) parts.Add("value " + sl.Label);
            if (v is ProgressBar pb && !(v is SeekBar) && pb.Progress != 0) parts.Add("progress " + pb.Progress);
            if (!v.Enabled) parts.Add("(disabled)");
            if (v.Activated) parts.Add("(active)");
            // For views whose type namespace starts with MikePhil, ToString is shown as the chart,
            // unless it is only the type's full name.
            var chart = v.GetType().Namespace?.StartsWith("MikePhil") == true ? v.ToString() : null;
            if (chart != null && chart != v.GetType().FullName) parts.Add("chart " + chart);
            return string.Join("  ", parts);
        }
    }
}
