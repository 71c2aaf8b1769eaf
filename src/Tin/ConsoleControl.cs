using System;
using System.Collections.Generic;

namespace Tin
{
    /// <summary>
    /// The command registry and log behind ConsoleTool. A typed line is split on spaces into a
    /// command and its arguments. A command registered with a permission runs only while that
    /// permission is held, except "hidden", which anyone may run but help does not list.
    /// </summary>
    public class ConsoleControl
    {
        public const int LogLength = 200;
        const string Hidden = "hidden";

        public static List<string> permissions = new List<string>();
        /// <summary>
        /// While on, TIN's log lines are echoed into the console log too.
        /// </summary>
        public static bool printtolog = true;

        class Command
        {
            public string name;
            public string help;
            public string permission;
            public Action<string[]> handler;
        }

        Dictionary<string, Command> commands = new Dictionary<string, Command>();
        List<string> lines = new List<string>();

        public string[] log { get; private set; }

        public event Action<bool> visibilityChanged;
        public event Action<string[]> logChanged;

        public ConsoleControl()
        {
            log = new string[0];
            RegisterCommand("echo", Echo, "Prints {0}");
            RegisterCommand("help", Help, "Lists the commands");
            RegisterCommand("hide", Hide, "Hides the console");
        }

        /// <summary>
        /// Names are matched in lower case; registering a name again replaces it.
        /// </summary>
        public void RegisterCommand(string command, Action<string[]> handler, string help, string permission = "")
        {
            Command c = new Command();
            c.name = command.ToLower();
            c.handler = handler;
            c.help = help;
            c.permission = permission ?? string.Empty;
            commands[c.name] = c;
        }

        /// <summary>
        /// Runs a typed line, which is first copied into the log after "> ".
        /// </summary>
        public void RunCommand(string line)
        {
            if (line == null) return;

            string[] parts = line.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return;

            AppendLog("> " + string.Join(" ", parts));

            string[] args = new string[parts.Length - 1];
            Array.Copy(parts, 1, args, 0, args.Length);
            RunCommand(parts[0], args);
        }

        public void RunCommand(string command, params string[] args)
        {
            Command c;
            if (!commands.TryGetValue(command.ToLower(), out c))
            {
                AppendLog("Unknown command '" + command + "'; type help for the list");
                return;
            }

            if (!Allowed(c))
            {
                AppendLog("Command '" + command + "' needs the permission '" + c.permission + "'");
                return;
            }

            c.handler(args);
        }

        public void AppendLog(string line)
        {
            lines.Add(line);
            if (lines.Count > LogLength)
                lines.RemoveRange(0, lines.Count - LogLength);

            log = lines.ToArray();
            if (logChanged != null)
                logChanged(log);
        }

        static bool Allowed(Command c)
        {
            return c.permission == string.Empty || c.permission == Hidden || permissions.Contains(c.permission);
        }

        void Echo(string[] args)
        {
            AppendLog(string.Join(" ", args));
        }

        void Help(string[] args)
        {
            foreach (Command c in commands.Values)
            {
                if (c.permission == Hidden || !Allowed(c))
                    continue;
                AppendLog(c.name + ": " + c.help);
            }
        }

        void Hide(string[] args)
        {
            if (visibilityChanged != null)
                visibilityChanged(false);
        }
    }
}
