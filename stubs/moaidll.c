/* Stand-in for moaidll.dll, the native engine host (not rebuilt): every entry point MOAIHost.cs
   declares, each logging its name and arguments through stub_log. */
#include <stdint.h>
#include "stublog.h"

typedef void ( *TracebackHandler )( const char* msg );

void Initialize( void* hWnd, const char* cmdline ) { stub_log( "Initialize(%p, %s)", hWnd, cmdline ); }
void Cleanup( void ) { stub_log( "Cleanup()" ); }
void Resize( int w, int h ) { stub_log( "Resize(%d, %d)", w, h ); }
void Update( uint32_t ms ) { stub_log( "Update(%u)", ms ); }
void Render( void ) { stub_log( "Render()" ); }
void OnMouseMove( int x, int y ) { stub_log( "OnMouseMove(%d, %d)", x, y ); }
void OnMouseDown( int x, int y, int button ) { stub_log( "OnMouseDown(%d, %d, %d)", x, y, button ); }
void OnMouseUp( int x, int y, int button ) { stub_log( "OnMouseUp(%d, %d, %d)", x, y, button ); }
void OnMouseWheel( int delta ) { stub_log( "OnMouseWheel(%d)", delta ); }
void ExecuteString( const char* str ) { stub_log( "ExecuteString(%s)", str ); }
void SetTracebackHandler( TracebackHandler fn ) { stub_log( "SetTracebackHandler(%p)", (void*)fn ); }
