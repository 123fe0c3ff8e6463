// Stand-in for the Unity player: builds scene 0 (or the viewer's scene) and runs frames until a frame count or Application.Quit.
// Usage: dotnet run --project stubs/UnityPlayer -- [--frames N] [--data DIR] [--server URL] [--player-id ID] [--fast] [--viewer]
using System;
using System.Diagnostics;
using System.Threading;
using JalsatoGameLib;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace UnityPlayer
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            int frames = 600;
            string server = null;
            bool fast = false;
            bool viewer = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--frames": frames = int.Parse(args[++i]); break;
                    case "--data": Application.DataFolder = args[++i]; break;
                    case "--server": server = args[++i]; Environment.SetEnvironmentVariable(GameLibSettings.ServerVariable, server); break;
                    case "--player-id": Environment.SetEnvironmentVariable(GameLibSettings.PlayerIdVariable, args[++i]); break;
                    case "--fast": fast = true; break;
                    case "--viewer": viewer = true; break;
                    default: Console.Error.WriteLine("unknown argument " + args[i]); return 2;
                }
            }
            Action build = viewer ? (Action)ViewerScene.Build : () => Scene0.Build(server);
            SceneManager.sceneBuilder = index => build();
            build();
            var clock = Stopwatch.StartNew();
            for (int frame = 0; frame < frames && !Application.isQuitting; frame++)
            {
                PlayerLoop.RunFrame();
                // Real time paces the frames, so that network replies and timeouts keep their proportions.
                var ahead = (frame + 1) * Time.frameStep - clock.Elapsed.TotalSeconds;
                if (!fast && ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
            }
            Console.WriteLine("frames run: " + Time.frameCount);
            return 0;
        }
    }
}
