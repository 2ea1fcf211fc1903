/*
 * Writes formatted console lines in a color chosen by each public method, serialized through one
 * shared lock.
 */
using System;


namespace Infrastructure.HelperClasses
{
    /// <summary>
    /// Implements a set of methods providing write operation in console mode in color.
    /// </summary>
    public static class ConsoleLogger
    {
        /// <summary>
        /// One lock for all prints keeps the color change, write and restore of one call from
        /// interleaving with another thread's.
        /// </summary>
        private static object Lock_ = new object();


        #region Private Methods
        private static void WriteLine(ConsoleColor color, string message, params object[] args)
        {
            lock (Lock_)
            {
                // The previous color is saved and restored afterward so that later plain console
                // output keeps its color.
                var currentColor = Console.ForegroundColor;
                Console.ForegroundColor = color;
                // The message always goes through string.Format, so any literal brace in it must
                // be doubled even when no args are given.
                Console.WriteLine(string.Format(message, args));
                Console.ForegroundColor = currentColor;
            }
        }
        #endregion

        #region Public Methods
        public static void AlertPrint(string message, params object[] args)
        {
            WriteLine(ConsoleColor.Yellow, message, args);
        }

        public static void ErrorPrint(string message, params object[] args)
        {
            WriteLine(ConsoleColor.Red, message, args);
        }

        public static void SuccessPrint(string message, params object[] args)
        {
            WriteLine(ConsoleColor.Green, message, args);
        }

        public static void Print(string message, params object[] args)
        {
            WriteLine(ConsoleColor.White, message, args);
        }

        public static void Print()
        {
            // Writes a blank line without taking the lock and without changing color.
            Console.WriteLine();
        }
        #endregion
    }
}
