/*
 * Runs Behavior Designer tasks and PlayMaker actions on objects with a NavMeshAgent for a number
 * of frames, then checks where the agents went or which handlers ran. Trees get a root task
 * through a BehaviorSource, or are wrapped by Tree for tasks that take external trees. FSMs are
 * built from states, actions made by Made, and event transitions. A Column with no leader carries
 * its agent forward along z, which several tests use as the sign that a tree reached it.
 */
using System.Collections.Generic;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Formations.Tasks;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;
using HutongGames.PlayMaker;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

namespace TFE.Tests
{
    public class BehaviorTaskTests : EngineTest
    {
        [Fact]
        public void HorizontalWavingPatrolWavesBetweenItsLimitsAndTurnsBack()
        {
            var left = new GameObject("Left").transform; left.position = new Vector3(-5, 0, 10);
            var right = new GameObject("Right").transform; right.position = new Vector3(5, 0, 10);
            var agent = new GameObject("Agent");
            agent.transform.position = new Vector3(-4.2f, 0, 10);
            agent.AddComponent<NavMeshAgent>();
            // The agent starts 0.8 inside the left limit; with amplitude 1 about the limits' line
            // z = 10, the wave should keep z between 9 and 11.
            var patrol = new HorizontalWavingPatrol { leftLimitT = left, rightLimitT = right, waveLenght = 4f, waveAmplitude = 1f, waveDefinition = 8 };
            agent.AddComponent<BehaviorTree>().SetBehaviorSource(new BehaviorSource { RootTask = patrol });

            float maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
            for (int i = 0; i < 600; i++)
            {
                Frames(1);
                var p = agent.transform.position;
                maxX = Mathf.Max(maxX, p.x); minZ = Mathf.Min(minZ, p.z); maxZ = Mathf.Max(maxZ, p.z);
            }
            // Near the right limit (x = 5) but not past it, with 0.01 of slack; the z bounds below
            // demand a swing of at least 0.5 each way and at most 1.01.
            Assert.InRange(maxX, 4.5f, 5.01f);
            Assert.True(agent.transform.position.x < maxX - 1); // it turned back at the right limit
            Assert.InRange(maxZ, 10.5f, 11.01f); // about the limits' line, also at the turns
            Assert.InRange(minZ, 8.99f, 9.5f);
        }

        [Fact]
        public void ColumnLinesTheFollowersUpBehindTheLeaderInTwoColumns()
        {
            GameObject Agent(GameObject leader, float x)
            {
                var go = new GameObject("Agent");
                go.transform.position = new Vector3(x, 0, 0);
                go.AddComponent<NavMeshAgent>();
                go.AddComponent<BehaviorTree>().SetBehaviorSource(new BehaviorSource { RootTask = new Column { leader = leader, columns = 2 } });
                return go;
            }
            var head = Agent(null, 0);
            var first = Agent(head, -3);
            var second = Agent(head, 3);
            Frames(300);

            Vector3 h = head.transform.position, a = first.transform.position, b = second.transform.position;
            Assert.True(h.z > 20); // the leader heads forward
            // Precision 1 makes xUnit compare both values rounded to one decimal place.
            Assert.Equal(h.x + 2, a.x, 1); // first follower: right-hand column
            Assert.Equal(h.x, b.x, 1); // second follower: the leader's column
        }

        /// <summary>
        /// Wraps a root task in an ExternalBehaviorTree asset, the form that BehaviorTreeReference
        /// and TestEnemy take.
        /// </summary>
        static ExternalBehaviorTree Tree(Task root)
        {
            var tree = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
            tree.BehaviorSource.RootTask = root;
            return tree;
        }

        static GameObject Agent(string name, float x = 0)
        {
            var go = new GameObject(name);
            go.transform.position = new Vector3(x, 0, 0);
            go.AddComponent<NavMeshAgent>();
            return go;
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)] // a failure ends the tree before its movement
        public void ATreeWaitingOnItsFsmGoesOnWhenResumeBehaviorTreeReportsSuccess(bool success)
        {
            var agent = Agent("Agent");
            var fsm = agent.AddComponent<PlayMakerFSM>();
            var resume = Made<HutongGames.PlayMaker.Action.ResumeBehaviorTree>(r => r.success = success);
            fsm.AddState("Idle"); fsm.AddState("Working"); fsm.AddState("Done", resume);
            fsm.AddTransition("Idle", "START", "Working");
            fsm.AddTransition("Working", "DONE", "Done");
            // One frame lets the FSM start before the tree that sends it START exists.
            Frames(1);
            var wait = new StartFSM { fsm = fsm, eventName = "START" };
            // The reference runs the external trees in turn: StartFSM sends START and waits for
            // the FSM's answer, and only after that may Column move the agent forward.
            agent.AddComponent<BehaviorTree>().SetBehaviorSource(new BehaviorSource { RootTask = new BehaviorTreeReference { externalBehaviors = new ExternalBehavior[] { Tree(wait), Tree(new Column()) } } });
            Frames(60);
            Assert.Equal("Working", fsm.ActiveStateName);
            Assert.Equal(0, agent.transform.position.z, 3); // the tree waits on its FSM

            // Entering Done runs ResumeBehaviorTree, which reports success or failure to the
            // waiting StartFSM task.
            fsm.SendEvent("DONE");
            Frames(60);
            Assert.Equal(success, agent.transform.position.z > 5);
        }

        [Fact]
        public void SendEventReachesTheTreeOfItsGroupOrElseTheFirst()
        {
            var agent = Agent("Agent");
            var heard = new List<int>();
            foreach (int group in new[] { 0, 1 })
            {
                var tree = agent.AddComponent<BehaviorTree>();
                tree.Group = group;
                // foreach gives each pass its own group variable, so each lambda records the group
                // of its own tree.
                tree.RegisterEvent("Attack", () => heard.Add(group)); // as a task waiting for the event does
            }
            HutongGames.PlayMaker.Action.SendEvent Send(int group, GameObject target = null)
            {
                var send = Made<HutongGames.PlayMaker.Action.SendEvent>();
                send.gameObject = new FsmOwnerDefault { OwnerOption = OwnerDefaultOption.SpecifyGameObject, GameObject = target ?? agent };
                send.group = group;
                send.eventName = "Attack";
                return send;
            }
            var fsm = new GameObject("Director").AddComponent<PlayMakerFSM>();
            // The first state sends to group 1, the second to group 5, which no tree has, and the
            // third to a Rock with no tree; FINISHED moves each state on to the next.
            fsm.AddState("ToGroup1", Send(1)); fsm.AddState("ToGroup5", Send(5)); fsm.AddState("ToNoTree", Send(0, new GameObject("Rock"))); fsm.AddState("Done");
            fsm.AddTransition("ToGroup1", "FINISHED", "ToGroup5"); fsm.AddTransition("ToGroup5", "FINISHED", "ToNoTree"); fsm.AddTransition("ToNoTree", "FINISHED", "Done");
            Frames(2);
            // Group 1 reached the tree of group 1, and group 5 fell back to the first tree, whose
            // group is 0.
            Assert.Equal(new[] { 1, 0 }, heard);
            Assert.Equal("Done", fsm.ActiveStateName); // a target with no tree hears nothing, and the FSM goes on
        }

        [Fact]
        public void TestEnemySwapsItsTreeForTheExternalOneChasingThePlayer()
        {
            var agent = Agent("Enemy");
            var test = agent.AddComponent<TestEnemy>();
            test.bt = agent.AddComponent<BehaviorTree>();
            test.bt.SetBehaviorSource(new BehaviorSource { RootTask = new Column() });
            test.bt.EnableBehavior();
            test.Player = new GameObject("Player");
            test.Player.transform.position = new Vector3(8, 0, -6);
            // The cast makes a SharedFloat of 10, set as Speed on the external tree itself.
            test.ebt = Tree(new MissionScene.Seek("PlayerTarget")); // the mission scene's Seek, after the test scene's variable
            test.ebt.SetVariable("Speed", (SharedFloat)10);
            Frames(30);
            Assert.True(agent.transform.position.z > 2); // heading forward

            // Setting enable asks TestEnemy to swap trees; 180 frames later it must have cleared
            // the flag, and the Seek tree must have brought the agent within 0.5 of the player.
            test.enable = true;
            Frames(180);
            Assert.False(test.enable);
            Assert.True(Vector3.Distance(agent.transform.position, test.Player.transform.position) < 0.5f);
        }

        [Fact]
        public void TestGroupEnemyLinesItsTreesUpBehindTheFirst()
        {
            var trees = new BehaviorTree[3];
            for (int i = 0; i < 3; i++)
            {
                var source = new BehaviorSource { RootTask = new BehaviorTreeReference() };
                // Each tree declares the PlayerTarget and Leader variables used by TestGroupEnemy
                // and the external Column; the reference starts with no external trees.
                source.SetVariable("PlayerTarget", new SharedTransform());
                source.SetVariable("Leader", new SharedGameObject());
                // x = 3 * i - 3 places the agents at -3, 0 and 3.
                trees[i] = Agent("Agent", 3 * i - 3).AddComponent<BehaviorTree>();
                trees[i].SetBehaviorSource(source);
            }
            var test = new GameObject("Test").AddComponent<TestGroupEnemy>();
            test.bt = trees;
            test.playerT = new GameObject("Player").transform;
            test.leaderGO = trees[0].gameObject;
            // The Column's leader is the tree variable named Leader rather than a fixed object.
            test.ebt = Tree(new Column { leader = new SharedGameObject { Name = "Leader" }, columns = 2 });
            // Activate is called by name through SendMessage, then 300 frames give the group time
            // to form up.
            test.SendMessage("Activate");
            Frames(300);

            Vector3 h = trees[0].transform.position, a = trees[1].transform.position, b = trees[2].transform.position;
            Assert.True(h.z > 20); // the first leads forward
            Assert.Equal(h.x + 2, a.x, 1);
            Assert.Equal(h.x, b.x, 1);
            Assert.True(b.z < h.z - 1); // behind the leader in its column
        }
    }
}
