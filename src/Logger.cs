/*
 * Writes the library's log to standard error, one line an entry: time, level, logger name and
 * message. A logger is named by the string it is given, or by the type of the object that asks.
 */
using System;

namespace Logger
{
    public class Logger
    {
        private readonly string mName;

        private Logger(string name)
        {
            mName = name;
        }

        public static Logger GetLogger(object owner)
        {
            return new Logger(owner as string ?? owner.GetType().Name);
        }

        public void Info(string message)
        {
            Write("INFO", message);
        }

        public void Debug(string message)
        {
            Write("DEBUG", message);
        }

        public void Error(string message, Exception ex)
        {
            Write("ERROR", message + ": " + ex);
        }

        private void Write(string level, string message)
        {
            Console.Error.WriteLine("{0:yyyy-MM-dd HH:mm:ss.fff} {1} {2} - {3}", DateTime.Now, level, mName, message);
        }
    }
}
