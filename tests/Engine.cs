using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine and the game's managers are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Base of the tests that run the game's code on the engine stand-in: each test starts from an
    /// empty scene, at time zero, with its own persistent data folder.
    /// </summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineLoop.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Application.persistentDataPath);
        }

        public void Dispose()
        {
            EngineLoop.Reset();
        }
    }
}
