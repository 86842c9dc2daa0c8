/*
 * Restarts a group of behavior trees in two passes. In the first pass, each tree is disabled and
 * given the player, every tree but the first is given a leader, and each tree reference is pointed
 * at one external tree. After a frame, all trees are enabled.
 */
using BehaviorDesigner.Runtime;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;

public class TestGroupEnemy : MonoBehaviour
{
    public BehaviorTree[] bt;
    public Transform playerT;
    public GameObject leaderGO;
    public ExternalBehaviorTree ebt;

    void Activate() 
    {
        StartCoroutine(ActivateCO());
    }
    
    IEnumerator ActivateCO()
    {
        for (int i = 0; i < bt.Length; i++)
        {
            bt[i].DisableBehavior();
            bt[i].SetVariableValue("PlayerTarget", playerT);
            if (i > 0)
            {
                bt[i].SetVariableValue("Leader", leaderGO);
            }
            
            var brT = bt[i].FindTask<BehaviorTreeReference>();
            brT.externalBehaviors = new ExternalBehavior[] { ebt };
        }

        // Waits one frame between configuring the trees and enabling any of them.
        yield return null;

        for (int i = 0; i < bt.Length; i++)
        {
            bt[i].EnableBehavior();
            bt[i].Start();
        }
    }
}
