/*
 * Only writes a log line in Reset, OnEnter and OnExit. It never calls Finish, so it does not by
 * itself let the state finish.
 */
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Foriero")]
    [Tooltip("Spline.")]
    public class SplineAction : FsmStateAction
    {

        public override void Reset()
        {
            Debug.Log("Reset");
        }

        public override void OnEnter()
        {
            Debug.Log("Enter");
        }

        public override void OnExit()
        {
            Debug.Log("Exit");
        }
    }
}
