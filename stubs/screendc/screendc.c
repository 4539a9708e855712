/*
 * Stand-in for the three Windows screen device-context calls that the board's CellOverlay.CalcScale
 * makes (user32 GetDC/ReleaseDC, gdi32 GetDeviceCaps), which do not exist under Mono on Linux.
 * 002_App's app.config maps those entry points here with <dllmap>. The screen DC is the X display
 * named by $DISPLAY; its logical DPI is the Xft.dpi resource, or 96 (the Windows default) when
 * the resource is not set.
 */
#include <stdint.h>
#include <stdlib.h>
#include <X11/Xlib.h>

#define LOGPIXELSX 88
#define LOGPIXELSY 90

static Display *screen;

/* Only the screen DC (window 0) exists; its handle is 1, small enough for the caller's int cast. */
intptr_t GetDC(intptr_t hwnd)
{
	if (hwnd != 0)
		return 0;
	if (screen == NULL)
		screen = XOpenDisplay(NULL);
	return 1;
}

intptr_t ReleaseDC(intptr_t hwnd, intptr_t hdc)
{
	if (hdc != 1 || screen == NULL)
		return 0;
	XCloseDisplay(screen);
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
	dpi = screen != NULL ? XGetDefault(screen, "Xft", "dpi") : NULL;
	return dpi != NULL && atoi(dpi) > 0 ? atoi(dpi) : 96;
}
