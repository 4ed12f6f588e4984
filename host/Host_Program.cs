using System;
using UnityEngine;

// The start: builds scene 0, then runs frames and reads the player's commands, one a line, from standard input.
public static class Host_Program
{
    static void Main(string[] args)
    {
        Engine.BuildScene = Host_Scenes.Build;
        Engine.Run(() => Host_Scenes.Build(0));

        Host_Commands commands = new Host_Commands();
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (!commands.Run(line))
                break;
        }
        Console.Out.Flush();
    }
}
