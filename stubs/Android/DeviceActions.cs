// Part of the phone stand-in: the user's actions on the Device (what stubs/Device reads one a
// line) and the text description of what the screen shows.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Gms.Vision;
using Android.Gms.Vision.Barcodes;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;

namespace Phone
{
    public sealed partial class Device
    {
        /// <summary>Focus the field and set its text.</summary>
        public void Type(string view, string text) => Act(() => TypeInto(view, text));

        TextView TypeInto(string view, string text)
        {
            var field = Find<TextView>(view);
            field.RequestFocus();
            field.Text = text;
            return field;
        }

        /// <summary>The Enter key on the field: key down, the editor action unless a key listener took the key, key up.</summary>
        public void Enter(string view) => Act(() => PressEnter(Find<TextView>(view)));

        void PressEnter(TextView field)
        {
            field.RequestFocus();
            if (!field.DispatchKey(KeyEventActions.Down, Keycode.Enter))
                field.OnEditorAction(field.ImeOptions);
            field.DispatchKey(KeyEventActions.Up, Keycode.Enter);
        }

        /// <summary>The hardware scanner: it types the code into the field, then sends Enter.</summary>
        public void Scan(string view, string text)
        {
            TextView field = null;
            Act(() => field = TypeInto(view, text));
            // The Enter goes to the field if it is still on screen (the typing may have moved on).
            Act(() => { if (Roots().SelectMany(r => Shown(r, true)).Contains(field)) PressEnter(field); });
        }

        public void Tap(string view) => Act(() =>
        {
            var v = Find(view);
            if (!v.Enabled) throw new ActionException($"{view} is disabled");
            if (!v.PerformClick()) throw new ActionException($"Tapping {view} does nothing");
        });

        /// <summary>Taps row n of a list, or a view inside that row, or item m of a list inside that row.</summary>
        public void Tap(string list, int row, string inRow = null, int? item = null) => Act(() =>
        {
            var l = Find(list);
            if (inRow != null && item == null) { Find(inRow, Row(l, row)).PerformClick(); return; }
            if (inRow != null) (l, row, list) = (Find(inRow, Row(l, row)), item.Value, inRow);
            if (l is AdapterView a) { _ = Row(l, row); if (!a.PerformItemClick(row)) throw new ActionException($"Tapping a row of {list} does nothing"); }
            else Row(l, row).PerformClick();
        });

        public void LongTap(string list, int row) => Act(() =>
        {
            var l = Find(list);
            if (l is AdapterView a) { _ = Row(l, row); a.PerformItemLongClick(row); }
            else Row(l, row).PerformLongClick();
        });

        /// <summary>Chooses a spinner item by its row number or by the text it shows.</summary>
        public void Pick(string view, string rowOrText) => Act(() => Choose(Find<Spinner>(view), view, rowOrText));

        /// <summary>Chooses an item of a spinner inside row n of a list.</summary>
        public void Pick(string list, int row, string view, string rowOrText) => Act(() =>
            Choose(Find(view, Row(Find(list), row)) as Spinner ?? throw new ActionException($"{view} is not a Spinner"), view, rowOrText));

        void Choose(Spinner spinner, string view, string rowOrText)
        {
            if (!spinner.Enabled) throw new ActionException($"{view} is disabled");
            int row = int.TryParse(rowOrText, out var n) ? n
                : spinner.Rows.Select((r, i) => (r, i)).FirstOrDefault(x => TextOf(x.r) == rowOrText || TextOf(x.r).Split(" | ").Contains(rowOrText), (null, -1)).i;
            if (row < 0 || row >= spinner.Count) throw new ActionException($"{view} has no item {rowOrText}");
            spinner.SetSelection(row);
        }

        /// <summary>Drags row from of a recycler view to row to: its ItemTouchHelper hears each step past a neighbour.</summary>
        public void Drag(string list, int from, int to) => Act(() =>
        {
            var r = Find(list) as RecyclerView ?? throw new ActionException($"{list} is not a recycler view");
            var callback = r.TouchHelper?.TouchCallback ?? throw new ActionException($"{list} cannot be dragged");
            _ = Row(r, from);
            _ = Row(r, to);
            for (int i = from, step = Math.Sign(to - from); i != to; i += step)
                callback.OnMove(r, r.Holders[i], r.Holders[i + step]);
        });

        public void Check(string view, bool on) => Act(() =>
        {
            var box = Find<CompoundButton>(view);
            if (box.Checked != on) box.PerformClick();
        });

        public void Tab(string view, int n) => Act(() => Find<TabLayout>(view).GetTabAt(n).Select());

        /// <summary>Presses positive, negative or neutral on the open dialog.</summary>
        public void DialogButton(string button) => Act(() =>
        {
            var dialog = Dialogs.LastOrDefault() as AlertDialog ?? throw new ActionException("No dialog is open");
            if (!Enum.TryParse<DialogButtonType>(button, true, out var which)) throw new ActionException("No such button: " + button);
            dialog.Press(which);
        });

        /// <summary>Answers the open date picker.</summary>
        public void Date(DateTime date) => Act(() =>
        {
            var picker = Dialogs.OfType<DatePickerDialog>().LastOrDefault() ?? throw new ActionException("No date picker is open");
            picker.SetDate(date.Year, date.Month - 1, date.Day);
        });

        /// <summary>The camera app takes this picture for the pending photo request and returns to the app.</summary>
        public void Camera(string jpegFile) => Act(() =>
        {
            var (requester, code, path) = pendingPhoto ?? throw new ActionException("No photo was asked for");
            pendingPhoto = null;
            if (path != null) File.Copy(jpegFile, path, true);
            requester.PerformActivityResult(code, Result.Ok, null);
            Resume(Top);
        });

        /// <summary>The barcode camera sees a code in the middle of its frame; its detector hears of it on the camera's thread.</summary>
        public void Barcode(string text)
        {
            var camera = Cameras.LastOrDefault() ?? throw new ActionException("No barcode camera is running");
            var items = new Android.Util.SparseArray();
            int cx = camera.Width / 2, cy = camera.Height / 2;
            items.Put(0, new Barcode { RawValue = text, BoundingBox = new Android.Graphics.Rect(cx - 50, cy - 20, cx + 50, cy + 20) });
            var detections = new Detector.Detections(items, new Frame.Metadata { Width = camera.Width, Height = camera.Height });
            Toasts.Clear();
            Sounds.Clear();
            var thread = new Thread(() =>
            {
                try { camera.Detector.Processor?.ReceiveDetections(detections); }
                catch (Exception e) { Crashes.Add(e); }
            });
            thread.Start();
            thread.Join();
            WaitIdle();
        }

        /// <summary>The Back key: cancels the camera or the open dialog, else the activity's OnBackPressed.</summary>
        public void Back() => Act(() =>
        {
            if (pendingPhoto is var (requester, code, _))
            {
                pendingPhoto = null;
                requester.PerformActivityResult(code, Result.Canceled, null);
                Resume(Top);
                return;
            }
            var dialog = Dialogs.LastOrDefault();
            if (dialog != null) { if (dialog.Cancelable) dialog.Cancel(); return; }
            Top?.OnBackPressed();
        });

        /// <summary>Turns the network on or off; registered receivers hear the connectivity broadcast.</summary>
        public void Network(bool on) => Act(() =>
        {
            NetworkOn = on;
            foreach (var (receiver, filter) in Receivers.ToList())
                if (filter.Action == Android.Net.ConnectivityManager.ConnectivityAction)
                    receiver.OnReceive(Application.Context, new Intent(Android.Net.ConnectivityManager.ConnectivityAction));
        });

        public void Wait(int milliseconds)
        {
            Thread.Sleep(milliseconds);
            WaitIdle();
        }

        /// <summary>Carries out one action line ("tap btnLogin", "type edt1 admin" ...); see stubs/Device.</summary>
        public void Do(string line)
        {
            var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0 || w[0].StartsWith("#")) return;
            string Rest(int from) => string.Join(" ", line.Trim().Split(' ', from + 1, StringSplitOptions.RemoveEmptyEntries).Skip(from));
            try { Run(w, Rest); }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) { throw new ActionException("Cannot read the action: " + line.Trim()); }
        }

        void Run(string[] w, Func<int, string> Rest)
        {
            switch (w[0])
            {
                case "show": break;
                case "type": Type(w[1], w.Length > 2 ? Rest(2) : ""); break;
                case "enter": Enter(w[1]); break;
                case "scan": Scan(w[1], Rest(2)); break;
                case "tap" when w.Length == 2: Tap(w[1]); break;
                case "tap": Tap(w[1], int.Parse(w[2]), w.Length > 3 ? w[3] : null, w.Length > 4 ? int.Parse(w[4]) : null); break;
                case "longtap": LongTap(w[1], int.Parse(w[2])); break;
                case "pick" when w.Length > 4 && int.TryParse(w[2], out var row): Pick(w[1], row, w[3], Rest(4)); break;
                case "pick": Pick(w[1], Rest(2)); break;
                case "drag": Drag(w[1], int.Parse(w[2]), int.Parse(w[3])); break;
                case "check": Check(w[1], w[2] == "on"); break;
                case "tab": Tab(w[1], int.Parse(w[2])); break;
                case "dialog": DialogButton(w[1]); break;
                case "date": Date(DateTime.ParseExact(w[1], "yyyy-MM-dd", CultureInfo.InvariantCulture)); break;
                case "camera": Camera(Rest(1)); break;
                case "barcode": Barcode(Rest(1)); break;
                case "back": Back(); break;
                case "network": Network(w[1] == "on"); break;
                case "wait": Wait(w.Length > 1 ? int.Parse(w[1]) : 0); break;
                default: throw new ActionException("Unknown action: " + w[0]);
            }
        }

        // ---- the screen as text ----

        /// <summary>What the screen shows: the activity, the open dialog, each shown view, list rows, toasts and sounds since the last action.</summary>
        public string Show()
        {
            string text = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() => { try { text = Describe(); } finally { done.Set(); } });
                done.Wait();
            }
            return text;
        }

        int crashesShown;

        string Describe()
        {
            var sb = new StringBuilder();
            if (Top == null) sb.AppendLine("(the app is closed)");
            else sb.AppendLine("== " + Top.GetType().Name);
            if (pendingPhoto != null) sb.AppendLine("camera: waiting for a photo");
            if (Top?.ContentView != null) Describe(sb, Top.ContentView, "", Shown(Top.ContentView, true).ToList());
            foreach (var d in Dialogs)
            {
                sb.AppendLine("-- dialog" + (string.IsNullOrEmpty(d.Title) ? "" : ": " + d.Title));
                if (d is DatePickerDialog p) sb.AppendLine($"  date picker {p.DatePicker.Year:0000}-{p.DatePicker.Month + 1:00}-{p.DatePicker.DayOfMonth:00}");
                else if (d is AlertDialog a)
                {
                    if (!string.IsNullOrEmpty(a.Message)) sb.AppendLine("  " + a.Message);
                    if (a.View != null) Describe(sb, a.View, "  ", Shown(a.View, true).ToList());
                    foreach (var b in a.Buttons.OrderBy(b => -b.Key))
                        sb.AppendLine($"  [{((DialogButtonType)b.Key).ToString().ToLowerInvariant()}] {b.Value.Text}");
                }
            }
            foreach (var t in Toasts) sb.AppendLine("toast: " + t);
            foreach (var s in Sounds) sb.AppendLine("sound: " + s);
            foreach (var c in Crashes.Skip(crashesShown)) sb.AppendLine("CRASH: " + c.GetType().Name + ": " + c.Message);
            crashesShown = Crashes.Count;
            return sb.ToString();
        }

        static readonly HashSet<Type> Plain = new HashSet<Type> { typeof(View), typeof(LinearLayout), typeof(RelativeLayout), typeof(FrameLayout), typeof(ScrollView), typeof(GridLayout), typeof(AndroidX.DrawerLayout.Widget.DrawerLayout), typeof(Google.Android.Material.Navigation.NavigationView), typeof(AndroidX.ViewPager.Widget.ViewPager), typeof(Com.Tubb.Smrv.SwipeHorizontalMenuLayout) };

        /// <summary>One line a shown view (layouts without an id left out), then the rows of lists.</summary>
        static void Describe(StringBuilder sb, View root, string indent, List<View> scope)
        {
            foreach (var v in Shown(root, true))
            {
                if (Plain.Contains(v.GetType()) && v.Id == 0) continue;
                string kind = Kind(v);
                string name = v.Id != 0 ? AppResources.NameOf("Id", v.Id) : $"{kind}#{scope.Where(x => Kind(x) == kind).ToList().IndexOf(v) + 1}";
                var line = new StringBuilder($"{indent}{name} {kind}");
                if (v is TextView t && !string.IsNullOrEmpty(t.Text)) line.Append($" \"{t.Text}\"");
                if (v is TextView h && string.IsNullOrEmpty(h.Text) && !string.IsNullOrEmpty(h.Hint)) line.Append($" (hint \"{h.Hint}\")");
                if (v is CompoundButton c) line.Append(c.Checked ? " [on]" : " [off]");
                if (!v.Enabled) line.Append(" [disabled]");
                if (v is Spinner sp) line.Append(sp.SelectedItemPosition >= 0 ? $" = \"{TextOf(sp.Rows[sp.SelectedItemPosition])}\" ({sp.SelectedItemPosition} of {sp.Count})" : " (empty)");
                if (v is TabLayout tabs) line.Append(" " + string.Join(" ", tabs.Tabs.Select((x, i) => i == tabs.SelectedTabPosition ? $"[{x.Text}]" : x.Text)));
                if (v is ImageView img && img.Bitmap != null) line.Append($" image {img.Bitmap.Width}x{img.Bitmap.Height}");
                sb.AppendLine(line.ToString());
                if (v is ListView list && !(v is Spinner))
                    for (int i = 0; i < list.Rows.Count; i++)
                        if (list.Rows[i] != null) sb.AppendLine($"{indent}  [{i}] {TextOf(list.Rows[i])}{string.Concat(Shown(list.Rows[i], true).OfType<CompoundButton>().Select(c => c.Checked ? " [on]" : " [off]"))}");
                if (v is RecyclerView r)
                    for (int i = 0; i < r.Holders.Count; i++)
                        sb.AppendLine($"{indent}  [{i}] {TextOf(r.Holders[i].ItemView)}");
            }
        }
    }
}
