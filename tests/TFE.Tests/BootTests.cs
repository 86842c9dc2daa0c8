/*
 * Boots the game's assembly, reached through the extern alias game, and checks what the boot
 * leaves behind: settings, English as the language, the dictionary and the KeyboardBehaviour
 * object.
 */
extern alias game;
using System.Threading;
using UnityEngine;
using WelraNo.Settings;
using Xunit;
using Game = game::TFE;

namespace TFE.Tests
{
    public class BootTests : EngineTest
    {
        // Boots the game's assembly and runs frames until the dictionary database is open.
        internal static void BootGame()
        {
            EngineHost.Boot(typeof(Game).Assembly, null);
            // At most 3000 frames with 10 ms sleeps, about 30 s in all; the loop itself never
            // fails, and the caller's asserts do the checking.
            for (int i = 0; i < 3000 && !Game.Dictionary.initialized; i++)
            {
                Frames(1);
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void BootLoadsSettingsSetsEnglishAndOpensTheDictionaryFromResources()
        {
            BootGame();

            Assert.True(Game.Dictionary.initialized);
            Assert.Equal(Lang.LanguageCode.EN, Lang.selectedLanguage);
            Assert.Equal(8, Settings<TFESettings>.instance.hullColors.Count);
            Assert.Equal(3, Settings<TFESettings>.instance.hard.powerUp2EnergyMultiplier);
            Assert.Equal("TFE/Dictionaries/", Settings<TFEDictionarySettings>.instance.resourcesPath);
            Assert.Equal("fj", TFELanguageSettings.GetCharset().droids[0]);
            Assert.NotNull(GameObject.Find("KeyboardBehaviour"));
        }
    }
}
