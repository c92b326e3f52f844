/*
 * Snapping contract: adjusts a single position or a drag delta for a selection under a camera, and
 * draws its own snap feedback.
 */
namespace ToolFramework
{
	public interface ISnapMode
	{
		Microsoft.DirectX.Vector2 SnapPosition( SimpleSelection selection, ToolCamera camera, Microsoft.DirectX.Vector2 pos );
		Microsoft.DirectX.Vector2 SnapDelta( SimpleSelection selection, ToolCamera camera, Microsoft.DirectX.Vector2 startPos, Microsoft.DirectX.Vector2 endPos );
		void RenderSnap( Tools.ToolRenderContext cxt );
	}
}
