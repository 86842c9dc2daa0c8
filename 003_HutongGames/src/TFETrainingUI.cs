using TMPro;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Training panel.
/// </summary>
public class TFETrainingUI : MonoBehaviour
{
    void Start()
    {

    }

    void Update()
    {
        
    }
}
