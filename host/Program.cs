using System;

/// <summary>
/// Starts the game: dotnet run --project host [-- SCENE] [--android] [--seed N], then one command a
/// line on standard input.
/// </summary>
public static class Program
{
    public static void Main(string[] args)
    {
        int scene = 0;
        bool android = false;
        int? seed = null;
        for (int i = 0; i < args.Length; i++)
        {
            if (args[i] == "--android")
            {
                android = true;
            }
            else if (args[i] == "--seed" && i + 1 < args.Length)
            {
                seed = int.Parse(args[++i]);
            }
            else
            {
                scene = int.Parse(args[i]);
            }
        }
        GameHost host = new GameHost(scene, android, seed);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!host.Run(line))
            {
                return;
            }
        }
        host.Run("quit");
    }
}
