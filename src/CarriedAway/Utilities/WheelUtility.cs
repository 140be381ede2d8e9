using System.Collections.Generic;
using CarriedAway.Builder;
using UnityEngine;

namespace CarriedAway.Utilities
{
    /// <summary>
    /// Turns wheels into rope points. A wheel's clockwise flag picks both the tangent that joins it
    /// to its neighbour and the way the rope wraps around it.
    /// </summary>
    public static class WheelUtility
    {
        //Returns an array of 2 Vector2's, indicating the points of two wheels that the point falls between
        public static Vector2[] InnerTangentBetweenTwoWheels(Wheel wheel1, Wheel wheel2)
        {
            //Get positions and direction
            Vector2 pos1 = wheel1.transform.position;
            Vector2 pos2 = wheel2.transform.position;

            float r1 = wheel1.radius;
            float r2 = wheel2.radius;

            // Only wheel1's direction picks the side. Its sign mapping is the reverse of the one
            // the outer tangent uses.
            return MathUtility.InnerTangentBetweenTwoCircles(pos1, r1, pos2, r2, wheel1.clockwise ? 1 : -1);
        }

        public static Vector2[] OuterTangentBetweenTwoWheels(Wheel wheel1, Wheel wheel2)
        {
            Vector2 pos1 = wheel1.transform.position;
            Vector2 pos2 = wheel2.transform.position;

            float r1 = wheel1.radius;
            float r2 = wheel2.radius;

            // Keep this sign in step with the inner tangent's sign, which maps clockwise the other
            // way.
            return MathUtility.OuterTangentBetweenTwoCircles(pos1, r1, pos2, r2, wheel1.clockwise ? -1 : 1);
        }

        //Generates a list of points to travel along a wheel which start at a starting point and travel the shortest distance counter clockwise
        public static List<Vector2> ArcBetweenTwoPoints(Vector2 point1, Vector2 point2, Wheel wheel, int resolutionInDegrees)
        {
            float r = wheel.radius;
            Vector2 pos = wheel.transform.position;

            return MathUtility.ArcBetweenTwoPoints(point1, point2, pos, r, wheel.clockwise ? -1 : 1, resolutionInDegrees);
        }


        //Generates rope points directly from a list of wheels based on their position in the ordered list.
        //If the list is not ordered from left to right things shall not work ):<
        public static List<Vector2> GenerateRopePointsFromOrderedWheelList(List<Wheel> wheels)
        {
            List<Vector2> pts = new List<Vector2>();

            // Each neighbouring pair adds two points, so n wheels give 2(n-1) points, and fewer
            // than two wheels give an empty list. Example: 3 wheels give 4 points, and points 1
            // and 2 are the ends that meet at wheel 1.
            for (int a = 0; a < wheels.Count - 1; a++)
            {

                Wheel wheel1 = wheels[a];
                Wheel wheel2 = wheels[a + 1];

                Vector2[] tangent = new Vector2[2];

                if (wheel1.clockwise == wheel2.clockwise)
                {
                    //If wheels are turning the same way, use outer tangent
                    tangent = OuterTangentBetweenTwoWheels(wheel1, wheel2);
                }
                else
                {
                    //if wheels are turning opposite directions, use inner tangent
                    tangent = InnerTangentBetweenTwoWheels(wheel1, wheel2);
                }

                //Add the tangent segment
                pts.Add(tangent[0]);
                pts.Add(tangent[1]);
            }

            return pts;
        }

        //Generates rope ponts directly from a list of wheels and their position based on the proximity of what actually exists in the area overlapping 
        //this wheel. Wheels are measured by their position only and matched up with any wheel coincidentally in that space. Additionaly, the order of turning
        //is not guaranteed to be the same as the input list.
        public static List<Vector2> GenerateRopePointsFromWheelPositions(Vector2 startPosition, Vector2 endPosition, List<bool> wheelRotations, List<Vector2> wheelPositions)
        {
            List<Vector2> pts = new List<Vector2>();

            List<Wheel> wheels = new List<Wheel>();

            for (int a = 0; a < wheelPositions.Count; a++)
            {
                //Find the wheel at this position
                Wheel w = Graph.GetGraphItemAtArea<Wheel>(wheelPositions[a], 1f, new List<Wheel>(), GraphType.Tower);

                if (w != null)
                {
                    wheels.Add(w);
                }
            }

            //Zip up the lists

            if (wheels.Count != wheelRotations.Count)
            {
                Debug.Log("wheel and wheel rotations don't match up!");
                return pts;
            }

            for (int a = 0; a < wheels.Count; a++)
            {
                Wheel currentWheel = wheels[a];

                // Stored rotations are inverted here: true sets the wheel counter clockwise.
                currentWheel.clockwise = !wheelRotations[a];
            }

            // Keeps the found order, with no sorting or pruning.
            pts = GenerateRopePointsFromChosenWheelList(wheels, startPosition, endPosition);

            return pts;
        }


        //Ignores wheels in an ordered list where they wouldn't effect the rope
        public static void IgnoreWheelsFromOrderedWheelList(List<Wheel> wheels)
        {
            // Works in place on triples (wheels[nextIn-1], wheels[nextIn], wheels[nextIn+b]). It
            // drops the middle wheel when the rope's turn at it runs against its spin. The first
            // and last wheels are never removed.
            int length = wheels.Count;
            int nextIn = 1;
            // length stays equal to wheels.Count - nextIn + 1, so nextIn + b never passes the last
            // index. Setting b to 0 restarts the loop at b = 1.
            for (int b = 1; b < length - 1; b++)
            {
                //woof that index is brutal
                Wheel wheel1 = wheels[nextIn - 1];
                Wheel wheel2 = wheels[nextIn];
                Wheel wheel3 = wheels[nextIn + b];

                Vector2[] tangent = new Vector2[2];

                if (wheel1.clockwise == wheel2.clockwise)
                {
                    //If wheels are turning the same way, use outer tangent
                    tangent = OuterTangentBetweenTwoWheels(wheel1, wheel2);
                }
                else
                {
                    //if wheels are turning opposite directions, use inner tangent
                    tangent = InnerTangentBetweenTwoWheels(wheel1, wheel2);
                }

                var head_vec = tangent[1] - tangent[0];

                if (wheel2.clockwise == wheel3.clockwise)
                {
                    //If wheels are turning the same way, use outer tangent
                    tangent = OuterTangentBetweenTwoWheels(wheel2, wheel3);
                }
                else
                {
                    //if wheels are turning opposite directions, use inner tangent
                    tangent = InnerTangentBetweenTwoWheels(wheel2, wheel3);
                }

                var tail_vec = tangent[1] - tangent[0];

                var theta_in = Mathf.Atan2(head_vec.y, head_vec.x);
                var theta_out = Mathf.Atan2(tail_vec.y, tail_vec.x);

                // A negative change in heading from the incoming to the outgoing tangent, taken
                // within ±180 degrees, counts as a clockwise turn.
                var clockwise = Mathf.DeltaAngle(theta_in * Mathf.Rad2Deg, theta_out * Mathf.Rad2Deg) < 0;

                if (clockwise != wheel2.clockwise)
                {
                    if (wheel2.clockwise == wheel3.clockwise)
                    {
                        //If wheels are turning the same way, remove the vertex at nextIn
                        wheels.RemoveAt(nextIn);

                        length--;
                        b = 0;
                    }
                    else
                    {
                        //Consider it a special case tangent
                        if (wheels.Count == nextIn + b + 1)
                        {
                            wheels.RemoveAt(nextIn);

                            length--;
                            b = 0;
                        }
                    }
                }
                else
                {//Otherwise keep it
                    // The middle wheel is kept and the window moves on, but with equal spins this
                    // only happens once wheel3 is the last wheel.
                    if (wheel2.clockwise == wheel3.clockwise)
                    {
                        if (wheels.Count == nextIn + b + 1)
                        {
                            //Need to get rid of nextIn - 1, but making that the base case is annoying
                            nextIn++;

                            length--;
                            b = 0;
                        }
                    }
                    else
                    {
                        nextIn++;

                        length--;
                        b = 0;
                    }
                }
            }
        }


        //This functions works in the case where the points are ordered by x-axis left to right ascending and the wheels are not ordered in any special way.
        //It outputs a set of points for a rope to travel which optimize for the shortest distance between two points.
        //There are 3 possible special cases:
        //1: Considering the line between A and B we don't know how its shape interacts with the given wheels. We need to see how the angles work out in reguard to 
        //the wheels direction. So exclude wheels which don't effect the final line's shape
        //2: Either the start point or the end point might be within a wheel. When that happens cap the shape of the wheel off at the point and make sure the tangents work
        //with it. 
        public static List<Vector2> GenerateRopePointsFromUnorderedWheelList(Wheel[] startWheels, Wheel[] endWheels, List<Wheel> wheels, Vector2 ropeStart, Vector2 ropeEnd)
        {
            List<Vector2> pts = new List<Vector2>();

            Wheel dynamicStartWheel = ResourceManager.GetResource<Wheel>(GraphItemType.Wheel, GraphType.Tower);
            // Sets the temporary wheel one radius below the rope point, so the top of the wheel
            // touches the point.
            ropeStart.y -= dynamicStartWheel.radius;
            dynamicStartWheel.transform.position = ropeStart;

            Wheel dynamicEndWheel = ResourceManager.GetResource<Wheel>(GraphItemType.Wheel, GraphType.Tower);
            ropeEnd.y -= dynamicEndWheel.radius;
            dynamicEndWheel.transform.position = ropeEnd;

            // This adds to the caller's list. The sort runs before the temporary wheels are
            // inserted, so they stay first and last whatever their x.
            wheels.AddRange(startWheels);
            wheels.AddRange(endWheels);
            wheels.SortXLow2High();
            wheels.Insert(0, dynamicStartWheel);
            wheels.Add(dynamicEndWheel);

            //Clean Up
            IgnoreWheelsFromOrderedWheelList(wheels);
            //WheelUtility.GenerateRopePointsFromOrderedWheelList generates the points except the arcs over wheels. This funcitons helps with that.
            List<Vector2> points = new List<Vector2>();
            points.AddRange(GenerateRopePointsFromOrderedWheelList(wheels));

            //Now include the Arcs we were missing
            pts.Add(points[0]);
            for (int a = 0; a < points.Count - 1; a++)
            {
                // An odd point ends one tangent and the next point starts the following tangent on
                // the same wheel. Example: a = 3 gives ind = 1, so points 3 and 4 are joined by an
                // arc on wheels[2].
                if (a % 2 == 1)
                {
                    int ind = a / 2;    //Index the arc is moving out from
                    if (ind >= wheels.Count)
                    {
                        continue;
                    }

                    Wheel currentWheel = wheels[ind + 1];

                    Vector2 pt1 = points[a];
                    Vector2 pt2 = points[a + 1];

                    pts.AddRange(ArcBetweenTwoPoints(pt1, pt2, currentWheel, 10));
                    continue;
                }
            }
            pts.Add(points[points.Count - 1]);

            dynamicStartWheel.Delete();

            dynamicEndWheel.Delete();

            return pts;
        }


        /// <summary>
        /// Like the unordered version, but it keeps the given order, does no pruning, and inserts
        /// the temporary wheels into the caller's list.
        /// </summary>
        public static List<Vector2> GenerateRopePointsFromChosenWheelList(List<Wheel> wheels, Vector2 ropeStart, Vector2 ropeEnd)
        {
            List<Vector2> pts = new List<Vector2>();

            Wheel dynamicStartWheel = ResourceManager.GetResource<Wheel>(GraphItemType.Wheel, GraphType.Tower);
            ropeStart.y -= dynamicStartWheel.radius;
            dynamicStartWheel.transform.position = ropeStart;

            Wheel dynamicEndWheel = ResourceManager.GetResource<Wheel>(GraphItemType.Wheel, GraphType.Tower);
            ropeEnd.y -= dynamicEndWheel.radius;
            dynamicEndWheel.transform.position = ropeEnd;

            wheels.Insert(0, dynamicStartWheel);
            wheels.Add(dynamicEndWheel);
            //WheelUtility.GenerateRopePointsFromOrderedWheelList generates the points except the arcs over wheels. This funcitons helps with that.
            List<Vector2> points = new List<Vector2>();
            points.AddRange(GenerateRopePointsFromOrderedWheelList(wheels));

            //Now include the Arcs we were missing
            pts.Add(points[0]);
            for (int a = 0; a < points.Count - 1; a++)
            {
                if (a % 2 == 1)
                {
                    int ind = a / 2;    //Index the arc is moving out from
                    if (ind >= wheels.Count)
                    {
                        continue;
                    }

                    Wheel currentWheel = wheels[ind + 1];

                    Vector2 pt1 = points[a];
                    Vector2 pt2 = points[a + 1];

                    pts.AddRange(ArcBetweenTwoPoints(pt1, pt2, currentWheel, 10));
                    continue;
                }
            }
            pts.Add(points[points.Count - 1]);

            dynamicStartWheel.Delete();

            dynamicEndWheel.Delete();

            return pts;
        }

        /// <summary>
        /// In-place bubble sort by x, then by y where the x values are exactly equal.
        /// </summary>
        public static void SortXLow2High(this List<Wheel> wheels)
        {
            int length = wheels.Count;


            for (int a = length - 1; a >= 0; a--)
            {
                for (int b = 1; b <= a; b++)
                {
                    if (wheels[b - 1].transform.position.x == wheels[b].transform.position.x)
                    {
                        if (wheels[b - 1].transform.position.y > wheels[b].transform.position.y)
                        {
                            Wheel temp = wheels[b - 1];
                            wheels[b - 1] = wheels[b];
                            wheels[b] = temp;
                        }
                    }
                    else if (wheels[b - 1].transform.position.x > wheels[b].transform.position.x)
                    {
                        Wheel temp = wheels[b - 1];
                        wheels[b - 1] = wheels[b];
                        wheels[b] = temp;
                    }
                }
            }
        }
    }
}
