/*
 * One entry in the load-game list, which hands itself to the owning panel whenever its toggle
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TFEMainLoadGameButtonUI : MonoBehaviour
{
    public TFEMainLoadGameUI loadGameUI;
    public TextMeshProUGUI text;
    public Toggle toggle;
    public Image buttonImage;

    public PlayerManager.GamePlayer player;

    private void OnEnable()
    {
        toggle.onValueChanged.AddListener
        (
            delegate (bool b) 
            {
                // Runs for both on and off changes, because the bool is ignored and the button
                // always passes itself.
                loadGameUI.OnGameClick(this);
            }
        );
    }
}
