/*
 * Plays Spine animations for one part of a skeleton through a small state machine. Awake fetches
 * the Spine interfaces, Start waits until the animation state interface exists and plays
 * initAnimationState, OnEnable resets and replays it when the interface is already there, and
 * OnDisable clears tracks and restores setup poses. PlayAnimation maps each state to an intro and
 * a loop name, and PlayAnimationInternal plays the intro once on track and queues its loop;
 * antiradar animations use their own track so they layer on top. FindAnimation resolves names
 * either by substring with partName or by an exact comparison.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Spine;
using Spine.Unity;
using AnimationState = Spine.AnimationState;

public class TFESpineAnimation : MonoBehaviour, TFEPropagator.ITFEPropagator < TFESpineAnimation >
{
	public enum AnimationState
    {
		Inactive,
		Activate,
		Intercept,
		Destroy,
		Function1,
		Function2,
		Function3,
		/// <summary>
		/// int.MaxValue keeps the sentinel apart from every real state, so the first PlayAnimation
		/// call never matches the current state.
		/// </summary>
		Undefined = int.MaxValue
    }

	public AnimationState animationState = AnimationState.Undefined;
	/// <summary>
	/// Records only Inactive, Activate and Intercept, so PreviousState returns to the last base
	/// state rather than to a function or Destroy.
	/// </summary>
	public AnimationState prevAnimationState = AnimationState.Undefined;

	public enum AntiradarState { Active, Inactive, Undefined = int.MaxValue }

	public AntiradarState antiradarState = AntiradarState.Undefined;

	public WelraNo.Spine.SpineExtensions.FindIn findIn;

	[Range ( 1, 100 )] public int track = 1;
	[Range ( 1, 100 )] public int antiradarTrack = 2;

	[Range ( 1, 10 )] public int level = 1;

	public AnimationState initAnimationState = AnimationState.Inactive;
	public bool debug = false;
	public string partName = "";
	public bool usePreciseName = false;
		
	[Header ( "Inactive" )]
	public string inactive = "inactive";
	public string inactiveLoop = "inactive_loop";

	[Header ( "Active" )]
	public string active = "active";
	public string activeLoop = "active_loop";

	[Header ( "Intercept" )]
	public string intercept = "intercept";
	public string interceptLoop = "intercept_loop";

	[Header ( "Functions" )] 
	public string function1 = "function1";
	public string function1Loop = "function1_loop";
	public string function2 = "function2";
	public string function2Loop = "function2_loop";
	public string function3 = "function3";
	public string function3Loop = "function3_loop";

	[Header ( "Destroy" )]
	public string destroy = "destroy";
	public string destroyLoop = "destroy_loop";

	[Header ( "Anti-Radar" )]
	public string antiradar = "antiradar";
	public string antiradarLoop = "antiradar_loop";
	
	ISkeletonAnimation iSkeletonAnimation;
	IAnimationStateComponent iAnimationState;
	ISkeletonComponent iSkeletonComponent;

	void OnEnable ()
	{		
		// Clearing animationState to Undefined is what lets a pooled object leave Destroy and play
		// again.
		ResetShip ();

		if ( iAnimationState != null )
		{
			PlayAnimation ( initAnimationState, SpineCommand.Set );
		}
	}

	void OnDisable ()
	{
		iAnimationState?.AnimationState?.ClearTracks ();
		iSkeletonAnimation?.Skeleton?.SetToSetupPose ();
		iSkeletonAnimation?.Skeleton?.SetBonesToSetupPose ();
		iSkeletonAnimation?.Skeleton?.SetSlotsToSetupPose ();
    }
	
	void Awake ()
	{		
		WelraNo.Spine.SpineExtensions.GetSpineInterfaces ( this, findIn, out iAnimationState, out iSkeletonAnimation, out iSkeletonComponent );
	}

	IEnumerator Start ()
	{
		// The Start coroutine waits for the interface, so the first initial animation can play
		// even if the skeleton became ready later than Awake.
		yield return new WaitWhile ( () => iAnimationState == null );

		if ( TFEDebugSettings.debug ) Debug.Log ( gameObject.name );
		PlayAnimation ( initAnimationState, SpineCommand.Set );
	}
	
	public enum FunctionMode { Precise, Range, Undefined = int.MaxValue }

	public enum SpineCommand { Add, Set }

	public void ResetShip ()
	{
		animationState = AnimationState.Undefined;
		iSkeletonAnimation?.Skeleton?.SetSlotsToSetupPose ();
	}

	public void PlayPreviousState ()
	{
		PreviousState ( SpineCommand.Add );
	}

	public void PlayAnimation ( AnimationState state, SpineCommand command = SpineCommand.Set )
	{
		if ( debug ) if ( animationState == state ) Debug.LogError ( "Trying to call the same animation state twice : " + state );
		// Destroy is terminal: every later call is ignored until ResetShip.
		if ( animationState == AnimationState.Destroy ) return;

		switch ( state )
		{
			case AnimationState.Inactive:
				animationState = prevAnimationState = AnimationState.Inactive;
				PlayAnimationInternal ( inactive, inactiveLoop, track, command );
			break;

			case AnimationState.Activate:
				animationState = prevAnimationState = AnimationState.Activate;
				PlayAnimationInternal ( active, activeLoop, track, command );
			break;

			case AnimationState.Intercept:
				animationState = prevAnimationState = AnimationState.Intercept;
				PlayAnimationInternal ( intercept, interceptLoop, track, command );
			break;

			case AnimationState.Destroy:
				animationState = AnimationState.Destroy;
				// Destroy and the function states always use Set, replacing whatever is on the
				// track regardless of command.
				PlayAnimationInternal ( destroy, destroyLoop, track, SpineCommand.Set );
			break;

			case AnimationState.Function1:
				animationState = AnimationState.Function1;
				PlayAnimationInternal ( function1, function1Loop, track, SpineCommand.Set );
			break;

			case AnimationState.Function2:
				animationState = AnimationState.Function2;
				PlayAnimationInternal ( function2, function2Loop, track, SpineCommand.Set );
			break;

			case AnimationState.Function3:
				animationState = AnimationState.Function3;
				PlayAnimationInternal ( function3, function3Loop, track, SpineCommand.Set );
			break;
		}
	}

	public void PlayAntiradar ( AntiradarState state )
	{
		// Repeated requests for the same antiradar state do nothing; Undefined is stored but plays
		// nothing.
		if ( antiradarState == state ) return;
		antiradarState = state;

		switch ( state )
		{
			case AntiradarState.Active:
				PlayAnimationInternal ( antiradar, antiradarLoop, antiradarTrack, SpineCommand.Set );
			break;
			
			case AntiradarState.Inactive:
				// A zero mix duration clears the antiradar layer at once, leaving the main track
				// alone.
				iAnimationState?.AnimationState?.SetEmptyAnimation ( antiradarTrack, 0f );
			break;
		}
	}

	private void PreviousState ( SpineCommand command )
	{
		PlayAnimation ( prevAnimationState, command );
	}

	void PlayAnimationInternal ( string name, string nameLoop, int track, SpineCommand command = SpineCommand.Set )
	{
		if ( debug ) Debug.Log ( "PlayAnimationInternal: " + gameObject.name );
		
		Spine.Animation animation = FindAnimation ( name );
		if ( debug ) if ( animation == null ) Debug.LogError ( "Spine animation does not exists: " + name );
		
		Spine.Animation animationLoop = FindAnimation ( nameLoop );
		if ( debug ) if ( animationLoop == null ) Debug.LogError ( "Spine loop animation does not exists: " + nameLoop );
		
		// With neither animation found, nothing is played and the track keeps its current
		// animation.
		if ( animation == null && animationLoop == null ) return;

		// When only the loop exists it is played directly as a looping animation.
		if ( animation == null )
        {
			switch ( command )
            {
				case SpineCommand.Add:
					if ( debug ) Debug.Log ( "AddAnimation: " + animationLoop.Name );
					iAnimationState?.AnimationState?.AddAnimation ( track, animationLoop, true, 0f );
                break;

				case SpineCommand.Set:					
					if ( debug ) Debug.Log ( "SetAnimation: " + animationLoop.Name );
					iAnimationState?.AnimationState?.SetAnimation ( track, animationLoop, true );
				break;
            }

			return;
        }
		
		switch ( command )
        {
			case SpineCommand.Add:
				if ( debug ) Debug.Log ( "AddAnimation: " + animation.Name );
				// Add queues behind the current entry with zero delay; Set replaces it
				// immediately.
				iAnimationState?.AnimationState?.AddAnimation ( track, animation, false, 0f );
			break;

			case SpineCommand.Set:
				if ( debug ) Debug.Log ( "SetAnimation: " + animation.Name );
				iAnimationState?.AnimationState?.SetAnimation ( track, animation, false );
			break;
		}
		
		if ( animationLoop == null )
        {
			// A function intro without a loop hands back to the base state: if function1 exists
			// but function1_loop does not, function1 plays once, then PreviousState queues, for
			// example, intercept and intercept_loop, and animationState returns to Intercept.
			if ( animation.Name.Contains ( "function" ) ) PreviousState ( SpineCommand.Add );
		}
        else
        {
			if ( debug ) Debug.Log ( "AddAnimation(loop): " + animationLoop.Name );
			iAnimationState?.AnimationState?.AddAnimation ( track, animationLoop, true, 0f );
        }
    }

	Spine.Animation FindAnimation ( string name )
	{
		if ( iSkeletonAnimation == null ) return null;
		if ( iSkeletonAnimation.Skeleton == null ) return null;
		if ( iSkeletonAnimation.Skeleton.Data == null ) return null;
		if ( iSkeletonAnimation.Skeleton.Data.Animations == null ) return null;

		// Returns the first match in the skeleton's animation order.
		foreach ( var animation in iSkeletonAnimation.Skeleton.Data.Animations )
		{
			if ( !usePreciseName )
			{	
				// Substring matching means a search for "active" also accepts a name containing
				// "inactive"; the non-loop branch only excludes names containing "_loop".
				if ( name.Contains ( "_loop" ) ) 
				{
					//partname so first check for contains
					if ( !animation.Name.Contains ( partName ) ) continue;

					//we search for loop so make sure animation name contains loop too
					if ( !animation.Name.Contains ( name ) ) continue;

					return animation;
				}
				else 
				{ 
					//partname check for contains
					if ( !animation.Name.Contains ( partName ) ) continue;

					//check if name contains we try to search
					if ( !animation.Name.Contains ( name ) ) continue;

					//but make sure animation does not contains _loop
					if ( animation.Name.Contains ( "_loop" ) ) continue;

					return animation;
				}
			}
			else
			{
				// Precise match drops the first six characters of the animation name and compares
				// the rest with "partName/name"; a name shorter than six characters is passed over.
				if ( animation.Name.Length >= 6 && animation.Name.Substring ( 6 ) == ( partName + "/" + name ) ) return animation;
			}
		}

		return null;
	}

	public void EventA ()
	{
	}

	public void EventA ( int arg )
	{
	}

	public void EventB ()
	{
	}

	public void EventB ( int arg )
	{
	}
}
