/*
 * Models a road junction as a list of RoadDirection groups, each holding lane points where Curvy
 * splines start (in) or end (out) at this junction. InitTrafficCross asks every direction to
 * resolve the junctions at the far ends of its splines and merges the results into nextCrossList,
 * connectCrossList and roads, which the lookup methods then query. Route queries combine a spline
 * with whether it starts here to find the neighbouring junction or the matching roads, using the
 * static GetTrafficCross to read the TrafficCrossPointInfo on a spline's first or last visible
 * control point. Static helpers compute a bounding-box centre and check a junction path link by
 * link.
 */
using System;
using System.Collections.Generic;
using ExtensityMethodLibrary;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.Events;
using Random = UnityEngine.Random;
using System.Linq;

public class TrafficCross : MonoBehaviour
{
    /// <summary>
    /// Set by InitTrafficCross; during play it, together with non-empty roads and connectCrossList,
    /// makes a repeated InitTrafficCross return without rebuilding.
    /// </summary>
    public bool inited = false;

    public int crossIndex = -1;


    public List<RoadDirection> directions = new List<RoadDirection>();

    /// <summary>
    /// Junctions reached by travelling along a spline that starts here, merged from every
    /// direction; ErrorRoad checks path links against this list.
    /// </summary>
    public List<TrafficCross> nextCrossList = new List<TrafficCross>();

    /// <summary>
    /// Every neighbouring junction, whether reached along splines starting here or ending here.
    /// </summary>
    public List<TrafficCross> connectCrossList = new List<TrafficCross>();

    /// <summary>
    /// Distinct splines touching this junction, rebuilt by InitTrafficCross from each direction's
    /// points.
    /// </summary>
    [SerializeField] private List<CurvySpline> roads = new List<CurvySpline>();

    /// <summary>
    /// Diameter of the junction's catch area: IsInRangePoint accepts points within half of it, 20
    /// units with the default of 40.
    /// </summary>
    public float maxPointDistance = 40;

    public bool IsInRangePoint(TrafficCrossPointInfo point)
    {
        return Vector3.Distance(point.transform.position, transform.position) <= maxPointDistance / 2f;
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// True when any direction lists the road's first visible control point among its in-points,
    /// meaning the road starts at this junction.
    /// </summary>
    public bool IsPointInConnect(CurvySpline road)
    {
        bool flag = false;
        for (int i = 0; i < directions.Count; i++)
        {
            if (directions[i].IsPointInConnect(road))
            {
                flag = true;
                break;
            }
        }

        return flag;
    }

    /// <summary>
    /// True when any direction lists the road's last visible control point among its out-points,
    /// meaning the road ends here.
    /// </summary>
    public bool IsPointOutConnect(CurvySpline road)
    {
        bool flag = false;
        for (int i = 0; i < directions.Count; i++)
        {
            if (directions[i].IsPointOutConnect(road))
            {
                flag = true;
                break;
            }
        }

        return flag;
    }

    /// <summary>
    /// 检查index,车辆行驶依据index顺序查询可行路径
    /// </summary>
    public void SortLanesIndex()
    {
        // Each direction sorts its own in and out lists independently, around that direction's own
        // centre.
        for (int i = 0; i < directions.Count; i++)
        {
            directions[i].SortLanesIndex();
        }
    }

    /// <summary>
    /// 检查 direction 是否有问题
    /// </summary>
    public void CheckDirectionsError()
    {
        for (int i = 0; i < directions.Count; i++)
        {
            // A junction with a single direction also requires equal in and out counts; the index
            // in the log is the position in directions.
            if (directions[i].CheckDirectionErrors(directions.Count == 1))
            {
                Debug.LogError(gameObject.name + " --> Error At diretion " + i, gameObject);
            }
        }
    }

    /// <summary>
    /// 判断目标路口是否和该路口相连
    /// </summary>
    /// <param name="nextCross"></param>
    /// <returns></returns>
    public bool ConnectedCross(TrafficCross nextCross)
    {
        return connectCrossList.Contains(nextCross);
    }

    /// <summary>
    /// 判断车辆是否可以在这个路口选择直行或者左右转,
    /// 如果可以，则可能会路口挑逗直接进入无意识行驶状态
    /// </summary>
    /// <param name="nextCross"></param>
    /// <returns></returns>
    public bool AmbiguousConnectedCross(TrafficCross nextCross)
    {
        // Counts directions whose crossList contains nextCross and stops at the second hit, so
        // true means at least two directions lead to it; zero or one gives false.
        int connectCount = 0;
        for (int i = 0; i < directions.Count; i++)
        {
            if (directions[i].ConnectedCross(nextCross))
            {
                connectCount++;
            }

            if (connectCount > 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// 判断目标路口是否连接该路口，并且是通过指定的路
    /// </summary>
    /// <param name="nextCross"></param>
    /// <param name="road"></param>
    /// <returns></returns>
    public bool ConnectedCross(TrafficCross nextCross, CurvySpline road)
    {
        // Needs both that nextCross is a neighbour here and that road appears in nextCross's own
        // roads list, so nextCross must already have been initialised.
        return connectCrossList.Contains(nextCross) && nextCross.ConnectedRoads(road);
    }

    /// <summary>
    /// 判断指定的road的终点是否和current路口的终点，可以相互联系
    /// </summary>
    /// <param name="road1"></param>
    /// <param name="road2"></param>
    /// <returns></returns>
    public bool ConnectedCross(CurvySpline road1, CurvySpline road2)
    {
        // True only when a single direction holds points on both splines; points spread across two
        // directions do not count.
        for (int i = 0; i < directions.Count; i++)
        {
            if (directions[i].ContainsRoad(road1) && directions[i].ContainsRoad(road2))
                return true;
        }

        return false;
    }

    /// <summary>
    /// 返回与该路口连接的路对应的目标路口
    /// </summary>
    /// <param name="road"></param>
    /// <returns></returns>
    public TrafficCross ConnectedCross(CurvySpline road)
    {
        // If the road starts here its far end is wanted, so GetTrafficCross reads the last control
        // point; otherwise the road ends here and its first control point names the other
        // junction.
        bool isCurrentPointIn = IsPointInConnect(road);
        return ConnectedCross(road, isCurrentPointIn);
    }

    public TrafficCross ConnectedCross(CurvySpline road, bool isCurrentPointIn)
    {
        return GetTrafficCross(road, !isCurrentPointIn);
    }

    /// <summary>
    /// 返回 与该路口相连的路口列表
    /// </summary>
    /// <returns></returns>
    public List<TrafficCross> ConnectedCross()
    {
        // Returns the live field, so callers that modify it change this junction's state until the
        // next rebuild.
        return connectCrossList;
    }

    public void AddConnectedCross(ref List<TrafficCross> list)
    {
        // Appends only neighbours not already present, so calling it for several junctions builds
        // a duplicate-free union in one list.
        for (int i = 0; i < connectCrossList.Count; i++)
        {
            if (!list.Contains(connectCrossList[i]))
            {
                list.Add(connectCrossList[i]);
            }
        }
    }

    /// <summary>
    /// 获取与指定路相连的路
    /// </summary>
    /// <param name="road"></param>
    /// <returns></returns>
    public CurvySpline GetInverseConnectedRoad(CurvySpline road)
    {
        bool ambiguousFlag = false;
        return GetInverseConnectedRoad(road, out ambiguousFlag);
    }

    public CurvySpline GetInverseConnectedRoad(CurvySpline road, out bool ambiguousFlag)
    {
        return GetInverseConnectedRoad(road, IsPointInConnect(road), out ambiguousFlag);
    }

    public CurvySpline GetInverseConnectedRoad(CurvySpline road, bool isCurrentPointIn, out bool ambiguousFlag)
    {
        // Finds the junction at the road's other end, then collects this junction's splines
        // between the two that run the opposite way: for a road starting here forward is false, so
        // out-point splines starting at that junction are chosen. The shortest is returned; with
        // no match, indexing [0] throws ArgumentOutOfRangeException.
        var crossInfo = GetTrafficCross(road, !isCurrentPointIn);
        return ConnectedRoads(crossInfo, !isCurrentPointIn, out ambiguousFlag)[0];
    }

    /// <summary>
    /// 是否和指定路相连
    /// </summary>
    /// <param name="targetRoad"></param>
    /// <returns></returns>
    public bool ConnectedRoads(CurvySpline targetRoad)
    {
        return roads.Contains(targetRoad);
    }

    /// <summary>
    /// 返回与该路口相连的所有路
    /// </summary>
    /// <returns></returns>
    public List<CurvySpline> ConnectedRoads()
    {
        return roads;
    }

    /// <summary>
    /// 获取与该指定路相连的路口，根据forward决定返回的是正向连接的路还是反向链接的路
    /// </summary>
    /// <param name="nextCross"></param>
    /// <param name="forward">是否是正向连接</param>
    /// <returns></returns>
    public List<CurvySpline> ConnectedRoads(TrafficCross nextCross, bool forward)
    {
        bool ambiguousFlag;
        return ConnectedRoads(nextCross, forward, out ambiguousFlag);
    }
    /// <summary>
    /// 获取与该指定路相连的路口，根据forward决定返回的是正向连接的路还是反向链接的路,并且可以返回时候会遇到歧义的问题
    /// </summary>
    /// <param name="nextCross"></param>
    /// <param name="forward">是否是正向连接</param>
    /// <param name="ambiguousFlag">返回这次路口中的该路是否会碰到歧义问题</param>
    /// <returns></returns>
    public List<CurvySpline> ConnectedRoads(TrafficCross nextCross, bool forward, out bool ambiguousFlag)
    {
        List<CurvySpline> connectRoads = new List<CurvySpline>();
        ambiguousFlag = ConnectedRoads(nextCross, ref connectRoads, forward);
        return connectRoads;
    }

    public bool ConnectedRoads(TrafficCross nextCross, ref List<CurvySpline> connectRoads, bool forward)
    {
        // Records the count before this call so only roads added now decide ambiguity; more than
        // one new road marks the choice as ambiguous.
        int before = connectRoads.Count;
        bool ambiguousFlag = false;
        for (int i = 0; i < directions.Count; i++)
        {
            // forward true gathers splines starting here whose end junction is nextCross; false
            // gathers splines ending here whose start junction is nextCross.
            directions[i].ConnectedRoads(nextCross, ref connectRoads, forward);
        }

        if (connectRoads.Count > before + 1)
        {
            ambiguousFlag = true;
        }

        // Sorts the whole list, earlier entries included, by ascending spline length so index 0 is
        // the shortest; Math.Sign turns the float difference into the -1, 0 or 1 the comparison
        // needs.
        if (ambiguousFlag || connectRoads.Count > 0)
            connectRoads.Sort((a, b) => Math.Sign(a.Length - b.Length));

        return ambiguousFlag;
    }

    [ContextMenu("InitTrafficCross")]
    public void InitTrafficCross()
    {
        // In play mode a junction already built keeps its data; in the editor every call rebuilds,
        // and each direction is forced to refresh because !Application.isPlaying is passed.
        if (roads.Count > 0 && connectCrossList.Count > 0 && inited && Application.isPlaying)
        {
            return;
        }

        // Clearing first stops entries from an earlier layout surviving, since the merges below
        // only add.
        nextCrossList.Clear();
        connectCrossList.Clear();
        roads.Clear();
        for (int i = 0; i < directions.Count; i++)
        {
            directions[i].ConnectedCross(!Application.isPlaying);
            ExtensityMethod.AddRangeToListWithUniqueCheck(ref connectCrossList, directions[i].crossList);
            ExtensityMethod.AddRangeToListWithUniqueCheck(ref nextCrossList, directions[i].nextCrossList);
            ExtensityMethod.AddRangeToListWithUniqueCheck(ref roads, directions[i].GetRoads());
        }

        inited = true;
    }


    /// <summary>
    /// One approach to the junction: lane points split by whether their spline starts here (in) or
    /// ends here (out), plus the junctions those splines reach.
    /// </summary>
    [System.Serializable]
    public class RoadDirection
    {
        [SerializeField] private List<TrafficCrossPointInfo> pointInList = new List<TrafficCrossPointInfo>();

        [SerializeField] private List<TrafficCrossPointInfo> pointOutList = new List<TrafficCrossPointInfo>();

        /// <summary>
        /// Every lane point of this approach, including ones that are neither first nor last
        /// control points and so land in neither list.
        /// </summary>
        public List<TrafficCrossPointInfo> allPoints = new List<TrafficCrossPointInfo>();

        public List<TrafficCross> nextCrossList = new List<TrafficCross>();
        /// <summary>
        /// Junctions at the start of splines that end here.
        /// </summary>
        public List<TrafficCross> preCrossList = new List<TrafficCross>();
        /// <summary>
        /// Union of nextCrossList and preCrossList.
        /// </summary>
        public List<TrafficCross> crossList = new List<TrafficCross>();

        public RoadDirection()
        {
        }

        public RoadDirection(List<TrafficCrossPointInfo> crossPoints)
        {
            // Keeps the given list itself as allPoints; a point that is both first and last
            // control point goes to the out list because that test runs first.
            allPoints = crossPoints;
            for (int i = 0; i < crossPoints.Count; i++)
            {
                if (crossPoints[i].controlPoint.IsLastControlPoint)
                {
                    pointOutList.Add(crossPoints[i]);
                }
                else if (crossPoints[i].controlPoint.IsFirstControlPoint)
                {
                    pointInList.Add(crossPoints[i]);
                }
            }

            // Lanes are ordered before neighbours are resolved, and the resolve is not forced, so
            // in play mode an already filled crossList is kept.
            SortLanesIndex();
            ConnectedCross(false);
        }

        /// <summary>
        /// Shared selectors let CheckFirstOrLastFlagError and GetCrossList run one loop for either
        /// end of a spline.
        /// </summary>
        static GetFirstOrLastFlag firstFlagGetter = a => a.controlPoint.IsFirstControlPoint;
        static GetFirstOrLastFlag lastFlagGetter = a => a.controlPoint.IsLastControlPoint;
        static GetFirstOrLastPoint firstControlPoint = a => a.Spline.FirstVisibleControlPoint;
        static GetFirstOrLastPoint lastControlPoint = a => a.Spline.LastVisibleControlPoint;

        public Vector3 RoadCenterPosition()
        {
            return GetCenterPosition(allPoints);
        }

        public List<TrafficCross> ConnectedCross(bool forceFresh = false)
        {
            // Recomputes when forced, when nothing is cached yet, or always in the editor; in play
            // mode a filled crossList is reused as is.
            if (forceFresh || crossList.Count == 0 || !Application.isPlaying)
            {

                crossList.Clear();
                nextCrossList.Clear();
                preCrossList.Clear();
                // In lanes start here, so the far end of their spline gives the next junctions;
                // out lanes end here, so the near end gives the previous ones; both calls feed crossList.
                GetCrossList(lastControlPoint, pointInList, ref nextCrossList, ref crossList);
                GetCrossList(firstControlPoint, pointOutList, ref preCrossList, ref crossList);
            }


            return crossList;
        }

        public bool ConnectedCross(TrafficCross nextCross)
        {
            return crossList.Contains(nextCross);
        }

        public bool IsNextCross(TrafficCross nextCross)
        {
            return nextCrossList.Contains(nextCross);
        }

        public bool IsPreCross(TrafficCross nextCross)
        {
            return preCrossList.Contains(nextCross);
        }

        public List<CurvySpline> GetRoads()
        {
            List<CurvySpline> roads = new List<CurvySpline>();
            for (int i = 0; i < allPoints.Count; i++)
            {
                if (allPoints[i].controlPoint.Spline != null && !roads.Contains(allPoints[i].controlPoint.Spline))
                {
                    roads.Add(allPoints[i].controlPoint.Spline);
                }
            }

            return roads;
        }

        public void SortLanesIndex()
        {
            // The centre is the middle of the bounding box of all points in this direction, so in
            // and out lanes share one reference.
            Vector3 centerPosition = RoadCenterPosition();
            if (pointInList.Count > 1)
            {
                pointInList.Sort((a, b) => LaneCompare(a, b, centerPosition));
            }

            if (pointOutList.Count > 1)
            {
                pointOutList.Sort((a, b) => LaneCompare(a, b, centerPosition));
            }
        }

        public void AddReturnConnect()
        {
            for (int i = 0; i < pointOutList.Count; i++)
            {
                // Pairs the i-th out lane with the i-th in lane, so the order from SortLanesIndex
                // decides which lanes link; pointInList needs at least as many entries as
                // pointOutList or the index throws.
                pointOutList[i].AddNextSegments(pointInList[i]);
            }
        }

        int LaneCompare(TrafficCrossPointInfo pointA, TrafficCrossPointInfo pointB, Vector3 centerPosition)
        {
            // Orders by the centre's local x as seen from each point, larger first: if the centre
            // lies at x = 3 for A and x = 1 for B, Sign(2) = 1 becomes -1 and A comes before B.
            return -1 * Math.Sign(pointA.transform.InverseTransformPoint(centerPosition).x -
                                  pointB.transform.InverseTransformPoint(centerPosition).x);
        }

        public void ConnectedRoads(TrafficCross nextCross, ref List<CurvySpline> roadList, bool forwardFlag)
        {
            List<TrafficCrossPointInfo> checkPoint = forwardFlag ? pointInList : pointOutList;

            for (int i = 0; i < checkPoint.Count; i++)
            {
                // The spline's opposite end is read through GetTrafficCross with !forwardFlag, so
                // only the junction at the far end is compared.
                if (TrafficCross.GetTrafficCross(checkPoint[i].controlPoint.Spline, !forwardFlag) == nextCross)
                {
                    roadList.Add(checkPoint[i].controlPoint.Spline);
                }
            }
        }

        public bool IsPointInConnect(CurvySpline road)
        {
            for (int i = 0; i < pointInList.Count; i++)
            {
                // Matches by control point identity, so only a road whose first visible point is
                // itself one of these lane points counts.
                if (pointInList[i].controlPoint == road.FirstVisibleControlPoint)
                {
                    return true;
                }
            }

            return false;
        }

        public bool IsPointOutConnect(CurvySpline road)
        {
            for (int i = 0; i < pointOutList.Count; i++)
            {
                if (pointOutList[i].controlPoint == road.LastVisibleControlPoint)
                {
                    return true;
                }
            }

            return false;
        }

        public bool ContainsRoad(CurvySpline road)
        {
            for (int i = 0; i < allPoints.Count; i++)
            {
                if (allPoints[i].controlPoint.Spline == road)
                {
                    return true;
                }
            }

            return false;
        }

        public bool HasNullPoint()
        {
            bool flag = false;
            // Stops at the first list holding a missing point; Unity's null comparison also
            // catches destroyed components.
            if (!flag && HasNullItem(pointInList))
                flag = true;
            if (!flag && HasNullItem(pointOutList))
                flag = true;
            if (!flag && HasNullItem(allPoints))
                flag = true;

            return flag;
        }

        public bool HasNullItem<T>(List<T> items) where T : Component
        {
            for (int i = 0; i < items.Count; i++)
            {
                if (items[i] == null)
                {
                    return true;
                }
            }

            return false;
        }

        public bool CheckDirectionErrors(bool requireInAndOut)
        {
            // True means an error: unequal in/out counts when required, a missing point, an
            // in-point that is not its spline's first control point, or an out-point that is not
            // its spline's last.
            return (requireInAndOut && pointInList.Count != pointOutList.Count) || HasNullPoint() ||
                   CheckFirstOrLastFlagError(firstFlagGetter, pointInList) ||
                   CheckFirstOrLastFlagError(lastFlagGetter, pointOutList);
        }

        static bool CheckFirstOrLastFlagError(GetFirstOrLastFlag getter, List<TrafficCrossPointInfo> list)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (!getter(list[i]))
                {
                    return true;
                }
            }

            return false;
        }

        public delegate bool GetFirstOrLastFlag(TrafficCrossPointInfo point);

        public delegate CurvySplineSegment GetFirstOrLastPoint(CurvySplineSegment segment);


        /// <summary>
        /// Adds each junction once to each list: the next or previous junctions, and crossList.
        /// </summary>
        static void GetCrossList(GetFirstOrLastPoint getter, List<TrafficCrossPointInfo> list,
            ref List<TrafficCross> preOrNextCrossList, ref List<TrafficCross> totalCrossList)
        {
            for (int i = 0; i < list.Count; i++)
            {
                // The getter picks the spline's opposite end, whose TrafficCrossPointInfo is
                // fetched, or added when that segment is a first or last control point; its
                // targetTrafficCross is then recorded, null included when none is assigned.
                CurvySplineSegment point = getter(list[i].controlPoint);
                TrafficCrossPointInfo pointInfo = TrafficCrossPointInfo.GetTrafficCrossPointInfo(point, false);
                if (!preOrNextCrossList.Contains(pointInfo.targetTrafficCross))
                {
                    preOrNextCrossList.Add(pointInfo.targetTrafficCross);
                }

                if (!totalCrossList.Contains(pointInfo.targetTrafficCross))
                {
                    totalCrossList.Add(pointInfo.targetTrafficCross);
                }
            }
        }
    }


    /// <summary>
    /// 获取目标路口
    /// </summary>
    /// <param name="road"></param>
    /// <param name="pointInFlag">true：获取该路的起点对应的路口， false：获取该路的终点对应的路口</param>
    /// <returns></returns>
    public static TrafficCross GetTrafficCross(CurvySpline road, bool pointInFlag)
    {
        // Reading the info with clearflag false leaves its nextPoints intact.
        var controlPoint = pointInFlag ? road.FirstVisibleControlPoint : road.LastVisibleControlPoint;
        return TrafficCrossPointInfo.GetTrafficCrossPointInfo(controlPoint, false).targetTrafficCross;
    }

    public static Vector3 GetCenterPosition<T>(List<T> items) where T : Component
    {
        // Starting from the extreme float values lets the first point set both corners; null items
        // are skipped.
        Vector3 p0 = Vector3.one * float.MaxValue;
        Vector3 p1 = Vector3.one * float.MinValue;

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] != null)
            {
                CheckMinValue(ref p0, items[i].transform.position);
                CheckMaxValue(ref p1, items[i].transform.position);
            }
        }

        // Averages the bounding-box corners: points (0,0,0) and (4,2,-2) give (2,1,-1); with no
        // usable points the corners stay at MaxValue and MinValue, which cancel to Vector3.zero.
        return (p0 + p1) / 2;
    }

    public static void CheckMaxValue(ref Vector3 p0, Vector3 p1)
    {
        p0.x = Mathf.Max(p0.x, p1.x);
        p0.y = Mathf.Max(p0.y, p1.y);
        p0.z = Mathf.Max(p0.z, p1.z);
    }

    public static void CheckMinValue(ref Vector3 p0, Vector3 p1)
    {
        p0.x = Mathf.Min(p0.x, p1.x);
        p0.y = Mathf.Min(p0.y, p1.y);
        p0.z = Mathf.Min(p0.z, p1.z);
    }

    public static bool ErrorRoad(List<TrafficCross> path, bool reverse)
    {
        // Returns true at the first link missing from nextCrossList; with reverse each entry must
        // list the following one, otherwise each must list the preceding one, so the path is read
        // last to first. Lists of zero or one entry return false.
        for (int i = 0; i < path.Count; i++)
        {
            if (reverse)
            {
                if (i != path.Count - 1 && !path[i].nextCrossList.Contains(path[i + 1]))
                {
                    return true;
                }
            }
            else
            {
                if (i != 0 && !path[i].nextCrossList.Contains(path[i - 1]))
                {
                    return true;
                }
            }
        }

        return false;
    }
}
