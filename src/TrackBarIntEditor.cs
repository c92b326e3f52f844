/*
 * Drop-down property-grid editor that edits an int with a TrackBar that has no tick marks. It
 * scales the value by the ScalarExtentsAttribute scale on the way in and out, and shows the
 * slider's current value in a tooltip as it changes.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace ToolFramework
{
	public class TrackBarIntEditor : UITypeEditor
	{
		/// <summary>
		/// Created anew in each EditValue call and read by the ValueChanged handler.
		/// </summary>
		private ToolTip m_toolTip;

		IWindowsFormsEditorService m_service;

		public override UITypeEditorEditStyle GetEditStyle(System.ComponentModel.ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.DropDown;
		}

		public override object EditValue(System.ComponentModel.ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (provider != null)
			{
				m_service = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));

				if (m_service != null && value is int)
				{
					int intValue = (int)value;

					using (TrackBar trackSlider = new TrackBar())
					{
						// Made before the handler is attached and before Value is set, since
						// setting Value can already raise ValueChanged.
						m_toolTip = new ToolTip();

						trackSlider.TickStyle = TickStyle.None;
						trackSlider.ValueChanged += new EventHandler(trackSlider_ValueChanged);

						ScalarExtentsAttribute atr = (ScalarExtentsAttribute)context.PropertyDescriptor.Attributes[typeof(ScalarExtentsAttribute)];
						// Without extents the slider keeps its own range and a scale of 1.
						float scale = (atr != null) ? atr.Scale : 1.0f;
						if (atr != null)
						{
							trackSlider.Minimum = (int)(atr.Min * atr.Scale);
							trackSlider.Maximum = (int)(atr.Max * atr.Scale);
						}
						trackSlider.Value = (int)(intValue * scale);

						m_service.DropDownControl(trackSlider);
						// Divides back and truncates: with Scale 10 and the slider at 73, 73 / 10
						// = 7.3 returns 7.
						value = (int)(trackSlider.Value / scale);
						// The tooltip is disposed here; the slider is disposed by the using block.
						m_toolTip.Dispose();
					}
				}
			}
			return value;
		}

		void trackSlider_ValueChanged(object sender, EventArgs e)
		{
			TrackBar track = (TrackBar)sender;
			m_toolTip.SetToolTip(track, track.Value.ToString());
		}
	}
}
