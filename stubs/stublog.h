/* Shared by the native stand-ins: writes one line per call to standard output, or appends it to
   the file named by STUB_LOG when that is set. */
#include <stdarg.h>
#include <stdio.h>
#include <stdlib.h>

static void stub_log( const char* fmt, ... )
{
	const char* path = getenv( "STUB_LOG" );
	FILE* out = ( path != NULL && *path != '\0' ) ? fopen( path, "a" ) : stdout;
	va_list args;
	if( out == NULL )
		return;
	va_start( args, fmt );
	vfprintf( out, fmt, args );
	va_end( args );
	fputc( '\n', out );
	if( out == stdout )
		fflush( out );
	else
		fclose( out );
}
