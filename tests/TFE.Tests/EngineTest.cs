using System;
using System.IO;
using System.Threading;
using HutongGames.PlayMaker;
using UnityEngine;
using Xunit;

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

        // Frames until the condition holds; words come from the dictionary and replies from the stand-in servers on other
        // threads, so this waits in real time too.
        protected static void Until(Func<bool> condition, int frames = 3000, int sleep = 1)
        {
            for (int i = 0; i < frames && !condition(); i++) { Frames(1); Thread.Sleep(sleep); }
            Assert.True(condition());
        }

        // An action as the FSM editor makes it: its fields reset, then set.
        protected static T Made<T>(Action<T> set = null) where T : FsmStateAction, new()
        {
            var action = new T();
            action.Reset();
            set?.Invoke(action);
            return action;
        }

        // An FSM on the object (a new one if none) running the actions in turn, one state each, then "Done".
        protected static PlayMakerFSM Run(GameObject owner, params FsmStateAction[] steps)
        {
            var fsm = (owner ?? new GameObject("Fsm")).AddComponent<PlayMakerFSM>();
            for (int i = 0; i < steps.Length; i++) fsm.AddState("S" + i, steps[i]);
            fsm.AddState("Done");
            for (int i = 0; i < steps.Length; i++) fsm.AddTransition("S" + i, "FINISHED", i + 1 < steps.Length ? "S" + (i + 1) : "Done");
            return fsm;
        }

        protected static TFEGP Gp { get { return TFEGP.Instance; } }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(DataPath, true); } catch (IOException) { }
        }
    }
}
