using UnityEngine;


/// <summary>
/// Button handlers for the in-app purchase panel.
/// </summary>
public class TFEInAppUI : MonoBehaviour
{
    public void OnBuyClick()
    {
        
    }

    public void OnRestoreClick()
    {
        
    }

    public void OnExitClick()
    {
        
    }
}
