/*
 * Marks a Curvy control point as a lane end, recording the junction it belongs to and the segments
 * a vehicle may continue to, one of which GetNextTarget picks at random. GetTrafficCrossPointInfo
 * keeps the component only on first or last control points of a spline.
 */
using System.Collections.Generic;
using FluffyUnderware.Curvy;
using UnityEngine;

public class TrafficCrossPointInfo : MonoBehaviour
{
    private CurvySplineSegment _controlPoint;

    public CurvySplineSegment controlPoint
    {
        get
        {
            // Fetched lazily and cached; Reset fills the cache when Unity resets the component in
            // the editor.
            if (_controlPoint == null)
            {
                _controlPoint = gameObject.GetComponent<CurvySplineSegment>();
            }

            return _controlPoint;
        }
    }


    public TrafficCross targetTrafficCross;
    public List<CurvySplineSegment> nextPoints = new List<CurvySplineSegment>();

    public void Reset()
    {
        _controlPoint = controlPoint;
    }

    public CurvySplineSegment GetNextTarget()
    {
        // Random.Range with ints excludes the upper bound, so every entry is equally likely; an
        // empty list throws.
        return nextPoints[Random.Range(0, nextPoints.Count)];
    }

    public void AddNextSegments(TrafficCrossPointInfo next)
    {
        nextPoints.Add(next.controlPoint);
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = new Color(0, 1, 0, 0.5f);
        for (int i = 0; i < nextPoints.Count; i++)
        {
            if (nextPoints[i] != null)
            {
                Gizmos.DrawLine(transform.position, nextPoints[i].transform.position);
            }
        }
    }

    public static TrafficCrossPointInfo GetTrafficCrossPointInfo(CurvySplineSegment segment, bool clearflag)
    {
        // Interior segments lose any existing component and get back a value comparing equal to
        // null; spline ends gain one if absent.
        bool isControlPoint = segment.IsFirstControlPoint || segment.IsLastControlPoint;
        var result = segment.GetComponent<TrafficCrossPointInfo>();
        if (!isControlPoint &&  result!= null)
        {
            DestroyImmediate(result);
        }
        if (result != null)
        {
            if (clearflag)
            {
                result.ClearPoints();
            }
        }
        else if (isControlPoint)
        {
            result = segment.gameObject.AddComponent<TrafficCrossPointInfo>();
        }


        return result;
    }

    public void ClearPoints()
    {
        nextPoints.Clear();
    }
}
