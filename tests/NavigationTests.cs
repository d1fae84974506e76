/*
 * Checks route drawing, nearest-road lookup and mini-map registration on the road network from
 * LevelScene.RoadNet. Routes are drawn as Dot and Straight children of the configured mini map,
 * and the asserts compare their local positions as text.
 */
using System.Linq;
using FluffyUnderware.Curvy;
using UnityEngine;
using Xunit;

public class NavigationTests
{
    public NavigationTests()
    {
        Host.Reset();
    }

    static Transform Spot(float x, float z)
    {
        Transform spot = new GameObject("Spot").transform;
        spot.position = new Vector3(x, 0, z);
        return spot;
    }

    [Fact]
    public void RouteIsDrawnAlongTheRoadsAndJunctionsBetweenStartAndTarget()
    {
        LevelScene.RoadNet(new GameObject("Roads"));
        TrafficNavigation navigation = new GameObject("Navigation").AddComponent<TrafficNavigation>();
        navigation.mapNavigationPathConfigure.map = new GameObject("Map").AddComponent<MiniMap>();
        // From the lane A to B to the lane C to D: the route runs B, C.
        navigation.AddNavigation(Spot(20, -2), Spot(100, 202.5f), NavigationOption.Map);
        TrafficNavigation.MapNavigation drawn = navigation.targetNavigationList.Single().mapNavigation;
        // The two dots match the two junctions B and C on the route.
        Assert.Equal("(20.0, 0.0, 0.0) (20.0, 20.0, 0.0)", string.Join(" ", drawn.dotItems.Select(i => i.localPosition)));
        Assert.Equal("(10.0, -0.2, 0.0) (20.2, 10.0, 0.0) (10.0, 20.2, 0.0)", string.Join(" ", drawn.straightItems.Select(i => i.localPosition)));
        Assert.All(drawn.dotItems, i => Assert.Equal(navigation.mapNavigationPathConfigure.map.transform, i.parent));

        // E and F are not joined to the rest.
        navigation.AddNavigation(Spot(20, -2), Spot(700, -2), NavigationOption.Map);
        // No route exists to the unjoined lane, so no entry is added. The 5 drawn objects, 2 dots
        // and 3 straights, stay the same.
        Assert.Single(navigation.targetNavigationList);
        Assert.Equal(5, Object.FindObjectsOfType<Transform>().Count(t => t.name == "Straight" || t.name == "Dot"));
    }

    [Fact]
    public void NearestRoadPointIsOnTheNearestSegmentOfTheNearestRoad()
    {
        LevelScene.RoadNet(new GameObject("Roads"));
        CurvySplineSegment segment = TrafficNavigation.GetNearstPoint(new Vector3(160, 0, -50), out Vector3 point, out float tf);
        // The second piece of the lane A to B by (100,0,-102).
        Assert.Equal(segment.Spline.ControlPointsList[1], segment);
        Assert.Equal("Road AB", segment.Spline.name);
        Assert.Equal("(156.0, 0.0, -46.0)", point.ToString());
        // The tf is the position along the spline, checked to two decimals.
        Assert.Equal(0.78f, tf, 2);
    }

    [Fact]
    public void MiniMapPointsShowOnTheEnabledMapAndMoveOnAddToAnotherMap()
    {
        MiniMap screen = new GameObject("Screen").AddComponent<MiniMap>();
        GameObject vehicleMap = new GameObject("Vehicle");
        // The vehicle map starts inactive, so the new point registers only with the screen map.
        vehicleMap.SetActive(false);
        MiniMap vehicle = vehicleMap.AddComponent<MiniMap>();
        MiniMapPoint point = new GameObject("Target").AddComponent<MiniMapPoint>();
        point.transform.position = new Vector3(50, 0, 30);
        Host.Frame();
        Assert.Equal(new[] { point }, screen.points);
        Assert.Equal(screen.transform, point.inMiniMapUI.transform.parent);
        // Here world (50,0,30) lands at map local (5,3,0): world x and z become map x and y.
        Assert.Equal("(5.0, 3.0, 0.0)", point.inMiniMapUI.transform.localPosition.ToString());

        GameObject screenIcon = point.inMiniMapUI;
        vehicleMap.SetActive(true);
        NotificationCenter.DefaultCenter.PostNotification(screen, "AddToAnotherMap");
        // A destroyed Unity object equals null only through Unity's == operator, so Assert.Null
        // would not see it.
        Assert.True(screenIcon == null);
        Assert.Equal(vehicle, MiniMap.single);
        Assert.Equal(new[] { point }, vehicle.points);
        Assert.Equal(vehicle.transform, point.inMiniMapUI.transform.parent);
    }
}
