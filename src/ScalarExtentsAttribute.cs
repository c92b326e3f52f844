/*
 * Attribute holding a minimum, a maximum and a scale for a float value. It only stores the three
 * numbers; any code that reads the attribute decides how they apply.
 */
using System;

namespace ToolFramework
{
	public class ScalarExtentsAttribute : Attribute
	{
		float m_min;
		float m_max;
		float m_scale;

		public ScalarExtentsAttribute( float min, float max, float scale )
		{
			m_min = min;
			m_max = max;
			m_scale = scale;
		}

		public float Min
		{
			get { return m_min; }
			set { m_min = value; }
		}

		public float Max
		{
			get { return m_max; }
			set { m_max = value; }
		}

		public float Scale
		{
			get { return m_scale; }
			set { m_scale = value; }
		}
	}
}
