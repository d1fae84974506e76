/*
 * Checks the junction graph, lane-end linking and traffic spawning on small networks built in
 * code. The junctions from LevelScene.RoadNet are read in order as a, b, c, d. Two roads of
 * different length join a and b, while b and c are joined by one road. Lane-end tests build single
 * roads between two bare junctions to control lane positions exactly.
 */
using System.Collections.Generic;
using System.Linq;
using FluffyUnderware.Curvy;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TrafficTests
{
    public TrafficTests()
    {
        Host.Reset();
    }

    [Fact]
    public void JunctionGraphLinksNeighboursAndRoads()
    {
        List<TrafficCross> j = LevelScene.RoadNet(new GameObject("Roads"));
        TrafficCross a = j[0], b = j[1], c = j[2], d = j[3];
        Assert.Equal(new[] { b }, a.connectCrossList);
        Assert.Equal(new[] { a, c }, b.nextCrossList);
        Assert.Equal(6, b.ConnectedRoads().Count);
        Assert.True(b.ConnectedCross(c));
        Assert.False(a.ConnectedCross(c));

        // Two roads join a and b, so the flag is set and the list comes back shortest first.
        List<CurvySpline> ab = a.ConnectedRoads(b, true, out bool ambiguous);
        Assert.True(ambiguous);
        Assert.True(ab[0].Length < ab[1].Length);
        Assert.True(a.AmbiguousConnectedCross(b));
        Assert.False(b.AmbiguousConnectedCross(c));
        Assert.Equal(b, a.ConnectedCross(ab[0]));
        // The inverse of the short road runs from b back to a and is 200 long.
        CurvySpline back = a.GetInverseConnectedRoad(ab[0]);
        Assert.Equal(new[] { b, a }, new[] { TrafficCross.GetTrafficCross(back, true), TrafficCross.GetTrafficCross(back, false) });
        Assert.Equal(200, back.Length, 3);

        // A chain is valid only when each junction is joined to the next; a and c share no road.
        Assert.False(TrafficCross.ErrorRoad(new List<TrafficCross> { a, b, c, d }, true));
        Assert.True(TrafficCross.ErrorRoad(new List<TrafficCross> { a, c }, true));
    }

    [Fact]
    public void CheckDirectionErrorsFlagsUnmatchedLanesAndMissingPoints()
    {
        List<TrafficCross> j = LevelScene.RoadNet(new GameObject("Roads"));
        TrafficCross.RoadDirection arm = j[3].directions[0];
        // A direction holding only an in lane is an error when the argument is true but not when
        // it is false. Deleting that lane end's info makes the full arm fail the false check as
        // well.
        Assert.False(arm.CheckDirectionErrors(true));
        TrafficCrossPointInfo start = j[3].ConnectedRoads(j[2], true)[0].FirstVisibleControlPoint.GetComponent<TrafficCrossPointInfo>();
        TrafficCross.RoadDirection inOnly = new TrafficCross.RoadDirection(new List<TrafficCrossPointInfo> { start });
        Assert.True(inOnly.CheckDirectionErrors(true));
        Assert.False(inOnly.CheckDirectionErrors(false));
        Object.DestroyImmediate(start);
        Assert.True(arm.CheckDirectionErrors(false));
    }

    static Vector3 P(float x, float z)
    {
        return new Vector3(x, 0, z);
    }

    static TrafficCrossPointInfo End(CurvySplineSegment point)
    {
        return point.GetComponent<TrafficCrossPointInfo>();
    }

    [Fact]
    public void LaneEndsReturnSideBySideAndComeAndGoOnlyAtRoadEnds()
    {
        TrafficCross x = new GameObject("X").AddComponent<TrafficCross>(), y = new GameObject("Y").AddComponent<TrafficCross>();
        // An arm with two lanes each way, driven on the right: the in lanes leave at +x, the out lanes arrive at -x.
        TrafficCrossPointInfo in1 = End(LevelScene.Road(x, y, P(1, 0), P(1, 100)).FirstVisibleControlPoint);
        TrafficCrossPointInfo in3 = End(LevelScene.Road(x, y, P(3, 0), P(3, 100)).FirstVisibleControlPoint);
        TrafficCrossPointInfo out1 = End(LevelScene.Road(y, x, P(-1, 100), P(-1, 0)).LastVisibleControlPoint);
        TrafficCrossPointInfo out3 = End(LevelScene.Road(y, x, P(-3, 100), P(-3, 0)).LastVisibleControlPoint);
        // The lane ends are given out of order; each out lane is linked to the in lane at the same
        // distance from the centre line, -1 to 1 and -3 to 3.
        new TrafficCross.RoadDirection(new List<TrafficCrossPointInfo> { in3, out1, in1, out3 }).AddReturnConnect();
        Assert.Equal(new[] { in1.controlPoint }, out1.nextPoints);
        Assert.Equal(in3.controlPoint, out3.GetNextTarget());
        out1.AddNextSegments(in3);
        // With two next points the target is picked at random; 60 draws make seeing both very
        // likely.
        Assert.Equal(2, Enumerable.Range(0, 60).Select(i => out1.GetNextTarget()).Distinct().Count());

        CurvySpline road = LevelScene.Road(x, y, P(5, 0), P(5, 50), P(5, 100));
        CurvySplineSegment middle = road.ControlPointsList[1];
        // A middle control point is not a road end, so no info is returned and the added component
        // is removed.
        middle.gameObject.AddComponent<TrafficCrossPointInfo>();
        Assert.True(TrafficCrossPointInfo.GetTrafficCrossPointInfo(middle, false) == null);
        Assert.Null(middle.GetComponent<TrafficCrossPointInfo>());
        // A destroyed end info is made again on request, and the one returned is the one now on
        // the point.
        Object.DestroyImmediate(End(road.LastVisibleControlPoint));
        Assert.Equal(TrafficCrossPointInfo.GetTrafficCrossPointInfo(road.LastVisibleControlPoint, false), End(road.LastVisibleControlPoint));
        Assert.Empty(TrafficCrossPointInfo.GetTrafficCrossPointInfo(out1.controlPoint, true).nextPoints);
    }

    [Fact]
    public void SpawnPointsCreateTrafficAndReportThePlayersHeading()
    {
        LevelScene.RegisterPrefabs();
        GameObject npc = new GameObject("NpcCar");
        npc.AddComponent<Rigidbody>();
        npc.AddComponent<SphereCollider>();
        Host.Register("NpcCar", npc);
        EasyTrafficSystem traffic = new GameObject("Traffic").AddComponent<EasyTrafficSystem>();
        traffic.npcCarPrefab = npc;
        TrafficInfoPoint entry = new GameObject("Entry").AddComponent<TrafficInfoPoint>();
        entry.transform.position = P(10, 5);
        entry.transform.rotation = Quaternion.Euler(0, 90, 0);
        TrafficInfoPoint exit = new GameObject("Exit").AddComponent<TrafficInfoPoint>();
        exit.isIn = false;
        Host.Frame();
        // Entry points are put on layer 8 with a trigger sphere; exit points get no collider.
        Assert.Equal(8, entry.gameObject.layer);
        Assert.True(entry.GetComponent<SphereCollider>().isTrigger);
        Assert.Null(exit.GetComponent<SphereCollider>());

        Collider player = new GameObject("CarMainTrigger").AddComponent<SphereCollider>();
        // The player's trigger spawns one NPC car at the entry on layer 9. The NPC's own collider
        // and a second player pass add no car while it exists.
        entry.SendMessage("OnTriggerEnter", player);
        Rigidbody car = Object.FindObjectOfType<Rigidbody>();
        Assert.Equal(9, car.gameObject.layer);
        Assert.Equal(entry.transform.position, car.transform.position);
        entry.SendMessage("OnTriggerEnter", car.GetComponent<SphereCollider>());
        entry.SendMessage("OnTriggerEnter", player);
        Assert.Single(Object.FindObjectsOfType<Rigidbody>());
        Object.Destroy(car.gameObject);
        entry.SendMessage("OnTriggerEnter", player);
        Assert.Single(Object.FindObjectsOfType<Rigidbody>());

        Transform parkCube = new GameObject("ParkCube").AddComponent<SphereCollider>().transform;
        // A park cube records its heading and the entry's position on the traffic system, for both
        // 90 and 270 degrees, while the entry's own rotation stays at 90.
        foreach (float heading in new[] { 90f, 270f })
        {
            parkCube.rotation = Quaternion.Euler(0, heading, 0);
            entry.SendMessage("OnTriggerEnter", parkCube.GetComponent<SphereCollider>());
            Assert.Equal(heading, traffic.lastPointEulerAngles.y, 2);
            Assert.Equal(entry.transform.position, traffic.lastPointPosition);
        }
        Assert.Equal(90, entry.transform.eulerAngles.y, 2);

        // Adds an out point at the entry's position; the entry stays an in point.
        entry.SendMessage("AddNextTrafficPoint");
        Assert.True(entry.isIn);
        Assert.False(entry.nextTrafficPoint.isIn);
        Assert.Equal("TrafficInfoPoint", entry.nextTrafficPoint.name);
        Assert.Equal(entry.transform.position, entry.nextTrafficPoint.transform.position);
    }
}
