/*
 * Writes log messages by appending lines to a text file, with LogHelper choosing the logger by
 * target.
 */
using System;
using System.IO;

namespace SydaVio
{
    public abstract class LogBase
    {
        /// <summary>
        /// Static and in the base class, so every logger instance, whatever its subclass, locks on
        /// this same object.
        /// </summary>
        protected static readonly object lockObj = new object();

        public abstract void Log(String message);
    }

    public class FileLogger : LogBase
    {
        /// <summary>
        /// A relative name, so File.AppendText resolves it against the process's current directory
        /// and creates the file if absent.
        /// </summary>
        public String filePath = "LordeNiaLog.txt";

        public override void Log(String message)
        {
                lock (lockObj)
                {
                    using (StreamWriter sw = File.AppendText(filePath))
                    {
                        sw.WriteLine(message);
                        sw.Close();
                    }
                }
            
        }
    }
    

    

    public enum LogTarget
    {
        FILE
    }

    public static class LogHelper
    {
        static LogBase logger;

        public static void Log(LogTarget target, String message)
        {
            switch (target)
            {
                case LogTarget.FILE:
                    // A new logger is created on every call; they all share one lock object.
                    logger = new FileLogger();
                    logger.Log(message); break;
            }
        }
    }
}
