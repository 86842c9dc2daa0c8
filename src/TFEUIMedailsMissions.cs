/*
 * Shows each reached mission's ship on one of three Spine medal skeletons (bronze, silver or
 * gold), chosen by player.Medails. On every skeleton a mission uses the track whose number equals
 * the mission number. The matching skeleton plays the ship, and the other two fade that track to
 * empty. Start waits for all four animation states, then shows the reached missions.
 * GiveMissionShip plays the award animation for the previous mission and then shows its ship.
 * OnDestroy resets gamePlay.mission to Undefined.
 */
using System.Collections;
using WelraNo.Spine;
using MoreLinq;
using Spine;
using Spine.Unity;
using UnityEngine;
using static TFE;
using Debug = UnityEngine.Debug;
using Random = UnityEngine.Random;

public class TFEUIMedailsMissions : MonoBehaviour
{
    public SkeletonGraphic giveSkeleton;
    IAnimationStateComponent iGiveASC;
    /// <summary>
    /// Captured at the start of Start, before any waiting; SetupMissionShips reads it.
    /// </summary>
    private bool completed;

    public SkeletonGraphic goldSkeleton;
    IAnimationStateComponent iGoldASC;

    public SkeletonGraphic silverSkeleton;
    IAnimationStateComponent iSilverASC;

    public SkeletonGraphic bronzeSkeleton;
    IAnimationStateComponent iBronzeASC;

    private void Awake()
    {
        giveSkeleton.GetSpineInterfaces(out iGiveASC, out _, out _);
        goldSkeleton.GetSpineInterfaces(out iGoldASC, out _, out _);
        silverSkeleton.GetSpineInterfaces(out iSilverASC, out _, out _);
        bronzeSkeleton.GetSpineInterfaces(out iBronzeASC, out _, out _);
    }

    private void OnDestroy()
    {
        gamePlay.mission = GamePlay.Mission.Undefined;
    }

    IEnumerator Start()
    {
        completed = gamePlay.mission == GamePlay.Mission.Completed;
        if (iGiveASC.AnimationState == null) yield return new WaitUntil(() => iGiveASC.AnimationState != null);
        if (iGoldASC.AnimationState == null) yield return new WaitUntil(() => iGoldASC.AnimationState != null);
        if (iSilverASC.AnimationState == null) yield return new WaitUntil(() => iSilverASC.AnimationState != null);
        if (iBronzeASC.AnimationState == null) yield return new WaitUntil(() => iBronzeASC.AnimationState != null);
        SetupMissionShips();
    }

    public void SetupMissionShips()
    {
        var lastMission = player.LastMission;

        // When the player is on the last reached mission and gamePlay marks it completed, the last
        // two missions are left out; lastMission 8 shows missions 1–6.
        if (player.Mission == player.LastMission && completed == true)
        {
            lastMission -= 2;
        }

        for (int m = 1; m <= lastMission; m++)
        {
            SetupMissionShip(m);
        }
    }

    void SetupMissionShip(int mission, bool start = false)
    {
        // Clamps the mission into 1–24: 0 becomes 1 and 25 becomes 24. The clamped value is also
        // the track number.
        mission = Mathf.Clamp(mission, 1, 24);

        IAnimationStateComponent medalASC = null;

        switch (player.Medails[mission])
        {
            case Medails.Medail.Bronze:
                medalASC = iBronzeASC;
                break;
            case Medails.Medail.Silver:
                medalASC = iSilverASC;
                break;
            case Medails.Medail.Gold:
                medalASC = iGoldASC;
                break;
            case Medails.Medail.Undefined:
                break;
        }
        
        // An Undefined medal, or any other value, leaves every skeleton's track for this mission
        // unchanged.
        if (medalASC == null)
        {
            return;
        }

        // Mission 15 uses "ufos" and map number 3, giving "missions/ufos/03/loop".
        var campaign = mission > 12 ? "ufos" : "droids";
        var campaignMission = mission > 12 ? mission - 12 : mission;

        if (start)
        {
            medalASC.AnimationState.SetAnimation(mission, $"missions/{campaign}/{campaignMission:00}/loop_start", false);
            medalASC.AnimationState.AddAnimation(mission, $"missions/{campaign}/{campaignMission:00}/loop", true, 0, SpineDelayType.FromNow);
        }
        else
        {
            medalASC.AnimationState.SetAnimation(mission, $"missions/{campaign}/{campaignMission:00}/loop", true);
        }

        // The second argument is the mix duration, so the other two skeletons fade this mission's
        // track to empty over one second and only one medal shows per mission.
        if (medalASC != iBronzeASC) iBronzeASC.AnimationState.SetEmptyAnimation(mission, 1);
        if (medalASC != iSilverASC) iSilverASC.AnimationState.SetEmptyAnimation(mission, 1);
        if (medalASC != iGoldASC) iGoldASC.AnimationState.SetEmptyAnimation(mission, 1);
    }

    public void GiveMissionShip()
    {
        StartCoroutine(GiveMissionShipCoroutine());
    }

    IEnumerator GiveMissionShipCoroutine()
    {
        // Uses the mission before the current one; Mission 5 gives 4, which uses
        // "missions/droids/04/start".
        var currentMission = player.Mission - 1;
        
        Debug.LogError(currentMission);
        
        var campaign = currentMission > 12 ? "ufos" : "droids";
        var campaignMission = currentMission > 12 ? currentMission - 12 : currentMission;
    
        // The skin name is the lowercased name of gamePlay.medail followed by "_skin".
        giveSkeleton.Skeleton.SetSkin($"{gamePlay.medail.ToString().ToLower()}_skin");

        var te = iGiveASC.AnimationState.SetAnimation(0, $"missions/{campaign}/{campaignMission:00}/start", false);
        // After the award clip completes, the give skeleton is hidden and the ship appears with
        // its start clip followed by the loop.
        yield return new WaitForSpineAnimationComplete(te);
        giveSkeleton.gameObject.SetActive(false);
        SetupMissionShip(currentMission, true);
    }
}
