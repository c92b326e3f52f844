/*
 * Binds a native rendering library through P/Invoke and wraps some of its calls for the tool code.
 * Sandbox holds the setup, shutdown, view-render and drawing entry points. Its helpers turn a
 * camera into a view rectangle, convert colors with ToolUtil.ToRGBA, and walk point arrays in
 * fixed-size groups, one native call per group. AnimQuery binds the animation loading and lookup
 * calls from the same library.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using Microsoft.DirectX;
using ToolFramework;

namespace ToolFramework
{
  public class Sandbox
  {
    /// <summary>
    /// Every import in both classes names this constant, so the library name is set only here.
    /// </summary>
    public const string SANDBOX_DLL = "Sandbox.dll";

    [DllImport(SANDBOX_DLL, EntryPoint="InitializeSandbox")]
    public extern static void InitializeSandbox( IntPtr hWnd );

    [DllImport(SANDBOX_DLL, EntryPoint="ShutdownSandbox")]
    public extern static void ShutdownSandbox();

    [DllImport(SANDBOX_DLL, EntryPoint="RemoveController")]
    public extern static void RemoveController( uint id );

    /// <summary>
    /// Kept private so callers go through RenderSandbox, which works out the view rectangle from a
    /// camera.
    /// </summary>
    [DllImport(SANDBOX_DLL, EntryPoint="Render")]
    private extern static void Render(uint id, IntPtr hWnd, float x, float y, float width, float height);

    [DllImport(SANDBOX_DLL, EntryPoint = "ToggleDebugRender")]
    public extern static void ToggleDebugRender();

    [DllImport(SANDBOX_DLL, EntryPoint = "SetBloomMode")]
    public extern static void SetBloomMode(uint mode);

    [DllImport(SANDBOX_DLL, EntryPoint="UpdatePalette")]
    public extern static void UpdatePalette(uint id, byte[] paletteData, int paletteDataSize);

    [DllImport(SANDBOX_DLL, EntryPoint="SetBackgroundColour")]
    public extern static void SetBackgroundColour(uint id, int clr);

    [DllImport(SANDBOX_DLL, EntryPoint="DrawRectangle")]
    public extern static void DrawRectangle( uint id, float x, float y, float w, float h, int c );

    [DllImport(SANDBOX_DLL, EntryPoint="FillRectangle")]
    public extern static void FillRectangle(uint id, float x1, float y1, float w, float h, int c);

    [DllImport(SANDBOX_DLL, EntryPoint="FillTriangle")]
    public extern static void FillTriangle(uint id, float x1, float y1, float x2, float y2, float x3, float y3, int c);

    [DllImport(SANDBOX_DLL, EntryPoint="DrawLine")]
    public extern static void DrawLine(uint id, float x1, float y1, float x2, float y2, int c);

    [DllImport(SANDBOX_DLL, EntryPoint="DrawCircle")]
    public extern static void DrawCircle(uint id, float x1, float y1, float radius, int c);
    
    /// <summary>
    /// Render sandbox.
    /// </summary>
    public static void RenderSandbox( uint id, IntPtr hWnd, ToolCamera camera )
    {
      float width = camera.Width;
      float height = camera.Height;

      // The camera position is taken as the view center, so half the size is subtracted to get the
      // minimum corner; for position (100, 50), width 40 and height 20 the rectangle starts at
      // (80, 40).
      float x = camera.Position.X - width / 2;
      float y = camera.Position.Y - height / 2;

      Render( id, hWnd, x, y, width, height );
    }

    /// <summary>
    /// Draw a rectangle.
    /// </summary>
    public static void DrawRectangle( uint id, RectangleF rect, System.Drawing.Color clr )
    {
      // The native call takes the color as an int, so the Color is converted first.
      DrawRectangle( id, rect.X, rect.Y, rect.Width, rect.Height, ToolUtil.ToRGBA( clr ) );
    }

    /// <summary>
    /// Draw a bunch of triangles
    /// </summary>
    public static void FillTriangles(uint id, Vector2[] pts, System.Drawing.Color clr)
    {
      // Points are read three at a time, each triple being one triangle, so the array length is
      // expected to be a multiple of three; six points draw triangles 0-2 and 3-5.
      for (int i = 0; i < pts.Length; i += 3)
      {
        FillTriangle(id, pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, pts[i + 2].X, pts[i + 2].Y, ToolUtil.ToRGBA(clr));
      }
    }

    /// <summary>
    /// Draw a bunch of lines.
    /// </summary>
    public static void DrawLines( uint id, Vector4[] pts, System.Drawing.Color clr )
    {
      // Only X and Y of each Vector4 are used; consecutive pairs form one segment each, so four
      // points draw two lines.
      for (int i = 0; i < pts.Length; i+=2)
      {
        DrawLine(id, pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, ToolUtil.ToRGBA(clr));
      }
    }

    /// <summary>
    /// Draw a bunch of lines.
    /// </summary>
    public static void DrawLines(uint id, Vector2[] pts, System.Drawing.Color clr)
    {
      // Same pairing as the Vector4 overload: elements 0-1, 2-3 and so on each form one segment.
      for (int i = 0; i < pts.Length; i += 2)
      {
        DrawLine(id, pts[i].X, pts[i].Y, pts[i + 1].X, pts[i + 1].Y, ToolUtil.ToRGBA(clr));
      }
    }
  }

  /// <summary>
  /// This class handles everything related to querying animations.
  /// </summary>
  public class AnimQuery
  {
    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "CreateAnimController")]
    public extern static bool CreateAnimController(uint id);

    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "LoadAnimation")]
    public extern static void LoadAnimation(uint id, string animFile);

    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "UnloadAnimation")]
    public extern static void UnloadAnimation(uint id, string animFile);

    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "GetNumAnims")]
    public extern static uint GetNumAnims(uint id);

    /// <summary>
    /// The name comes back as a raw pointer, which the caller must turn into a string; isSpriteAnim
    /// is passed by ref so the native side can write the flag.
    /// </summary>
    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "GetAnimName")]
    public extern static IntPtr GetAnimName(uint id, uint animIdx, ref bool isSpriteAnim);

    /// <summary>
    /// The animation here is picked by a uint hash, while frame count and bounds take the name as a
    /// string.
    /// </summary>
    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "GetAnimFrameRate")]
    public extern static float GetAnimFrameRate(string animFile, uint animNameHash);

    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "GetAnimFrameCount")]
    public extern static int GetAnimFrameCount(string animFile, string animName);

    /// <summary>
    /// The bounds come back through the four ref floats rather than a return value.
    /// </summary>
    [DllImport(Sandbox.SANDBOX_DLL, EntryPoint = "GetAnimBounds")]
    public extern static void GetAnimBounds(string animFile, string animName, ref float x, ref float y, ref float width, ref float height);
  }
}
