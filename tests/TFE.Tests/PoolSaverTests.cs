/*
 * Checks that children with PoolSaverChild are moved under their pool transform when their parent
 * with PoolSaverParent is destroyed, so they outlive it.
 */
using UnityEngine;
using Xunit;

namespace TFE.Tests
{
    // The pool saver: pooled children outlive their destroyed parent.
    public class PoolSaverTests : EngineTest
    {
        [Fact]
        public void PoolSaverMovesItsChildToThePoolBeforeTheParentEnds()
        {
            var pool = new GameObject("Pool").transform;
            var parent = new GameObject("Ship", typeof(PoolSaverParent));
            var child = new GameObject("Trail").AddComponent<PoolSaverChild>();
            child.poolTransform = pool;
            child.transform.SetParent(parent.transform);
            // A second child shows the move covers every pooled child of the parent, not only the
            // first.
            var smoke = new GameObject("Smoke").AddComponent<PoolSaverChild>();
            smoke.poolTransform = pool;
            smoke.transform.SetParent(parent.transform);

            Object.Destroy(parent);
            Frames(1);

            Assert.True(parent == null);
            Assert.True(child != null);
            Assert.Same(pool, child.transform.parent);
            Assert.Same(pool, smoke.transform.parent);
        }
    }
}
