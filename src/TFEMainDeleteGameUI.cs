/*
 * Deletes the saved game named in tmp, replaces the current player with a fresh one, then has the
 * load panel drop that entry.
 */
using UnityEngine;
using TMPro;


public class TFEMainDeleteGameUI : MonoBehaviour
{
    public TFEMainLoadGameUI loadPanel;

    public TextMeshProUGUI tmp;

    public void DeleteGame()
    {
        PlayerManager.RemovePlayer(tmp.text);

        TFE.player = new TFE.Player();
        loadPanel.DeleteGame(tmp.text);
    }
}
