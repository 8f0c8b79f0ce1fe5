namespace CWAInstaller.Utility
{
    /// <summary>
    /// Reads the installer switches: /name, -name, /name=value or NAME=VALUE. Names match in any
    /// case, and a switch without '=' has the empty string as its value.
    /// </summary>
    public class CommandLineParser
    {
        private static CommandLineParser _instance;
        private static readonly object _lock = new object();
        private Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        private CommandLineParser()
        {
            // The first argument is the program itself.
            this.Parse(Environment.GetCommandLineArgs().Skip(1).ToArray());
        }

        /// <summary>
        /// Built once, from the process's own arguments.
        /// </summary>
        public static CommandLineParser Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (_lock)
                    {
                        if (_instance == null)
                            _instance = new CommandLineParser();
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Replaces what was parsed before.
        /// </summary>
        public void Parse(string[] args)
        {
            var parsed = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string arg in args)
            {
                string item = arg.StartsWith("/") || arg.StartsWith("-") ? arg.Substring(1) : arg;
                int separator = item.IndexOf('=');
                if (separator < 0)
                    parsed[item] = string.Empty;
                else
                    parsed[item.Substring(0, separator)] = item.Substring(separator + 1);
            }
            this.parameters = parsed;
        }

        public bool IsValidParamaeter(string name)
        {
            return this.parameters.ContainsKey(name);
        }

        public bool GetParameterValue(string name, out string value)
        {
            return this.parameters.TryGetValue(name, out value);
        }
    }
}
