using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// On the vehicle: the camera settings that fit its size, which replace the follow camera's settings of
/// the same name.
/// </summary>
public class OverrideLanvozaCamera : MonoBehaviour
{
    public List<SmoothFollow.CameraSetting> cameraSettings = new List<SmoothFollow.CameraSetting>();

    public void OverrideTargetData(SmoothFollow follow)
    {
        for (int i = 0; i < cameraSettings.Count; i++)
        {
            follow.cameraSettings.RemoveAll(s => s.name == cameraSettings[i].name);
            follow.cameraSettings.Add(cameraSettings[i]);
        }
    }
}
