using UnityEngine;
using UnityEngine.UI;
using TMPro;


/// <summary>
/// Settings panel for the main menu.
/// </summary>
public class TFEMainSettingsUI : MonoBehaviour
{
}
