using System;
using System.Collections.Generic;

namespace ToolFramework.ToolCommands
{
	/// <remarks>Removing and re-inserting items from a managed list is not only slow but can cause 
	/// a lot of unnecessary bloat in undo memory space.  The array has to be resized when space is 
	/// reclaimed, but when the object is re-added, then the array must be allocated more space again.
	/// This reordering command can take a sizeable load off memory resources by only allocating 
	/// temporary array instances when they are needed, instead of semi-permanent as in the case with 
	/// removing an item and placing it back into the array.
	/// </remarks>
	public class ListOrderCommand<T> : ToolCommand
	{
		/// <summary>
		/// List of objects to insert or remove.
		/// </summary>
		protected List<OrderInfo> m_orders;

		protected List<T> m_list;

		public ListOrderCommand(List<T> objList)
		{
			m_orders = new List<OrderInfo>();
			m_list = objList;
		}

		public ListOrderCommand(T obj, List<T> objList, int newIndex)
		{
			m_orders = new List<OrderInfo>();
			m_list = objList;
			AddObject(obj, newIndex);
		}

		// Non-removal version.
		public void AddObject(T obj, int newIndex)
		{
			OrderInfo orderInfo = new OrderInfo();
			orderInfo.m_object = obj;
			orderInfo.m_newIndex = newIndex;
			orderInfo.m_oldIndex = m_list.IndexOf(obj);

			int pos = 0;
			foreach (OrderInfo info in m_orders)
			{
				// An object already queued is ignored, so each object is reordered at most once
				// per command.
				if (info.m_object.Equals(obj)) 
					return;	// Already there.

				// Entries are kept sorted by old index, with ties keeping insertion order; Do and
				// Undo replay in that order.
				if (info.m_oldIndex <= orderInfo.m_oldIndex)
					pos++;
			}

			m_orders.Insert(pos, orderInfo);
			OnAddObject(orderInfo);
		}

		/// <summary>
		/// Invoked when an object is added to the multicommand.
		/// </summary>
		/// <param name="orderInfo">OrderInfo containing current status and intent of object.</param>
		protected virtual void OnAddObject(OrderInfo orderInfo)
		{
		}

		public override void Do()
		{
			int index;

			foreach (OrderInfo info in m_orders)
			{
				// Removing first makes newIndex an index in the list without the object.
				m_list.Remove(info.m_object);

				// int.MaxValue means append and int.MinValue means front.
				if (info.m_newIndex == int.MaxValue)
				{
					index = m_list.Count;
				}
				else if (info.m_newIndex == int.MinValue)
				{
					index = 0;
				}
				else
				{
					index = info.m_newIndex;
				}

				// An index outside the list, including -1, leaves the object removed, which is how
				// removals are expressed.
				if (index >= 0 && index <= m_list.Count)
				{
					m_list.Insert(index, info.m_object);
				}
			}
		}

		public override void Undo()
		{
			// Every object is taken out before any goes back; put back in old-index order, each
			// lands at its old index.
			foreach (OrderInfo info in m_orders)
			{
				m_list.Remove(info.m_object);
			}
			foreach (OrderInfo info in m_orders)
			{
				// An old index of -1 means the object was absent before Do, so Undo just removes
				// it.
				if (info.m_oldIndex != -1)
				{
					m_list.Insert(info.m_oldIndex, info.m_object);
				}
			}
		}

		public List<T> List
		{ get { return m_list; } }

		public int OrderCount
		{ get { return m_orders.Count; } }

		public List<OrderInfo> OrderInfos
		{ get { return m_orders; } }

		public struct OrderInfo
		{
			public T m_object;
			public int m_oldIndex;
			public int m_newIndex;
		}

		public override string Description
		{
			get
			{
				int removals = 0;
				int inserts = 0;
				foreach (OrderInfo info in m_orders)
				{
					// newIndex -1 is a removal and oldIndex -1 an insertion.
					if (info.m_newIndex == -1)
					{
						removals++;
					}
					else if (info.m_oldIndex == -1)
					{
						inserts++;
					}
				}

				if (m_orders.Count == 0)
				{
					return "Reorder Nothing";
				}
				else if (removals == m_orders.Count)
				{
					return string.Format("Remove {0} (x{1})", m_orders[0].m_object.ToString(), removals);
				}
				else if (inserts == m_orders.Count)
				{
					return string.Format("Add {0} (x{1})", m_orders[0].m_object.ToString(), inserts);
				}
				
				return string.Format("Reorder {0} (x{1})", m_orders[0].m_object.ToString(), m_orders.Count);
			}
		}
	}
}
