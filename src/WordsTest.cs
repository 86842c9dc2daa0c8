/*
 * Switches the global player mode between EDU and ARC and shows or hides the pool object.
 */
using UnityEngine;

public class WordsTest : MonoBehaviour
{
    public Transform pool;
    public void Edu()
    {
        TFE.player.Mode = TFE.Mode.EDU;
    }

    public void Arc()
    {
        TFE.player.Mode = TFE.Mode.ARC;
    }

    public void Flip()
    {
        pool.gameObject.SetActive(!pool.gameObject.activeSelf);
    }
}
