using System.Collections.Generic;
using UnityEngine;
using TMPro;


/// <summary>
/// Lists the saved games as buttons each time it is shown. A checked button loads its game and
/// names it in selectedText, which the delete panel reads.
/// </summary>
public class TFEMainLoadGameUI : MonoBehaviour
{
    public TFEMainLoadGameButtonUI buttonPrefab;
    public Transform content;
    public TextMeshProUGUI selectedText;

    readonly List<TFEMainLoadGameButtonUI> buttons = new List<TFEMainLoadGameButtonUI>();

    void OnEnable()
    {
        foreach (var b in buttons) Destroy(b.gameObject);
        buttons.Clear();

        foreach (var name in PlayerManager.players)
        {
            var button = Instantiate(buttonPrefab, content);
            button.loadGameUI = this;
            button.text.text = name;
            buttons.Add(button);
        }
    }

    public void OnGameClick(TFEMainLoadGameButtonUI button)
    {
        if (!button.toggle.isOn) return;

        foreach (var b in buttons)
            if (b != button) b.toggle.isOn = false;

        TFE.LoadGame(button.text.text);
        selectedText.text = button.text.text;
    }

    public void DeleteGame(string name)
    {
        var button = buttons.Find(b => b.text.text == name);
        if (button == null) return;

        buttons.Remove(button);
        Destroy(button.gameObject);
        selectedText.text = "";
    }
}
