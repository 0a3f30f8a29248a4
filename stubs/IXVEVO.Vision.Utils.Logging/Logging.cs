// Stand-in for the product's logging library IXVEVO.Vision.Utils.Logging, which can't be had
// here: only the members that the translation manager calls, writing plain lines to a log file.
using System;
using System.IO;

namespace IXVEVO.Vision.Utils.Logging
{
    /// <summary>
    /// One entry written to the log.
    /// </summary>
    public class LogItem
    {
        /// <summary>
        /// Level of the entry: Dbg3, Dbg2 or Error.
        /// </summary>
        public string Level { get; }

        /// <summary>
        /// The engine's module code plus the code given with the entry.
        /// </summary>
        public int Code { get; }

        /// <summary>
        /// Text of the entry.
        /// </summary>
        public string Message { get; }

        /// <summary>
        /// Construct a LogItem
        /// </summary>
        public LogItem(string level, int code, string message)
        {
            Level = level;
            Code = code;
            Message = message;
        }
    }

    /// <summary>
    /// Writes log entries at the levels that the callers use.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Writes a detailed debug entry.
        /// </summary>
        LogItem Dbg3(int code, string message);

        /// <summary>
        /// Writes a debug entry.
        /// </summary>
        LogItem Dbg2(int code, string message);

        /// <summary>
        /// Writes an error entry.
        /// </summary>
        LogItem Error(int code, string message);
    }

    /// <summary>
    /// Logger that appends one line per entry to its log file.
    /// </summary>
    public class LoggerEngine : ILogger
    {
        private static readonly object fileLock = new object();
        private readonly string name;
        private readonly string logPath;
        private readonly int moduleCode;

        /// <summary>
        /// Construct a LoggerEngine
        /// </summary>
        /// <param name="name">Name written with each entry.</param>
        /// <param name="logPath">Log file; backslashes are taken as folder separators.</param>
        /// <param name="code">Module code added to each entry's code.</param>
        public LoggerEngine(string name, string logPath, int code)
        {
            this.name = name;
            this.logPath = logPath.Replace('\\', Path.DirectorySeparatorChar);
            moduleCode = code;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(this.logPath)));
        }

        public LogItem Dbg3(int code, string message)
        {
            return Write("Dbg3", code, message);
        }

        public LogItem Dbg2(int code, string message)
        {
            return Write("Dbg2", code, message);
        }

        public LogItem Error(int code, string message)
        {
            return Write("Error", code, message);
        }

        private LogItem Write(string level, int code, string message)
        {
            LogItem item = new LogItem(level, moduleCode + code, message);
            lock (fileLock)
            {
                File.AppendAllText(logPath, String.Format("{0:O}\t{1}\t{2}\t{3}\t{4}{5}",
                    DateTime.Now, item.Level, item.Code, name, item.Message, Environment.NewLine));
            }
            return item;
        }
    }
}
