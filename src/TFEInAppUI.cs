/*
 * Button handlers for a purchase panel: buy and restore hide the panel once the game counts as
 * purchased, and exit simply hides it.
 */
using UnityEngine;


public class TFEInAppUI : MonoBehaviour
{
    public void OnBuyClick()
    {
        // A failed purchase only logs a warning, and the panel stays open.
        TFE.Purchase((id, answer) => gameObject.SetActive(false), (id, answer) => Debug.LogWarning(id + ": " + answer));
    }

    public void OnRestoreClick()
    {
        if (TFE.Purchased()) gameObject.SetActive(false);
    }

    public void OnExitClick()
    {
        gameObject.SetActive(false);
    }
}
