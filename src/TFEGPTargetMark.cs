using PathologicalGames;
using UnityEngine;

/// <summary>
/// Marker over a mission target ship: it rides on the ship and goes back to its pool when the ship
/// does.
/// </summary>
public class TFEGPTargetMark : MonoBehaviour
{
    public void SetIn(TFEGPShip ship)
    {
        transform.SetParent(ship.transform, false);
        transform.localPosition = Vector3.zero;
        ship.OnShipDespawned += Despawn;
    }

    void Despawn(TFEGPShip ship)
    {
        ship.OnShipDespawned -= Despawn;
        PoolManager.Pools["TargetMarks"].Despawn(transform);
    }
}
