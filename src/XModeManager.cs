using UnityEngine;

/// <summary>
/// X mode's loading yard: pays loaderReward for each trailer delivered, and puts the vehicle back at the
/// entry on a restart.
/// </summary>
public class XModeManager : MonoBehaviour
{
    public static XModeManager instance;

    public int loaderReward = 200;

    public Transform enterPosition;

    void Awake()
    {
        instance = this;
    }

    public void InitialEnterPosition()
    {
        Transform car = CarParkGameRule.single.userCar.transform;
        car.position = enterPosition.position;
        car.rotation = enterPosition.rotation;
    }
}
