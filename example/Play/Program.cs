// The host's entry point: registers the scene, runs the frame loop and reads the typed commands.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        int seed = 1;
        for (int i = 0; i < args.Length; i++)
        {
            // ++i consumes the following argument as the seed; any argument that is not a flag is
            // taken as a story file.
            if (args[i] == "--seed") seed = int.Parse(args[++i]);
            else if (args[i] == "--portrait") Host.Portrait = true;
            else if (args[i] == "--auto") SceneBuilder.AutoTest = true;
            else SceneBuilder.StoryFiles.Add(args[i]);
        }
        // Resources is looked for beside the first story file: stories/main.txt uses
        // stories/Resources.
        if (SceneBuilder.StoryFiles.Count > 0)
            Engine.ResourcesPath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(SceneBuilder.StoryFiles[0])), "Resources");
        Host.Begin(seed);
        string line;
        while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
        {
            // Only these three exception types are reported to stderr, and the loop continues; any
            // other exception ends the program.
            try { Host.Do(line); }
            catch (Exception e) when (e is ArgumentException || e is FormatException || e is IndexOutOfRangeException) { Console.Error.WriteLine(e.Message); }
        }
        // In auto mode, input ending without a quit still runs 600 seconds of game time, echoed
        // like a typed command.
        if (SceneBuilder.AutoTest && !Engine.QuitRequested) Host.Do("wait 600");
        Engine.ApplicationQuit();
        return 0;
    }
}
