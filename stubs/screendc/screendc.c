/*
 * Stand-in for the three Windows screen device-context calls that the board's CellOverlay.CalcScale
 * makes (user32 GetDC/ReleaseDC, gdi32 GetDeviceCaps), which do not exist under Mono on Linux.
 * 002_App's app.config maps those entry points here with <dllmap>. The screen DC is the X display
 * named by $DISPLAY (libX11 is loaded at run time, as Mono's Windows Forms does); its logical DPI
 * is the Xft.dpi resource, or 96 (the Windows default) when the resource is not set.
 */
#include <stdint.h>
#include <stdlib.h>
#include <dlfcn.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

static void *x11;
static void *screen;
static void *(*open_display)(const char *);
static int (*close_display)(void *);
static char *(*get_default)(void *, const char *, const char *);

/* Only the screen DC (window 0) exists; its handle is 1, small enough for the caller's int cast. */
intptr_t GetDC(intptr_t hwnd)
{
	if (hwnd != 0)
		return 0;
	if (x11 == NULL && (x11 = dlopen("libX11.so.6", RTLD_LAZY)) != NULL) {
		open_display = (void *(*)(const char *))dlsym(x11, "XOpenDisplay");
		close_display = (int (*)(void *))dlsym(x11, "XCloseDisplay");
		get_default = (char *(*)(void *, const char *, const char *))dlsym(x11, "XGetDefault");
	}
	if (screen == NULL && open_display != NULL)
		screen = open_display(NULL);
	return 1;
}

intptr_t ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
	if (hdc != 1)
		return 0;
	if (screen != NULL)
		close_display(screen);
	screen = NULL;
	return 1;
}

int GetDeviceCaps(int hdc, int index)
{
	const char *dpi;

	if (hdc != 1)
		return 0;
	if (index != LOGPIXELSX && index != LOGPIXELSY)
		return 0;
	dpi = screen != NULL ? get_default(screen, "Xft", "dpi") : NULL;
	return dpi != NULL && atoi(dpi) > 0 ? atoi(dpi) : 96;
}
