using UnityEngine;

/// <summary>
/// On the vehicle: its dashboard, with the minimap shown on the vehicle and the radio.
/// </summary>
public class CarMachineCtrl : MonoBehaviour
{
    public MiniMap mini3Dmap;

    public RadioUI radioui;
}
