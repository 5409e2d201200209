using System;
using System.IO;

namespace Example
{
    /// <summary>
    /// Starts the game and reads commands from standard input (see the README). The saves go to
    /// the folder given as the first argument, or BOTTLE_DATA, or ./example-data.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("BOTTLE_DATA") ?? "example-data";
            Directory.CreateDirectory(data);
            var game = Commands.Start(Path.GetFullPath(data));
            string line;
            while ((line = Console.ReadLine()) != null && game.Run(line))
            {
            }
        }
    }
}
