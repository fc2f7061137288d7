// Starts the game at scene 0 and reads commands, one a line, from standard input.
// Options: --data DIR (where saved progress is kept), --resolution NAME (the camera's resolution override).
using System;

namespace Example
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string data = null, resolution = null;
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if (args[i] == "--data") data = args[i + 1];
                else if (args[i] == "--resolution") resolution = args[i + 1];
            }

            var game = new Game(data, resolution);
            Console.WriteLine(game.Status());
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (!game.Execute(line)) return;
            }
        }
    }
}
