// Stand-in for Curvy splines (FluffyUnderware.Curvy): a spline is the polyline through its child control
// points, in order; TF is the share of the length from the first point.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace FluffyUnderware.Curvy
{
    public class CurvySpline : MonoBehaviour
    {
        public List<CurvySplineSegment> ControlPointsList =>
            transform.children.Select(c => c.GetComponent<CurvySplineSegment>()).Where(s => s != null).ToList();

        public CurvySplineSegment FirstVisibleControlPoint => ControlPointsList.FirstOrDefault();
        public CurvySplineSegment LastVisibleControlPoint => ControlPointsList.LastOrDefault();

        List<Vector3> Points => ControlPointsList.Select(s => s.transform.position).ToList();

        /// <summary>
        /// Sums straight chords between control points, so it is never more than the length of any
        /// curve through the same points in the same order.
        /// </summary>
        public float Length
        {
            get
            {
                List<Vector3> p = Points;
                float length = 0;
                for (int i = 1; i < p.Count; i++) length += Vector3.Distance(p[i - 1], p[i]);
                return length;
            }
        }

        public Vector3 GetTangent(float tf)
        {
            List<Vector3> p = Points;
            float left = tf * Length;
            for (int i = 1; i < p.Count; i++)
            {
                float piece = Vector3.Distance(p[i - 1], p[i]);
                // The tangent is the direction of the straight piece holding tf, so it jumps at
                // each inner control point, whereas a Curvy spline's curved interpolation turns
                // smoothly through them.
                if (left <= piece || i == p.Count - 1) return (p[i] - p[i - 1]).normalized;
                left -= piece;
            }
            return Vector3.forward;
        }

        /// <summary>The TF of the point on the spline nearest to position (world space), with that point and
        /// the control point whose segment holds it.</summary>
        public float GetNearestPointTF(Vector3 position, out Vector3 nearestPoint, out CurvySplineSegment nearestSegment)
        {
            List<CurvySplineSegment> segments = ControlPointsList;
            List<Vector3> p = Points;
            float best = float.MaxValue, bestAt = 0, at = 0;
            nearestPoint = position;
            nearestSegment = null;
            for (int i = 1; i < p.Count; i++)
            {
                Vector3 piece = p[i] - p[i - 1];
                float length = piece.magnitude;
                float along = length < 1e-5f ? 0 : System.Math.Clamp(Vector3.Dot(position - p[i - 1], piece) / length, 0, length);
                Vector3 point = p[i - 1] + piece.normalized * along;
                if (Vector3.Distance(point, position) < best)
                {
                    best = Vector3.Distance(point, position);
                    bestAt = at + along;
                    nearestPoint = point;
                    nearestSegment = segments[i - 1];
                }
                at += length;
            }
            return at > 0 ? bestAt / at : 0;
        }
    }

    public class CurvySplineSegment : MonoBehaviour
    {
        public CurvySpline Spline => transform.parent == null ? null : transform.parent.GetComponent<CurvySpline>();
        public bool IsFirstControlPoint => Spline != null && Spline.FirstVisibleControlPoint == this;
        public bool IsLastControlPoint => Spline != null && Spline.LastVisibleControlPoint == this;
    }
}
