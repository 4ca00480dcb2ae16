using System;
using System.IO;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// Appends timestamped lines to the log file (standard output when no file is named). Info
    /// lines of a verbosity above the level are left out; errors are always written.
    /// </summary>
    internal class Logger
    {
        private string file;
        private int level;

        public Logger(string file, int level)
        {
            this.file = file;
            this.level = level;
            Write("I", "Log level " + level);
        }

        public void Info(string msg)
        {
            Info(msg, 1);
        }

        public void Info(string msg, int verbosity)
        {
            if (verbosity <= level) Write("I", msg);
        }

        public void Error(string err, string source, ErrorCodes code)
        {
            Write("E", "[" + (int)code + "] " + err + (source == null ? "" : ": " + source));
        }

        private void Write(string kind, string msg)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + kind + " " + msg;
            lock (this) {
                if (file == null) Console.WriteLine(line);
                else File.AppendAllText(file, line + Environment.NewLine);
            }
        }
    }
}
