using UnityEngine;

/// <summary>
/// Dispatches the NPC traffic at TrafficInfoPoints and keeps the player's last road point.
/// </summary>
public class EasyTrafficSystem : MonoBehaviour
{
    public static EasyTrafficSystem single;

    /// <summary>
    /// The NPC car that CreatCar puts on the road.
    /// </summary>
    public GameObject npcCarPrefab;

    public Vector3 lastPointPosition;

    public Vector3 lastPointEulerAngles;

    void Awake()
    {
        single = this;
    }

    public void CreatCar(TrafficInfoPoint point)
    {
        GameObject car = (GameObject)Instantiate(npcCarPrefab, point.transform.position, point.transform.rotation);
        car.layer = LayerMask.NameToLayer("NpcCar");
    }

    public void FreashPoint(Vector3 position, Vector3 eulerAngles)
    {
        lastPointPosition = position;
        lastPointEulerAngles = eulerAngles;
    }
}
