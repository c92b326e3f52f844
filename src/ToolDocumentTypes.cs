/*
 * A static, process-wide registry that pairs document types with arbitrary tags in registration
 * order. Registration does not check for duplicates.
 */
using System;
using System.Collections.Generic;

namespace ToolFramework
{
	public class ToolDocumentTypes
	{
		private	struct	DocumentData
		{
			public System.Type					m_docType;
			public object						m_tag;
		};
		private static List<DocumentData>		m_docData = new List<DocumentData>();

		public static void RegisterDocumentType( System.Type docType, object tag )
		{
			DocumentData docData;
			docData.m_docType = docType;
			docData.m_tag = tag;
			m_docData.Add(docData);
		}

		/// <summary>
		/// A linear search where the first registration of a type wins; it returns null for an
		/// unregistered type.
		/// </summary>
		public static object FindTag( System.Type docType )
		{
			foreach ( DocumentData docData in m_docData )
			{
				if ( docData.m_docType.Equals(docType) )
				{
					return docData.m_tag;
				}
			}
			return null;
		}
		
		public static System.Type[] DocTypes
		{
			get
			{
				// Builds a fresh array on every call, in registration order, including any
				// duplicates.
				System.Type[] docTypes = new System.Type[m_docData.Count];
				for ( int index = 0; index < m_docData.Count; ++index )
				{
					docTypes[index] = m_docData[index].m_docType;
				}
				return docTypes;
			}
		}
	};
}
