using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

// The engine stand-in is one static player: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Starts each test on a fresh player (no objects, clock at zero, empty data folder).</summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            PlayerLoop.Reset();
            Application.DataFolder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
        }

        public virtual void Dispose()
        {
            PlayerLoop.Reset();
        }

        /// <summary>Runs frames until the condition holds, giving background I/O a moment between frames.</summary>
        protected static bool RunUntil(Func<bool> condition, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                PlayerLoop.RunFrame();
                if (i % 10 == 9) Thread.Sleep(1);
            }
            return condition();
        }
    }

    /// <summary>An engine test with the game server stand-in running on a free loopback port.</summary>
    public abstract class ServerTest : EngineTest
    {
        protected readonly GameServer.Server Server;

        protected ServerTest()
        {
            Server = new GameServer.Server();
            Server.Start(0);
        }

        public override void Dispose()
        {
            base.Dispose();
            Server.Stop();
        }
    }
}
