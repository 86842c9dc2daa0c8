using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Shop panel.
/// </summary>
public class TFEShopUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
