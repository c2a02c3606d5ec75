// The user's part for a run: reads commands, acts on the stand-in phone, and prints the screen once
// it settles. "help" lists the commands.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using Plugin.Permissions.Abstractions;
using TouchTracking;

namespace StandInPhone
{
    public static partial class Phone
    {
        private const string Help = @"show | dialogs | tap TEXT [@ ROW] | menu ITEM | enter FIELD = TEXT | pick TITLE = ITEM
answer BUTTON [= TEXT] | press TEXT | release TEXT | touch pressed|moved|released X Y [ID] (view units)
pull (refreshes the list) | photo PATH|none | nocamera | deny PERMISSION | back | wait SECONDS | quit";

        public static void RunConsole(TextReader input, TextWriter output)
        {
            output.WriteLine(Settled());
            var opened = new System.Collections.Generic.List<Uri>();
            string line;
            while ((line = input.ReadLine()) != null)
            {
                // Icons are private-use glyphs: the screen shows them as \uXXXX, and they are typed so.
                var words = Regex.Replace(line.Trim(), @"\\u([0-9A-Fa-f]{4})", m => ((char)Convert.ToInt32(m.Groups[1].Value, 16)).ToString()).Split(' ', 2);
                var rest = words.Length > 1 ? words[1].Trim() : string.Empty;
                string Left(string separator) => rest.Split(separator)[0].Trim();
                string Right(string separator) => rest.Contains(separator) ? rest.Split(separator, 2)[1].Trim() : null;
                try
                {
                    switch (words[0])
                    {
                        case "": continue;
                        case "quit": return;
                        case "help": output.WriteLine(Help); continue;
                        case "dialogs": Dialogs.ToList().ForEach(output.WriteLine); continue;
                        case "show": break;
                        case "tap": Tap(Left("@"), Right("@")); break;
                        case "menu": TapMenu(rest); break;
                        case "enter": Enter(Left("="), Right("=") ?? string.Empty); break;
                        case "pick": Pick(Left("="), Right("=")); break;
                        case "answer": Answer(Left("="), Right("=")); break;
                        case "press": Hold(rest, true); Thread.Sleep(300); output.WriteLine(Describe()); continue;
                        case "release": Hold(rest, false); break;
                        case "back": output.WriteLine(Back() ? "(handled)" : "(app closed)"); break;
                        case "pull": Pull(); break;
                        case "photo" when rest != "none" && !File.Exists(rest): output.WriteLine("! no such file"); continue;
                        case "photo": NextPhoto = rest == "none" ? null : Path.GetFullPath(rest); break;
                        case "nocamera": HasCamera = false; break;
                        case "deny": Deny(Enum.Parse<Permission>(rest, true)); break;
                        case "wait": Thread.Sleep(TimeSpan.FromSeconds(double.Parse(rest))); break;
                        case "touch":
                            var args = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                            Touch(Enum.Parse<TouchActionType>(args[0], true), double.Parse(args[1]), double.Parse(args[2]), args.Length > 3 ? long.Parse(args[3]) : 1);
                            break;
                        default: output.WriteLine(Help); continue;
                    }
                }
                catch (Exception e)
                {
                    output.WriteLine($"! {e.Message}");
                }

                output.WriteLine(Settled());
                foreach (var uri in OpenedUris.Except(opened).ToList())
                {
                    output.WriteLine($"(opened {uri})");
                    opened.Add(uri);
                }
            }
        }

        /// <summary>
        /// The screen once it has stopped changing for quietMilliseconds, or after maxMilliseconds.
        /// </summary>
        public static string Settled(int quietMilliseconds = 1500, int maxMilliseconds = 8000)
        {
            var screen = Describe();
            for (int quiet = 0, waited = 0; quiet < quietMilliseconds && waited < maxMilliseconds; waited += 50)
            {
                Thread.Sleep(50);
                var now = Describe();
                quiet = now == screen ? quiet + 50 : 0;
                screen = now;
            }

            return screen;
        }
    }
}
