using System;
using System.IO;
using UnityEngine;

namespace TFE.Tests
{
    // Each test starts on a fresh engine with its own persistent-data folder.
    public abstract class EngineTest : IDisposable
    {
        protected readonly string DataPath = Path.Combine(Path.GetTempPath(), "tfe-test-" + Guid.NewGuid().ToString("N"));

        protected EngineTest()
        {
            Directory.CreateDirectory(DataPath);
            Environment.SetEnvironmentVariable("TFE_PERSISTENT_DATA_PATH", DataPath);
            EngineHost.Reset();
        }

        protected static void Frames(int count, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < count; i++) EngineHost.Tick(deltaTime);
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
