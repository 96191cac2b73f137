// The console "phone": starts the app's launcher activity and passes a person's commands to it, one a line;
// after each command it prints the screen. The app's own log goes to standard error, as to a device log.
using System;
using System.IO;
using System.Linq;
using Android.App;

namespace Device
{
    static class Program
    {
        const string Help = "commands: tap ID | type ID TEXT | done ID | pick ID N | row ID N | hold ID N | choose TITLE | menu ID | nav | back | quit";
        static TextWriter screen;

        static void Main()
        {
            screen = Console.Out;
            Console.SetOut(Console.Error);
            var launcher = typeof(Shutters.MainActivity).Assembly.GetTypes()
                .First(t => t.GetCustomAttributes(typeof(ActivityAttribute), false).Cast<ActivityAttribute>().Any(a => a.MainLauncher));
            screen.WriteLine(Help);
            Run(() => Host.Launch(launcher, false));
            Run(() => Host.Pump());
            string line;
            while (Host.Current != null && (line = Console.In.ReadLine()) != null && line.Trim() != "quit")
                if (line.Trim() != "")
                    Run(() => Command(line.Trim()));
        }

        static void Command(string line)
        {
            var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
            int Id() => Host.IdOf(words[1]);
            int Number() => int.Parse(words[2]);
            switch (words[0])
            {
                case "tap": Host.Tap(Id()); break;
                case "type": Host.TypeText(Id(), words.Length > 2 ? words[2] : ""); break;
                case "done": Host.Done(Id()); break;
                case "pick": Host.Pick(Id(), Number()); break;
                case "row": Host.Row(Id(), Number()); break;
                case "hold": Host.Hold(Id(), Number()); break;
                case "choose": Host.Choose(line.Substring(6).Trim()); break;
                case "menu": Host.Menu(Id()); break;
                case "nav": Host.Nav(); break;
                case "back": Host.Back(); break;
                default: screen.WriteLine(Help); break;
            }
        }

        static void Run(Action action)
        {
            try { action(); }
            catch (Exception e) { screen.WriteLine("! " + e.Message); }
            screen.WriteLine(Host.Describe());
            Host.Toasts.Clear();
            Host.Mail = null;
        }
    }
}
