/*
 * Describes a straight segment or a circle in its transform's local XY plane that emblem pieces
 * slide along, and finds where it crosses the paths listed in connections. Positions are measured
 * as distance along the path: straight distance from the transform position for a line, and arc
 * length from the local up direction for a circle. GetIntersections rebuilds the crossing points
 * from the geometry on each call. GetIntersection then keeps the crossing nearest the first point
 * that lies within a move between two points. GetClosestPoint snaps any position onto the shape,
 * and the static helpers solve the line–line and line–circle cases.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DraggableEmblemPath : MonoBehaviour
{
    /// <summary>
    /// Hidden from the inspector; pieces scan it for neighbours to push against and for empty slots
    /// to drop into on release.
    /// </summary>
    [HideInInspector]
    public List<DraggableEmblemSlot> slots = new List<DraggableEmblemSlot>();
    /// <summary>
    /// Paths tested for crossings; a circle paired with a circle yields no crossing, because
    /// GetIntersections has no case for that pair.
    /// </summary>
    public List<DraggableEmblemPath> connections = new List<DraggableEmblemPath>();

    public DraggableEmblemPathShape shape;
    public float radius;
    /// <summary>
    /// Local offset of the far end from the transform position; its length is the segment length
    /// used when clamping to the ends.
    /// </summary>
    public Vector3 lineEnd;

    /// <summary>
    /// Returns Vector3.zero for a shape that is neither Line nor Circle.
    /// </summary>
    public Vector3 GetClosestPoint(Vector3 position)
    {
        Vector3 closestPoint = Vector3.zero;

        if (shape == DraggableEmblemPathShape.Line)
        {
            closestPoint = GetClosestPointOnLine(position);
        }
        else if (shape == DraggableEmblemPathShape.Circle)
        {
            closestPoint = GetClosestPointOnCircle(position);
        }

        return closestPoint;
    }

    private Vector3 GetClosestPointOnLine(Vector3 position)
    {
        // Projects the offset onto the infinite line through the start, then clamps the result to
        // the segment below.
        Vector3 LineDir = (transform.rotation * lineEnd).normalized;
        float dot = Vector3.Dot(position - transform.position, LineDir);
        Vector3 worldPoint = transform.position + LineDir * dot;
        Vector3 localPoint = transform.InverseTransformDirection(worldPoint - transform.position);
        // Flattens onto the path plane before measuring against lineEnd.
        localPoint.z = 0;
        float distanceFromStart = localPoint.magnitude;
        float distanceFromEnd = (localPoint - lineEnd).magnitude;
        float lineMagnitude = lineEnd.magnitude;
        // A point past either end is farther than the segment length from the opposite end. With a
        // line of length 2 and a projection 0.5 before the start, the start distance is 0.5 and
        // the end distance is 2.5. Since 2.5 exceeds 2 and 0.5 is the smaller, the point snaps to
        // the start.
        if (distanceFromStart > lineMagnitude || distanceFromEnd > lineMagnitude)
        {
            if (distanceFromStart > distanceFromEnd)
            {
                worldPoint = transform.position + (transform.rotation * lineEnd);
            }
            else
            {
                worldPoint = transform.position;
            }
        }

        return worldPoint;
    }

    private Vector3 GetClosestPointOnCircle(Vector3 position)
    {
        // The direction from the centre is taken into local space with z dropped, then scaled by
        // radius and brought back to world space.
        Vector3 direction = (position - transform.position).normalized;
        direction = transform.InverseTransformDirection(direction);
        direction.z = 0;
        return transform.position + (transform.rotation * (direction * radius));
    }

    /// <summary>
    /// Returns null when no crossing lies in the move or the shape is unknown; the crossings are
    /// rebuilt on every call.
    /// </summary>
    public IntersectionInfo GetIntersection(Vector3 point1, Vector3 point2, float padding = 0.0f)
    {
        var intersections = GetIntersections();
        IntersectionInfo closestIntersection = null;

        if (shape == DraggableEmblemPathShape.Line)
        {
            closestIntersection = GetIntersectionOnLine(intersections, point1, point2, padding);
        }
        else if (shape == DraggableEmblemPathShape.Circle)
        {
            closestIntersection = GetIntersectionOnCircle(intersections, point1, point2, padding);
        }

        return closestIntersection;
    }

    public IntersectionInfo GetIntersectionOnLine(List<IntersectionInfo> intersections, Vector3 point1, Vector3 point2, float padding = 0.0f)
    {
        IntersectionInfo closestIntersection = null;

        // Line distances are straight distances from the start, so they grow from 0 at the start
        // toward the far end.
        float distance1 = GetDistanceAlongPath(point1);
        float distance2 = GetDistanceAlongPath(point2);

        float closestDist = float.PositiveInfinity;

        for (int i = 0; i < intersections.Count; i++)
        {
            float intersectionDist = GetDistanceAlongPath(intersections[i].position);

            // Accepts a crossing between the two distances in either order, with padding widening
            // the range on both sides; of those, the one nearest point1 is kept.
            if (((distance1 - padding) < intersectionDist && (distance2 + padding) > intersectionDist) ||
                ((distance1 + padding) > intersectionDist && (distance2 - padding) < intersectionDist))
            {
                float dist = Mathf.Abs(distance1 - intersectionDist);

                if (dist < closestDist)
                {
                    closestDist = dist;
                    closestIntersection = intersections[i];
                }
            }
        }

        return closestIntersection;
    }

    public IntersectionInfo GetIntersectionOnCircle(List<IntersectionInfo> intersections, Vector3 point1, Vector3 point2, float padding = 0.0f)
    {
        IntersectionInfo closestIntersection = null;

        float closestDist = float.PositiveInfinity;

        for (int i = 0; i < intersections.Count; i++)
        {
            float distance1 = GetDistanceAlongPath(point1);
            float distance2 = GetDistanceAlongPath(point2);

            // The short way round between the two points is the length of the move.
            float distanceBetweenPoints = Mathf.Abs(distance1 - distance2);
            distanceBetweenPoints = CorrectCircleDistance(distanceBetweenPoints);

            float intersectionDist = GetDistanceAlongPath(intersections[i].position);

            float distToIntersection = Mathf.Abs(distance1 - intersectionDist);
            distToIntersection = CorrectCircleDistance(distToIntersection);

            // Direction decides which side of point1 counts; a crossing behind the move is ignored
            // even if it is close. A move or crossing over the 0/360 seam reads the other way round.
            bool increasing = (distance2 > distance1) != (Mathf.Abs(distance1 - distance2) > distanceBetweenPoints);
            // True when the raw gap to the crossing is longer than the short way, meaning the
            // crossing sits across the seam from point1.
            bool intersectionWraps = Mathf.Abs(distance1 - intersectionDist) > distToIntersection;

            if(distToIntersection < distanceBetweenPoints + padding && distToIntersection < closestDist)
            {
                // Example with radius 1 (circumference about 6.283): point1 at 6.0 and point2 at
                // 0.2 give a raw gap of 5.8 and a short way of 0.483, so increasing is true. A
                // crossing at 0.1 is 0.383 away the short way and wraps. It is kept because 0.1 >
                // 6.0 is false while wraps is true.
                if (increasing)
                {
                    if ((intersectionDist > distance1) != intersectionWraps)
                    {
                        closestDist = distToIntersection;
                        closestIntersection = intersections[i];
                    }
                }
                else
                {
                    if ((intersectionDist < distance1) != intersectionWraps)
                    {
                        closestDist = distToIntersection;
                        closestIntersection = intersections[i];
                    }
                }
            }
        }

        return closestIntersection;
    }

    /// <summary>
    /// Replaces an arc of half the circumference or more with the arc the other way round. With
    /// radius 1, 5.0 becomes 6.283 - 5.0 = 1.283, while 3.0 (about 172°) stays 3.0.
    /// </summary>
    public float CorrectCircleDistance(float distanceBetweenPoints)
    {
        float centerToCenter = 2 * Mathf.PI * radius;

        if (((distanceBetweenPoints / centerToCenter) * 360.0f) >= 180.0f)
        {
            distanceBetweenPoints = Mathf.Abs(centerToCenter - distanceBetweenPoints);
        }

        return distanceBetweenPoints;
    }

    /// <summary>
    /// Returns -1 for a shape that is neither Line nor Circle.
    /// </summary>
    public float GetDistanceAlongPath(Vector3 position)
    {
        if (shape == DraggableEmblemPathShape.Line)
        {
            return (transform.position - position).magnitude;
        }
        else if (shape == DraggableEmblemPathShape.Circle)
        {
            return GetDistanceAlongCirclePath(position, transform.up);
        }

        return -1;
    }

    /// <summary>
    /// Vector3.Angle gives 0..180 from up. Points on the side opposite to up rotated 90° about
    /// forward get 360 minus that angle, so the result runs from 0 to the circumference. With
    /// radius 1, a point 90° round gives 1.571 and one 270° round gives 4.712.
    /// </summary>
    public float GetDistanceAlongCirclePath(Vector3 position, Vector3 up)
    {
        float angle = Vector3.Angle(up, position - transform.position);

        if (Vector3.Dot((Quaternion.AngleAxis(90, transform.forward) * up), position - transform.position) < 0)
        {
            angle = 360.0f - angle;
        }

        return ((2 * Mathf.PI * radius) * angle) / 360.0f;
    }

    /// <summary>
    /// A crossing point in world space and the connected path it leads onto.
    /// </summary>
    public class IntersectionInfo
    {
        public DraggableEmblemPath path;
        public Vector3 position;
    }

    /// <summary>
    /// Checks each connection by shape pair; Line–Circle and Circle–Line both go through
    /// AddCircleToLineIntersection with the line first. Each entry's path is the connection, not
    /// this path.
    /// </summary>
    public List<IntersectionInfo> GetIntersections()
    {
        List<IntersectionInfo> intersections = new List<IntersectionInfo>();

        for (int i = 0; i < connections.Count; i++)
        {
            if (shape == DraggableEmblemPathShape.Line && connections[i].shape == DraggableEmblemPathShape.Line)
            {
                AddLineToLineIntersection(this, connections[i], intersections, connections[i]);
            }
            else if (shape == DraggableEmblemPathShape.Line && connections[i].shape == DraggableEmblemPathShape.Circle)
            {
                AddCircleToLineIntersection(this, connections[i], intersections, connections[i]);
            }
            else if (shape == DraggableEmblemPathShape.Circle && connections[i].shape == DraggableEmblemPathShape.Line)
            {
                AddCircleToLineIntersection(connections[i], this, intersections, connections[i]);
            }
        }

        return intersections;
    }

    /// <summary>
    /// Works in line1's local frame with line1's start as origin, then converts the hit back to
    /// world space through this path's transform, which is line1 in the call from GetIntersections.
    /// </summary>
    public void AddLineToLineIntersection(DraggableEmblemPath line1, DraggableEmblemPath line2, List<IntersectionInfo> intersections, DraggableEmblemPath addPath)
    {
        Vector3 line1A = line1.lineEnd;
        Vector3 line2A = line1.transform.InverseTransformDirection(line2.transform.rotation * line2.lineEnd);

        Vector3 line1LocalPos = line1.transform.InverseTransformDirection(line2.transform.position - line1.transform.position);

        if (LineLineIntersection(out Vector3 intersection, Vector3.zero, line1A, line1LocalPos, line2A))
        {
            intersection = transform.position + (transform.rotation * intersection);

            intersections.Add(new IntersectionInfo { path = addPath, position = intersection });
        }
    }

    /// <summary>
    /// Solves in the circle's local frame, so the circle is centred at the origin; the Vector2
    /// arguments drop z.
    /// </summary>
    public void AddCircleToLineIntersection(DraggableEmblemPath line, DraggableEmblemPath circle, List<IntersectionInfo> intersections, DraggableEmblemPath addPath)
    {
        Vector3 lineCircleLocalPos = circle.transform.InverseTransformDirection(line.transform.position - circle.transform.position);

        Vector3 v1 = lineCircleLocalPos;
        Vector3 v2 = v1 + circle.transform.InverseTransformDirection(line.transform.rotation * line.lineEnd);

        int result = BetweenLineAndCircle(Vector3.zero, circle.radius, v1, v2, out Vector2 intersection1, out Vector2 intersection2);

        if (result >= 1)
        {
            Vector3 worldIntersection = circle.transform.position + (circle.transform.rotation * (Vector3)intersection1);
            Vector3 closestPointLine = line.GetClosestPoint(worldIntersection);

            // BetweenLineAndCircle solves for the infinite line. A hit is kept only if snapping it
            // onto the segment moves it less than 0.01, which drops hits beyond the segment ends.
            if ((worldIntersection - closestPointLine).magnitude < 0.01f)
            {
                intersections.Add(new IntersectionInfo { path = addPath, position = worldIntersection });
            }
        }

        if (result >= 2)
        {
            Vector3 worldIntersection = circle.transform.position + (circle.transform.rotation * (Vector3)intersection2);
            Vector3 closestPointLine = line.GetClosestPoint(worldIntersection);

            if ((worldIntersection - closestPointLine).magnitude < 0.01f)
            {
                intersections.Add(new IntersectionInfo { path = addPath, position = worldIntersection });
            }
        }
    }

    /// <summary>
    /// Intersects two infinite lines in the XY plane, each given by a point and a direction. With z
    /// zeroed every pair is coplanar, so only the parallel test can fail. Example: point (0,0) with
    /// direction (2,0) and point (1,-1) with direction (0,2) give a cross z of 4, s = 8 / 16 = 0.5
    /// and a hit at (1,0).
    /// </summary>
    public static bool LineLineIntersection(out Vector3 intersection, Vector3 linePoint1,
        Vector3 lineVec1, Vector3 linePoint2, Vector3 lineVec2)
    {
        linePoint1.z = 0;
        lineVec1.z = 0;
        linePoint2.z = 0;
        lineVec2.z = 0;

        Vector3 lineVec3 = linePoint2 - linePoint1;
        Vector3 crossVec1and2 = Vector3.Cross(lineVec1, lineVec2);
        Vector3 crossVec3and2 = Vector3.Cross(lineVec3, lineVec2);

        //is coplanar, and not parrallel
        if (Mathf.Abs(Vector3.Dot(lineVec3, crossVec1and2)) < 0.0001f && crossVec1and2.sqrMagnitude > 0.0001f)
        {
            float s = Vector3.Dot(crossVec3and2, crossVec1and2) / crossVec1and2.sqrMagnitude;
            intersection = linePoint1 + (lineVec1 * s);
            return true;
        }
        else
        {
            intersection = Vector3.zero;
            return false;
        }
    }

    /// <summary>
    /// Substitutes point1 + t(point2 - point1) into the circle equation to get A t² + B t + C = 0
    /// and returns the number of roots (0, 1 or 2). With centre at the origin, radius 1 and points
    /// (-2,0) and (2,0): A is 16, B is -16, C is 3 and det is 64. That gives t = 0.75 and 0.25,
    /// which are the points (1,0) and (-1,0).
    /// </summary>
    public static int BetweenLineAndCircle(Vector2 circleCenter, float circleRadius, Vector2 point1, Vector2 point2, out Vector2 intersection1, out Vector2 intersection2)
    {
        float t;

        float dx = point2.x - point1.x;
        float dy = point2.y - point1.y;

        float A = dx * dx + dy * dy;
        float B = 2 * (dx * (point1.x - circleCenter.x) + dy * (point1.y - circleCenter.y));
        float C = (point1.x - circleCenter.x) * (point1.x - circleCenter.x) + (point1.y - circleCenter.y) * (point1.y - circleCenter.y) - circleRadius * circleRadius;

        float det = B * B - 4 * A * C;

        // A near zero means the two points coincide, leaving no direction to solve along.
        if ((A <= 0.0000001) || (det < -0.0000001f))
        {
            // No real solutions.
            intersection1 = Vector2.zero;
            intersection2 = Vector2.zero;

            return 0;
        }
        else if ((det < 0.0000001f) && (det > -0.0000001f))
        {
            // One solution.
            t = -B / (2 * A);
            intersection1 = new Vector2(point1.x + t * dx, point1.y + t * dy);
            intersection2 = Vector2.zero;

            return 1;
        }
        else
        {
            // Two solutions.
            t = (float)((-B + Math.Sqrt(det)) / (2 * A));
            intersection1 = new Vector2(point1.x + t * dx, point1.y + t * dy);
            t = (float)((-B - Math.Sqrt(det)) / (2 * A));
            intersection2 = new Vector2(point1.x + t * dx, point1.y + t * dy);
        }

        return 2;
    }

    private void OnDrawGizmos()
    {
        if (shape == DraggableEmblemPathShape.Line)
        {
            Vector3 start = transform.position;
            Vector3 end = start + transform.rotation * lineEnd;
            Gizmos.DrawLine(start, end);
        }
        else
        {
            // Any shape other than Line is drawn as a sphere of the given radius.
            Gizmos.DrawWireSphere(transform.position, radius);
        }
    }
}
