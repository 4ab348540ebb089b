/* Stand-in for coredll, the Windows CE system library: a small native library that the build
 * compiles into libcoredll.so, mapped for Mono by the dllmap lines of the .config files.
 * This desktop has no device task bar: FindWindow finds no window. */
#include <stddef.h>
#include <stdio.h>

void *FindWindow(const void *className, const void *windowName)
{
	return NULL;
}

int ShowWindow(void *window, int command)
{
	return 0;
}

/* The device's media player is not here: CreateProcess writes the program and the command line
 * it was asked to start to standard output and reports success. */
int CreateProcess(const char *imageName, const char *cmdLine, void *processAttributes,
	void *threadAttributes, int inheritHandles, int creationFlags, void *environment,
	void *currentDir, unsigned char *startupInfo, void *processInfo)
{
	printf("CreateProcess: %s %s\n", imageName, cmdLine);
	fflush(stdout);
	return 1;
}

/* CreateProcess above gives no handles: there is nothing to close. */
int CloseHandle(void *handle)
{
	return 1;
}
