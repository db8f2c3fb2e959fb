using System;
using System.IO;
using System.Runtime.CompilerServices;
using Xunit;

// The game, like Unity, runs on one thread: its card definitions and the engine are shared.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Game.Tests {
    static class TestData {
        // the game's data folder is a fresh temporary one
        [ModuleInitializer]
        internal static void Init() {
            var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable(UnityEngine.Application.DataPathSetting, dir);
        }
    }
}
