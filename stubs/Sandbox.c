/* Stand-in for Sandbox.dll, the native preview renderer (not rebuilt): every entry point
   Sharp_Interface.cs declares, each logging its name and arguments through stub_log; queries
   answer zero, false or null. */
#include "stublog.h"

void InitializeSandbox( void* hWnd ) { stub_log( "InitializeSandbox(%p)", hWnd ); }
void ShutdownSandbox( void ) { stub_log( "ShutdownSandbox()" ); }
void RemoveController( unsigned id ) { stub_log( "RemoveController(%u)", id ); }
void Render( unsigned id, void* hWnd, float x, float y, float width, float height ) { stub_log( "Render(%u, %p, %g, %g, %g, %g)", id, hWnd, x, y, width, height ); }
void ToggleDebugRender( void ) { stub_log( "ToggleDebugRender()" ); }
void SetBloomMode( unsigned mode ) { stub_log( "SetBloomMode(%u)", mode ); }
void UpdatePalette( unsigned id, const unsigned char* paletteData, int paletteDataSize ) { stub_log( "UpdatePalette(%u, %p, %d)", id, (const void*)paletteData, paletteDataSize ); }
void SetBackgroundColour( unsigned id, int clr ) { stub_log( "SetBackgroundColour(%u, %d)", id, clr ); }
void DrawRectangle( unsigned id, float x, float y, float w, float h, int c ) { stub_log( "DrawRectangle(%u, %g, %g, %g, %g, %d)", id, x, y, w, h, c ); }
void FillRectangle( unsigned id, float x, float y, float w, float h, int c ) { stub_log( "FillRectangle(%u, %g, %g, %g, %g, %d)", id, x, y, w, h, c ); }
void FillTriangle( unsigned id, float x1, float y1, float x2, float y2, float x3, float y3, int c ) { stub_log( "FillTriangle(%u, %g, %g, %g, %g, %g, %g, %d)", id, x1, y1, x2, y2, x3, y3, c ); }
void DrawLine( unsigned id, float x1, float y1, float x2, float y2, int c ) { stub_log( "DrawLine(%u, %g, %g, %g, %g, %d)", id, x1, y1, x2, y2, c ); }
void DrawCircle( unsigned id, float x, float y, float radius, int c ) { stub_log( "DrawCircle(%u, %g, %g, %g, %d)", id, x, y, radius, c ); }

int CreateAnimController( unsigned id ) { stub_log( "CreateAnimController(%u)", id ); return 0; }
void LoadAnimation( unsigned id, const char* animFile ) { stub_log( "LoadAnimation(%u, %s)", id, animFile ); }
void UnloadAnimation( unsigned id, const char* animFile ) { stub_log( "UnloadAnimation(%u, %s)", id, animFile ); }
unsigned GetNumAnims( unsigned id ) { stub_log( "GetNumAnims(%u)", id ); return 0; }
const char* GetAnimName( unsigned id, unsigned animIdx, int* isSpriteAnim ) { stub_log( "GetAnimName(%u, %u, %d)", id, animIdx, *isSpriteAnim ); return NULL; }
float GetAnimFrameRate( const char* animFile, unsigned animNameHash ) { stub_log( "GetAnimFrameRate(%s, %u)", animFile, animNameHash ); return 0.0f; }
int GetAnimFrameCount( const char* animFile, const char* animName ) { stub_log( "GetAnimFrameCount(%s, %s)", animFile, animName ); return 0; }
void GetAnimBounds( const char* animFile, const char* animName, float* x, float* y, float* width, float* height )
{
	stub_log( "GetAnimBounds(%s, %s, %g, %g, %g, %g)", animFile, animName, *x, *y, *width, *height );
	*x = *y = *width = *height = 0.0f;
}
