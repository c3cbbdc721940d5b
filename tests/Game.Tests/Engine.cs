// Shared test setup: a fresh engine and an empty save folder per test; the game's state is global,
// so tests run one at a time.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests
{
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataDir;

        protected EngineTest()
        {
            DataDir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(DataDir);
            Environment.SetEnvironmentVariable("GAME_DATA_DIR", DataDir);
            EngineLoop.Reset();
        }

        public virtual void Dispose()
        {
            EngineLoop.Reset();
            try { Directory.Delete(DataDir, true); } catch (IOException) { }
        }
    }
}
