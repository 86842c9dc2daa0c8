/*
 * Quit dialog: yes quits the application and no hides the dialog.
 */
using UnityEngine;


public class TFEMainQuitUI : MonoBehaviour
{
    public void OnYesClick()
    {
        Application.Quit();
    }

    public void OnNoClick()
    {
        gameObject.SetActive(false);
    }
}
