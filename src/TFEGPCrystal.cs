/*
 * Sets up a collectable crystal and later cashes it in. Init feeds origin, size and universe to
 * the PlayMaker FSM, fires INIT and rolls the crystal's value. ConsumeCrystal shows a floating
 * "+value" text, waits a second, credits the value to gameplay and despawns the crystal to the
 * Collectables pool, so Init must run first.
 */
using System;
using System.Collections;
using PathologicalGames;
using UnityEngine;

public class TFEGPCrystal : MonoBehaviour
{
	public PlayMakerFSM fsm;
	private bool fromAsteroid;
	private TFE.CrystalSize size;
	private int amount;

	public Color textColor;

	public void Init(bool fromAsteroid, TFE.CrystalSize size)
	{
		fsm.FsmVariables.GetFsmBool("isRaw").Value = fromAsteroid;
		fsm.FsmVariables.GetFsmInt("size").Value = (int)size;
		fsm.FsmVariables.GetFsmBool("isDroid").Value = (TFE.player.Universe == TFE.Universe.Droids);
		fsm.SendEvent("INIT");

		this.fromAsteroid = fromAsteroid;
		this.size = size;
		// Integer Random.Range excludes its upper bound: a small asteroid crystal yields 12–14,
		// while a big crystal not from an asteroid yields 26–35. A size not listed here keeps the
		// previous amount.
		switch(size)
		{
			case TFE.CrystalSize.Small:
				amount = (fromAsteroid ? UnityEngine.Random.Range(12, 15) : UnityEngine.Random.Range(12, 21));
				break;
			case TFE.CrystalSize.Medium:
				amount = (fromAsteroid ? UnityEngine.Random.Range(12, 16) : UnityEngine.Random.Range(21, 26));
				break;
			case TFE.CrystalSize.Big:
				amount = (fromAsteroid ? UnityEngine.Random.Range(16, 21) : UnityEngine.Random.Range(26, 36));
				break;
		}
	}


	public void ConsumeCrystal()
	{
		StartCoroutine(ConsumeCrystalCO());
	}

	private IEnumerator ConsumeCrystalCO()
	{

		SRF.Components.SRSingleton<TFEGPSpawningManager>.Instance.SpawnGPText(TFE.gamePlay.crystalIconCode + " +" + amount.ToString(), textColor, transform.position, 90f, 0.5f, 1.5f);
		yield return new WaitForSeconds(1f);
		TFE.gamePlay.ConsumeCrystal(amount);
		PoolManager.Pools["Collectables"].Despawn(transform);
	}
}
