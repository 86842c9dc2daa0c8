/*
 * Shows the current player's energy and crystal counts. It checks every frame but rewrites a text
 * only when its count has changed.
 */
using UnityEngine;
using TMPro;

public class TFEUIEnergyCrystals : MonoBehaviour
{
    public TextMeshProUGUI energyTmp, crystalsTmp;

    /// <summary>
    /// Starting at -1 makes the first UpdateText write both texts, unless a count is itself -1.
    /// </summary>
    int crystals = -1;
    int energy = -1;

    void Start()
    {
        UpdateText();
    }

    void Update()
    {
        UpdateText();
    }

    void UpdateText()
    {
        // TFE.player is read on every call, so a replaced player, such as the one set when a game
        // is deleted, shows up on the next frame.
        if (energy != TFE.player.data.Energy)
        {
            energyTmp.text = TFE.player.data.Energy.ToString();
            energy = TFE.player.data.Energy;
        }
        if (crystals != TFE.player.data.Crystals)
        {
            crystalsTmp.text = TFE.player.data.Crystals.ToString();
            crystals = TFE.player.data.Crystals;
        }
    }
}
