using UnityEngine;

public class PlaneFaceToObject : MonoBehaviour
{
    public Transform target;
    public bool realTime;

    void Awake()
    {
        FaceTo();
    }

	void LateUpdate ()
    {
        FaceTo();
    }

    void FaceTo()
    {
            // With realTime off nothing happens, not even in Awake.
            if (realTime && target)
            {
                transform.LookAt(target);
                // LookAt aims local +Z, and the 90° tilt about X turns a flat plane toward the
                // target.
                transform.localEulerAngles += new Vector3(90, 0, 0);
            }

    }
}
