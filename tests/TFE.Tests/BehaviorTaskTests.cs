using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Formations.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;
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
            var left = new GameObject("Left").transform; left.position = new Vector3(-5, 0, 0);
            var right = new GameObject("Right").transform; right.position = new Vector3(5, 0, 0);
            var agent = new GameObject("Agent");
            agent.transform.position = new Vector3(-4, 0, 0);
            agent.AddComponent<NavMeshAgent>();
            var patrol = new HorizontalWavingPatrol { leftLimitT = left, rightLimitT = right, waveLenght = 4f, waveAmplitude = 1f, waveDefinition = 8 };
            agent.AddComponent<BehaviorTree>().SetBehaviorSource(new BehaviorSource { RootTask = patrol });

            float maxX = float.MinValue, minZ = float.MaxValue, maxZ = float.MinValue;
            for (int i = 0; i < 600; i++)
            {
                Frames(1);
                var p = agent.transform.position;
                maxX = Mathf.Max(maxX, p.x); minZ = Mathf.Min(minZ, p.z); maxZ = Mathf.Max(maxZ, p.z);
            }
            Assert.InRange(maxX, 4.5f, 5.01f);
            Assert.True(agent.transform.position.x < maxX - 1); // it turned back at the right limit
            Assert.InRange(maxZ, 0.5f, 1.01f);
            Assert.InRange(minZ, -1.01f, -0.5f);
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
            Assert.Equal(h.x + 2, a.x, 1); // first follower: right-hand column
            Assert.Equal(h.x, b.x, 1); // second follower: the leader's column
        }
    }
}
