/*
 * Drives the Spine headquarters map for missions 1–12 and hands over to the UFO map beyond that.
 * Ways, the ship, planets and gates each sit on their own animation track so that they layer
 * instead of replacing one another. The mission property writes player.Mission and refreshes the
 * number text and the localized radio text on every set. Start waits for the animation state, then
 * either plays the intro for mission 0 or builds the way, ship and planet state. NextMission and
 * PreviousMission step the mission and animate the change; going past 12 turns this map off and
 * turns on ufos.
 */
using System.Collections;
using WelraNo.Spine;
using MoreLinq;
using Spine.Unity;
using TMPro;
using UnityEngine;
using static TFE;

public class TFEHeadquarterDroidsMap : MonoBehaviour
{
    /// <summary>
    /// Track bases: way m uses 100+m, the ship uses 200, planet p uses 300+p and gate n uses 400+n.
    /// </summary>
    readonly int waysTrack = 100;
    readonly int shipTrack = 200;
    readonly int planetsTrack = 300;
    readonly int gatesTrack = 400;

    public TFEHeadquarterUFOsMap ufos;

    public SkeletonAnimation map;
    public SkeletonGraphic ui;

    public TextMeshProUGUI missionNumberText;
    public TextMeshProUGUI missionText;
    IAnimationStateComponent iMapASC;

    void Awake()
    {
        map.GetSpineInterfaces(out iMapASC, out _, out _);

        // Missions above 12 belong to the UFO map, so this map and its UI start hidden.
        if (mission > 12)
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
            // The text key is the two-digit mission plus a suffix; mission 3 gives "03_001_RADIO".
            missionText.text = Lang.GetText("TFE_MISSIONS", $"{value:00}_001_RADIO");
        }
    }

    public void TurnON()
    {
        gameObject.SetActive(true);
        ui.gameObject.SetActive(true);
        // Assigning the value to itself runs the setter, which refreshes both texts.
        mission = mission;
    }

    public void TurnOFF()
    {
        gameObject.SetActive(false);
        ui.gameObject.SetActive(false);
    }

    void SetupWay()
    {
        // Only the odd missions 1, 3 … 11 get a way entry. Example: mission 3 with lastMission 5
        // sets way 1 to completed, way 3 to current and way 5 to completed, and leaves the later
        // ways untouched.
        for (int m = 1; m <= 12; m += 2)
        {
            // When the current mission is also the furthest reached, its way plays the start
            // animation once and then queues the loop.
            if (lastMission == mission && m == mission)
            {
                iMapASC.AnimationState.SetAnimation(waysTrack + mission, $"missions/way/{mission:00}/01_start", false);
                iMapASC.AnimationState.AddAnimation(waysTrack + mission, $"missions/way/{mission:00}/02_start_loop", true, 0, SpineDelayType.FromNow);
            }
            else if (m == mission)
            {
                iMapASC.AnimationState.SetAnimation(waysTrack + m, $"missions/way/{m:00}/03_current", false);
            }
            else if (m < lastMission)
            {
                iMapASC.AnimationState.SetAnimation(waysTrack + m, $"missions/way/{m:00}/04_completed", false);
            }
            else if (m == lastMission)
            {
                iMapASC.AnimationState.SetAnimation(waysTrack + m, $"missions/way/{m:00}/04_completed", false);
            }
        }
    }

    void SetupShip()
    {
        // Odd missions loop the 01_start clip and even missions loop 02_start_loop; mission 3 uses
        // "missions/ship/03/01_start".
        if (mission % 2 == 1)
        {
            iMapASC.AnimationState.SetAnimation(shipTrack, $"missions/ship/{mission:00}/01_start", true);
        }
        else
        {
            iMapASC.AnimationState.SetAnimation(shipTrack, $"missions/ship/{mission:00}/02_start_loop", true);
        }
    }

    void SetupPlanets()
    {
        // Only the even planets 2 … 12 are set. Example: mission 4 with lastMission 6 sets planet
        // 2 and planet 6 to completed, starts planet 4, and turns planets 8–12 off.
        for (int p = 2; p <= 12; p += 2)
        {
            if (p == mission)
            {
                iMapASC.AnimationState.SetAnimation(planetsTrack + p, $"missions/planets/{p:00}/01_start", false);
                iMapASC.AnimationState.AddAnimation(planetsTrack + p, $"missions/planets/{p:00}/02_start_loop", true, 0, SpineDelayType.FromNow);
            }
            else if (p <= lastMission)
            {
                iMapASC.AnimationState.SetAnimation(planetsTrack + p, $"missions/planets/{p:00}/03_completed_loop", true);
            }
            else if (p > lastMission)
            {
                iMapASC.AnimationState.SetAnimation(planetsTrack + p, $"missions/planets/{p:00}/00_off_loop", true);
            }
        }
    }

    IEnumerator Start()
    {
        // Runs the setter once so the texts are filled before the first frame.
        mission = mission;

        // The animation state can be null until Spine initialises, so no track can be set before
        // this point.
        if (iMapASC.AnimationState == null) yield return new WaitUntil(() => iMapASC.AnimationState != null);

        yield return null;
        
        // Mission 0 activates the three gates and plays the intro on track 0. The coroutine then
        // ends after the intro without setting up the way, ship or planets.
        if (mission == 0)
        {
            iMapASC.AnimationState.SetAnimation(gatesTrack + 1, $"gates/gate_1/active", true);
            iMapASC.AnimationState.SetAnimation(gatesTrack + 2, $"gates/gate_2/active", true);
            iMapASC.AnimationState.SetAnimation(gatesTrack + 3, $"gates/gate_3/active", true);

            var te = iMapASC.AnimationState.SetAnimation(0, "01_start", false);
            yield return new WaitForSpineAnimationComplete(te);
            yield break;
        }

        iMapASC.AnimationState.SetAnimation(0, $"02_start_loop", true);

        SetupWay();
        SetupShip();
        SetupPlanets();
    }
    
    /// <summary>
    /// Does nothing while hidden or when mission has reached lastMission, so the player cannot move
    /// past the furthest mission reached.
    /// </summary>
    public void NextMission()
    {
        if (!gameObject.activeSelf) return;

        if (mission >= lastMission) return;
        iMapASC.AnimationState.SetAnimation(waysTrack + mission, $"missions/way/{mission:00}/04_completed", false);
        mission++;
        // Example: mission 12 with lastMission 13 becomes 13, which hides this map and turns on
        // the UFO map.
        if (mission > 12)
        {
            TurnOFF();
            ufos.TurnON();
            return;
        }

        iMapASC.AnimationState.SetAnimation(waysTrack + mission, $"missions/way/{mission:00}/02_start_loop", true);
        // A mix duration of 0 starts the ship clip without blending from the previous one; the
        // loop is queued after it.
        iMapASC.AnimationState.SetAnimation(shipTrack, $"missions/ship/{mission:00}/01_start", false).MixDuration = 0;
        iMapASC.AnimationState.AddAnimation(shipTrack, $"missions/ship/{mission:00}/02_start_loop", true, 0, SpineDelayType.FromNow);
        SetupPlanets();
    }
    
    public void PreviousMission()
    {
        if (!gameObject.activeSelf) return;

        // Mission 1 is the lowest, so going back stops there.
        if (mission <= 1) return;
        // The back clip plays on the way track of the mission being left, before the decrement.
        iMapASC.AnimationState.SetAnimation(waysTrack + mission, $"missions/way/{mission:00}/05_back", false);
        mission--;
        iMapASC.AnimationState.SetAnimation(shipTrack, $"missions/ship/{mission:00}/03_back", false);
        iMapASC.AnimationState.AddAnimation(shipTrack, $"missions/ship/{mission:00}/01_start", false, 0, SpineDelayType.FromNow);
        iMapASC.AnimationState.AddAnimation(shipTrack, $"missions/ship/{mission:00}/02_start_loop", true, 0, SpineDelayType.FromNow);
        SetupPlanets();
    }
}
