/*
 * Drop-down property-grid editor that edits a float with a TrackBar. The slider holds integers, so
 * the value is multiplied by the ScalarExtentsAttribute scale going in and divided by it coming
 * out. Without a provider, an editor service or a float value, the input is returned unchanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace ToolFramework
{
	public class TrackBarFloatEditor : UITypeEditor
	{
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
				
				if (m_service != null && value is float)
				{
					float floatValue = (float)value;

					TrackBar trackSlider = new TrackBar();

					ScalarExtentsAttribute atr = (ScalarExtentsAttribute)context.PropertyDescriptor.Attributes[typeof(ScalarExtentsAttribute)];
					// Without extents the slider keeps its own range and a scale of 1.
					float scale = (atr != null) ? atr.Scale : 1.0f;
					if (atr != null)
					{
						trackSlider.Minimum = (int)(atr.Min * atr.Scale);
						trackSlider.Maximum = (int)(atr.Max * atr.Scale);
					}
					// Truncated toward zero. With Min 0, Max 1 and Scale 100, the slider spans
					// 0..100, and 0.257 becomes 25, which is returned as 0.25.
					trackSlider.Value = (int)(floatValue * scale);

					// Blocks until the drop-down closes, so the slider's value is read only after
					// the user is done.
					m_service.DropDownControl(trackSlider);
					value = trackSlider.Value / scale;
					trackSlider.Dispose();
				}
			}
			return value;
		}
	}
}
