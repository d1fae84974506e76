using UnityEngine;

/// <summary>
/// On the vehicle: its outside and inside models, swapped for the interior camera.
/// </summary>
public class BusObjects : MonoBehaviour
{
    public GameObject outsideBusObject;

    public GameObject insideBusObject;
}
