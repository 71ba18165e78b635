/* Stand-in for the shell and sound: each call records what it was asked in the device log. */
#include "wince.h"
#include <stdlib.h>

BOOL PlaySound(const char *sound, HANDLE module, uint32_t flags)
{
	char *path = device_path(sound);
	wlog("PlaySound %s", sound ? path : "(stop)");
	free(path);
	return 1;
}
