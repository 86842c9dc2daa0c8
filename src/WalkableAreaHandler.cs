using System.Collections.Generic;
using SRF.Components;
using UnityEngine;

/// <summary>
/// Points of the play area that movement trees and projectiles steer by: the waypoints of the
/// horizontal patrol, its left and right limits, and the antiradar points at both sides.
/// </summary>
public class WalkableAreaHandler : SRSingleton<WalkableAreaHandler>
{
    public List<GameObject> horizontalMovementWaypoints;
    public Transform leftLimitT;
    public Transform rightLimitT;
    public Transform leftAntiradarT;
    public Transform rightAntiradarT;
}
