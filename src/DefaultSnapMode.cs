using Microsoft.DirectX;
using ToolFramework.Tools;

namespace ToolFramework
{
  /// <summary>
  /// The snapping behavior that does nothing.
  /// </summary>
  class DefaultSnapMode : ISnapMode
  {
    /// <summary>
    /// Don't snap, just return the input position.
    /// </summary>
    public Vector2 SnapPosition( SimpleSelection selection, ToolCamera camera, Vector2 pos )
    {
      // Leaves positions exactly as given, so moves follow the cursor with no snapping.
      return pos;
    }
    
    /// <summary>
    /// Return the delta based off of input positions.
    /// </summary>
    public Vector2 SnapDelta( SimpleSelection selection, ToolCamera camera, Vector2 startPos, Vector2 endPos )
    {
      // Returns the raw movement; e.g. start (1,1) and end (4,3) give (3,2).
      return endPos - startPos;
    }

    /// <summary>
    /// Nothing to render.
    /// </summary>
    public void RenderSnap( ToolRenderContext cxt ){}
  }
}
