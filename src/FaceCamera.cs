/*
 * Each fixed step, turns the object so its forward axis points opposite to the main camera's
 * forward and its up axis matches the camera's up.
 */
using UnityEngine;

public class FaceCamera : MonoBehaviour
{
    Transform _target;
    Vector3 _lookPos = Vector3.zero;
    Quaternion _rot = new Quaternion();

    void Start()
    {
        _target = Camera.main.transform;
    }

    void FixedUpdate()
    {
        NormalLookAt();
    }

    void NormalLookAt()
    {
        transform.LookAt(transform.position + _target.rotation * Vector3.back, _target.rotation * Vector3.up);
    }

    void LockedLookAt()
    {
        // Zeroing x leaves a direction in the y-z plane, so the turn is a tilt about the x axis;
        // the Slerp factor of deltaTime times 10 eases toward it.
        _lookPos = _target.position - transform.position;
        _lookPos.x = 0.0f;
        _rot = Quaternion.LookRotation(_lookPos);

        transform.rotation = Quaternion.Slerp(transform.rotation, _rot, Time.deltaTime * 10.0f);
    }
}
