/* Stand-in for the Windows user32.dll functions 002_PortalPluginsManager calls (TrayHelper,
 * BringWindowToFront). Windows are this X display's top-level windows: FindWindow finds one by
 * its title, ShowWindow/SetForegroundWindow raise it. The Windows shell's tray windows do not exist
 * here, so a search by window class finds nothing and the tray refresh has nothing to do. */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>

typedef struct { int left, top, right, bottom; } RECT;

/* UTF-16 (the marshalled LPWSTR) to UTF-8. */
static char *utf8(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *out;
    while (s[n]) n++;
    out = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        unsigned c = s[i];
        if (c < 0x80) out[o++] = (char)c;
        else if (c < 0x800) { out[o++] = (char)(0xC0 | c >> 6); out[o++] = (char)(0x80 | (c & 0x3F)); }
        else { out[o++] = (char)(0xE0 | c >> 12); out[o++] = (char)(0x80 | (c >> 6 & 0x3F)); out[o++] = (char)(0x80 | (c & 0x3F)); }
    }
    out[o] = 0;
    return out;
}

static Window find_titled(Display *d, Window w, const char *title)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int n, i;
    char *name = NULL;

    if (XFetchName(d, w, &name) && name) {
        int same = strcmp(name, title) == 0;
        XFree(name);
        if (same)
            return w;
    }
    if (!XQueryTree(d, w, &root, &parent, &children, &n))
        return 0;
    for (i = 0; i < n && !found; i++)
        found = find_titled(d, children[i], title);
    if (children)
        XFree(children);
    return found;
}

void *FindWindow(const uint16_t *lpClassName, const uint16_t *lpWindowName)
{
    Display *d;
    Window w = 0;
    char *title;

    if (lpClassName != NULL || lpWindowName == NULL || (d = XOpenDisplay(NULL)) == NULL)
        return NULL;
    title = utf8(lpWindowName);
    w = find_titled(d, DefaultRootWindow(d), title);
    free(title);
    XCloseDisplay(d);
    return (void *)w;
}

void *FindWindowEx(void *hwndParent, void *hwndChildAfter, const uint16_t *lpszClass, const uint16_t *lpszWindow)
{
    return hwndParent == NULL ? FindWindow(lpszClass, lpszWindow) : NULL;
}

int GetClientRect(void *hWnd, RECT *lpRect)
{
    Display *d;
    XWindowAttributes a;
    memset(lpRect, 0, sizeof *lpRect);
    if (hWnd == NULL || (d = XOpenDisplay(NULL)) == NULL)
        return 0;
    if (XGetWindowAttributes(d, (Window)hWnd, &a)) {
        lpRect->right = a.width;
        lpRect->bottom = a.height;
    }
    XCloseDisplay(d);
    return 1;
}

void *SendMessage(void *hWnd, unsigned int msg, void *wParam, void *lParam)
{
    return NULL;
}

static int raise_window(void *hWnd, int focus)
{
    Display *d;
    if (hWnd == NULL || (d = XOpenDisplay(NULL)) == NULL)
        return 0;
    XMapRaised(d, (Window)hWnd);
    if (focus)
        XSetInputFocus(d, (Window)hWnd, RevertToParent, CurrentTime);
    XCloseDisplay(d);
    return 1;
}

int ShowWindow(void *hWnd, int nCmdShow)
{
    return raise_window(hWnd, 0);
}

int SetForegroundWindow(void *hWnd)
{
    return raise_window(hWnd, 1);
}
