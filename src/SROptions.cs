/*
 * Exposes game and debug state to the SRDebugger options panel through one shared instance. The
 * Cheats properties read and write straight through to TFEDebugSettings.instance and the wave
 * manager's test UI, so the panel always shows live values. The parameterless methods toggle debug
 * flags, clear stored prefs, and add or remove Spine bounding boxes. OnStartup registers the
 * instance after the first scene loads. No setter raises a change notification on its own, so
 * callers must use OnPropertyChanged. The nested attributes only forward their arguments to
 * SRDebugger's own attributes.
 */
using System;
using System.ComponentModel;
using WelraNo.Settings;
using MoreLinq;
using SRDebugger.Internal;
using SRF.Service;
using JetBrains.Annotations;

using UnityEngine;
using static TFE;

/// <summary>
/// Signature of the typed PropertyChanged event: the instance that changed and the name of the
/// changed member.
/// </summary>
public delegate void SROptionsPropertyChanged(SROptions sender, string propertyName);

// ReSharper disable InconsistentNaming

/// <summary>
///     Default implementation of debug data
///     Contains default options and allows registration of new options at runtime
/// </summary>
[PublicAPI]
public class SROptions : INotifyPropertyChanged
{
    /// <summary>
    /// Created when the type is initialised; Current returns it and OnStartup registers this same
    /// object, so every reader sees one set of options.
    /// </summary>
    private static readonly SROptions _current = new SROptions();

    /// <summary>
    /// Reads false and ignores writes while no TFEGPWaveManager instance exists, so toggling it
    /// outside gameplay has no effect.
    /// </summary>
    [Category("Cheats")]
    public bool EnableTestingGameplayUI
    {
        get => TFEGPWaveManager.Instance != null && TFEGPWaveManager.Instance.testUIGO.activeSelf;
        set
        {
            if (TFEGPWaveManager.Instance != null) TFEGPWaveManager.Instance.testUIGO.SetActive(value);
        }
    }

    /// <summary>
    /// There is no null check here, so TFEDebugSettings.instance must exist whenever the panel
    /// reads or writes this option.
    /// </summary>
    [Category("Cheats")]
    public bool EnableTesting
    {
        get => TFEDebugSettings.instance.Test;
        set => TFEDebugSettings.instance.Test = value;
    }

    [Category("Cheats")]
    public bool EnableDebugging
    {
        get => TFEDebugSettings.instance.Debug;
        set => TFEDebugSettings.instance.Debug = value;
    }

    /// <summary>
    /// NumberRange only limits panel input to 0–24; the setter does not clamp, so code can still
    /// assign values outside that range.
    /// </summary>
    [Category("Cheats")]
    [NumberRange(0, 24)]
    public int Mission
    {
        get => TFEDebugSettings.instance.player.mission;
        set => TFEDebugSettings.instance.player.mission = value;
    }
    
    [Category("Cheats")]
    [NumberRange(0, 24)]
    public int LastMission
    {
        get => TFEDebugSettings.instance.player.lastMission;
        set => TFEDebugSettings.instance.player.lastMission = value;
    }
    
    /// <summary>
    /// No range attribute, so the panel accepts any int for the player's energy.
    /// </summary>
    [Category("Cheats")]
    public int Energy
    {
        get => TFEDebugSettings.instance.player.data.energy;
        set => TFEDebugSettings.instance.player.data.energy = value;
    }
    
    [Category("Cheats")]
    public int Crystals
    {
        get => TFEDebugSettings.instance.player.data.crystals;
        set => TFEDebugSettings.instance.player.data.crystals = value;
    }
    
    /// <summary>
    /// Each power-up option maps one field of TFEDebugSettings.instance.player.data; a new power-up
    /// follows the same getter and setter pattern.
    /// </summary>
    [Category("Cheats")]
    public PowerUpLevel AADefendLevel
    {
        get => TFEDebugSettings.instance.player.data.aaDefendLevel;
        set => TFEDebugSettings.instance.player.data.aaDefendLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel  AntiradarLevel
    {
        get => TFEDebugSettings.instance.player.data.antiRadarLevel;
        set => TFEDebugSettings.instance.player.data.antiRadarLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel AtombBombLevel
    {
        get => TFEDebugSettings.instance.player.data.atomBombLevel;
        set => TFEDebugSettings.instance.player.data.atomBombLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel CannonLevel
    {
        get => TFEDebugSettings.instance.player.data.cannonLevel;
        set => TFEDebugSettings.instance.player.data.cannonLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel HQComputerLevel
    {
        get => TFEDebugSettings.instance.player.data.hqComputerLevel;
        set => TFEDebugSettings.instance.player.data.hqComputerLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel  HullLevel
    {
        get => TFEDebugSettings.instance.player.data.hullLevel;
        set => TFEDebugSettings.instance.player.data.hullLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel LaserLevel
    {
        get => TFEDebugSettings.instance.player.data.laserLevel;
        set => TFEDebugSettings.instance.player.data.laserLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel ShieldLevel
    {
        get => TFEDebugSettings.instance.player.data.shieldLevel;
        set => TFEDebugSettings.instance.player.data.shieldLevel = value;
    }
    
    [Category("Cheats")]
    public PowerUpLevel TimeStopLevel
    {
        get => TFEDebugSettings.instance.player.data.timeStopLevel;
        set => TFEDebugSettings.instance.player.data.timeStopLevel = value;
    }

    public static SROptions Current => _current;

    /// <summary>
    ///     Do not call this, it will be called after the first scene is loaded automatically by Unity
    /// </summary>
    [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
    public static void OnStartup()
    {
        // AfterSceneLoad runs this once after the first scene, and SRServiceManager must be able
        // to supply InternalOptionsRegistry at that point.
        SRServiceManager.GetService<InternalOptionsRegistry>().AddOptionContainer(Current);
    }

    public event SROptionsPropertyChanged PropertyChanged;

    /// <summary>
    /// Raises the typed event first, then the INotifyPropertyChanged one; the panel only sees a
    /// changed value if code that changes it calls this method.
    /// </summary>
    public void OnPropertyChanged(string propertyName)
    {
        if (PropertyChanged != null) PropertyChanged(this, propertyName);
        if (InterfacePropertyChangedEventHandler != null)
            InterfacePropertyChangedEventHandler(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// Private backing event for the explicit interface event, which lets the public
    /// PropertyChanged keep the SROptionsPropertyChanged delegate type.
    /// </summary>
    private event PropertyChangedEventHandler InterfacePropertyChangedEventHandler;

    event PropertyChangedEventHandler INotifyPropertyChanged.PropertyChanged
    {
        add => InterfacePropertyChangedEventHandler += value;
        remove => InterfacePropertyChangedEventHandler -= value;
    }

    [Category("Prefs")]
    public void ClearPlayerPrefs()
    {
        Debug.Log("Clearing PlayerPrefs");
        // Both stores are cleared because settings are kept in Unity's PlayerPrefs and in
        // WelraNo's.
        UnityEngine.PlayerPrefs.DeleteAll();
        WelraNo.PlayerPrefs.DeleteAll();
    }

    [Category("Debug")]
    public void DebugON()
    {
        Debug.Log("Foriero.debug = true");
        // Sets the runtime flag immediately and logs the new value.
        WelraNo.Foriero.debug = true;
        WelraNo.PlayerPrefs.SetBool("debug", false);
    }

    [Category("Debug")]
    public void DebugOFF()
    {
        Debug.Log("Foriero.debug = false");
        WelraNo.Foriero.debug = false;
        WelraNo.PlayerPrefs.SetBool("debug", false);
    }

    [Category("Debug")]
    public void DebugLanguagesON()
    {
        Debug.Log("Foriero.debugLanguages = true");
        // Sets the runtime flag and also stores the same value under the debugLanguages key in
        // WelraNo.PlayerPrefs.
        WelraNo.Foriero.debugLanguages = true;
        WelraNo.PlayerPrefs.SetBool("debugLanguages", true);
    }

    [Category("Debug")]
    public void DebugLanguagesOFF()
    {
        Debug.Log("Foriero.debugLanguages = false");
        WelraNo.Foriero.debugLanguages = false;
        WelraNo.PlayerPrefs.SetBool("debugLanguages", false);
    }

    [Category("Spine")]
    public void AddBoundingBoxes()
    {
        // Adds a SpineBoundingBox to every SkeletonAnimation found at call time; calling it twice
        // adds a second component to each object.
        UnityEngine.Object.FindObjectsOfType<Spine.Unity.SkeletonAnimation>()
            .ForEach(i => i.gameObject.AddComponent<SpineBoundingBox>());
    }

    [Category("Spine")]
    public void RemoveBoundinBoxes()
    {
        // Destroys only the SpineBoundingBox components, not their game objects; Unity removes
        // them at the end of the frame.
        UnityEngine.Object.FindObjectsOfType<SpineBoundingBox>()
            .ForEach(i => UnityEngine.Object.Destroy(i));
    }

    [Category("Keyboard Hook")]
    public void TextViewVisible()
    {
        // Each call flips the flag, so two presses restore the previous visibility; the new state
        // is logged.
        KeyboardHook.visible = !KeyboardHook.visible;
        Debug.Log($"Keyboard Hook Visible : {KeyboardHook.visible}");
    }

    /// <summary>
    ///     Applies to readonly string and also acts as a way to override member name in the options panel
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class DisplayNameAttribute : System.ComponentModel.DisplayNameAttribute
    {
        /// <summary>
        /// Each nested attribute only passes its arguments to the base attribute, so it behaves
        /// exactly like the library attribute it wraps.
        /// </summary>
        public DisplayNameAttribute(string displayName) : base(displayName)
        {
        }
    }

    /// <summary>
    ///     Applies to integer, float, and double options, specifies the amount to increment on increment/decrement button
    ///     press.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class IncrementAttribute : SRDebugger.IncrementAttribute
    {
        public IncrementAttribute(double increment) : base(increment)
        {
        }
    }

    /// <summary>
    ///     Applies to integer, float, and double options, specifies the valid number range.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class NumberRangeAttribute : SRDebugger.NumberRangeAttribute
    {
        public NumberRangeAttribute(double min, double max) : base(min, max)
        {
        }
    }

    /// <summary>
    ///     Specifies the sort priority of an option.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class SortAttribute : SRDebugger.SortAttribute
    {
        public SortAttribute(int priority) : base(priority)
        {
        }
    }
}
