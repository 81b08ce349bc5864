// Plain stand-in for the Silverlight plug-in host, as a console program: it starts the app, then reads pointer
// commands from standard input ("down X Y", "move X Y", "up X Y": left button, page coordinates) and prints the
// page after the start and after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using SilverlightHost;

namespace Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            // Types are matched by bare name in this assembly only, ignoring the xmlns mappings
            // that Silverlight resolves.
            PluginHost host = new PluginHost(Assembly.Load(args.Length > 0 ? args[0] : "DragDropManager"));
            Dictionary<string, Action<double, double>> commands = new Dictionary<string, Action<double, double>>
            {
                { "down", host.Down }, { "move", host.Move }, { "up", host.Up }
            };
            Console.Write(host.Page());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                Action<double, double> command;
                double x, y;
                if (words.Length != 3 || !commands.TryGetValue(words[0], out command)
                    || !double.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
                    || !double.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                {
                    Console.Error.WriteLine("error: not a pointer command (down X Y, move X Y or up X Y): " + line);
                    continue;
                }
                command(x, y);
                Console.WriteLine("> " + line);
                Console.Write(host.Page());
            }
            host.Stop();
        }
    }
}
