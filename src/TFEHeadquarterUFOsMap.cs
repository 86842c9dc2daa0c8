using System.Collections;
using WelraNo.Spine;
using MoreLinq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using static TFE;

/// <summary>
/// Shows the UFO headquarters map for missions 13–24 and numbers its elements 1–12 by subtracting
/// 12. It uses the same self-refreshing mission property and the same track layout as the droid
/// map. Awake hides the map while mission is 12 or lower. TurnON sets ignoreNext, so the first
/// NextMission call after it is swallowed. Going back to mission 12 or lower turns this map off and
/// turns on droids.
/// </summary>
public class TFEHeadquarterUFOsMap : MonoBehaviour
{
    readonly int waysTrack = 100;
    readonly int shipTrack = 200;
    readonly int planetsTrack = 300;

    public TFEHeadquarterDroidsMap droids;

    public SkeletonAnimation map;
    public SkeletonGraphic ui;

    public TextMeshProUGUI missionNumberText;
    public TextMeshProUGUI missionText;
    IAnimationStateComponent iMapASC;
    /// <summary>
    /// Set by TurnON and cleared by the first NextMission call after it, which returns without
    /// changing the mission.
    /// </summary>
    private bool ignoreNext;

    void Awake()
    {
        map.GetSpineInterfaces(out iMapASC, out _, out _);

        if (mission <= 12)
        {
            gameObject.SetActive(false);
            ui.gameObject.SetActive(false);
        }
    }

    int lastMission => player.LastMission;

    int mission
    {
        get => player.Mission;
        set
        {
            player.Mission = value;
            missionNumberText.text = value.ToString();
            missionText.text = Lang.GetText("TFE_MISSIONS", $"{value:00}_001_RADIO");
        }
    }

    public void TurnON()
    {
        ignoreNext = true;
        gameObject.SetActive(true);
        ui.gameObject.SetActive(true);
        mission = mission;
    }

    public void TurnOFF()
    {
        gameObject.SetActive(false);
        ui.gameObject.SetActive(false);
    }

    IEnumerator Start()
    {
        mission = mission;

        if (iMapASC.AnimationState == null) yield return new WaitUntil(() => iMapASC.AnimationState != null);

        yield return null;

        SetupWay();
        SetupShip();
        SetupPlanets();
    }

    void SetupWay()
    {
        if (mission <= 12) return;

        // Example: lastMission 15 loops ways 1 and 2, and way 3 (15−12) plays start with its loop
        // queued after it.
        for (int m = 1; m < lastMission-12; m++)
        {
            iMapASC.AnimationState.SetAnimation(waysTrack + m, $"way/{m:00}/loop", true);
        }

        var newestWay = lastMission - 12;
        iMapASC.AnimationState.SetAnimation(waysTrack + newestWay, $"way/{newestWay:00}/start", false);
        // The loop is queued after start on the same track.
        iMapASC.AnimationState.AddAnimation(waysTrack + newestWay, $"way/{newestWay:00}/loop", true, 0, SpineDelayType.FromNow);
    }

    void SetupShip()
    {
        if (mission <= 12) return;
        // Mission 14 becomes map mission 2, giving "ship/02/start_loop".
        var mapMission = mission - 12;
        iMapASC.AnimationState.SetAnimation(shipTrack, $"ship/{mapMission:00}/start_loop", true);
    }

    void SetupPlanets()
    {
        if (mission <= 12) return;
        // Planets 1 up to lastMission−13 loop; the planet of the newest way gets no animation
        // here.
        for (int p = 1; p < lastMission-12; p++)
        {
            iMapASC.AnimationState.SetAnimation(planetsTrack + p, $"planets/{p:00}/loop", true);
        }
    }

    public void NextMission()
    {
        if (ignoreNext)
        {
            ignoreNext = false;
            return;
        }

        if (!gameObject.activeSelf) return;

        if (mission >= lastMission) return;
        // Mission 24 is the highest, so going forward stops there.
        if (mission >= 24) return;
        mission++;

        SetupWay();
        SetupShip();
        SetupPlanets();
    }
    
    public void PreviousMission()
    {
        if (!gameObject.activeSelf) return;

        if (mission <= 1) return;
        mission--;

        SetupWay();
        SetupShip();
        SetupPlanets();

        // When mission reaches 12, the setup calls above return early; the map then turns off and
        // the droid map takes over.
        if (mission <= 12)
        {
            TurnOFF();
            droids.TurnON();
            return;
        }
    }
}
