using System.Drawing;
using Microsoft.DirectX;

namespace ToolFramework.Tools
{
  /// <summary>
  /// The context which the tool renders under.
  /// </summary>
  public abstract class ToolRenderContext
  {
    /// <summary>
    /// The different contexts which the tool renders under.
    /// </summary>
    public enum eRenderMode
    {
      Normal,
      Preselected,
      Selected,
      Dragging,
      Duplicating
    }

    /// <summary>
    /// Make a default context.
    /// </summary>
    public ToolRenderContext()
    { 
    }

    /// <summary>
    /// Make a copy of another context.
    /// </summary>
    public ToolRenderContext( ToolRenderContext other )
    {
      // Copies the offset, mode and camera, so a child context can add its own offset without
      // changing the parent's.
      m_offset = other.m_offset;
      m_renderMode = other.m_renderMode;
      m_camera = other.m_camera;
    }

    /// <summary>
    /// Add to the current offset.
    /// It is generally used to shift the offset when transforming into
    /// parent frames.
    /// </summary>
    /// <param name="offset">The desired offset in pixels in this context.</param>
    /// <returns>This context with the offset included.</returns>
    public ToolRenderContext AddOffset( Vector2 offset )
    {
      // Changes this instance and returns it, so chained calls on a shared context build up the
      // offset; copy the context first to push a temporary state.
      m_offset += offset;
      return this;
    }

    /// <summary>
    /// Draw an unfilled colored rectangle.
    /// </summary>
    public abstract void DrawRectangle( Vector2 p0, Vector2 p1, Color clr );

    /// <summary>
    /// Draw an filled colored rectangle.
    /// </summary>
    public abstract void FillRectangle( Vector2 p0, Vector2 p1, Color clr );

    /// <summary>
    /// Draw a line.
    /// </summary>
    public abstract void DrawLine( Vector2 p0, Vector2 p1, Color clr );

    /// <summary>
    /// Draw a circle at a point with a set radius.
    /// </summary>
    public abstract void DrawCircle( Vector2 p0, float radius, Color clr );

    /// <summary>
    /// Get or set the offset of this context.
    /// It is generally used to shift the offset when transforming into
    /// parent frames.  This is typically used for matrices when rendering
    /// a hierarchy of instances.
    /// </summary>
    public Vector2 Offset
    {
      get { return m_offset; }
      set { m_offset = value; }
    }

    /// <summary>
    /// Get or set the render mode of this context.
    /// </summary>
    public eRenderMode RenderMode
    {
      get { return m_renderMode; }
      set { m_renderMode = value; }
    }

    /// <summary>
    /// Get or set the camera that this render operation is being performed with.
    /// </summary>
    public ToolCamera Camera
    {
      get { return m_camera; }
      set { m_camera = value; }
    }

    /// <summary>
    /// Current offset of this context.  It is used when pushing and popping states
    /// when walking a hierarchy of objects.  The offset of this context represents
    /// the offset of the current parent.
    /// </summary>
    private Vector2 m_offset;

    /// <summary>
    /// Current render mode.  Useful for when rendering things which behave differently
    /// when they are pre-selected.
    /// </summary>
    private eRenderMode m_renderMode;

    // Current camera.
    private ToolCamera m_camera;
  }
}
