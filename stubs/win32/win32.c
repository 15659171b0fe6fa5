/* win32.c - stand-in for user32.dll, gdi32.dll and WmCpyDta.dll, used only when running on Linux.
 * Built by stubs/setup.sh into bin/libwin32.so (gcc -shared -fPIC -O2 -lX11 -lpthread); Mono dllmaps point
 * the three DLL names at it. It exports what nSpaces.Utilities.WinAPIUtilities declares, working on the
 * X display in $DISPLAY. Messages reach Mono's Windows Forms through its X11 driver: a ClientMessage of atom
 * _SWF_PostMessageAtom (l[0] hwnd, l[1] message, l[2] wParam, l[3] lParam) becomes a WndProc call. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <X11/Xatom.h>
#include <X11/keysym.h>
#include <pthread.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <fcntl.h>
#include <unistd.h>
#include <sys/stat.h>

#define EXPORT __attribute__((visibility("default")))
#define WM_HOTKEY   0x312
#define WM_COPYDATA 0x4A
#define MAX_TAG     256
#define MAX_DATA    65536
#define SPOOL       "/tmp/wmcpydta-spool"
#define SPI_SETDESKWALLPAPER 20

/* ---- X error trapping: swap in a handler that records errors of one display, pass others on ---- */
static pthread_mutex_t trap_lock = PTHREAD_MUTEX_INITIALIZER;
static Display *trap_dpy;
static int trap_code;
static int (*trap_prev)(Display *, XErrorEvent *);

static int trap_handler(Display *d, XErrorEvent *e)
{
    if (d == trap_dpy) { if (!trap_code) trap_code = e->error_code; return 0; }
    return trap_prev ? trap_prev(d, e) : 0;
}
static void trap_begin(Display *d)
{
    pthread_mutex_lock(&trap_lock);
    XSync(d, False);
    trap_dpy = d; trap_code = 0;
    trap_prev = XSetErrorHandler(trap_handler);
}
static int trap_end(Display *d)   /* returns the first X error code seen since trap_begin, 0 if none */
{
    XSync(d, False);
    XSetErrorHandler(trap_prev);
    int code = trap_code;
    trap_dpy = NULL;
    pthread_mutex_unlock(&trap_lock);
    return code;
}

static Display *open_display(void)
{
    static pthread_once_t once = PTHREAD_ONCE_INIT;
    pthread_once(&once, (void (*)(void))XInitThreads);
    return XOpenDisplay(NULL);
}

/* Mono gives a form two X windows: the top-level "whole" window (title, WM_PROTOCOLS) and its only child, the
 * "client" window, which is Form.Handle. Mono routes a posted message by l[0] and drops it unless l[0] is the
 * Handle, so a top-level id (as found by title, or focused) is turned into its client child. */
static Window mono_handle(Display *d, Window w)
{
    Window root, parent, *kids = NULL, h = w;
    unsigned n = 0;
    int count = 0;
    Atom *protocols = NULL;
    trap_begin(d);
    if (XGetWMProtocols(d, w, &protocols, &count) && XQueryTree(d, w, &root, &parent, &kids, &n) && n == 1)
        h = kids[0];
    trap_end(d);
    if (protocols) XFree(protocols);
    if (kids) XFree(kids);
    return h;
}

/* Post a message to a Mono Windows Forms window (the way Mono's PostMessage does it). */
static int post_message(Display *d, Window hwnd, long msg, long wparam, long lparam)
{
    XEvent ev;
    if (!hwnd) return 0;                         /* window 0 would mean "the window under the pointer" */
    hwnd = mono_handle(d, hwnd);
    memset(&ev, 0, sizeof ev);
    ev.xclient.type = ClientMessage;
    ev.xclient.display = d;
    ev.xclient.window = hwnd;
    ev.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
    ev.xclient.format = 32;
    ev.xclient.data.l[0] = (long)hwnd;
    ev.xclient.data.l[1] = msg;
    ev.xclient.data.l[2] = wparam;
    ev.xclient.data.l[3] = lparam;
    trap_begin(d);
    Status ok = XSendEvent(d, hwnd, False, NoEventMask, &ev);
    XFlush(d);
    return ok && !trap_end(d);
}

/* ================================ WmCpyDta.dll ================================ */
static char encrypt_mode = 'd';
static int message_id = WM_COPYDATA;

EXPORT int  WmCpyDta_MaxTagLen(void)            { return MAX_TAG; }
EXPORT int  WmCpyDta_MaxDataLen(void)           { return MAX_DATA; }
EXPORT void WmCpyDta_SetEncrypt(char mode)      { encrypt_mode = mode; }
EXPORT void WmCpyDta_SetMessageId(int id)       { message_id = id; }
EXPORT int  WmCpyDta_BaseDefaultMsgId(void)     { return WM_COPYDATA; }

static void spool_path(char *buf, size_t n, int id, const char *suffix)
{
    snprintf(buf, n, "%s/%d%s", SPOOL, id, suffix);
}

/* Spool file layout: "<tag length>\n" <tag bytes> <data bytes>. */
EXPORT int WmCpyDta_SendMessage_sTagData(int hReceiver, int hSender, const char *tag, const char *data)
{
    static unsigned seed;
    char path[256], tmp[256];
    int id = 0, fd = -1;
    if (!tag) tag = "";
    if (!data) data = "";
    if (mkdir(SPOOL, 01777) == 0) chmod(SPOOL, 01777);
    if (!seed) seed = (unsigned)time(NULL) ^ ((unsigned)getpid() << 16);
    for (int tries = 0; fd < 0 && tries < 100; tries++) {   /* O_EXCL reserves the id across processes */
        id = 1 + (int)(rand_r(&seed) % 0x7ffffffe);
        spool_path(path, sizeof path, id, "");
        fd = open(path, O_WRONLY | O_CREAT | O_EXCL, 0666);
    }
    if (fd < 0) return 0;
    close(fd);
    spool_path(tmp, sizeof tmp, id, ".tmp");
    FILE *f = fopen(tmp, "wb");
    int ok = f != NULL;
    if (f) {
        ok = fprintf(f, "%zu\n", strlen(tag)) > 0 && fputs(tag, f) >= 0 && fputs(data, f) >= 0;
        ok = (fclose(f) == 0) && ok;
    }
    ok = ok && rename(tmp, path) == 0;           /* a reader never sees half a file */
    Display *d = ok ? open_display() : NULL;
    ok = d && post_message(d, (Window)(unsigned)hReceiver, WM_COPYDATA, hSender, id);
    if (d) XCloseDisplay(d);
    if (!ok) { unlink(tmp); unlink(path); }
    return ok;
}

static void copy_out(char *dst, int cap, const char *src, size_t len)
{
    if (!dst || cap <= 0) return;
    if (len > (size_t)cap - 1) len = (size_t)cap - 1;
    memcpy(dst, src, len);
    dst[len] = 0;
}

EXPORT int WmCpyDta_GetMessage_sTagData(int hReceiver, int hSender, int lParam, char *tag, char *data)
{
    char path[256];
    size_t taglen = 0;
    (void)hReceiver; (void)hSender;
    spool_path(path, sizeof path, lParam, "");
    FILE *f = fopen(path, "rb");
    if (!f) return 0;
    char *buf = NULL;
    long size = 0;
    int ok = fscanf(f, "%zu", &taglen) == 1 && fgetc(f) == '\n';
    if (ok) {
        long start = ftell(f);
        fseek(f, 0, SEEK_END);
        size = ftell(f) - start;
        fseek(f, start, SEEK_SET);
        buf = malloc(size + 1);
        ok = buf && size >= (long)taglen && fread(buf, 1, size, f) == (size_t)size;
    }
    fclose(f);
    if (ok) {
        copy_out(tag, MAX_TAG, buf, taglen);
        copy_out(data, MAX_DATA, buf + taglen, size - taglen);
        unlink(path);
    }
    free(buf);
    return ok;
}

/* ================================ user32.dll: hot keys ================================ */
typedef struct { intptr_t hwnd; int id, mods, vk; KeyCode code; unsigned xmods; } HotKey;
#define MAX_HOTKEYS 256
static HotKey hotkeys[MAX_HOTKEYS];
static int n_hotkeys;
static Display *hk_dpy;                 /* the hot key thread's own connection */
static pthread_mutex_t hk_lock = PTHREAD_MUTEX_INITIALIZER;
static const unsigned lock_variants[] = { 0, LockMask, Mod2Mask, LockMask | Mod2Mask };
#define MOD_BITS (ShiftMask | ControlMask | Mod1Mask | Mod4Mask)

static KeySym vk_to_keysym(int vk)
{
    static const struct { int vk; KeySym ks; } table[] = {
        {0x08, XK_BackSpace}, {0x09, XK_Tab}, {0x0D, XK_Return}, {0x13, XK_Pause}, {0x1B, XK_Escape},
        {0x20, XK_space}, {0x21, XK_Prior}, {0x22, XK_Next}, {0x23, XK_End}, {0x24, XK_Home},
        {0x25, XK_Left}, {0x26, XK_Up}, {0x27, XK_Right}, {0x28, XK_Down}, {0x2C, XK_Print},
        {0x2D, XK_Insert}, {0x2E, XK_Delete}, {0x6A, XK_KP_Multiply}, {0x6B, XK_KP_Add},
        {0x6D, XK_KP_Subtract}, {0x6E, XK_KP_Decimal}, {0x6F, XK_KP_Divide}, {0xBA, XK_semicolon},
        {0xBB, XK_equal}, {0xBC, XK_comma}, {0xBD, XK_minus}, {0xBE, XK_period}, {0xBF, XK_slash},
        {0xC0, XK_grave}, {0xDB, XK_bracketleft}, {0xDC, XK_backslash}, {0xDD, XK_bracketright},
        {0xDE, XK_apostrophe},
    };
    if (vk >= 0x41 && vk <= 0x5A) return XK_a + (vk - 0x41);
    if (vk >= 0x30 && vk <= 0x39) return XK_0 + (vk - 0x30);
    if (vk >= 0x60 && vk <= 0x69) return XK_KP_0 + (vk - 0x60);
    if (vk >= 0x70 && vk <= 0x87) return XK_F1 + (vk - 0x70);
    for (size_t i = 0; i < sizeof table / sizeof table[0]; i++)
        if (table[i].vk == vk) return table[i].ks;
    return NoSymbol;
}

static unsigned mods_to_x(int m)
{
    return (m & 1 ? Mod1Mask : 0) | (m & 2 ? ControlMask : 0) | (m & 4 ? ShiftMask : 0) | (m & 8 ? Mod4Mask : 0);
}

static void grab(HotKey *h, int on)   /* call with hk_lock held, inside trap_begin/trap_end */
{
    Window root = DefaultRootWindow(hk_dpy);
    for (int i = 0; i < 4; i++) {
        if (on) XGrabKey(hk_dpy, h->code, h->xmods | lock_variants[i], root, False, GrabModeAsync, GrabModeAsync);
        else XUngrabKey(hk_dpy, h->code, h->xmods | lock_variants[i], root);
    }
}

static void *hotkey_thread(void *arg)
{
    struct pollfd p = { ConnectionNumber(hk_dpy), POLLIN, 0 };
    (void)arg;
    for (;;) {
        pthread_mutex_lock(&hk_lock);
        while (XPending(hk_dpy)) {
            XEvent ev;
            XNextEvent(hk_dpy, &ev);
            if (ev.type != KeyPress) continue;
            for (int i = 0; i < n_hotkeys; i++) {
                HotKey *h = &hotkeys[i];
                if (h->code == ev.xkey.keycode && h->xmods == (ev.xkey.state & MOD_BITS))
                    post_message(hk_dpy, (Window)h->hwnd, WM_HOTKEY, h->id, ((long)h->vk << 16) | h->mods);
            }
        }
        pthread_mutex_unlock(&hk_lock);
        poll(&p, 1, 200);
    }
    return NULL;
}

static int hotkey_start(void)   /* call with hk_lock held */
{
    pthread_t t;
    if (hk_dpy) return 1;
    if (!(hk_dpy = open_display())) return 0;
    if (pthread_create(&t, NULL, hotkey_thread, NULL) != 0) { XCloseDisplay(hk_dpy); hk_dpy = NULL; return 0; }
    pthread_detach(t);
    return 1;
}

EXPORT int RegisterHotKey(intptr_t hWnd, int id, int fsModifiers, int vk)
{
    int ok = 0;
    pthread_mutex_lock(&hk_lock);
    HotKey h = { hWnd, id, fsModifiers & 0xF, vk, 0, mods_to_x(fsModifiers) };
    KeySym ks = vk_to_keysym(vk);
    if (ks == NoSymbol || n_hotkeys >= MAX_HOTKEYS || !hotkey_start()) goto out;
    if (!(h.code = XKeysymToKeycode(hk_dpy, ks))) goto out;
    for (int i = 0; i < n_hotkeys; i++)          /* taken in this process (same key, or same hwnd+id) */
        if ((hotkeys[i].code == h.code && hotkeys[i].xmods == h.xmods) ||
            (hotkeys[i].hwnd == hWnd && hotkeys[i].id == id)) goto out;
    trap_begin(hk_dpy);
    grab(&h, 1);
    if (trap_end(hk_dpy)) {                      /* BadAccess: another X client holds the key */
        trap_begin(hk_dpy); grab(&h, 0); trap_end(hk_dpy);
        goto out;
    }
    hotkeys[n_hotkeys++] = h;
    ok = 1;
out:
    pthread_mutex_unlock(&hk_lock);
    return ok;
}

EXPORT int UnregisterHotKey(intptr_t hWnd, int id)
{
    int ok = 0;
    pthread_mutex_lock(&hk_lock);
    for (int i = 0; i < n_hotkeys; i++) {
        if (hotkeys[i].hwnd != hWnd || hotkeys[i].id != id) continue;
        trap_begin(hk_dpy); grab(&hotkeys[i], 0); trap_end(hk_dpy);
        hotkeys[i] = hotkeys[--n_hotkeys];
        ok = 1;
        break;
    }
    pthread_mutex_unlock(&hk_lock);
    return ok;
}

/* ================================ user32.dll: windows ================================ */
static Window find_by_name(Display *d, Window w, const char *title)
{
    Window root, parent, *kids = NULL, found = 0;
    unsigned n = 0;
    char *name = NULL;
    if (XFetchName(d, w, &name) && name) {
        int match = strcmp(name, title) == 0;
        XTextProperty command;
        XFree(name);
        /* a toolkit's client-leader window takes the program's name and has WM_COMMAND: no form */
        if (match && XGetTextProperty(d, w, &command, XA_WM_COMMAND)) {
            XFree(command.value);
            match = 0;
        }
        if (match) return w;
    }
    if (!XQueryTree(d, w, &root, &parent, &kids, &n)) return 0;
    for (unsigned i = 0; i < n && !found; i++) found = find_by_name(d, kids[i], title);
    if (kids) XFree(kids);
    return found;
}

EXPORT intptr_t FindWindow(const char *lpClassName, const char *lpWindowName)
{
    (void)lpClassName;
    if (!lpWindowName) return 0;
    Display *d = open_display();
    if (!d) return 0;
    trap_begin(d);                               /* windows may vanish during the walk */
    Window w = find_by_name(d, DefaultRootWindow(d), lpWindowName);
    trap_end(d);
    if (w) w = mono_handle(d, w);
    XCloseDisplay(d);
    return (intptr_t)w;
}

EXPORT intptr_t GetDesktopWindow(void)
{
    Display *d = open_display();
    if (!d) return 0;
    Window root = DefaultRootWindow(d);
    XCloseDisplay(d);
    return (intptr_t)root;
}

EXPORT intptr_t GetForegroundWindow(void)
{
    Window w = 0;
    int revert;
    Display *d = open_display();
    if (!d) return 0;
    XGetInputFocus(d, &w, &revert);
    w = (w == None || w == PointerRoot) ? 0 : mono_handle(d, w);
    XCloseDisplay(d);
    return (intptr_t)w;
}

/* A form calls SetForegroundWindow while it loads, before it is mapped: as on Windows it becomes the
 * foreground window once shown, so a thread waits (up to 2 s) until it is viewable, then raises and focuses it. */
static void *foreground_when_viewable(void *arg)
{
    Window w = (Window)(intptr_t)arg, top = w, root, parent = 0, *kids = NULL;
    unsigned n;
    XWindowAttributes attr;
    Display *d = open_display();
    if (!d) return NULL;
    trap_begin(d);
    for (int i = 0; i < 100 && XGetWindowAttributes(d, w, &attr) && attr.map_state != IsViewable; i++)
        usleep(20000);
    while (XQueryTree(d, top, &root, &parent, &kids, &n) && parent && parent != root) {   /* raise the top level */
        if (kids) XFree(kids);
        kids = NULL;
        top = parent;
    }
    if (kids) XFree(kids);
    XRaiseWindow(d, top);
    XSetInputFocus(d, w, RevertToParent, CurrentTime);
    trap_end(d);
    XCloseDisplay(d);
    return NULL;
}

EXPORT int SetForegroundWindow(intptr_t hWnd)
{
    pthread_t t;
    if (!hWnd || pthread_create(&t, NULL, foreground_when_viewable, (void *)hWnd)) return 0;
    pthread_detach(t);
    return 1;
}

EXPORT unsigned GetWindowThreadProcessId(intptr_t hWnd, unsigned *lpdwProcessId)
{
    (void)hWnd;
    if (lpdwProcessId) *lpdwProcessId = (unsigned)getpid();
    return 1;
}

EXPORT int AttachThreadInput(unsigned idAttach, unsigned idAttachTo, int fAttach)
{
    (void)idAttach; (void)idAttachTo; (void)fAttach;
    return 1;
}

/* ================================ user32.dll: colours, desktop ================================ */
#define N_COLORS 31
static int sys_colors[N_COLORS] = {   /* Windows defaults, COLORREF 0x00BBGGRR */
    0xC8D0D4, 0xA56E3A, 0x6A240A, 0x808080, 0xC8D0D4, 0xFFFFFF, 0x000000, 0x000000, 0x000000, 0xFFFFFF,
    0xC8D0D4, 0xC8D0D4, 0x808080, 0x6A240A, 0xFFFFFF, 0xC8D0D4, 0x808080, 0x808080, 0x000000, 0xC8D0D4,
    0xFFFFFF, 0x404040, 0xC8D0D4, 0x000000, 0xE1FFFF, 0xB5B5B5, 0x800000, 0xF0CAA6, 0xC0C0C0, 0xFF3399,
    0xF0F0F0 };
static pthread_mutex_t colors_lock = PTHREAD_MUTEX_INITIALIZER;

/* The table is kept on the root window (property _WIN32_SYSCOLORS) so that, as on Windows, every process of
 * the display sees the same colours; COLOR_DESKTOP (1) also paints the root window. */
static void load_colors(Display *d, Atom prop)
{
    Atom type; int format; unsigned long n = 0, left; unsigned char *data = NULL;
    if (XGetWindowProperty(d, DefaultRootWindow(d), prop, 0, N_COLORS, False, XA_CARDINAL, &type, &format,
                           &n, &left, &data) == Success && data && format == 32)
        for (unsigned long i = 0; i < n && i < N_COLORS; i++) sys_colors[i] = (int)((long *)data)[i];
    if (data) XFree(data);
}

static void mask_bits(unsigned long mask, int *shift, int *bits)   /* where a TrueColor mask lies */
{
    *shift = *bits = 0;
    while (!((mask >> *shift) & 1)) (*shift)++;
    while ((mask >> (*shift + *bits)) & 1) (*bits)++;
}

static int channel(unsigned long pixel, unsigned long mask)   /* one colour of a TrueColor pixel, as 8 bits */
{
    int shift, bits;
    mask_bits(mask, &shift, &bits);
    unsigned long v = (pixel & mask) >> shift;
    return (int)(bits >= 8 ? v >> (bits - 8) : v * 255 / ((1UL << bits) - 1));
}

static unsigned long rgb_pixel(Display *d, int colorref)
{
    int r = colorref & 0xFF, g = (colorref >> 8) & 0xFF, b = (colorref >> 16) & 0xFF;
    Visual *v = DefaultVisual(d, DefaultScreen(d));
    if (v->class == TrueColor) {
        unsigned long m[3] = { v->red_mask, v->green_mask, v->blue_mask }, c[3] = { r, g, b }, pixel = 0;
        for (int i = 0; i < 3; i++) {      /* scale 8 bits into each mask */
            int shift, bits;
            mask_bits(m[i], &shift, &bits);
            pixel |= ((bits >= 8 ? c[i] << (bits - 8) : c[i] >> (8 - bits)) << shift) & m[i];
        }
        return pixel;
    }
    XColor xc = { 0, (unsigned short)(r * 257), (unsigned short)(g * 257), (unsigned short)(b * 257), DoRed | DoGreen | DoBlue, 0 };
    return XAllocColor(d, DefaultColormap(d, DefaultScreen(d)), &xc) ? xc.pixel : BlackPixel(d, DefaultScreen(d));
}

static FILE *fopen_mapped(const char *symbol, const char *path, const char *mode);

/* The registry value HKCU\Control Panel\Desktop\name as a number, from the file Mono keeps it in; -1 without it. */
static int desktop_setting(const char *name)
{
    char path[1024], text[16384], key[128], *at;
    const char *home = getenv("HOME");
    snprintf(path, sizeof path, "%s/.mono/registry/CurrentUser/control panel/desktop/values.xml", home ? home : "");
    FILE *f = fopen_mapped("fopen", path, "r");
    if (!f) return -1;
    size_t n = fread(text, 1, sizeof text - 1, f);
    fclose(f);
    text[n] = 0;
    snprintf(key, sizeof key, "name=\"%s\"", name);
    if (!(at = strstr(text, key)) || !(at = strchr(at, '>')) || at[-1] == '/') return -1;
    return atoi(at + 1);
}

/* An uncompressed BMP of 24 or 32 bits a pixel, as the program writes it, scaled to width x height (0: its own
 * size) by nearest pixel; NULL if the file is no such BMP. */
static XImage *load_bmp(Display *d, const char *path, int width, int height)
{
    FILE *f = fopen_mapped("fopen", path, "rb");
    if (!f) return NULL;
    unsigned char head[54], *pixels = NULL;
    XImage *img = NULL;
    if (fread(head, 1, sizeof head, f) != sizeof head || head[0] != 'B' || head[1] != 'M') goto out;
    #define LE32(p) ((int32_t)((p)[0] | (p)[1] << 8 | (p)[2] << 16 | (uint32_t)(p)[3] << 24))
    int offset = LE32(head + 10), w = LE32(head + 18), h = LE32(head + 22), bpp = head[28] | head[29] << 8;
    int compression = LE32(head + 30), rows = h < 0 ? -h : h;
    size_t stride = ((size_t)w * bpp + 31) / 32 * 4;
    if (w <= 0 || rows == 0 || (bpp != 24 && bpp != 32) || (compression != 0 && compression != 3)) goto out;
    if (!(pixels = malloc(stride * rows)) || fseek(f, offset, SEEK_SET) || fread(pixels, stride, rows, f) != (size_t)rows) goto out;
    if (!width) { width = w; height = rows; }
    int s = DefaultScreen(d);
    char *data = malloc((size_t)width * height * 4);
    img = data ? XCreateImage(d, DefaultVisual(d, s), DefaultDepth(d, s), ZPixmap, 0, data, width, height, 32, 0) : NULL;
    if (!img) { free(data); goto out; }
    for (int y = 0; y < height; y++) {
        int sy = (int)((long)y * rows / height);
        unsigned char *row = pixels + stride * (h > 0 ? rows - 1 - sy : sy);   /* a positive height: bottom row first */
        for (int x = 0; x < width; x++) {
            unsigned char *p = row + (size_t)((long)x * w / width) * (bpp / 8);   /* blue, green, red */
            XPutPixel(img, x, y, rgb_pixel(d, p[0] << 16 | p[1] << 8 | p[2]));
        }
    }
out:
    free(pixels);
    fclose(f);
    return img;
}

/* Paints the root window as the Windows desktop looks: the desktop colour, with the wallpaper (if any) over it,
 * stretched (WallpaperStyle 2), tiled (TileWallpaper 1) or centred. Returns 0 if the wallpaper can't be read.
 * Call with colors_lock held and sys_colors loaded. */
static int paint_desktop(Display *d)
{
    int s = DefaultScreen(d), sw = DisplayWidth(d, s), sh = DisplayHeight(d, s), style = desktop_setting("WallpaperStyle");
    Window root = RootWindow(d, s);
    Atom type; int format; unsigned long n = 0, left; unsigned char *path = NULL;
    XGetWindowProperty(d, root, XInternAtom(d, "_WIN32_WALLPAPER", False), 0, 1024, False, XA_STRING, &type, &format,
                       &n, &left, &path);
    XImage *img = path && *path ? load_bmp(d, (char *)path, style == 2 ? sw : 0, style == 2 ? sh : 0) : NULL;
    int ok = !(path && *path) || img;
    if (path) XFree(path);
    if (!img) {
        XSetWindowBackground(d, root, rgb_pixel(d, sys_colors[1]));
        XClearWindow(d, root);
        return ok;
    }
    Pixmap pm = XCreatePixmap(d, root, sw, sh, DefaultDepth(d, s));
    GC gc = XCreateGC(d, pm, 0, NULL);
    XSetForeground(d, gc, rgb_pixel(d, sys_colors[1]));
    XFillRectangle(d, pm, gc, 0, 0, sw, sh);
    if (style != 2 && desktop_setting("TileWallpaper") == 1)
        for (int y = 0; y < sh; y += img->height)
            for (int x = 0; x < sw; x += img->width)
                XPutImage(d, pm, gc, img, 0, 0, x, y, img->width, img->height);
    else
        XPutImage(d, pm, gc, img, 0, 0, (sw - img->width) / 2, (sh - img->height) / 2, img->width, img->height);
    XSetWindowBackgroundPixmap(d, root, pm);   /* the root keeps the picture after the pixmap is freed */
    XClearWindow(d, root);
    XFreeGC(d, gc);
    XFreePixmap(d, pm);
    XDestroyImage(img);
    return 1;
}

EXPORT int SetSysColors(int cElements, const int *lpaElements, const int *lpaRgbValues)
{
    if (cElements < 0 || (cElements > 0 && (!lpaElements || !lpaRgbValues))) return 0;
    Display *d = open_display();
    if (!d) return 0;
    Window root = DefaultRootWindow(d);
    Atom prop = XInternAtom(d, "_WIN32_SYSCOLORS", False);
    long values[N_COLORS];
    pthread_mutex_lock(&colors_lock);
    XGrabServer(d);                              /* read-modify-write of the shared table */
    load_colors(d, prop);
    int desktop = 0;
    for (int i = 0; i < cElements; i++) {
        int e = lpaElements[i];
        if (e < 0 || e >= N_COLORS) continue;
        sys_colors[e] = lpaRgbValues[i] & 0xFFFFFF;
        desktop |= e == 1;
    }
    for (int i = 0; i < N_COLORS; i++) values[i] = sys_colors[i];
    XChangeProperty(d, root, prop, XA_CARDINAL, 32, PropModeReplace, (unsigned char *)values, N_COLORS);
    if (desktop) paint_desktop(d);
    XUngrabServer(d);
    pthread_mutex_unlock(&colors_lock);
    XCloseDisplay(d);                            /* flushes */
    return 1;
}

EXPORT int GetSysColor(int nIndex)
{
    if (nIndex < 0 || nIndex >= N_COLORS) return 0;
    Display *d = open_display();
    pthread_mutex_lock(&colors_lock);
    if (d) { load_colors(d, XInternAtom(d, "_WIN32_SYSCOLORS", False)); XCloseDisplay(d); }
    int c = sys_colors[nIndex];
    pthread_mutex_unlock(&colors_lock);
    return c;
}

/* SPI_SETDESKWALLPAPER: the BMP's path is kept on the root window (property _WIN32_WALLPAPER, "" for none) and the
 * desktop painted again; other actions change nothing. */
EXPORT int SystemParametersInfo(int uAction, int uParam, const char *lpvParam, int fuWinIni)
{
    (void)uParam; (void)fuWinIni;
    if (uAction != SPI_SETDESKWALLPAPER) return 1;
    if (!lpvParam) lpvParam = "";
    Display *d = open_display();
    if (!d) return 0;
    pthread_mutex_lock(&colors_lock);
    XGrabServer(d);
    load_colors(d, XInternAtom(d, "_WIN32_SYSCOLORS", False));
    XChangeProperty(d, DefaultRootWindow(d), XInternAtom(d, "_WIN32_WALLPAPER", False), XA_STRING, 8, PropModeReplace,
                    (const unsigned char *)lpvParam, (int)strlen(lpvParam));
    int ok = paint_desktop(d);
    XUngrabServer(d);
    pthread_mutex_unlock(&colors_lock);
    XCloseDisplay(d);
    return ok;
}

/* ================================ device contexts and layered windows ================================
 * Under Mono, Bitmap.GetHbitmap gives a libgdiplus bitmap: the memory DC only remembers the one selected into it,
 * and its pixels are read with libgdiplus's own functions (already loaded in the process). */
#define DUMMY_DC ((intptr_t)0x1DC)
static intptr_t selected_object;
EXPORT intptr_t GetDC(intptr_t hWnd)                                 { (void)hWnd; return DUMMY_DC; }
EXPORT intptr_t GetDCEx(intptr_t hWnd, intptr_t hrgnClip, int flags) { (void)hWnd; (void)hrgnClip; (void)flags; return DUMMY_DC; }
EXPORT int      ReleaseDC(intptr_t hWnd, intptr_t hDC)               { (void)hWnd; (void)hDC; return 1; }
EXPORT intptr_t CreateCompatibleDC(intptr_t hDC)                     { (void)hDC; return DUMMY_DC + 1; }
EXPORT int      DeleteDC(intptr_t hdc)                               { (void)hdc; return 1; }

EXPORT intptr_t SelectObject(intptr_t hDC, intptr_t hObject)
{
    (void)hDC;
    intptr_t old = selected_object;
    selected_object = hObject;
    return old;
}

EXPORT int DeleteObject(intptr_t hObject)
{
    int (*dispose)(intptr_t) = (int (*)(intptr_t))dlsym(RTLD_DEFAULT, "GdipDisposeImage");
    return hObject && dispose && dispose(hObject) == 0;
}

typedef struct { int x, y; } POINT;
typedef struct { int cx, cy; } SIZE;
typedef struct { unsigned char BlendOp, BlendFlags, SourceConstantAlpha, AlphaFormat; } BLENDFUNCTION;
EXPORT int UpdateLayeredWindow(intptr_t hwnd, intptr_t hdcDst, POINT *pptDst, SIZE *psize, intptr_t hdcSrc,
                               POINT *pptSrc, int crKey, BLENDFUNCTION *pblend, int dwFlags)
{
    (void)hdcDst; (void)hdcSrc; (void)crKey;
    static Display *d;                           /* kept open: the child window lives as long as the form */
    int (*get_pixel)(intptr_t, int, int, uint32_t *) =
        (int (*)(intptr_t, int, int, uint32_t *))dlsym(RTLD_DEFAULT, "GdipBitmapGetPixel");
    if (!d) d = open_display();
    if (!d || !get_pixel || !hwnd || !pptDst || !psize || !selected_object) return 0;
    int s = DefaultScreen(d), sx = pptSrc ? pptSrc->x : 0, sy = pptSrc ? pptSrc->y : 0;
    int constant = (dwFlags & 2) && pblend ? pblend->SourceConstantAlpha : 255;
    int x0 = pptDst->x < 0 ? 0 : pptDst->x, y0 = pptDst->y < 0 ? 0 : pptDst->y;   /* the part on the screen */
    int w = (pptDst->x + psize->cx > DisplayWidth(d, s) ? DisplayWidth(d, s) : pptDst->x + psize->cx) - x0;
    int h = (pptDst->y + psize->cy > DisplayHeight(d, s) ? DisplayHeight(d, s) : pptDst->y + psize->cy) - y0;
    if (w <= 0 || h <= 0) return 1;
    /* No compositor: blend once, over what the screen shows beneath now. */
    XImage *img = XGetImage(d, RootWindow(d, s), x0, y0, w, h, AllPlanes, ZPixmap);
    if (!img) return 0;
    unsigned long masks[3] = { img->red_mask, img->green_mask, img->blue_mask };
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++) {
            uint32_t argb = 0;
            get_pixel(selected_object, x0 - pptDst->x + sx + x, y0 - pptDst->y + sy + y, &argb);
            unsigned long under = XGetPixel(img, x, y);
            int a = (int)(argb >> 24) * constant / 255, rgb[3];
            for (int i = 0; i < 3; i++)
                rgb[i] = ((int)(argb >> (16 - 8 * i) & 0xFF) * a + channel(under, masks[i]) * (255 - a)) / 255;
            XPutPixel(img, x, y, rgb_pixel(d, rgb[0] | rgb[1] << 8 | rgb[2] << 16));
        }
    trap_begin(d);                               /* the form's window may be gone */
    Window child = XCreateSimpleWindow(d, (Window)hwnd, x0 - pptDst->x, y0 - pptDst->y, w, h, 0, 0, 0);
    Pixmap pm = XCreatePixmap(d, child, w, h, DefaultDepth(d, s));
    GC gc = XCreateGC(d, pm, 0, NULL);
    XPutImage(d, pm, gc, img, 0, 0, 0, 0, w, h);
    XSetWindowBackgroundPixmap(d, child, pm);    /* Mono's painting of the form does not cover a child window */
    XMapWindow(d, child);
    XFreeGC(d, gc);
    XFreePixmap(d, pm);
    int error = trap_end(d);
    XDestroyImage(img);
    return !error;
}

/* ================================ Windows paths ================================
 * libgdiplus opens image files itself, past Mono's MONO_IOMAP, so a path built with "\\" would name a file in
 * the wrong folder. With this library in LD_PRELOAD (the start and test scripts), fopen turns "\\" into "/". */
static FILE *fopen_mapped(const char *symbol, const char *path, const char *mode)
{
    FILE *(*real)(const char *, const char *) = (FILE *(*)(const char *, const char *))dlsym(RTLD_NEXT, symbol);
    char *mapped = path && strchr(path, '\\') ? strdup(path) : NULL;
    for (char *c = mapped; c && *c; c++)
        if (*c == '\\') *c = '/';
    FILE *f = real(mapped ? mapped : path, mode);
    free(mapped);
    return f;
}

EXPORT FILE *fopen(const char *path, const char *mode) { return fopen_mapped("fopen", path, mode); }
EXPORT FILE *fopen64(const char *path, const char *mode) { return fopen_mapped("fopen64", path, mode); }

/* ================================ Links ================================
 * On Windows the shell opens a link started with Process.Start (UseShellExecute) in the default browser. Mono
 * 6.8 looks a link up as a program on PATH and fails. In LD_PRELOAD, this library lets that lookup find it and
 * runs xdg-open with the link in place of the program. */
static const char *link_in(const char *path)
{
    const char *s = path ? strstr(path, "://") : NULL;
    if (!s) return NULL;
    while (s > path && s[-1] != '/') s--;   /* Mono puts a folder of PATH in front */
    return s;
}

EXPORT int access(const char *path, int mode)
{
    int (*real)(const char *, int) = (int (*)(const char *, int))dlsym(RTLD_NEXT, "access");
    return link_in(path) ? 0 : real(path, mode);
}

EXPORT int stat(const char *path, struct stat *st)
{
    int (*real)(const char *, struct stat *) = (int (*)(const char *, struct stat *))dlsym(RTLD_NEXT, "stat");
    if (!link_in(path)) return real(path, st);
    memset(st, 0, sizeof *st);
    st->st_mode = S_IFREG | 0755;
    return 0;
}

EXPORT int execve(const char *path, char *const argv[], char *const envp[])
{
    int (*real)(const char *, char *const[], char *const[]) =
        (int (*)(const char *, char *const[], char *const[]))dlsym(RTLD_NEXT, "execve");
    const char *link = link_in(path);
    if (!link) return real(path, argv, envp);
    char *args[] = {"xdg-open", (char *)link, NULL};
    unsetenv("LD_PRELOAD");                  /* the browser looks links up itself */
    return execvp("xdg-open", args);
}
