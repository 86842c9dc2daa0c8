extern alias game;
using System.Collections.Generic;
using PathologicalGames;
using UnityEngine;
using UnityEngine.AI;
using Xunit;
using static game::TFE;
using static TFE.Tests.MissionScene;

namespace TFE.Tests
{
    public class ShipTests : EngineTest
    {
        // A ship with one part whose word has the given length.
        internal static GameObject ShipPrefab(int wordLength)
        {
            return EnemyPrefab<TFEGPShip>(wordLength, ship => ship.navMeshAgent = ship.gameObject.AddComponent<NavMeshAgent>());
        }

        // An enemy of the given class in its trigger box with one part whose word has the given length.
        internal static GameObject EnemyPrefab<T>(int wordLength, System.Action<T> setUp) where T : TFEGPObject
        {
            return EngineHost.Prefab(() =>
            {
                var enemy = Enemy<T>(typeof(T).Name, wordLength, true);
                setUp(enemy);
                return enemy.gameObject;
            });
        }

        [Fact]
        public void TypingAShipsWordDestroysTheShip()
        {
            EngineHost.Boot(typeof(TFEGPShip).Assembly, null);
            NewGame("Pilot", Difficulty.Easy, Mode.ARC);
            player.Mission = 1;
            Build(Mission(1, 30));
            Frames(2);
            TFEGPWaveManager.Instance.Pause(true);

            var ship = PoolManager.Pools["Ships"].Spawn(ShipPrefab(4)).GetComponent<TFEGPShip>();
            SRF.Components.SRSingleton<TFEGP>.Instance.activeShips.Add(ship);
            var destroyed = new List<TFEGPShip>();
            ship.OnShipDestroyed = destroyed.Add;
            var word = ship.GetComponentInChildren<TFEGPWord>();
            // The word comes from the dictionary on a worker thread, so frames wait for it in real time.
            for (int i = 0; i < 500 && word.wordLength == 0; i++) { Frames(1); System.Threading.Thread.Sleep(10); }
            ship.InitializeLayers();
            Frames(90);
            Assert.Equal(4, word.word.Length);

            EngineHost.TypeText(word.word.ToLower());
            Frames(120);

            Assert.Equal(new[] { ship }, destroyed);
            Assert.True(ship.destroyedByPlayer);
            Assert.Empty(SRF.Components.SRSingleton<TFEGP>.Instance.activeShips);
            Assert.Equal(4, gamePlay.data.energy);
            Assert.False(PoolManager.Pools["Ships"].IsSpawned(ship.transform));
        }
    }
}
