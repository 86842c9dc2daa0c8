/*
 * Adds ten engine components through one GameObject constructor and runs two frames, checking that
 * the object keeps exactly those components and stays active.
 */
using System;
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // The empty scene components can be added and run frames without effect.
    public class EmptyComponentTests : EngineTest
    {
        [Fact]
        public void EmptySceneComponentsAddAndRun()
        {
            Type[] empty = { typeof(TFEMain), typeof(TFEGame), typeof(TFEHeadquarter), typeof(TFEMedails), typeof(TFEShop), typeof(TFETraining), typeof(EmptyTest), typeof(CustomDefineTester), typeof(TFEPowerUp), typeof(TFEPowerUpAction) };
            var go = new GameObject("Scene", empty);
            Frames(2);

            // Equal counts mean no component added, removed or destroyed another during the
            // frames.
            Assert.Equal(empty.Length, go.GetComponents<MonoBehaviour>().Length);
            Assert.True(go.activeInHierarchy);
        }
    }
}
