/*
 * Stand-in for Windows' user32.dll when the program runs under Mono (Linux).
 * The program's .exe.config maps user32.dll here with a <dllmap>. This library exports the two
 * functions the program imports, SendMessage and GetScrollPos, and hands each call to
 * User32StandIn.dll (beside this library), which acts on Mono's own ListBox.
 * It is not linked against libmono: the running mono executable provides the embedding API.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <mono/metadata/appdomain.h>
#include <mono/metadata/assembly.h>
#include <mono/metadata/class.h>
#include <mono/metadata/object.h>

static MonoMethod *find_method( const char *name, int param_count )
{
	static MonoClass *standin_class;
	if( !standin_class )
	{
		/* The managed stand-in lies in the same folder as this library. */
		Dl_info info;
		char path[4096];
		dladdr( (void *)find_method, &info );
		snprintf( path, sizeof( path ), "%s", info.dli_fname );
		char *file_name = strrchr( path, '/' );
		file_name = file_name ? file_name + 1 : path;
		snprintf( file_name, sizeof( path ) - ( file_name - path ), "User32StandIn.dll" );
		MonoAssembly *assembly = mono_domain_assembly_open( mono_domain_get(), path );
		standin_class = mono_class_from_name( mono_assembly_get_image( assembly ), "User32StandIn", "User32" );
	}
	return mono_class_get_method_from_name( standin_class, name, param_count );
}

intptr_t SendMessage( void *hWnd, uint32_t msg, intptr_t wParam, intptr_t lParam )
{
	static MonoMethod *method;
	if( !method )
		method = find_method( "SendMessage", 4 );
	void *args[] = { &hWnd, &msg, &wParam, &lParam };
	MonoObject *exception = NULL;
	MonoObject *result = mono_runtime_invoke( method, NULL, args, &exception );
	/* A managed exception is reported the way a failed list-box message is: LB_ERR. */
	return exception ? -1 : *(intptr_t *)mono_object_unbox( result );
}

int GetScrollPos( void *hWnd, int nBar )
{
	static MonoMethod *method;
	if( !method )
		method = find_method( "GetScrollPos", 2 );
	void *args[] = { &hWnd, &nBar };
	MonoObject *exception = NULL;
	MonoObject *result = mono_runtime_invoke( method, NULL, args, &exception );
	/* Windows' GetScrollPos returns 0 when it fails. */
	return exception ? 0 : *(int *)mono_object_unbox( result );
}
