/*
 * Tracks two ordered lists of selectable objects: a preselection that changes without notice, and
 * a selection whose changes raise OnSelectionChanged. Both lists reject duplicates and objects
 * whose IsSelectable is false, and UpdateSelection later prunes entries that have become
 * unselectable. SelectPreselection commits the preselection by replacing the selection with it and
 * then emptying it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using ToolFramework.ToolCommands;
using Microsoft.DirectX;
using ToolFramework.Tools;

namespace ToolFramework
{
	public class SimpleSelection
	{
		/// <summary>
		/// Of these members, SimpleSelection itself reads only IsSelectable; the others are there
		/// for tools that hit-test, move, resize and draw the selected objects.
		/// </summary>
		public interface ISelectable
		{
			float IntersectDistance(RectangleF pos);
			ToolCommand MoveSelection(float deltaX, float deltaY, ICollection<ISelectable> selection, ToolDocument doc);
			void MoveAndResize(float deltaWidth, float deltaHeight, float deltaX, float deltaY);
			void RenderSelectable(ToolRenderContext cxt);
			PointF Position { get; }
			SizeF Size { get; }
			bool CanMove { get; }
			bool CanDuplicate { get; }
			bool IsSelectable { get; }
			int SelectPriority { get; }
		}

		List<ISelectable> m_preselection = new List<ISelectable>();
		List<ISelectable> m_selection = new List<ISelectable>();

		public void Clear() { m_selection.Clear(); m_preselection.Clear(); NotifySelectionChanged(); }

		/// <summary>
		/// Objects that are no longer selectable are removed from both lists, but no change event
		/// is raised, even when the selection shrinks.
		/// </summary>
		public void UpdateSelection()
		{
			m_selection.RemoveAll(delegate(ISelectable obj)
				{ return obj.IsSelectable == false; }
			);
			m_preselection.RemoveAll(delegate(ISelectable obj)
				{ return obj.IsSelectable == false; }
			);
		}

		public void ClearPreselection() { m_preselection.Clear(); }

		/// <summary>
		/// Adding to the preselection never raises OnSelectionChanged.
		/// </summary>
		public void Preselect(ISelectable obj)
		{
			if (!IsPreselected(obj) && obj.IsSelectable)
			{
				m_preselection.Add(obj);
			}
		}
		public void Preselect(IEnumerable<ISelectable> objs)
		{
			foreach (ISelectable obj in objs) { Preselect(obj); }
		}

		public void Select(ISelectable obj)
		{
			if (!IsSelected(obj) && obj.IsSelectable)
			{
				m_selection.Add(obj);
				NotifySelectionChanged();
			}
		}

		/// <summary>
		/// Listeners are notified once for each newly added object and once more at the end, even
		/// when nothing was added.
		/// </summary>
		public void Select(IEnumerable<ISelectable> objs)
		{
			foreach (ISelectable obj in objs) { Select(obj); }
			NotifySelectionChanged();
		}

		public void Deselect(ISelectable obj)
		{
			if (m_selection.Remove(obj) == true)
			{
				NotifySelectionChanged();
			}
		}

		public void SelectPreselection()
		{
			// Clearing here raises no event of its own; the following Select call notifies, and it
			// still fires its final notification when the preselection is empty.
			m_selection.Clear();
			Select(Preselection);
			m_preselection.Clear();
		}

		public bool IsSelected(ISelectable obj) { return m_selection.Contains(obj); }
		public bool IsPreselected(ISelectable obj) { return m_preselection.Contains(obj); }



		private void NotifySelectionChanged()
		{
			if (OnSelectionChanged != null) OnSelectionChanged(this);
		}

		/// <summary>
		/// Both properties return the internal list itself, not a copy, so what a caller holds
		/// follows later changes.
		/// </summary>
		public ICollection<ISelectable> Preselection { get { return m_preselection; } }

		public ICollection<ISelectable> Selection { get { return m_selection; } }

		public ISelectable SelectedObject
		{
			get
			{
				// This is null both when nothing is selected and when two or more objects are
				// selected.
				return m_selection.Count == 1 ? m_selection[0] : null;
			}
		}

		public delegate void SelectionChangedEvent(SimpleSelection selection);
		public event SelectionChangedEvent OnSelectionChanged;
	}
}
