/* Stand-in for the shell and sound: PlaySound, ShellExecuteEx, ImageLoader's SendFile, Greenbuttonsdll and
   MusicDll. Each call records what it was asked in the device log; a file that is not there, "missing <path>". */
#include "wince.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

/* a string argument: UTF-16 or UTF-8, as the caller's charset gave it */
static char *text(const void *s)
{
	const uint8_t *b = s;
	if (!b)
		return strdup("");
	if (b[0] && !b[1])
		return utf16_to_utf8(s, -1);
	return strdup(s);
}

/* whether the device has the file; if not, the log says so */
static int there(const char *path)
{
	if (access(path, F_OK) == 0)
		return 1;
	wlog("missing %s", path);
	return 0;
}

BOOL PlaySound(const char *sound, HANDLE module, uint32_t flags)
{
	char *path = device_path(sound);
	if (sound && !strchr(path, '/')) {	/* a bare name is one of the device's sounds, in \windows */
		char *name = path;
		path = malloc(strlen(name) + 10);
		sprintf(path, "/windows/%s", name);
		free(name);
	}
	BOOL ok = !sound || there(path);
	if (ok)
		wlog("PlaySound %s", sound ? path : "(stop)");
	free(path);
	return ok;
}

/* SHELLEXECUTEEX as the program lays it out: lpFile at 24, lpParameters at 32 */
BOOL ShellExecuteEx(uint8_t *info)
{
	char *file = text(*(void **)(info + 24)), *params = text(*(void **)(info + 32));
	char *path = device_path(file);
	BOOL ok = there(path);
	if (ok)
		wlog("ShellExecuteEx %s %s", path, params);
	free(path);
	free(file);
	free(params);
	return ok;
}

void SendFile(const void *name, const void *path)
{
	char *n = text(name), *p = text(path), *dp = device_path(p);
	if (there(dp))
		wlog("SendFile %s %s", n, dp);
	free(n);
	free(p);
	free(dp);
}

void Start(HANDLE hwnd) { wlog("Greenbuttons start"); }
void Stop(void) { wlog("Greenbuttons stop"); }

/* MusicDll: one player, playing the media it was given */
static int play_state = 8, music_volume = 100;
static double position;
BOOL CreatePlayer(HANDLE hwnd, HANDLE notify) { play_state = 0; return 1; }
BOOL PlayMedia(const char *name)
{
	char *p = device_path(name);
	wlog("PlayMedia %s", p);
	free(p);
	position = 0;
	play_state = 2;
	return 1;
}
int Play(void) { wlog("music play"); play_state = 2; return 0; }
int Pause(void) { wlog("music pause"); play_state = 1; return 0; }
int MusicStop(void) { wlog("music stop"); play_state = 0; return 0; }	/* MusicDll's Stop */
int GetPlayState(void) { return play_state; }
BOOL CanSeek(void) { return 0; }
int FastForward(void) { return 0; }
int FastReverse(void) { return 0; }
void GetCurrentPosition(double *p) { *p = position; }
void SetCurrentPosition(double *p) { position = *p; }
void GetDuration(double *d) { *d = 0; }
int GetVolume(void) { return music_volume; }
int SetVolume(int v) { music_volume = v; return 0; }
