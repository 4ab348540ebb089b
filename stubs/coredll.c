/* Stand-in for coredll, the Windows CE system library: a small native library that the build
 * compiles into libcoredll.so, mapped for Mono by the dllmap lines of the .config files.
 * This desktop has no device task bar: FindWindow finds no window. */
#include <stddef.h>

void *FindWindow(const void *className, const void *windowName)
{
	return NULL;
}

int ShowWindow(void *window, int command)
{
	return 0;
}
