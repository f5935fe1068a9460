using System;
using System.IO;
using System.Text;

namespace TalvaVo.Logging
{
    /// <summary>
    /// Log aplikacji. Dopóki nie wywołano Create, komunikaty są pomijane.
    /// </summary>
    public static class Logger
    {
        private static readonly object sync = new object();
        private static readonly StringBuilder buffer = new StringBuilder();
        private static string logFilePath;
        private static Encoding logEncoding;
        private static DateTime lastWrite = DateTime.MinValue;

        /// <summary>
        /// Minimalny odstęp (ms) między zapisami do pliku; komunikaty z tego czasu czekają w buforze.
        /// </summary>
        public static int MinimumLogWritePeriod { get; set; }

        /// <summary>
        /// Tworzy log zapisywany w pliku <paramref name="logFilePath"/> w podanym kodowaniu.
        /// </summary>
        public static void Create(LoggerType type, string logFilePath, Encoding encoding)
        {
            lock (sync)
            {
                // Plik, którego nie można otworzyć do zapisu, zgłasza wyjątek już tutaj; log zostaje wtedy wyłączony.
                File.AppendAllText(logFilePath, "", encoding);
                Logger.logFilePath = logFilePath;
                logEncoding = encoding;
                AppDomain.CurrentDomain.ProcessExit += delegate { lock (sync) Flush(); };
            }
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        public static void Error(string message, Exception ex)
        {
            Write("ERROR", message + Environment.NewLine + ex);
        }

        public static void Warning(string message)
        {
            Write("WARNING", message);
        }

        public static void Debug(string format, params object[] args)
        {
            Write("DEBUG", string.Format(format, args));
        }

        private static void Write(string level, string message)
        {
            lock (sync)
            {
                if (logFilePath == null)
                    return;
                buffer.AppendFormat("{0:yyyy-MM-dd HH:mm:ss} {1}: {2}{3}", DateTime.Now, level, message, Environment.NewLine);
                if ((DateTime.Now - lastWrite).TotalMilliseconds >= MinimumLogWritePeriod)
                    Flush();
            }
        }

        private static void Flush()
        {
            if (buffer.Length == 0)
                return;
            File.AppendAllText(logFilePath, buffer.ToString(), logEncoding);
            buffer.Length = 0;
            lastWrite = DateTime.Now;
        }
    }
}
