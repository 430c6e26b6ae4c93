/* Stand-in for the Windows user32 library: the desktop's one game window, plain C.
 * The host creates it with CreateGameWindow(caption). FindWindow finds it by its caption,
 * SetWindowTextW changes the caption of that window's handle (any other handle, zero among them,
 * changes nothing), and GetWindowTextW lets a test read the caption. .NET on Linux passes the
 * C# strings as UTF-8, so every string here is a char*.
 * Build: gcc -shared -fPIC -o libuser32.dll.so stubs/user32.c */
#include <stdlib.h>
#include <string.h>

#define GAME_WINDOW ((void*)0x10010)

static char* s_caption; /* NULL while there is no window */

static void set_caption(const char* text)
{
    char* copy = strdup(text ? text : "");
    if (copy) {
        free(s_caption);
        s_caption = copy;
    }
}

void CreateGameWindow(const char* caption)
{
    set_caption(caption);
}

void* FindWindow(const char* cls, const char* name)
{
    (void)cls;
    if (s_caption && name && strcmp(s_caption, name) == 0)
        return GAME_WINDOW;
    return 0;
}

int SetWindowTextW(void* hwnd, const char* text)
{
    if (!s_caption || hwnd != GAME_WINDOW)
        return 0;
    set_caption(text);
    return 1;
}

int GetWindowTextW(void* hwnd, char* buf, int n)
{
    int len = 0;
    if (!buf || n <= 0)
        return 0;
    if (s_caption && hwnd == GAME_WINDOW) {
        len = (int)strlen(s_caption);
        if (len > n - 1) {
            len = n - 1;
            while (len > 0 && ((unsigned char)s_caption[len] & 0xC0) == 0x80)
                len--; /* do not cut a UTF-8 character in two */
        }
        memcpy(buf, s_caption, len);
    }
    buf[len] = '\0';
    return len;
}
