/* Stand-in for Windows' user32.dll under Mono on Linux (loaded as libuser32.so): only the
   functions this project imports. A window handle here is the X11 window of a Mono control. */
#include <stdint.h>
#include <X11/Xlib.h>

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { int32_t x, y; } POINT;

static Display *dpy;

static Display *display(void)
{
    if (!dpy) dpy = XOpenDisplay(NULL);
    return dpy;
}

int GetClientRect(void *hwnd, RECT *r)
{
    XWindowAttributes a;
    if (!display() || !XGetWindowAttributes(dpy, (Window)hwnd, &a)) return 0;
    r->left = r->top = 0;
    r->right = a.width;
    r->bottom = a.height;
    return 1;
}

int ClientToScreen(void *hwnd, POINT *p)
{
    Window child;
    int x, y;
    if (!display() || !XTranslateCoordinates(dpy, (Window)hwnd, DefaultRootWindow(dpy), p->x, p->y, &x, &y, &child))
        return 0;
    p->x = x;
    p->y = y;
    return 1;
}

/* No window can render itself into a device context here: failing lets the caller fall back. */
int PrintWindow(void *hwnd, void *hdc, unsigned flags)
{
    (void)hwnd; (void)hdc; (void)flags;
    return 0;
}
