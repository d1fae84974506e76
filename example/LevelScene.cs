/*
 * Builds in code the level scene and the prefabs a level loads. RegisterPrefabs hands named
 * objects to Host by path, and Build hangs the rule's cameras, screen texts, panels, minimap,
 * navigation, final point and X mode on an inactive root. RoadNet then places six TrafficCross
 * junctions and joins pairs with two opposite CurvySpline lanes from TwoWay and Road. Arms groups
 * each junction's lane ends into directions before every junction is initialized.
 */
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// The engine's part: the level scene and the prefabs it loads, built in code as the editor would hold them.
/// </summary>
public static class LevelScene
{
    /// <summary>
    /// Every name that rule.cameraList picks must be here, because ChangeCameraByName logs an error
    /// and keeps the current setting for a name with no setting.
    /// </summary>
    public static readonly string[] CameraNames = { "Camera1", "Camera2", "Camera3", "FristCamera", "Dead", "CarBack", "Top" };

    /// <summary>
    /// Registers the prefabs that a level loads.
    /// </summary>
    public static void RegisterPrefabs()
    {
        GameObject level = Prefab("Level/Level1");
        // Both mission points lie on RoadNet lanes: (202,0,100) is midway on the B to C lane at x
        // = 202, and (100,0,202) is on the C to D lane at z = 202. The tag makes ParkPoint call
        // PeopleGoInOver, and Program finds the points by it.
        Point(level, "Mission1", new Vector3(202, 0, 100)).tag = "MissionPoint";
        Point(level, "Mission2", new Vector3(100, 0, 202)).tag = "MissionPoint";
        Prefab("Level/FreeMode");
        GameObject xMode2 = Prefab("Level/XMode2");
        xMode2.AddComponent<XModeManager>().enterPosition = Child(xMode2, "Enter").transform;
        Prefab("Tip1");
        Prefab("Tip2");
        Prefab("TrafficInfoPoint").AddComponent<TrafficInfoPoint>();

        GameObject bus = Prefab("Bus/Bus1");
        bus.AddComponent<RCCCarControllerV2>();
        bus.AddComponent<Rigidbody>();
        bus.AddComponent<MiniMapPoint>();
        BusObjects models = bus.AddComponent<BusObjects>();
        models.outsideBusObject = Child(bus, "Outside");
        models.insideBusObject = Child(bus, "Inside");
        models.insideBusObject.SetActive(false);
        CarMachineCtrl machine = bus.AddComponent<CarMachineCtrl>();
        machine.mini3Dmap = Child(bus, "Mini3DMap").AddComponent<MiniMap>();
        // Kept inactive, this vehicle map runs no OnEnable, so it does not make itself
        // MiniMap.single, the map where MiniMapPoints add their icons.
        machine.mini3Dmap.gameObject.SetActive(false);
        machine.radioui = Child(bus, "Radio").AddComponent<RadioUI>();
        machine.radioui.gameObject.SetActive(false);
        // SmoothFollow aims at the target position minus forward times distance plus up times
        // height, so distance -2 and height 2 put this camera 2 units ahead of the bus and 2 up.
        bus.AddComponent<OverrideLanvozaCamera>().cameraSettings.Add(new SmoothFollow.CameraSetting { name = "FristCamera", distance = -2, height = 2 });
        // ParkPoint reacts only to a collider on an object named ParkCube, and Touch finds it by
        // that name.
        Child(bus, "ParkCube").AddComponent<SphereCollider>().isTrigger = true;
        Child(bus, "All Audio Sources");
        Child(bus, "Connect").transform.localPosition = new Vector3(0, 0, -6);
        // The A to B lane runs at z = -2, so the bus starts on it at x = 20, turned 90 degrees
        // about y to face +x, toward B.
        bus.transform.position = new Vector3(20, 0, -2);
        bus.transform.rotation = Quaternion.Euler(0, 90, 0);
    }

    /// <summary>
    /// Builds the level scene inactive, sets its fields, then activates it: the engine then wakes
    /// CarParkGameRule, and the next frame starts it.
    /// </summary>
    public static CarParkGameRule Build()
    {
        Application.LoadLevel("CarPark");
        RegisterPrefabs();
        GameObject scene = new GameObject("Scene");
        scene.SetActive(false);

        CarParkGameRule rule = Child(scene, "GameRule").AddComponent<CarParkGameRule>();
        rule.cameraList = new[] { "Camera1", "FristCamera", "Top" };
        rule.followCamera = Child(scene, "Main Camera").AddComponent<SmoothFollow>();
        // Each setting keeps SmoothFollow's defaults, distance 10 and height 4.
        foreach (string cameraName in CameraNames)
        {
            rule.followCamera.cameraSettings.Add(new SmoothFollow.CameraSetting { name = cameraName });
        }

        CarParkUICtrl ui = Child(scene, "UI").AddComponent<CarParkUICtrl>();
        rule.uiCtrl = ui;
        ui.bestTime = Text(ui.gameObject, "BestTime");
        ui.timeText = Text(ui.gameObject, "Time");
        ui.infoText = Text(ui.gameObject, "Info");
        ui.goodsText = Text(ui.gameObject, "Goods");
        ui.rewardText = Text(ui.gameObject, "Reward");
        rule.musicText = Text(ui.gameObject, "Music");
        ui.failPanel = Child(ui.gameObject, "Fail");
        ui.pausePanel = Child(ui.gameObject, "Pause");
        ui.winText = Text(ui.gameObject, "Win");
        ui.resultText = Text(ui.gameObject, "Result");
        // Each tween's tweenName is its object's name. Star1 to Star3, winOver and RateOver sit
        // under the win panel, so they come and go with it.
        Tweens(ui.gameObject, "BestStar1", "BestStar2", "BestStar3", "MusicButon", "BusInfoShow");
        Tweens(ui.winText.gameObject, "Star1", "Star2", "Star3", "winOver", "RateOver");
        // OpenFail, OpenPause, OpenWin and OpenResult activate these panels. The win and result
        // panels are the objects of winText and resultText.
        foreach (GameObject panel in new[] { ui.failPanel, ui.pausePanel, ui.winText.gameObject, ui.resultText.gameObject })
        {
            panel.SetActive(false);
        }

        rule.changeAction = new UnityEvent();
        rule.noWatchAction = new UnityEvent();
        rule.unloadTraillerAction = new UnityEvent();
        rule.minimap = Child(ui.gameObject, "MiniMap").AddComponent<MiniMap>();
        rule.trafficNavitation = Child(scene, "Navigation").AddComponent<TrafficNavigation>();
        rule.finalPoint = Point(scene, "FinalPoint", new Vector3(-2, 0, 150));
        rule.finalPoint.SetActive(false);
        rule.xmode = Child(scene, "XMode").AddComponent<XModeManager>();
        rule.xmode.enterPosition = Child(scene, "XModeEnter").transform;
        rule.xmode.gameObject.SetActive(false);
        RoadNet(scene);

        scene.SetActive(true);
        return rule;
    }

    /// <summary>
    /// Junctions A (0,0,0), B (200,0,0), C (200,0,200), D (0,0,200): two-way roads A-B (and a longer
    /// second one by (100,0,-100)), B-C and C-D; apart from them, E (600,0,0) and F (800,0,0) joined by
    /// a two-way road. Returns A to F.
    /// </summary>
    public static List<TrafficCross> RoadNet(GameObject parent)
    {
        // Filled in the order below, so j[0] is A and j[5] is F, which are the indexes the roads
        // use.
        List<TrafficCross> j = new List<TrafficCross>();
        foreach (var (name, x, z) in new[] { ("A", 0, 0), ("B", 200, 0), ("C", 200, 200), ("D", 0, 200), ("E", 600, 0), ("F", 800, 0) })
        {
            j.Add(Child(parent, name).AddComponent<TrafficCross>());
            j[j.Count - 1].transform.position = new Vector3(x, 0, z);
        }

        // ab2's lane through (100,0,-100) runs about 283 units against 200 for ab. Its points
        // carry the same (0,0,-2) offset, because TwoWay offsets by the straight A to B direction.
        CurvySpline[] ab = TwoWay(j[0], j[1]), ab2 = TwoWay(j[0], j[1], new Vector3(100, 0, -100));
        CurvySpline[] bc = TwoWay(j[1], j[2]), cd = TwoWay(j[2], j[3]), ef = TwoWay(j[4], j[5]);
        // Each junction gets one direction per two-way road passed, in the order given: A has two,
        // B three, C two, and D, E and F one each.
        Arms(j[0], ab2, ab);
        Arms(j[1], ab, ab2, bc);
        Arms(j[2], bc, cd);
        Arms(j[3], cd);
        Arms(j[4], ef);
        Arms(j[5], ef);
        foreach (TrafficCross cross in j)
        {
            // The editor's "InitTrafficCross" context menu, run when the level is made.
            cross.InitTrafficCross();
        }

        return j;
    }

    /// <summary>
    /// A road from one junction to another through points, its end lanes carrying the junctions.
    /// </summary>
    public static CurvySpline Road(TrafficCross from, TrafficCross to, params Vector3[] points)
    {
        CurvySpline road = new GameObject("Road " + from.name + to.name).AddComponent<CurvySpline>();
        for (int i = 0; i < points.Length; i++)
        {
            Transform point = Child(road.gameObject, "CP" + i).AddComponent<CurvySplineSegment>().transform;
            point.position = points[i];
            point.rotation = Quaternion.LookRotation(i + 1 < points.Length ? points[i + 1] - points[i] : points[i] - points[i - 1]);
        }

        // Arms later picks lane ends by these targets: the first visible control point belongs to
        // from, the last to to.
        TrafficCrossPointInfo.GetTrafficCrossPointInfo(road.FirstVisibleControlPoint, false).targetTrafficCross = from;
        TrafficCrossPointInfo.GetTrafficCrossPointInfo(road.LastVisibleControlPoint, false).targetTrafficCross = to;
        return road;
    }

    /// <summary>
    /// A lane each way, driven on the right, 2 units from the middle.
    /// </summary>
    static CurvySpline[] TwoWay(TrafficCross a, TrafficCross b, params Vector3[] via)
    {
        // right turns the a to b direction 90 degrees clockwise seen from above and scales it to
        // 2. For B to C, d is (0,0,1) and right is (2,0,0), so the B to C lane runs at x = 202 and
        // the C to B lane at x = 198.
        Vector3 d = (b.transform.position - a.transform.position).normalized;
        Vector3 right = new Vector3(d.z, 0, -d.x) * 2;
        List<Vector3> there = new List<Vector3> { a.transform.position + right }, back = new List<Vector3> { b.transform.position - right };
        foreach (Vector3 p in via)
        {
            there.Add(p + right);
            // Inserting at index 1 reverses via on the way back: via p1, p2 gives back = b-right,
            // p2-right, p1-right, a-right.
            back.Insert(1, p - right);
        }

        there.Add(b.transform.position + right);
        back.Add(a.transform.position - right);
        return new[] { Road(a, b, there.ToArray()), Road(b, a, back.ToArray()) };
    }

    /// <summary>
    /// A direction of the junction for each two-way road: the lane ends of the road at this junction.
    /// </summary>
    static void Arms(TrafficCross cross, params CurvySpline[][] twoWays)
    {
        foreach (CurvySpline[] roads in twoWays)
        {
            List<TrafficCrossPointInfo> points = new List<TrafficCrossPointInfo>();
            foreach (CurvySpline road in roads)
            {
                // For a road between two different junctions, each lane has one end at cross. The
                // direction thus holds two points: the arriving lane's end and the leaving lane's
                // start.
                foreach (CurvySplineSegment end in new[] { road.FirstVisibleControlPoint, road.LastVisibleControlPoint })
                {
                    if (end.GetComponent<TrafficCrossPointInfo>().targetTrafficCross == cross)
                    {
                        points.Add(end.GetComponent<TrafficCrossPointInfo>());
                    }
                }
            }

            cross.directions.Add(new TrafficCross.RoadDirection(points));
        }
    }

    /// <summary>
    /// A park point with its trigger, shown on the minimap.
    /// </summary>
    static GameObject Point(GameObject parent, string name, Vector3 position)
    {
        GameObject point = Child(parent, name);
        point.transform.position = position;
        point.AddComponent<SphereCollider>().isTrigger = true;
        point.AddComponent<ParkPoint>();
        point.AddComponent<MiniMapPoint>();
        return point;
    }

    /// <summary>
    /// The contact of the car's "ParkCube" with a trigger, as the engine delivers it.
    /// </summary>
    public static void Touch(GameObject trigger, CarParkGameRule rule)
    {
        // SendMessage calls OnTriggerEnter on each component of the trigger's object that has it,
        // such as ParkPoint, passing the collider of userCar's child ParkCube.
        trigger.SendMessage("OnTriggerEnter", rule.userCar.transform.FindChild("ParkCube").GetComponent<Collider>());
    }

    static GameObject Prefab(string path)
    {
        // The name is the path after its last '/': Level/Level1 gives Level1, and Tip1, with no
        // '/', stays whole since LastIndexOf returns -1.
        GameObject prefab = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        Host.Register(path, prefab);
        return prefab;
    }

    public static GameObject Child(GameObject parent, string name)
    {
        GameObject child = new GameObject(name);
        child.transform.parent = parent.transform;
        return child;
    }

    static Text Text(GameObject parent, string name)
    {
        return Child(parent, name).AddComponent<Text>();
    }

    static void Tweens(GameObject parent, params string[] names)
    {
        foreach (string tweenName in names)
        {
            Child(parent, tweenName).AddComponent<UITween>().tweenName = tweenName;
        }
    }
}
