using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace TFE.Tests
{
    public class SceneTests : EngineTest
    {
        [Fact]
        public void DoNotDestroyKeepsItsObjectAcrossASceneLoad()
        {
            GameObject kept = null, dropped = null;
            EngineHost.RegisterScene("Main", () =>
            {
                kept = new GameObject("Music", typeof(DoNotDestroy));
                dropped = new GameObject("Menu");
            });
            EngineHost.RegisterScene("Game", () => new GameObject("Board"));
            EngineHost.Boot(typeof(DoNotDestroy).Assembly, "Main");
            Frames(1);

            SceneManager.LoadScene("Game");

            Assert.True(kept != null);
            Assert.True(dropped == null);
            Assert.Equal("Game", SceneManager.GetActiveScene().name);
            Assert.NotNull(GameObject.Find("Board"));
            Assert.Same(kept, GameObject.Find("Music"));
        }
    }
}
