/*
 * Writes timestamped INFO lines to the console, tagged with the short name of the type the logger
 * was made for.
 */
using System;

namespace file_runner.service
{
    //简单日志，输出到控制台
    public class Logger
    {
        private string name;

        public static Logger getLogger(Type type)
        {
            return new Logger() { name = type.Name };
        }

        public void info(string msg)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " INFO " + name + " - " + msg);
        }
    }
}
