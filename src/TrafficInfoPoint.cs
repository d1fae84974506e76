/*
 * Waypoint that spawns traffic and links to a following waypoint. An entry point allowed to spawn
 * gets a trigger sphere; NPC cars entering it are tracked as occupants, and when the object named
 * CarMainTrigger enters while no occupant remains, EasyTrafficSystem.single creates a car here. An
 * object named ParkCube entering passes this point's position and a heading matched to the cube's
 * direction to FreashPoint.
 */
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// 交通 路点， 该节点容许车辆选择的时候进行随机选择
/// </summary>
public class TrafficInfoPoint : MonoBehaviour
{

    /// <summary>
    /// 下一个交通路点,必须将该点设置始终设置prefab
    /// </summary>
    public TrafficInfoPoint nextTrafficPoint;

    /// <summary>
    /// 与当前道路相连接的其它稳定路线，要求这些便相连接的路线方向尽量与 该道路方向一致
    /// </summary>
    public TrafficInfoPoint[] connnetPoints;


    public int index;

    /// <summary>
    /// 判断记性路线的是入口还是出口
    /// </summary>
    public bool isIn = true;

    /// <summary>
    /// 是否会发车,如果是出口，则不会有交通发车
    /// </summary>
    public bool canCreat = true;

    /// <summary>
    /// 表示该路口是否 有车辆覆盖其
    /// </summary>
    public List<GameObject> occupyCars = new List<GameObject>();

    // Use this for initialization
    void Start()
    {
        // Needs a "CarCreatTrigger" layer in the project; the trigger collider is only added to
        // creating entry points.
        gameObject.layer = LayerMask.NameToLayer("CarCreatTrigger");
        if (isIn && canCreat)
        {
            gameObject.AddComponent<SphereCollider>().isTrigger = true;
        }
    }

    [ContextMenu("AddNewOne")]
    void AddNextTrafficPoint()
    {
        // Requires a prefab named TrafficInfoPoint under a Resources folder; the copy becomes a
        // sibling exit point and this one the entry it follows from.
        GameObject trafficPoint =
            Instantiate(Resources.Load("TrafficInfoPoint"), transform.position, transform.rotation) as GameObject;

        trafficPoint.transform.parent = transform.parent;
        trafficPoint.GetComponent<TrafficInfoPoint>().isIn = false;
        isIn = true;
        nextTrafficPoint = trafficPoint.GetComponent<TrafficInfoPoint>();

        trafficPoint.name = "TrafficInfoPoint";
    }


    private void OnTriggerExit(Collider other) {
        if (other.gameObject.layer == LayerMask.NameToLayer("NpcCar") ) {
            if ( occupyCars.Contains(other.gameObject)) {
                occupyCars.Remove(other.gameObject);
            }
        }
    }

    void ClearEmpty() {
        for (int i = 0; i < occupyCars.Count; i++)
        {
            if (occupyCars[i] == null) {
                // Stepping i back after RemoveAt keeps the element that shifted into slot i from
                // being skipped; destroyed cars compare equal to null and are dropped.
                occupyCars.RemoveAt(i);
                i--;
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.layer == LayerMask.NameToLayer("NpcCar")) {
            if (!occupyCars.Contains(other.gameObject)) {
                occupyCars.Add(other.gameObject);
            }
        }

        if (other.gameObject.name == "CarMainTrigger") {
            // Destroyed occupants are dropped first so they cannot block spawning.
            ClearEmpty();
            if (occupyCars.Count == 0) {
                EasyTrafficSystem.single.CreatCar(this);
            }
        }

        if (other.gameObject.name == "ParkCube")
        {
            // A positive local z means the cube faces the same way as this point; otherwise the
            // point is turned 180 degrees about Y just long enough to read reversed angles, then
            // turned back.
            if (transform.InverseTransformDirection(other.transform.forward).z > 0)
            {
                EasyTrafficSystem.single.FreashPoint(transform.position, transform.eulerAngles);
            }
            else
            {
                transform.Rotate(0, 180, 0);
                EasyTrafficSystem.single.FreashPoint(transform.position, transform.eulerAngles);
                transform.Rotate(0, 180, 0);
            }
        }
    }

    /// <summary>
    /// Shared by all instances, so one switch shows or hides every waypoint's gizmos.
    /// </summary>
    public static bool drawGizmos = false;

    private void OnDrawGizmos()
    {
        if (drawGizmos)
        {
            if (isIn)
            {
                Gizmos.color = Color.yellow;
                Gizmos.DrawSphere(transform.position, 0.5f);
            }

            if (!isIn)
            {
                Gizmos.color = Color.red;
                Gizmos.DrawSphere(transform.position, 0.5f);
            }

            if (nextTrafficPoint != null)
            {
                Gizmos.color = Color.blue;
                Gizmos.DrawLine(transform.position, nextTrafficPoint.transform.position);
            }

            if (connnetPoints.Length > 0)
            {
                for (int i = 0; i < connnetPoints.Length; i++)
                {
                    Gizmos.color = Color.yellow;
                    Gizmos.DrawLine(transform.position, connnetPoints[i].transform.position);
                }
            }
        }
    }
}
