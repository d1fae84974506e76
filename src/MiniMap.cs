using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A minimap, on the screen or on the vehicle: an icon for each of its points, placed from the point's
/// world position.
/// </summary>
public class MiniMap : MonoBehaviour
{
    /// <summary>
    /// The map that is showing; points add themselves to it.
    /// </summary>
    public static MiniMap single;

    public List<MiniMapPoint> points = new List<MiniMapPoint>();

    /// <summary>
    /// Map units per world unit.
    /// </summary>
    public float scale = 0.1f;

    void OnEnable()
    {
        single = this;
    }

    /// <summary>
    /// A point has one icon, on the map it was last added to.
    /// </summary>
    public void AddPoint(MiniMapPoint point)
    {
        if (point.inMiniMapUI != null)
        {
            Destroy(point.inMiniMapUI);
        }

        points.Add(point);
        point.inMiniMapUI = AddIcon(point.name, point.transform.position).gameObject;
    }

    /// <summary>
    /// An icon on the map for a world position: x and z of the world are x and y of the map.
    /// </summary>
    public Transform AddIcon(string iconName, Vector3 worldPosition)
    {
        Transform icon = new GameObject(iconName).transform;
        icon.parent = transform;
        icon.localPosition = new Vector3(worldPosition.x * scale, worldPosition.z * scale, 0);
        return icon;
    }
}
