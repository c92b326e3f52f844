/*
 * Snaps a 2D position or drag delta onto guide lines through nearby vertices while Shift alone is
 * held, and draws those guides. For each neighbour vertex, GenerateConstraints makes a horizontal
 * line, a vertical line and two 45-degree diagonals. SnapPositionInternal adds the constraints
 * formed by pairing guides with Constraint.MakeConstraint, then moves the position to the closest
 * point of the nearest one. All candidate guides are kept in m_constraints, which the snap calls
 * rebuild or clear and RenderSnap reads, so what is drawn reflects the most recent snap call.
 * Subclasses supply, through GetVertices, the vertices and reference point used when snapping a
 * drag.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX;
using static ToolFramework.LinearConstraints;
using ToolFramework.Tools;

namespace ToolFramework
{
    public abstract class ConstraintSnapMode : ISnapMode
    {
        /// <summary>
        /// Document handed to GetVertices on each drag snap.
        /// </summary>
        ToolDocument m_doc;
        private List<Constraint> m_constraints = new List<Constraint>();

        public ConstraintSnapMode(ToolDocument doc) 
        {
            m_doc = doc;
        }

        /// <summary>
        /// Returns the vertices whose guides a drag may snap to; null or empty falls back to the
        /// plain delta. pt receives the point that the snapped delta is measured from.
        /// </summary>
        protected abstract Vector2[] GetVertices(SimpleSelection selection, ToolDocument doc, out Vector2 pt);

        /// <summary>
        /// Without a neighbour list there is nothing to snap to: the position comes back unchanged
        /// and m_constraints is left as it was.
        /// </summary>
        public Vector2 SnapPosition(SimpleSelection selection, ToolCamera camera, Vector2 pos)
        {
            return pos;
        }

        public Vector2 SnapPosition(SimpleSelection selection, ToolCamera camera, Vector2 pos, Vector2[] constraints)
        {
            // Cleared first so that, when Shift is not held, no guides from an earlier snap are
            // rendered.
            m_constraints.Clear();
            // Compares for equality, so Shift combined with Ctrl or Alt does not snap.
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
            {
                pos = SnapPositionInternal(pos, constraints, camera);
            }
            return pos;
        }

        public Vector2 SnapDelta(SimpleSelection selection, ToolCamera camera, Vector2 startPos, Vector2 endPos)
        {
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Shift)
            {
                Vector2 pt;
                Vector2[] verts = GetVertices(selection, m_doc, out pt);

                if (verts != null && verts.Length > 0)
                {
                    Vector2 deltaPos = SnapPositionInternal(endPos, verts, camera);
                    // The delta is measured from pt rather than from startPos; e.g. pt (1,1) and a
                    // snapped end of (4,1) give (3,0).
                    return deltaPos - pt;
                }
            }

            // Reached when Shift is not held or no vertices came back; clearing keeps stale guides
            // from being drawn.
            m_constraints.Clear(); 
            return endPos - startPos;
        }

        /// <summary>
        /// Draws every candidate guide left by the last snap call in slate blue with alpha 150.
        /// </summary>
        public void RenderSnap(ToolRenderContext cxt)
        {
            foreach (Constraint constraint in m_constraints)
            {
                RenderConstraint(constraint, cxt, System.Drawing.Color.FromArgb(150, System.Drawing.Color.SlateBlue));
            }
        }

        private void RenderConstraint(Constraint constraint, ToolRenderContext context, System.Drawing.Color clr)
        {            
            switch (constraint.ConstraintType)
            {
                case Constraint.eConstraint.Line:
                
                    // render line //
                    float minX = context.Camera.Position.X - context.Camera.Width / 2.0f;
                    float maxX = context.Camera.Position.X + context.Camera.Width / 2.0f;

                    // Slope-intercept form evaluated at the left and right edges of the view, so
                    // the line spans the visible width. E.g. P0 (0,0) and P1 (1,1) give m 1 and c
                    // 0, and a camera at x 10 with width 20 draws from (0,0) to (20,20).
                    float m = (constraint.P1.Y - constraint.P0.Y) / (constraint.P1.X - constraint.P0.X);
                    float c = (constraint.P0.Y - (constraint.P0.X * m));

                    float yMin = (minX * m) + c;
                    float yMax = (maxX * m) + c;

                    Vector2 p0 = new Vector2(minX, yMin);
                    Vector2 p1 = new Vector2(maxX, yMax);

                    context.DrawLine(p0, p1, clr);

                    break;

                case Constraint.eConstraint.YAxis:

                    // render YAxis //
                    float minY = context.Camera.Position.Y - context.Camera.Height / 2.0f;
                    // Vertical guide at P0.X spanning the visible height.
                    float maxY = context.Camera.Position.Y + context.Camera.Height / 2.0f;

                    context.DrawLine(new Vector2(constraint.P0.X, minY), new Vector2(constraint.P0.X, maxY), clr);

                    break;

                case Constraint.eConstraint.XAxis:

                    // render XAxis //
                    minX = context.Camera.Position.X - context.Camera.Width / 2.0f;
                    maxX = context.Camera.Position.X + context.Camera.Width / 2.0f;

                    context.DrawLine(new Vector2(minX, constraint.P0.Y), new Vector2(maxX, constraint.P0.Y), clr);

                    break;

                case Constraint.eConstraint.Point:
                    {   
                        // render point //
                        Vector2 size = context.Camera.ScreenDeltaToLevelDelta(new System.Drawing.Point(8, -8));
                        Vector2 pos = constraint.P0;
                        context.DrawCircle(pos, size.X, clr);

                        break;
                    }
            }
        } // RenderConstraint

        /// <summary>
        /// For each vertex, its four guides join vertexConstraints and are paired with every guide
        /// gathered so far, including themselves. Each pair for which MakeConstraint reports
        /// HasSolutions is added to m_constraints before the nearest guide is chosen.
        /// </summary>
        protected Vector2 SnapPositionInternal(Vector2 pos, Vector2[] neighbours, ToolCamera camera)
        {
            m_constraints.Clear();
            List<Constraint> vertexConstraints = new List<Constraint>();

            // generate all the constraints from the neighbours            
            foreach (Vector2 v in neighbours)
            {
                List<Constraint> tempConstraints = new List<Constraint>();
                GenerateConstraints(v, tempConstraints);
                vertexConstraints.AddRange(tempConstraints);

                // find intersections of existing constraints too
                foreach (Constraint existingConstraint in vertexConstraints)
                {
                    foreach (Constraint tempConstraint in tempConstraints)
                    {
                        Constraint c = Constraint.MakeConstraint(existingConstraint, tempConstraint);
                        if (c.HasSolutions) m_constraints.Add(c);
                    }
                }
                // Appends the accumulated guides of all vertices seen so far on each pass; with
                // two vertices, the first vertex's four guides are added twice.
                m_constraints.AddRange(vertexConstraints);               
            }

            return SnapPositionInternal(pos, m_constraints, camera);
        }

        /// <summary>
        /// The same scheme for exactly two neighbours: the guides of both, plus every prev/next
        /// pair that HasSolutions.
        /// </summary>
        private Vector2 SnapPositionInternal(Vector2 pos, Vector2 prevPos, Vector2 nextPos, ToolCamera camera)
        {
            List<Constraint> prevConstraints = new List<Constraint>();
            List<Constraint> nextConstraints = new List<Constraint>();

            // get constraints of neighbouring verts
            GenerateConstraints(prevPos, prevConstraints);
            GenerateConstraints(nextPos, nextConstraints);

            // compute constraints at intersections of prevPos and nextPos constraints            
            m_constraints.Clear();
            m_constraints.AddRange(prevConstraints);
            m_constraints.AddRange(nextConstraints);
            for (int i = 0; i < prevConstraints.Count; i++)
            {
                for (int j = 0; j < nextConstraints.Count; j++)
                {
                    Constraint c = Constraint.MakeConstraint(prevConstraints[i], nextConstraints[j]);
                    if (c.HasSolutions)
                    {
                        m_constraints.Add(c);
                    }
                }
            }

            return SnapPositionInternal(pos, m_constraints, camera);
        }

        /// <summary>
        /// Returns pos unchanged for a null or empty list. Otherwise it picks the constraint with
        /// the smallest Distance under the camera, keeping the earliest on ties because the test is
        /// strict, and returns that constraint's ClosestPoint to pos.
        /// </summary>
        private Vector2 SnapPositionInternal(Vector2 pos, List<Constraint> constraints, ToolCamera camera)
        {
            if (constraints == null || constraints.Count == 0) return pos;

            // find the closest distance to the constraint
            int bestConstraint = -1;
            float closestDist = float.MaxValue;
            for (int i = 0; i < constraints.Count; i++)
            {
                if (constraints[i].Distance(pos, camera) < closestDist)
                {
                    closestDist = constraints[i].Distance(pos, camera);
                    bestConstraint = i;
                }
            }

            // Still -1 only if no distance was below float.MaxValue.
            if (bestConstraint == -1) return pos;
            else return constraints[bestConstraint].ClosestPoint(pos);
        }

        /// <summary>
        /// Replaces the list's contents with four guides through pos. E.g. pos (2,3) gives y = 3, x
        /// = 2, and lines of slope 1 and -1 through (2,3); each diagonal is defined by pos and pos
        /// plus a unit vector at plus or minus 45 degrees.
        /// </summary>
        private void GenerateConstraints(Vector2 pos, List<Constraint> constraints)
        {
            constraints.Clear();
            
            // x axis
            constraints.Add(Constraint.MakeXAxis(pos.Y));

            // y axis
            constraints.Add(Constraint.MakeYAxis(pos.X));

            // 45 degree angle making lines
            constraints.Add(Constraint.MakeLine(
                pos, pos+new Vector2((float)Math.Cos(Math.PI/4.0f), (float)Math.Sin(Math.PI/4.0f))));
            constraints.Add(Constraint.MakeLine(
                pos, pos+new Vector2((float)Math.Cos(Math.PI/4.0f), -(float)Math.Sin(Math.PI/4.0f))));
        }
    }
}
