/* Stand-in for window messages to the program's MessageWindows: a queue that the Microsoft.WindowsCE.Forms
   stand-in drains on the UI thread. A window's handle is a number handed out here. */
#include "wince.h"
#include <stdlib.h>
#include <pthread.h>

typedef struct Msg { uint32_t hwnd; int msg; intptr_t wparam, lparam; int free_lparam; struct Msg *next; } Msg;
static Msg *head, *tail;
static void *last_lparam;
static uint32_t next_window = 0x7F000000;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

uint32_t wince_create_window(void)
{
	pthread_mutex_lock(&lock);
	uint32_t h = ++next_window;
	pthread_mutex_unlock(&lock);
	return h;
}

void post_message(uint32_t hwnd, int msg, intptr_t wparam, intptr_t lparam, int free_lparam)
{
	Msg *m = calloc(1, sizeof(Msg));
	m->hwnd = hwnd;
	m->msg = msg;
	m->wparam = wparam;
	m->lparam = lparam;
	m->free_lparam = free_lparam;
	pthread_mutex_lock(&lock);
	if (tail)
		tail->next = m;
	else
		head = m;
	tail = m;
	pthread_mutex_unlock(&lock);
}

/* the next message, if any; a parameter block the device owns lives until the next call */
BOOL wince_get_message(uint32_t *hwnd, int32_t *msg, intptr_t *wparam, intptr_t *lparam)
{
	pthread_mutex_lock(&lock);
	if (last_lparam) {
		arena_free(last_lparam);
		last_lparam = NULL;
	}
	Msg *m = head;
	if (m) {
		head = m->next;
		if (!head)
			tail = NULL;
		if (m->free_lparam)
			last_lparam = (void *)m->lparam;
	}
	pthread_mutex_unlock(&lock);
	if (!m)
		return 0;
	*hwnd = m->hwnd;
	*msg = m->msg;
	*wparam = m->wparam;
	*lparam = m->lparam;
	free(m);
	return 1;
}

BOOL PostMessage(HANDLE hwnd, uint32_t msg, int32_t wparam, int32_t lparam)
{
	post_message((uint32_t)(uintptr_t)hwnd, msg, wparam, lparam, 0);
	return 1;
}

void clear_messages(void)
{
	pthread_mutex_lock(&lock);
	while (head) {
		Msg *m = head;
		head = m->next;
		free(m);
	}
	tail = NULL;
	pthread_mutex_unlock(&lock);
}
