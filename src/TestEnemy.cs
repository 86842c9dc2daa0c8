/*
 * When the enable flag is set, rebuilds the behavior tree from the external tree, passes the
 * player in as PlayerTarget and restarts the tree.
 */
using UnityEngine;

using BehaviorDesigner.Runtime;

public class TestEnemy : MonoBehaviour
{
    public bool enable;
    public BehaviorTree bt;
    public GameObject Player;
    public ExternalBehaviorTree ebt;

    // Update is called once per frame
    void Update()
    {
        if (enable)
        {
            // Cleared first so the rebuild runs once each time the flag is set.
            enable = false;
            bt.DisableBehavior();
            bt.ExternalBehavior = ebt;
            bt.SetBehaviorSource(bt.ExternalBehavior.BehaviorSource);
            SharedGameObject sGO = Player;
            bt.ExternalBehavior.SetVariable("PlayerTarget", sGO);
            bt.enabled = true;
            bt.EnableBehavior();
            bt.Start();
        }
    }
}
