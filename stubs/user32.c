/* Stand-in for user32.dll's FindWindow and SendMessage. A window is a FIFO named by its title in
   $TMPDIR, held open by its owner; a message is a line: number, dwData and text in UTF-8. */
#include <fcntl.h>
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>

typedef struct
{
    intptr_t dwData;
    int cbData;
    char *lpData;
} COPYDATASTRUCT;

static char *ToUtf8(char *text, size_t length)
{
    char *utf8 = calloc(2 * length + 1, 1), *out = utf8;
    size_t left = 2 * length;
    iconv_t converter = iconv_open("UTF-8", "UTF-16LE");
    iconv(converter, &text, &length, &out, &left);
    iconv_close(converter);
    return utf8;
}

intptr_t FindWindow(uint16_t *lpClassName, uint16_t *lpWindowName)
{
    char path[4096], *folder = getenv("TMPDIR");
    size_t length = 0;
    while (lpWindowName[length])
        length++;
    char *title = ToUtf8((char *)lpWindowName, 2 * length);
    snprintf(path, sizeof path, "%s/%s", folder ? folder : "/tmp", title);
    free(title);
    int window = open(path, O_WRONLY | O_NONBLOCK);
    return window < 0 ? 0 : window;
}

intptr_t SendMessage(intptr_t hWnd, int Msg, intptr_t wParam, COPYDATASTRUCT *lParam)
{
    char *text = ToUtf8(lParam->lpData, lParam->cbData);
    dprintf(hWnd, "%d %ld %s\n", Msg, (long)lParam->dwData, text);
    free(text);
    return 0;
}
