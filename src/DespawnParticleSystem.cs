/*
 * Stops this particle system after duration seconds and despawns prefab from the pool named
 * poolName; disabling cancels the pending timer.
 */
using UnityEngine;
using PathologicalGames;

public class DespawnParticleSystem : MonoBehaviour
{
	public string poolName = "";
	public Transform prefab;
	public float duration = 1;
	
	void OnEnable()
	{
		Invoke("Despawn", duration);
	}

	void OnDisable()
	{
		CancelInvoke();
	}
	
	void Despawn()
	{
		GetComponent<ParticleSystem>().Stop();

		if (PoolManager.Pools[poolName].IsSpawned(prefab))
		{
			PoolManager.Pools[poolName].Despawn(prefab);
		}
	}
}
