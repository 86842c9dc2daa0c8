using BehaviorDesigner.Runtime.Tasks;
using UnityEngine;

namespace BehaviorDesigner.Runtime.Formations.Tasks
{
    [TaskCategory("Formations")]
    [TaskDescription("Arrange the group in one or more columns where the column is significantly longer than the width of rows.")]
    [TaskIcon("Assets/Behavior Designer Formations/Editor/Icons/{SkinColor}ColumnIcon.png")]
    [HelpURL("https://www.opsive.com/support/documentation/behavior-designer-formations-pack/")]
    public class Column : NavMeshFormationGroup
    {
        [Tooltip("The separation between agents")]
        public SharedVector2 separation = new Vector2(2, 2);
        [Tooltip("The number of columns to form")]
        public SharedInt columns = 1;

        /// <summary>
        /// Returns the target position for the specified agent.
        /// </summary>
        /// <param name="index">The index of the agent within the group.</param>
        /// <param name="zLookAhead">A value indicating how far ahead the position should be calculated based on how fast the leader is moving.</param>
        /// <returns>The agent's target position.</returns>
        protected override Vector3 TargetPosition(int index, float zLookAhead)
        {
            // Determine which column the index is in.
            var col = index % columns.Value;
            // Agents fill row by row, so with 3 columns index 4 is column 1 of row 1. columns must
            // be at least 1, because integer modulo and division by zero throw.
            var row = index / columns.Value;

            // Without a leader, positions are relative to this task's own transform.
            var targetTransform = leader.Value == null ? transform : leader.Value.transform;
            Vector3 targetPosition;
            // Position an agent in the front of the current column...
            if (col == 0) {
                // In the target's local space, rows stack backwards by separation.y and zLookAhead
                // pushes the formation forward.
                targetPosition = targetTransform.TransformPoint(0, 0, -separation.Value.y * row + zLookAhead);
            } else {
                // Columns alternate sides moving outward: 1 at +x, 2 at -x, 3 at +2x, 4 at -2x.
                var direction = (col % 2 == 0 ? -1 : 1);
                // Integer division pairs the columns, so col 3 gives (2/2 + 1) = 2 and a shift of
                // 2 * separation.x.
                var shift = separation.Value.x * (((col - 1) / 2 + 1) * direction);
                targetPosition = targetTransform.TransformPoint(shift, 0, -separation.Value.y * row + zLookAhead);
            }
            return targetPosition;
        }

        public override void OnReset()
        {
            base.OnReset();
            separation = new Vector2(2, 2);
            columns = 1;
        }
    }
}
