using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Drawing;
using Microsoft.DirectX;
using ToolFramework;
using ToolFramework.ToolCommands;


namespace ToolFramework.Tools
{
	/// <summary>
	/// Tool to select and move items.
	/// </summary>
	public abstract class SimpleSelectTool<T, C> : ITool<T, C>
		where T : ToolDocument
		where C : ToolRenderContext
	{
		/// <summary>
		/// Selection of handles on the document.
		/// </summary>
		SimpleSelection m_selection;

		/// <summary>
		/// Camera to convert points from/to screen and model space.
		/// </summary>
		ToolCamera m_camera;

		/// <summary>
		/// Default snap mode.
		/// </summary>
		ISnapMode m_snapMode = new DefaultSnapMode();

		/// <summary>
		/// The delta indicating how far items are being moved or duplicated.
		/// </summary>
		Vector2 m_mouseDelta;

		/// <summary>
		/// Where the mouse was clicked down.
		/// </summary>
		Point m_mouseDownPt;

		/// <summary>
		/// Starting mouse drag position.
		/// </summary>
		Vector2 m_mouseStartPos;

		/// <summary>
		/// Whether band boxing is allowed.  Default is true.
		/// </summary>
		bool m_bandBoxing = true;

		/// <summary>
		/// First corner of offset for band box.
		/// </summary>
		Vector2 m_bandBoxPos;

		/// <summary>
		/// Second corner of offset for band box.
		/// </summary>
		Vector2 m_bandBoxPos2;

		/// <summary>
		/// The state of the tool.
		/// </summary>
		eState m_state = eState.Null;
		/// <summary>
		/// Null is idle; Selecting means a left press landed on an item and the drag has not yet
		/// passed the pixel threshold that turns it into Moving or Duplicating.
		/// </summary>
		enum eState
		{
			Null,
			BandBox,
			Moving,
			Duplicating,
			Selecting
		};

		public SimpleSelectTool(T doc, ToolCamera camera, SimpleSelection selection) : base(doc)
		{
			m_selection = selection;
			m_camera = camera;
		}

		protected override void OnDocChangedEvent(ToolDocument doc, ToolCommand cmd)
		{
			m_selection.UpdateSelection();
		}

		public override void OnContextMenu(Vector2 levelPos) 
		{
			// A right click with shift alone keeps the current selection, so the context menu can
			// act on it plus nothing new; otherwise the hovered items become the selection.
			if (m_selection.Preselection.Count > 0 && Control.ModifierKeys != Keys.Shift)
			{
				m_selection.SelectPreselection();
			}
		}

        public override void OnMouseMove(Vector2 levelPos, MouseEventToolArgs e)
        {
            switch (m_state)
            {
                default:
                case eState.Null:
                    // With no button held, only the single closest item under the cursor is
                    // preselected.
                    Preselect(levelPos);
                    break;

                case eState.BandBox:
                    // The second corner follows the cursor, converted from the event's screen
                    // location rather than taken from levelPos.
                    m_bandBoxPos2 = m_camera.ScreenToLevel(e.Location);
                    Preselect(BandBoxRect);
                    break;

                case eState.Moving:
                case eState.Duplicating:
                    m_mouseDelta = m_snapMode.SnapDelta(m_selection, m_camera, m_mouseStartPos, levelPos);
                    break;

                case eState.Selecting:
                    // Holding Control when the drag starts decides between duplicating and moving;
                    // it is not re-read after the state changes.
                    bool dup = ((Control.ModifierKeys & Keys.Control) != Keys.None);
                    int dx = e.Location.X - m_mouseDownPt.X;
                    int dy = e.Location.Y - m_mouseDownPt.Y;
                    // The drag must exceed 10 pixels (squared distance above 100) before it
                    // counts, so a small jitter on a click does not move anything.
                    if (dx * dx + dy * dy > 100)
                    {
                        foreach (SimpleSelection.ISelectable sel in m_selection.Selection)
                        {
                            // An item qualifies for a plain drag only if it can move, and for a
                            // Control drag only if it can duplicate; the state changes as soon as
                            // one selected item qualifies.
                            if ((sel.CanMove == false || dup) && (sel.CanDuplicate == false || dup == false))
                            {
                                continue;
                            }

                            m_mouseDelta = m_snapMode.SnapDelta(m_selection, m_camera, m_mouseStartPos, levelPos);
                            m_state = dup ? eState.Duplicating : eState.Moving;
                            break;
                        }
                    }
                    break;
            }
        }

        public override void OnMouseDown(Vector2 levelPos, MouseEventToolArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                if (m_state == eState.Null)
                {
                    m_mouseStartPos = levelPos;
                    // A zero-size rectangle at the click point turns the candidate search into a
                    // point pick.
                    var candidates = FindSelectionCandidates(new RectangleF(levelPos.X, levelPos.Y, 0.0f, 0.0f));
                    if (candidates.Count == 0)
                    {
                        if (m_bandBoxing)
                        {
                            m_bandBoxPos = m_bandBoxPos2 = m_mouseStartPos;
                            m_state = eState.BandBox;
                            e.IsHandled = true;
                        }
                    }
                    else
                    {
                        m_mouseDownPt = e.Location;
                        m_state = eState.Selecting;                    

                        // Only the closest candidate is considered; the list is sorted so that it
                        // comes first.
                        if (!m_selection.IsSelected(candidates[0].m_obj))
                        {
                            // Without shift the click replaces the selection; with shift it adds
                            // to it.
                            if ((Control.ModifierKeys & Keys.Shift) == Keys.None)
                            {
                                m_selection.Clear();
                            }
                            m_selection.Select(candidates[0].m_obj);
                            e.IsHandled = true;
                        }
                        else
                        {
                            if ((Control.ModifierKeys & Keys.Shift) != Keys.None)
                            {
                                m_selection.Deselect(candidates[0].m_obj);
                                // Shift-clicking an already selected item deselects it and returns
                                // to idle so the following drag cannot move the rest of the
                                // selection.
                                m_state = eState.Null;

                                e.IsHandled = true;
                            }
                        }
                    }
                }
            }

        }

        public override void OnMouseUp(Vector2 levelPos, MouseEventToolArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                switch (m_state)
                {
                    case eState.BandBox:
                        if ((Control.ModifierKeys & Keys.Shift) != Keys.None)
                        {
                            // Shift adds the boxed items to the existing selection; without shift
                            // they replace it.
                            m_selection.Select(m_selection.Preselection);
                        }
                        else
                        {
                            m_selection.SelectPreselection();
                        }
                        m_state = eState.Null;
                        m_bandBoxPos = m_bandBoxPos2 = Vector2.Empty;
                        e.IsHandled = true;
                        break;

                    case eState.Moving:
                        m_mouseDelta = m_snapMode.SnapDelta(m_selection, m_camera, m_mouseStartPos, levelPos);
                        // Drops shorter than 4 screen pixels in level units are ignored, e.g. at
                        // zoom 2 a delta must exceed 2 level units.
                        float thres = m_camera.ScreenDeltaToLevelDelta(new Point(4, 4)).X;
                        if (m_mouseDelta.Length() > thres)
                        {
                            MoveSelection(m_mouseDelta);
                        }
                        m_state = eState.Null;
                        e.IsHandled = true;
                        break;

                    case eState.Duplicating:
                        m_mouseDelta = m_snapMode.SnapDelta(m_selection, m_camera, m_mouseStartPos, levelPos);
                        float thres2 = m_camera.ScreenDeltaToLevelDelta(new Point(4, 4)).X;
                        if (m_mouseDelta.Length() > thres2)
                        {
                            DuplicateSelection(m_mouseDelta);
                        }
                        m_state = eState.Null;
                        e.IsHandled = true;
                        break;

                    case eState.Selecting:
                        m_state = eState.Null;
                        e.IsHandled = true;
                        break;
                }
            }
        }

		public override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Down || e.KeyCode == Keys.Up || e.KeyCode == Keys.Left || e.KeyCode == Keys.Right)
			{
				Vector2 v = Vector2.Empty;

				if (e.KeyCode == Keys.Down )
					v = new Vector2(0.0f, -NudgeOffsetY);
				else if (e.KeyCode == Keys.Up )
					v = new Vector2(0.0f, NudgeOffsetY);
				else if (e.KeyCode == Keys.Left)
					v = new Vector2(-NudgeOffsetX, 0.0f);
				else if (e.KeyCode == Keys.Right)
					v = new Vector2( NudgeOffsetX, 0.0f );

				// Only shift alone multiplies the nudge; shift with other modifiers keeps the
				// normal step.
				if (e.Modifiers == Keys.Shift)
				{
                    v *= 10f;
				}

				MoveSelection(v);
				e.Handled = true;
				return;
			}

			if (e.KeyCode == Keys.Delete)
			{
				DeleteSelection();
				e.Handled = true;
				return;
			}

			// Ctrl+A requires Control with no other modifier, and replaces the selection with
			// every selectable.
			if (e.KeyCode == Keys.A && Control.ModifierKeys == Keys.Control)
			{
				m_selection.Clear();
				m_selection.Select(Selectables);
				return;
			}
		}

		public override void Render(C cxt)
		{
			switch (m_state)
			{
				default:
				case eState.Null:
					break;

				case eState.BandBox:
                    {
                        // The band box corners are already in level space, so the drag offset is
                        // removed while drawing it and restored afterwards.
                        Vector2 oldOffset = cxt.Offset;
                        cxt.Offset = Vector2.Empty;
                        cxt.DrawRectangle(
                            new Vector2(BandBoxRect.X, BandBoxRect.Y),
                            new Vector2(BandBoxRect.X + BandBoxRect.Width, BandBoxRect.Y + BandBoxRect.Height),
                            Color.FromArgb(0, 255, 0));
                        cxt.Offset = oldOffset;
                        break;
                    }

				case eState.Moving:
					cxt.RenderMode = ToolRenderContext.eRenderMode.Dragging;
					// Drag preview draws the movable selected items shifted by the current delta;
					// the offset and render mode are put back before the normal pass.
					cxt.Offset = cxt.Offset + m_mouseDelta;
                    m_snapMode.RenderSnap(cxt);
					foreach (SimpleSelection.ISelectable item in m_selection.Selection)
					{
						if (item.CanMove)
						{
							item.RenderSelectable(cxt);
						}
					}
					cxt.RenderMode = ToolRenderContext.eRenderMode.Normal;
					cxt.Offset = cxt.Offset - m_mouseDelta;
					break;

				case eState.Duplicating:
					cxt.RenderMode = ToolRenderContext.eRenderMode.Duplicating;
					cxt.Offset = cxt.Offset + m_mouseDelta;
                    m_snapMode.RenderSnap(cxt);
					foreach (SimpleSelection.ISelectable item in m_selection.Selection)
					{
						if (item.CanDuplicate)
						{
							item.RenderSelectable(cxt);
						}
					}
					cxt.RenderMode = ToolRenderContext.eRenderMode.Normal;
					cxt.Offset = cxt.Offset - m_mouseDelta;
					break;

				case eState.Selecting:
					break;
			}

			// All selectables are always drawn in their normal positions as well, so during a drag
			// the originals stay visible under the preview.
			RenderSelectables(cxt);
		}

		/// <summary>
		/// Takes a delta vector between original document position and current.
		/// Useful for moving objects, etc.
		/// This is a virtual function and can be overridden.
		/// </summary>
		/// <param name="deltaOffset">Document space delta offset between original click position and cursor position.</param>
		protected virtual void DuplicateSelection(Vector2 deltaOffset)
		{
		}

		protected virtual void MoveSelection(Vector2 deltaOffset)
		{
			// A zero delta creates no command and so leaves no undo entry.
			if (deltaOffset.Length() > 0)
			{
				MultiCommand cmd = new MultiCommand("Move Selection");

				foreach (SimpleSelection.ISelectable item in m_selection.Selection)
				{
					if (!item.CanMove)
					{
						continue;
					}
					// Each item gets the whole selection and the document so it can decide how to
					// move relative to the others; a null result means nothing to undo for that
					// item.
					var c = item.MoveSelection(deltaOffset.X, deltaOffset.Y, m_selection.Selection, Document);
					if (c != null)
						cmd.AddCommand(c);
				}

				// Only a non-empty command is pushed, so moving items that all return null adds no
				// undo step.
				if (cmd.CommandCount > 0)
					Document.Do(cmd);
			}
		}

		/// <summary>
		/// Subclass toolkit must define list of all selectables.
		/// </summary>
		public abstract IEnumerable<SimpleSelection.ISelectable> Selectables
		{ get; }

		/// <summary>
		/// Horizontal distance an arrow key nudges the selection.
		/// </summary>
		public virtual float NudgeOffsetX
		{
			get
			{
                return 1.0f;
			}
		}

		/// <summary>
		/// Vertical distance an arrow key nudges the selection.
		/// </summary>
		public virtual float NudgeOffsetY
		{
			get
			{
                return 1.0f;
			}
		}

		/// <summary>
		/// Gets the snapping mode used for snapping selected items.
		/// Toolkits should set this up in their constructor after creating the tool.
		/// </summary>
		public ISnapMode SnapMode
		{
			get { return m_snapMode; }
			set 
			{
				m_snapMode = value;
				// Null resets to the default snap mode, so m_snapMode is never null.
				if (m_snapMode == null)
				{ 
					m_snapMode = new DefaultSnapMode(); 
				}
			}
		}

		/// <summary>
		/// Access to selection class.
		/// </summary>
		public SimpleSelection SimpleSelection
		{
			get { return m_selection; }
		}

		/// <summary>
		/// The current camera used to convert points.
		/// </summary>
		public ToolCamera Camera
		{
			get { return m_camera; }
		}

		/// <summary>
		/// Band boxing or marque selects objects contained from a bounding rectangle.
		/// Default is true.
		/// </summary>
		public bool BandBoxing
		{
			get { return m_bandBoxing; }
			set { m_bandBoxing = value; }
		}

		/// <summary>
		/// Gets the rectangle that the band box encompasses.
		/// </summary>
		RectangleF BandBoxRect
		{
			get
			{
				return new RectangleF(
					Math.Min(m_bandBoxPos.X, m_bandBoxPos2.X),
					Math.Min(m_bandBoxPos.Y, m_bandBoxPos2.Y),
					Math.Abs(m_bandBoxPos.X - m_bandBoxPos2.X),
					Math.Abs(m_bandBoxPos.Y - m_bandBoxPos2.Y));
			}
		}

		/// <summary>
		/// Deletes the selected items.
		/// </summary>
		protected abstract void DeleteSelection();

        #region Selection candidates.

        // Used in sorting items by distance and selection priority.
        // Defined here so distances don't need to be calculated multiple times.
        protected struct SelectionCandidate
        {
            public SimpleSelection.ISelectable m_obj;
            public float m_dist;
        }

        /// <summary>
        /// Picks all objects nearest to the clicked position.
        /// </summary>
        /// <param name="rect"></param>
        /// <returns>List containing objects.</returns>
        protected virtual List<SelectionCandidate> FindSelectionCandidates(RectangleF rect)
        {
            // Items count as hit within 4 screen pixels, measured diagonally and converted to
            // level units.
            float threshold = m_camera.ScreenDeltaToLevelDelta(new Point(4, 4)).Length();

            List<SelectionCandidate> candidates = new List<SelectionCandidate>();
            SelectionCandidate cand = new SelectionCandidate();
            foreach (SimpleSelection.ISelectable item in Selectables)
            {
                cand.m_obj = item;
                // Null entries get the largest distance so they always fail the threshold test.
                cand.m_dist = (cand.m_obj == null) ? float.MaxValue : cand.m_obj.IntersectDistance(rect);
                if (cand.m_dist < threshold)
                {
                    candidates.Add(cand);
                }
            }

            // Sort objects by distance, then by selection priority.
            candidates.Sort((SelectionCandidate a, SelectionCandidate b) =>
            {
                int result = 0;
                // Nearer items first, then higher SelectPriority, then items already selected, so
                // clicking a stack of overlapping items favours the current selection.
                if (a.m_obj != b.m_obj)
                {
                    if (a.m_dist < b.m_dist)
                    {
                        result = -1;
                    }
                    else if (a.m_dist > b.m_dist)
                    {
                        result = +1;
                    }
                    else if (a.m_obj.SelectPriority > b.m_obj.SelectPriority)
                    {
                        result = -1;
                    }
                    else if (a.m_obj.SelectPriority < b.m_obj.SelectPriority)
                    {
                        result = +1;
                    }
                    else
                    {
                        bool aSelected = m_selection.IsSelected(a.m_obj);
                        bool bSelected = m_selection.IsSelected(b.m_obj);
                        if (aSelected && !bSelected) result = -1;
                        else if (!aSelected && bSelected) result = +1;
                    }
                }
                return result;
            });

            return candidates;
        }

        private void RenderSelectables(C cxt)
        {
            foreach (SimpleSelection.ISelectable obj in Selectables)
            {
                cxt.RenderMode = ToolRenderContext.eRenderMode.Normal;
                // Preselection highlighting wins over selection when an item is both.
                if (SimpleSelection.IsPreselected(obj))
                {
                    cxt.RenderMode = ToolRenderContext.eRenderMode.Preselected;
                }
                else if (SimpleSelection.IsSelected(obj))
                {
                    cxt.RenderMode = ToolRenderContext.eRenderMode.Selected;
                }
                obj.RenderSelectable(cxt);
            }
        }

        /// <summary>
        /// Preselect an object within the rectangle.
        /// </summary>
        private void Preselect(RectangleF rect)
        {
            var candidates = FindSelectionCandidates(rect);
            m_selection.ClearPreselection();
            foreach (var cand in candidates)
            {
                m_selection.Preselect(cand.m_obj);
            }
        }

        /// <summary>
        /// Preselect the closest object to the passed-in location.
        /// </summary>
        /// <param name="pos"></param>
        private void Preselect(Vector2 pos)
        {
            var candidates = FindSelectionCandidates(new RectangleF(pos.X, pos.Y, 0.0f, 0.0f));
            m_selection.ClearPreselection();
            if (candidates.Count > 0)
            {
                m_selection.Preselect(candidates[0].m_obj);
            }
        }

        #endregion
    }//end of class declaration
}
