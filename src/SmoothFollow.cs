using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game camera: follows its target from the named camera setting that is chosen.
/// </summary>
public class SmoothFollow : MonoBehaviour
{
    [System.Serializable]
    public class CameraSetting
    {
        public string name;
        public float distance = 10;
        public float height = 4;
    }

    public Transform target;

    public List<CameraSetting> cameraSettings = new List<CameraSetting>();

    public CameraSetting current;

    public float damping = 3;

    /// <summary>
    /// Chooses the setting named cameraName; immediately puts the camera there at once instead of easing.
    /// </summary>
    public void ChangeCameraByName(string cameraName, bool immediately)
    {
        CameraSetting setting = cameraSettings.Find(s => s.name == cameraName);
        if (setting == null)
        {
            Debug.LogError("No camera setting " + cameraName, gameObject);
            return;
        }

        current = setting;
        if (immediately)
        {
            Follow(1);
        }
    }

    void LateUpdate()
    {
        Follow(Mathf.Min(1, damping * Time.deltaTime));
    }

    void Follow(float share)
    {
        if (target == null || current == null)
        {
            return;
        }

        Vector3 wanted = target.position - target.forward * current.distance + Vector3.up * current.height;
        transform.position = transform.position + (wanted - transform.position) * share;
        transform.rotation = Quaternion.LookRotation(target.position - transform.position);
    }
}
