// Writes what a mission's screen would show as it changes: words that appear on enemies and their typing progress,
// ships that come and go, energy, lives, shields, power-up charges (cooling while in use), time stop, pause and the mission's end.
using System;
using System.Collections.Generic;
using System.Linq;
using SRF.Components;

public class MissionReport
{
    readonly Dictionary<TFEGPWord, string> words = new Dictionary<TFEGPWord, string>();
    int ships, energy = -1, lives = -1, shields = -1;
    bool paused, slowed;
    string charges;
    TFE.GamePlay.Mission state = TFE.GamePlay.Mission.Undefined;

    public void Frame()
    {
        var gp = SRSingleton<TFEGP>.Instance;
        if (gp == null || gp.activeShips == null || TFE.Words.words == null) return;
        // A word is shown once its part is open to typing (its enemy has come close).
        foreach (var w in TFE.Words.words.Where(w => !string.IsNullOrEmpty(w.word) && w.gameObject.activeInHierarchy && w.GetComponentInParent<TFEGPObjectPart>()?.active != false))
        {
            string shown = w.word.Substring(0, Math.Min(w.charIndex, w.word.Length));
            if (!words.TryGetValue(w, out string was)) Console.WriteLine("word : " + w.word);
            else if (was != shown && shown.Length > 0) Console.WriteLine("hit  : " + w.word + " : " + shown);
            words[w] = shown;
        }
        foreach (var w in words.Keys.Where(w => !TFE.Words.words.Contains(w) || !w.gameObject.activeInHierarchy).ToList()) words.Remove(w);
        if (gp.activeShips.Count != ships)
        {
            Console.WriteLine("ships: " + gp.activeShips.Count + " on screen, " + gp.totalShipsDestroyed + " destroyed");
            ships = gp.activeShips.Count;
        }
        Changed(ref energy, TFE.gamePlay.data.energy, "energy");
        Changed(ref lives, TFE.gamePlay.lives, "lives");
        Changed(ref shields, TFE.gamePlay.shields, "shields");
        string now = string.Join(", ", new[] { TFE.PowerUpTypes.AtomBomb, TFE.PowerUpTypes.Laser, TFE.PowerUpTypes.TimeStop }.Select(type =>
            type + " " + TFE.gamePlay.PowerUps[type].count + (TFE.gamePlay.PowerUps[type].active ? " (cooling)" : "")));
        if (now != charges) Console.WriteLine("charges: " + (charges = now));
        if (gp.timeStoped != slowed) Console.WriteLine((slowed = gp.timeStoped) ? "time stop: ships slowed" : "time stop over");
        if (gp.paused != paused) Console.WriteLine((paused = gp.paused) ? "paused" : "resumed");
        if (TFE.gamePlay.mission != state)
        {
            state = TFE.gamePlay.mission;
            Console.WriteLine("mission " + state + (state == TFE.GamePlay.Mission.Completed ? ", medal " + TFE.gamePlay.medail + ", next mission " + TFE.player.Mission : ""));
        }
    }

    static void Changed(ref int value, int now, string name)
    {
        if (value != now) Console.WriteLine(name + ": " + now);
        value = now;
    }
}
