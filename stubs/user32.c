/* Stand-in for Windows' user32.dll, which Mono lacks: only SendMessageA, for TextBaseCtrl's
   DualFont. It keeps for each window the options set with EM_SETLANGOPTIONS and returns them
   for EM_GETLANGOPTIONS; a window that was never set has none. Built to stubs/libuser32.so,
   which Mono finds for "user32.dll" through LD_LIBRARY_PATH. */
#define EM_SETLANGOPTIONS (0x400 + 120)
#define EM_GETLANGOPTIONS (0x400 + 121)
#define MAX_WINDOWS 256

static void *windows[MAX_WINDOWS];
static unsigned int options[MAX_WINDOWS];
static int window_count;

static unsigned int *options_of(void *hwnd)
{
    int i;
    for (i = 0; i < window_count; i++)
        if (windows[i] == hwnd)
            return &options[i];
    if (window_count == MAX_WINDOWS)
        return 0;
    windows[window_count] = hwnd;
    options[window_count] = 0;
    return &options[window_count++];
}

unsigned int SendMessageA(void *hwnd, unsigned int msg, unsigned int wparam, unsigned int lparam)
{
    unsigned int *opts = options_of(hwnd);
    if (opts == 0)
        return 0;
    if (msg == EM_SETLANGOPTIONS)
    {
        *opts = lparam;
        return 1;
    }
    if (msg == EM_GETLANGOPTIONS)
        return *opts;
    return 0;
}
