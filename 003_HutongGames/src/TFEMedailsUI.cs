using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Medals panel.
/// </summary>
public class TFEMedailsUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
