/*
 * Sets up a pooled asteroid with a random size, throws it at a random angle, and uses that size to
 * tune its speed and the word difficulty on its child words. When the player destroys it, it can
 * drop one crystal; it then returns to the Collectables pool after a short delay.
 */
using DG.Tweening;
using WelraNo.Settings;
using PathologicalGames;
using System.Collections;
using UnityEngine;

public class TFEGPAsteroid : TFEGPObject
{
    int size;
    [ReadOnly]
    public bool spawnCrystal;

    public Rigidbody rb;
    [Range(0, 90)]
    public float amplitudeVariation;
    [ReadOnly]
    public float speed;
    [ReadOnly]
    float minAngle;
    [ReadOnly]
    float angleToThrow;
    bool containsCrystals;

    public void Init(float x)
    {
        active = true;
        // The int overload excludes the maximum, so size is 1 to 8, and only size 8 marks
        // crystals.
        size = UnityEngine.Random.Range(1, 9);
        containsCrystals = size == 8;
        fsm.FsmVariables.GetFsmInt("asteroidType").Value = size;
        fsm.SendEvent("INIT");
        AdjustDifficulty();
        // Throw cone: with amplitudeVariation 40 and x 0, the angle falls between 250 and 290
        // degrees, centred on 270, which points along negative z; x 1 shifts the range to 230 to
        // 270.
        minAngle = 270 - (amplitudeVariation / 2) + (amplitudeVariation / 2 * -x);
        angleToThrow = UnityEngine.Random.Range(minAngle, minAngle + amplitudeVariation);
        // speed was set by AdjustDifficulty above, so that call must come before this line.
        rb.velocity = new UnityEngine.Vector3(Mathf.Cos(angleToThrow * Mathf.Deg2Rad), 0, Mathf.Sin(angleToThrow * Mathf.Deg2Rad)) * speed;
        this.GetComponent<Collider>().enabled = true;
    }

    public override void DestroyObject(bool explodeProjectile = false, bool byPlayer = true)
    {
        base.DestroyObject(explodeProjectile, byPlayer);

        active = false;

        if (byPlayer)
        {
            if (spawnCrystal)
            {
                TFEGPSpawningManager.Instance.SpawnCrystal(this.transform.position, true);
                // Cleared so a second destroy call cannot spawn another crystal.
                spawnCrystal = false;
            }
        }
        StartCoroutine(DestroyAsteroidCO(explodeProjectile));
    }

    IEnumerator DestroyAsteroidCO(bool explodeProjectile)
    {
        OnDestroyed.Invoke();
        if (explodeProjectile) TFEGPVfx.Instance.SpawnExplosionAt(transform.position, 0.25f);
        // The despawn waits 1.2 seconds after OnDestroyed and the optional explosion.
        yield return new WaitForSeconds(1.2f);
        PoolManager.Pools["Collectables"].Despawn(transform);
    }

    public override void AdjustDifficulty()
    {
        // With the int Random.Range, the multipliers are exactly 3 for sizes 1 to 3 and 2 for
        // sizes 4 and 5; sizes 6 to 8 keep speed 1.
        speed = 1;

        int length = 0;
        int maxLength = 0;

        TFEGPWord.Mode mode = TFEGPWord.Mode.Precise;

        //With small enemies
        if (size <= 3)
        {
            speed *= UnityEngine.Random.Range(3, 4);
            length = 1;
        }
        else if (size <= 5)
        {
            speed *= UnityEngine.Random.Range(2, 3);
            mode = TFEGPWord.Mode.Range;
            length = 1;
            maxLength = 2;
        }
        else
        {
            // maxLength stays 0 in the Precise branches, so lengthRange gets (length, 0) there; a
            // size 4 or 5 word gets (1, 2).
            length = 2;
        }

        // Inactive child words are included.
        var words = GetComponentsInChildren<TFEGPWord>(true);
        for (int i = 0; i < words.Length; i++)
        {
            words[i].mode = mode;
            words[i].length = length;
            words[i].lengthRange = new Vector2Int(length, maxLength);
        }
    }
}
