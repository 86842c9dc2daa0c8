using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// The speech bubbles of one canvas: a spawn pool placed under the canvas, with the default
/// bubble settings. Every pool is listed in pools, where the bubble actions look it up.
/// </summary>
public class SpeechBubblePROCanvasPool : MonoBehaviour
{
    public static List<SpeechBubblePROCanvasPool> pools = new List<SpeechBubblePROCanvasPool>();

    public Canvas canvas;
    public SpeechBubblePROSettings settings;
    public SpawnPool pool;
    /// <summary>
    /// While set, new bubbles wait before showing and the shown ones are paused.
    /// </summary>
    public bool paused;

    /// <summary>
    /// Makes the pool named poolName under the canvas, or, when that pool exists, gives it the new
    /// canvas and settings.
    /// </summary>
    public static SpeechBubblePROCanvasPool Init(Canvas canvas, SpeechBubblePROSettings settings, string poolName)
    {
        var canvasPool = pools.FirstOrDefault(p => p != null && p.pool.poolName == poolName);

        if (canvasPool == null)
        {
            var spawnPool = PoolManager.Pools.Create(poolName);
            spawnPool.transform.SetParent(canvas.transform, false);
            canvasPool = spawnPool.gameObject.AddComponent<SpeechBubblePROCanvasPool>();
            canvasPool.pool = spawnPool;
            pools.Add(canvasPool);
        }

        canvasPool.canvas = canvas;
        canvasPool.settings = settings;
        return canvasPool;
    }

    void OnDestroy()
    {
        pools.Remove(this);
    }

    /// <summary>
    /// Spawned bubbles stay inactive until they show, so inactive ones are included.
    /// </summary>
    IEnumerable<SpeechBubblePROBubble> Bubbles(string bubbleId = null)
    {
        return pool.group.GetComponentsInChildren<SpeechBubblePROBubble>(true)
            .Where(bubble => bubble.isAlive && (bubbleId == null || bubble.settings.id == bubbleId))
            .ToList();
    }

    public void Kill()
    {
        foreach (ISBProBubble bubble in Bubbles()) bubble.DoKill();
    }

    public void KillBubble(string bubbleId)
    {
        foreach (ISBProBubble bubble in Bubbles(bubbleId)) bubble.DoKill();
    }

    public void Pause(bool pause)
    {
        paused = pause;
        PauseBubbles(Bubbles(), pause);
    }

    public void PauseBubble(string bubbleId, bool pause)
    {
        PauseBubbles(Bubbles(bubbleId), pause);
    }

    static void PauseBubbles(IEnumerable<SpeechBubblePROBubble> bubbles, bool pause)
    {
        foreach (ISBProBubble bubble in bubbles)
        {
            if (pause) bubble.DoPause();
            else bubble.DoUnpause();
        }
    }
}
