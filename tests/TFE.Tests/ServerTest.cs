using System;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // A test against a stand-in server: frames run until the reply has come (real time, a few seconds at most).
    public abstract class ServerTest : EngineTest
    {
        protected static void Until(Func<bool> done)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                Assert.True(clock.Elapsed < TimeSpan.FromSeconds(10), "no reply in time");
                EngineHost.Tick();
                Thread.Sleep(2);
            }
        }
    }
}
