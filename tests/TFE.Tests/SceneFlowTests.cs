/*
 * Runs the scene helpers on the engine host: ForieroLoadScene's timed intro with SceneScript's
 * fade overlay, tapping to skip, DoNotDestroy, SceneFade, the ForieroTVOFF quit panel and the
 * xNode scene graph. IntroThenMenu registers an Intro scene whose loader points at Menu and boots
 * into it. The loads counter catches a skip that loads twice.
 */
using HedgehogTeam.EasyTouch;
using UnityEngine;
using WelraNo.xNode.SceneManager;
using UnityEngine.SceneManagement;
using Xunit;

namespace TFE.Tests
{
    // Scene flow: the intro scene fades in, waits, fades out and loads the next scene.
    public class SceneFlowTests : EngineTest
    {
        int loads;

        void IntroThenMenu(float sceneDuration)
        {
            EngineHost.RegisterScene("Intro", () =>
            {
                var load = new GameObject("Intro").AddComponent<ForieroLoadScene>();
                load.sceneToLoad = "Menu";
                load.sceneDuration = sceneDuration;
            });
            EngineHost.RegisterScene("Menu", () => new GameObject("Menu"));
            EngineHost.Boot(typeof(ForieroLoadScene).Assembly, "Intro");
            // Added after Boot, so only later loads are counted; the tap test expects just the
            // Menu one.
            SceneManager.sceneLoaded += (s, m) => loads++;
        }

        [Fact]
        public void LoadSceneFadesInWaitsFadesOutAndLoads()
        {
            IntroThenMenu(1);

            // With 0.1 as each frame's step and a 1-second duration: at 1.5 s the overlay is off
            // and Intro is still active, at 2.5 s the fade-out is under way with alpha between 0.2
            // and 0.8, and at 3.5 s Menu is loaded with the overlay opaque.
            Frames(15, 0.1f);
            Assert.False(SceneScript.fade);
            Assert.Equal("Intro", SceneManager.GetActiveScene().name);

            Frames(10, 0.1f);
            Assert.True(SceneScript.fade);
            Assert.InRange(SceneScript.fadeColor.a, 0.2f, 0.8f);

            Frames(10, 0.1f);
            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(1f, SceneScript.fadeColor.a);
            Assert.NotNull(Object.FindObjectOfType<SceneScript>());
            new GameObject("Menu").AddComponent<SceneScript>(); // two later scenes' own overlays: the kept one ends both
            new GameObject("Menu").AddComponent<SceneScript>();
            Assert.Single(Object.FindObjectsOfType<SceneScript>());
        }

        [Fact]
        public void TapSkipsTheWaitAndLoadsOnce()
        {
            // A 10-second duration would keep Intro well past these 2.4 seconds, so reaching Menu
            // shows the tap skipped the wait, and the second tap must not load again.
            IntroThenMenu(10);
            Frames(12, 0.1f);

            EasyTouch.RaiseSimpleTap(null);
            EasyTouch.RaiseSimpleTap(null);
            Frames(12, 0.1f);

            Assert.Equal("Menu", SceneManager.GetActiveScene().name);
            Assert.Equal(1, loads);
        }

        [Fact]
        public void DoNotDestroyKeepsItsObjectThroughASceneLoad()
        {
            EngineHost.RegisterScene("Menu", () => { });
            var kept = new GameObject("Music", typeof(DoNotDestroy));
            var dropped = new GameObject("Intro");
            // The plain object goes with the old scene while the DoNotDestroy one remains.
            SceneManager.LoadScene("Menu");
            Assert.True(kept != null);
            Assert.True(dropped == null);
        }

        [Fact]
        public void SceneFadeInClearsTheOverlayAndRemovesItself()
        {
            // A 0.5-second fade starts the overlay white; 40 frames later the overlay is off and
            // the SceneFade component has destroyed itself.
            var fade = new GameObject("Fade").AddComponent<SceneFade>();
            fade.fadeTime = 0.5f;
            Frames(1);
            Assert.True(SceneScript.fade);
            Assert.Equal(Color.white, SceneScript.fadeColor);

            Frames(40);
            Assert.False(SceneScript.fade);
            Assert.True(fade == null);
        }

        [Fact]
        public void TVOffCollapsesShowsThePanelAndQuitsUnlessBackIsOffered()
        {
            var panel = new GameObject("Panel", typeof(RectTransform));
            var back = new GameObject("Back", typeof(RectTransform));
            panel.SetActive(false);
            var tv = new GameObject("TV").AddComponent<ForieroTVOFF>();
            tv.panelRT = panel.GetComponent<RectTransform>();
            tv.backButtonRT = back.GetComponent<RectTransform>();

            // At 0.05 a frame: at 0.5 s the panel is still hidden, by 1.25 s it shows without the
            // back button, and by 2.5 s the application is quitting.
            Frames(10, 0.05f);
            Assert.False(panel.activeSelf);
            Frames(15, 0.05f);
            Assert.True(panel.activeSelf);
            Assert.False(back.activeSelf);
            Assert.False(Application.isQuitting);
            Frames(25, 0.05f);
            Assert.True(Application.isQuitting);
        }

        [Fact]
        public void TVOffBackBeforeTheQuitCancelsIt()
        {
            var tv = new GameObject("TV").AddComponent<ForieroTVOFF>();
            tv.panelRT = new GameObject("Panel", typeof(RectTransform)).GetComponent<RectTransform>();
            tv.backButtonRT = new GameObject("Back", typeof(RectTransform)).GetComponent<RectTransform>();

            // OnBackClick at 1.5 s, before the quit, keeps Application.isQuitting false through
            // two more seconds.
            Frames(30, 0.05f);
            tv.OnBackClick();
            Frames(40, 0.05f);
            Assert.False(Application.isQuitting);
        }

        [Fact]
        public void SceneGraphConnectionsSetAndClearExits()
        {
            var graph = ScriptableObject.CreateInstance<ScenesGraph>();
            var intro = graph.AddNode<SceneNode>();
            var menu = graph.AddNode<SceneNode>();
            var game = graph.AddNode<SceneNode>();
            menu.name = "Menu";
            intro.exits.Add(new SceneSettings.SceneReferenceItem());
            // The dynamic port named "exits 0" stands for exits[0], so connecting it copies the
            // target node's sceneItem GUID into that entry.
            var exit = intro.AddDynamicOutput(typeof(SceneSettings.SceneReferenceItem), "exits 0");

            exit.Connect(menu.GetInputPort("enter"));
            Assert.Equal(menu.sceneItem.internalGUID, intro.exits[0].internalGUID);
            Assert.Equal("Menu", intro.GetValue(exit));

            // A second connection replaces the first, leaving one connection that carries the game
            // node's GUID.
            exit.Connect(game.GetInputPort("enter"));
            Assert.Equal(game.sceneItem.internalGUID, intro.exits[0].internalGUID);
            Assert.Equal(1, exit.ConnectionCount);

            // Disconnecting empties both the GUID and the port's value.
            exit.Disconnect(game.GetInputPort("enter"));
            Assert.Equal("", intro.exits[0].internalGUID);
            Assert.Equal("", intro.GetValue(exit));

            // OnEnter makes the node the graph's current one.
            game.OnEnter();
            Assert.Same(game, graph.current);
        }
    }
}
