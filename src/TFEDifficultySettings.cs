/*
 * Per-difficulty tuning: a spawn-time multiplier, limited to 1 to 4 in the Inspector, and a
 * power-up energy multiplier.
 */
using UnityEngine;
using DG.Tweening;
using static Lang;
using WelraNo.Settings;

public class TFEDifficultySettings : ScriptableObject
{
    [Range(1f, 4f)]
    public float spawnTimeMultiplier;
    public int powerUp2EnergyMultiplier = 1;
}
