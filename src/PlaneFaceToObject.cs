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
        if (realTime) FaceTo();
    }

    void FaceTo()
    {
            // Awake faces the target once; with realTime on, LateUpdate follows it each frame.
            if (target)
            {
                transform.LookAt(target);
                // LookAt aims local +Z, and the 90° tilt about X turns a flat plane toward the
                // target.
                transform.localEulerAngles += new Vector3(90, 0, 0);
            }

    }
}
