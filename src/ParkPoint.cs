using UnityEngine;

/// <summary>
/// A level's trigger for the car's "ParkCube": a mission point (tagged "MissionPoint") posts "ParkComplete"
/// and, once the passengers are in, "BusPeopleGoInOver"; the final point posts "ParkComplete" then
/// "MissionComplete"; an out-of-bounds area posts "OutSide".
/// </summary>
public class ParkPoint : MonoBehaviour
{
    public bool outSide = false;

    /// <summary>
    /// Seconds the passengers take to get in, or the vehicle to settle at the final point.
    /// </summary>
    public float stopTime = 3;

    bool reached = false;

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.name != "ParkCube" || reached)
        {
            return;
        }

        if (outSide)
        {
            NotificationCenter.DefaultCenter.PostNotification(this, "OutSide");
            return;
        }

        reached = true;
        NotificationCenter.DefaultCenter.PostNotification(this, "ParkComplete");
        Invoke(gameObject.tag == "MissionPoint" ? "PeopleGoInOver" : "Complete", stopTime);
    }

    void PeopleGoInOver()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "BusPeopleGoInOver");
        gameObject.SetActive(false);
    }

    void Complete()
    {
        NotificationCenter.DefaultCenter.PostNotification(this, "MissionComplete");
    }
}
