/*
 * Debug panel for spawning enemies. Start fills three dropdowns with enum names, wires the buttons
 * to the spawning manager and to power-up charges, and links a toggle to the player
 * invulnerability flag. SpawnShip reads every control at click time and passes the values to the
 * spawning manager. InitializeTimeRestrainedShips forwards to the gameplay singleton.
 */
using SRF.Components;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using static TFE;

public class TestSpawning : MonoBehaviour
{
    public TMP_Dropdown subTypeDP;
    public TMP_Dropdown skinDP;
    public TMP_Dropdown movementDP;
    public Toggle isUFOToggle;
    public Toggle initializeManuallyToggle;
    public Toggle addToTimeRestrainedListToggle;
    public Button spawnButton;
    public TMP_InputField shipIdIF;
    public Button spawnAsteroidButton;
    public Button atomPowerUpButton;
    public Button timeStopPowerUpButton;
    public Button laserPowerUpButton;
    public Action<TFEGPShip> OnShipDespawned;
    public Toggle isPlayerInvulnerableToggle;

    // Start is called before the first frame update
    void Start()
    {
        // Enum.GetNames orders names by underlying value, so the option index cast back in
        // SpawnShip gives the chosen member only while each enum's values run 0, 1, 2 in order.
        // AddOptions appends, so any options already in a dropdown would shift those indices.
        var names = System.Enum.GetNames(typeof(EnemySubType));
        subTypeDP.AddOptions(new List<string>(names));
        names = System.Enum.GetNames(typeof(EnemySkin));
        skinDP.AddOptions(new List<string>(names));
        names = System.Enum.GetNames(typeof(EnemyMovement));
        movementDP.AddOptions(new List<string>(names));

        spawnButton.onClick.AddListener(SpawnShip);
        spawnAsteroidButton.onClick.AddListener(delegate { SRSingleton<TFEGPSpawningManager>.Instance.SpawnAsteroid(false); });
        atomPowerUpButton.onClick.AddListener(delegate { SRSingleton<TFEGPBrainShip>.Instance.NewPowerUpCharge(PowerUpTypes.AtomBomb); });
        timeStopPowerUpButton.onClick.AddListener(delegate { SRSingleton<TFEGPBrainShip>.Instance.NewPowerUpCharge(PowerUpTypes.TimeStop); });
        laserPowerUpButton.onClick.AddListener(delegate { SRSingleton<TFEGPBrainShip>.Instance.NewPowerUpCharge(PowerUpTypes.Laser); });

        isPlayerInvulnerableToggle.onValueChanged.AddListener(delegate (bool val) { gamePlay.isPlayerInvulnerable = val; });
    }

    public void SpawnShip()
    {
        var type = isUFOToggle.isOn ? EnemyType.UFO : EnemyType.Droid;
        var subType = (EnemySubType)subTypeDP.value;
        var skin = (EnemySkin)skinDP.value;
        var movement = (EnemyMovement)movementDP.value;
        // The id text is passed through as typed, even when empty.
        var id = shipIdIF.text;
        var manualInit = initializeManuallyToggle.isOn;
        var addToListForInitialization = addToTimeRestrainedListToggle.isOn;

        SRSingleton<TFEGPSpawningManager>.Instance.SpawnShip(
            type,
            subType,
            movement,
            null,
            id,
            skin == EnemySkin.Black,  null,  null,  false,
            manualInit, addToListForInitialization,
            null, null,
            false, false, 0f, -1f, false, true, skin);
    }

    public void InitializeTimeRestrainedShips()
    {
        SRSingleton<TFEGP>.Instance.InitializeTimeRestrainedShips();
    }
}
