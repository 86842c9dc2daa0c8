extern alias game;
using Xunit;
using Game = game::TFE;

namespace TFE.Tests
{
    public class ProfileTests : EngineTest
    {
        [Fact]
        public void EachProfileReadsBackWhatWasSavedUnderItsKeys()
        {
            Game.NewGame("Ann", Game.Difficulty.Hard, Game.Mode.EDU);
            Game.player.data.Mines = 7;
            Game.player.data.Rockets = 3;
            Game.player.Mission = 4;
            Game.NewGame("Bob", Game.Difficulty.Easy, Game.Mode.ARC);
            PlayerManager.Save();

            Game.LoadGame("Ann");
            Assert.Equal("Ann", Game.player.Name);
            Assert.Equal(Game.Difficulty.Hard, Game.player.Difficulty);
            Assert.Equal(Game.Mode.EDU, Game.player.Mode);
            Assert.Equal(7, Game.player.data.Mines);
            Assert.Equal(3, Game.player.data.Rockets);
            Assert.Equal(4, Game.player.LastMission);

            PlayerManager.RemovePlayer("Bob");
            Assert.False(PlayerManager.PlayerNameExists("Bob"));
            Assert.True(PlayerManager.PlayerNameExists("Ann"));
        }
    }
}
