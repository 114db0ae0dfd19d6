// Does the Unity player's part: starts the game from the typed seed, then reads commands from standard input.
using System;

/// <summary>
/// dotnet run --project host -- [SEED]; exits with 1 when the Preloader stopped the game.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        string seed = SceneBuilder.SeedText(args.Length > 0 ? args[0] : "");
        SceneBuilder.Build(Utilities.GetCitySeedIntFromString(seed));
        UnityEngine.EngineLoop.Play();
        if (!Commands.Started)
        {
            Console.WriteLine("The game did not start: the Preloader stopped it (its error is above).");
            return 1;
        }

        var commands = new Commands();
        Console.WriteLine(commands.Summary(seed));
        for (string line; (line = Console.ReadLine()) != null && line.Trim() != "quit";)
        {
            Console.WriteLine(commands.Run(line));
        }

        return 0;
    }
}
