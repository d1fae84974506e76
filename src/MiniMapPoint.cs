using UnityEngine;

/// <summary>
/// An object shown on the minimap that is showing, and on the other one after a switch.
/// </summary>
public class MiniMapPoint : MonoBehaviour
{
    public GameObject inMiniMapUI;

    void Start()
    {
        NotificationCenter.DefaultCenter.AddObserver(this, "AddToAnotherMap");
        AddToAnotherMap(null);
    }

    void AddToAnotherMap(NotificationCenter.Notification note)
    {
        if (MiniMap.single != null)
        {
            MiniMap.single.AddPoint(this);
        }
    }
}
