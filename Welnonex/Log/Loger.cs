/*
 * Writes timestamped, colored lines to the console, with Error in red and Info in whatever color
 * is current.
 */
using System;

namespace Welnonex.Log
{
    /// <summary>
    /// 控制台日志
    /// </summary>
    public static class Loger
    {
        private static readonly object sync = new object();

        public static void Console(string message, ConsoleColor color)
        {
            // The lock keeps one call's color change, write and restore from interleaving with
            // another thread's, which would leave lines in the wrong color.
            lock (sync)
            {
                var old = System.Console.ForegroundColor;
                System.Console.ForegroundColor = color;
                System.Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + message);
                System.Console.ForegroundColor = old;
            }
        }

        public static void Error(string message)
        {
            Console("[error] " + message, ConsoleColor.Red);
        }

        public static void Info(string message)
        {
            Console("[info] " + message, System.Console.ForegroundColor);
        }
    }
}
