// A mission scene's objects for typing, built in code as the scene and its prefabs would hold them (art is
// blank): camera, brain ship, the gameplay and spawning managers, the target line pool, and enemy words
// that come after the mission's start. What the screen would show of the words is written out.
// The tests compile this file too, where the name TFE stands for the game's static class through the alias game.
#if TESTS
extern alias game;
#endif
using System;
using System.Collections;
using PathologicalGames;
using TMPro;
using UnityEngine;
using WelraNo.Settings;
#if TESTS
namespace TFE.Tests {
using TFE = game::TFE;
#endif

public static class TypingScene
{
    public static void Build()
    {
        var gp = Scene();
        TFE.Words.OnWordFocused = w => { if (w.state != TFE.WordState.Done) Console.WriteLine("typing " + w.word + " : " + w.word.Substring(0, w.charIndex)); };
        gp.StartCoroutine(Spawn());
    }

    // The scene's objects for typing: camera, brain ship, target line prefab and pool, and the gameplay and spawning managers.
    public static TFEGP Scene()
    {
        new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
        var bs = new GameObject("BrainShip", typeof(TFEGPBrainShip), typeof(PlayMakerFSM), typeof(TFEGPParticleUtilities)).GetComponent<TFEGPBrainShip>();
        bs.mainFSM = bs.hullFSM = bs.GetComponent<PlayMakerFSM>(); // the skins are written into them at the mission's start
        bs.engineParticleUtilities = bs.GetComponent<TFEGPParticleUtilities>();
        bs.enabled = false;
        var targetLine = EngineHost.Prefab(() =>
        {
            var go = new GameObject("TargetLine", typeof(LineRenderer), typeof(TFEGPTargetLine));
            go.GetComponent<TFEGPTargetLine>().lineRenderer = go.GetComponent<LineRenderer>();
            return go;
        });
        Settings<PrefabSettings>.instance.items.Add(new PrefabItem { id = "target_line", category = "bs_projectiles", prefab = targetLine });
        PoolManager.Pools.Create("TargetLines");
        return new GameObject("GP", typeof(TFEGP), typeof(TFEGPSpawningManager)).GetComponent<TFEGP>();
    }

    // Three words after the mission's start; a finished word leaves and a new one comes.
    static IEnumerator Spawn()
    {
        yield return null;
        for (int length = 3; length <= 5; length++) Word(length);
    }

    // The next word comes a frame later, once the typed key has gone through the words on screen.
    static IEnumerator Next(int length)
    {
        yield return null;
        Word(length);
    }

    static void Word(int length)
    {
        var word = NewWord(length);
        var go = word.gameObject;
        string text = "";
        word.OnWordReady = () => Console.WriteLine("word : " + (text = word.word));
        word.OnDone = () =>
        {
            Console.WriteLine("done : " + text);
            UnityEngine.Object.Destroy(go);
            SRF.Components.SRSingleton<TFEGP>.Instance.StartCoroutine(Next(length));
        };
        go.SetActive(true);
    }

    // A word as the enemy prefabs hold it, inactive until its handlers are set.
    public static TFEGPWord NewWord(int length)
    {
        var go = new GameObject("Word");
        go.SetActive(false);
        var word = go.AddComponent<TFEGPWord>();
        word.initialState = TFE.WordState.Active;
        word.length = length;
        word.tmp = new GameObject("Text").AddComponent<TextMeshPro>();
        word.tmpBackground = new GameObject("Background").AddComponent<SpriteRenderer>();
        word.backgroundRect = new GameObject("BackgroundRect").AddComponent<RectTransform>();
        word.startingPointRect = new GameObject("StartingPoint").AddComponent<RectTransform>();
        word.partPositionT = new GameObject("Part").transform;
        word.wordPositionT = new GameObject("WordPosition").transform;
        return word;
    }
}
#if TESTS
}
#endif
