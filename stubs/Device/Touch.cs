// Stands in for the Android touch screen and keys: takes the user's touches from a text input, one a line, does on the
// app what the touch would do, and shows the screen again when it has changed.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Xamarin.Forms;

namespace Quasarel.TextDevice
{
    public static class Touch
    {
        /// <summary>Hands an address opened on the device to the app.</summary>
        public static Action<Uri> Link = DeviceServices.OpenInApp;
        public static Action Sleep = () => Application.Current.SendSleep();
        public static Action Resume = () => Application.Current.SendResume();
        /// <summary>Closes the popup on top (the host hands the popup navigation here).</summary>
        public static Action PopPopup;

        const string Missing = "introuvable: ";
        const string Help = "commandes: screen | tap TEXTE | type CHAMP TEXTE | enter CHAMP | pick CHAMP CHOIX | back | link URI | push TITRE TEXTE [LIEN] | sleep | resume | quit (CHAMP entre guillemets s'il a des espaces; TEXTE#2 pour le 2e de plusieurs textes égaux)";

        /// <summary>Shows the screen and runs the touches read from input until quit or the end of input.</summary>
        public static void Run(TextReader input, TextWriter output)
        {
            object gate = new object();
            string shown = null;
            int handed = 0;
            void Show(bool always)
            {
                string screen = Settle();
                lock (Platform.Outside)
                    for (; handed < Platform.Outside.Count; handed++) output.WriteLine("[" + Platform.Outside[handed] + "]");
                if (always || screen != shown) output.WriteLine(screen + Environment.NewLine);
                shown = screen;
            }
            // Not under the gate: a touch holds it while it waits on the main thread.
            UiThread.Crashed = e => output.WriteLine("!! " + e);
            lock (gate) Show(false);
            using (new Timer(_ => { if (Monitor.TryEnter(gate)) try { Show(false); } finally { Monitor.Exit(gate); } }, null, 500, 500))
            {
                string line;
                while (!Platform.Quit && (line = input.ReadLine()) != null)
                {
                    line = line.Trim();
                    if (line == "quit") break;
                    if (line.Length == 0) continue;
                    lock (gate)
                    {
                        string answer = Command(line);
                        if (answer != null) output.WriteLine(answer);
                        Show(line == "screen");
                    }
                }
            }
        }

        /// <summary>Does one touch (waiting up to 10 s for what it names to come on the screen); returns what it answers, or null.</summary>
        public static string Command(string line)
        {
            string answer;
            for (DateTime end = DateTime.Now.AddSeconds(10); ;)
            {
                Settle();
                try { answer = UiThread.Run(() => Do(line)); }
                catch (Exception e) { answer = "!! " + e.InnerException; }
                if (answer?.StartsWith(Missing) != true || DateTime.Now > end) return answer;
                Thread.Sleep(300);
            }
        }

        /// <summary>Waits (at most 15 s) until the main thread is idle and the screen stays the same for 0.4 s; returns it.</summary>
        public static string Settle()
        {
            string before = null;
            for (int i = 0, same = 0; i < 75; i++)
            {
                string now = UiThread.Run(Screen);
                same = now == before && UiThread.IsIdle ? same + 1 : 0;
                if (same == 2) return now;
                before = now;
                Thread.Sleep(200);
            }
            return before;
        }

        static string Screen()
        {
            try { TextScreen.Attach(); return TextScreen.Render(); }
            catch (Exception e) { return "(écran illisible: " + e.Message + ")"; }
        }

        static string Do(string line)
        {
            List<string> words = Words(line);
            string command = words[0], rest = line.Substring(command.Length).Trim();
            switch (command)
            {
                case "screen": return null;
                case "tap":
                    Spot spot = Find(rest, s => s.Touch != null);
                    if (spot == null) return Missing + rest;
                    spot.Touch();
                    return null;
                case "type":
                    if (words.Count < 2) return Help;
                    if (!(Field(words[1]) is InputView input)) return Missing + words[1];
                    input.Text = string.Join(" ", words.Skip(2));
                    return null;
                case "enter":
                    switch (words.Count < 2 ? null : Field(words[1]))
                    {
                        case SearchBar search: ((ISearchBarController)search).OnSearchButtonPressed(); return null;
                        case Entry entry: entry.SendCompleted(); return null;
                        default: return words.Count < 2 ? Help : Missing + words[1];
                    }
                case "pick":
                    return words.Count < 3 ? Help : Pick(words[1], string.Join(" ", words.Skip(2)));
                case "back": return Back();
                case "link":
                    if (!Uri.TryCreate(rest, UriKind.Absolute, out Uri uri)) return "adresse invalide: " + rest;
                    if (Link == null) return "aucune application ne prend ce lien";
                    Link(uri);
                    return null;
                case "push":
                    if (words.Count < 3) return Help;
                    FirebaseNotificationService.Receive(words[1], words[2], words.Count > 3 ? words[3] : null);
                    return null;
                case "sleep": Sleep(); return "(application en arrière-plan)";
                case "resume": Resume(); return null;
                default: return Help;
            }
        }

        /// <summary>Splits on spaces; "double quotes" keep a text with spaces together.</summary>
        static List<string> Words(string line)
        {
            var words = new List<string>();
            for (int i = 0; i < line.Length;)
            {
                if (line[i] == ' ') { i++; continue; }
                bool quoted = line[i] == '"';
                int end = quoted ? line.IndexOf('"', i + 1) : line.IndexOf(' ', i);
                if (end < 0) end = line.Length;
                words.Add(line.Substring(quoted ? i + 1 : i, end - (quoted ? i + 1 : i)));
                i = end + 1;
            }
            return words;
        }

        /// <summary>The spot of the top layer whose text is the given one (or else contains it); "TEXT#2" is the second of them.</summary>
        static Spot Find(string text, Func<Spot, bool> usable)
        {
            Match numbered = Regex.Match(text, "^(.+)#([0-9]+)$");
            int n = numbered.Success ? int.Parse(numbered.Groups[2].Value) : 1;
            if (numbered.Success) text = numbered.Groups[1].Value;
            List<Spot> spots = TextScreen.Spots();
            int top = spots.Count == 0 ? 0 : spots.Max(s => s.Layer);
            var candidates = spots.Where(s => s.Layer == top && s.Text != null && usable(s)).ToList();
            var equal = candidates.Where(s => string.Equals(s.Text.Trim(), text, StringComparison.CurrentCultureIgnoreCase)).ToList();
            return (equal.Count > 0 ? equal : candidates.Where(s => s.Text.IndexOf(text, StringComparison.CurrentCultureIgnoreCase) >= 0))
                .ElementAtOrDefault(n - 1);
        }

        /// <summary>A field of the top layer by its placeholder or title, or by its x:Name.</summary>
        static Element Field(string name)
            => Find(name, s => s.Element is InputView || s.Element is Picker || s.Element is DatePicker || s.Element is TimePicker)?.Element
               ?? TextScreen.Spots().Select(s => s.Element).FirstOrDefault(e => (e is InputView || e is Picker || e is DatePicker || e is TimePicker) && (e.StyleId == name || e.AutomationId == name));

        static string Pick(string name, string choice)
        {
            switch (Field(name))
            {
                case Picker picker:
                    int index = picker.Items.IndexOf(picker.Items.FirstOrDefault(i => string.Equals(i, choice, StringComparison.CurrentCultureIgnoreCase)));
                    if (index < 0) return "pas de choix « " + choice + " » dans: " + string.Join(", ", picker.Items);
                    picker.SelectedIndex = index;
                    return null;
                case DatePicker date when DateTime.TryParse(choice, CultureInfo.CurrentCulture, DateTimeStyles.None, out DateTime day):
                    date.Date = day.Date;
                    return null;
                case TimePicker time when TimeSpan.TryParse(choice, CultureInfo.CurrentCulture, out TimeSpan at):
                    time.Time = at;
                    return null;
                case null: return Missing + name;
                default: return "choix illisible: " + choice;
            }
        }

        /// <summary>The Android back key: the popup on top, else the modal page, else the pages; unhandled, the app goes to the background.</summary>
        static string Back()
        {
            Page popup = TextScreen.Popups().LastOrDefault();
            if (popup != null)
            {
                if (!popup.SendBackButtonPressed()) PopPopup?.Invoke();
                return null;
            }
            Page root = Application.Current?.MainPage;
            Page modal = root?.Navigation.ModalStack.LastOrDefault();
            if (modal != null)
            {
                if (!modal.SendBackButtonPressed()) root.Navigation.PopModalAsync();
                return null;
            }
            if (root != null && root.SendBackButtonPressed()) return null;
            Sleep();
            return "(application en arrière-plan; «resume» pour y revenir)";
        }
    }
}
