using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Headquarters panel.
/// </summary>
public class TFEHeadquartersUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
