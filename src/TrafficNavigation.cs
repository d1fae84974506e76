using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;

public enum NavigationOption
{
    Map
}

/// <summary>
/// Finds routes along the junction graph of TrafficCross and draws them on a minimap.
/// </summary>
public class TrafficNavigation : MonoBehaviour
{
    [System.Serializable]
    public class MapNavigationPathConfigure
    {
        public MiniMap map;
    }

    [System.Serializable]
    public class MapNavigation
    {
        public List<Transform> straightItems = new List<Transform>();
        public List<Transform> dotItems = new List<Transform>();
    }

    [System.Serializable]
    public class TargetNavigation
    {
        public MapNavigation mapNavigation = new MapNavigation();
    }

    public MapNavigationPathConfigure mapNavigationPathConfigure = new MapNavigationPathConfigure();

    public List<TargetNavigation> targetNavigationList = new List<TargetNavigation>();

    /// <summary>
    /// The nearest point on any road in the scene, its tf on that road, and the control point whose
    /// segment holds it.
    /// </summary>
    public static CurvySplineSegment GetNearstPoint(Vector3 position, out Vector3 point, out float tf)
    {
        CurvySplineSegment result = null;
        float best = float.MaxValue;
        point = position;
        tf = 0;
        foreach (CurvySpline road in FindObjectsOfType<CurvySpline>())
        {
            Vector3 roadPoint;
            CurvySplineSegment segment;
            float roadTf = road.GetNearestPointTF(position, out roadPoint, out segment);
            if (segment != null && Vector3.Distance(roadPoint, position) < best)
            {
                best = Vector3.Distance(roadPoint, position);
                result = segment;
                point = roadPoint;
                tf = roadTf;
            }
        }

        return result;
    }

    /// <summary>
    /// Routes from the junction ahead on the road nearest from to the junction behind the road nearest
    /// to, and draws the roads and junctions of the route on the configured map.
    /// </summary>
    public void AddNavigation(Transform from, Transform to, NavigationOption option)
    {
        Vector3 point;
        float tf;
        CurvySpline startRoad = GetNearstPoint(from.position, out point, out tf).Spline;
        CurvySpline endRoad = GetNearstPoint(to.position, out point, out tf).Spline;
        List<TrafficCross> path = FindPath(TrafficCross.GetTrafficCross(startRoad, false), TrafficCross.GetTrafficCross(endRoad, true));
        if (path == null || TrafficCross.ErrorRoad(path, true))
        {
            Debug.Log("No navigation route from " + from.name + " to " + to.name);
            return;
        }

        TargetNavigation navigation = new TargetNavigation();
        List<CurvySpline> roads = new List<CurvySpline> { startRoad };
        for (int i = 0; i + 1 < path.Count; i++)
        {
            // ConnectedRoads sorts by length, so the first is the shortest road to the next junction.
            roads.Add(path[i].ConnectedRoads(path[i + 1], true)[0]);
        }

        roads.Add(endRoad);
        MiniMap map = mapNavigationPathConfigure.map;
        foreach (CurvySpline road in roads)
        {
            List<CurvySplineSegment> controlPoints = road.ControlPointsList;
            for (int i = 1; i < controlPoints.Count; i++)
            {
                Vector3 middle = (controlPoints[i - 1].transform.position + controlPoints[i].transform.position) / 2;
                navigation.mapNavigation.straightItems.Add(map.AddIcon("Straight", middle));
            }
        }

        foreach (TrafficCross cross in path)
        {
            navigation.mapNavigation.dotItems.Add(map.AddIcon("Dot", cross.transform.position));
        }

        targetNavigationList.Add(navigation);
    }

    /// <summary>
    /// Breadth first over nextCrossList; null when end cannot be reached.
    /// </summary>
    static List<TrafficCross> FindPath(TrafficCross start, TrafficCross end)
    {
        Dictionary<TrafficCross, TrafficCross> previous = new Dictionary<TrafficCross, TrafficCross> { { start, null } };
        Queue<TrafficCross> queue = new Queue<TrafficCross>();
        queue.Enqueue(start);
        while (queue.Count > 0)
        {
            TrafficCross cross = queue.Dequeue();
            if (cross == end)
            {
                List<TrafficCross> path = new List<TrafficCross>();
                for (TrafficCross c = end; c != null; c = previous[c])
                {
                    path.Insert(0, c);
                }

                return path;
            }

            foreach (TrafficCross next in cross.nextCrossList)
            {
                if (!previous.ContainsKey(next))
                {
                    previous[next] = cross;
                    queue.Enqueue(next);
                }
            }
        }

        return null;
    }
}
