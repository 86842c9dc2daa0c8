using UnityEngine;

/// <summary>
/// No behaviour; the component only marks an object.
/// </summary>
public class TFEPowerUp : MonoBehaviour
{
	// Start is called before the first frame update
	void Start()
	{		
	}

	// Update is called once per frame
	void Update()
	{
	}
}
