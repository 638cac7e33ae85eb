/* Stand-in for Windows' dwmapi.dll under Mono on Linux (loaded as libdwmapi.so). There is no
   desktop compositor to draw thumbnails: handles are handed out, and the last properties of
   each thumbnail are kept and printed on standard error. Nothing is drawn. */
#include <stdint.h>
#include <stdio.h>

#define E_INVALIDARG ((int32_t)0x80070057)
#define MAX_THUMBS 64

typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct {
    int32_t flags;
    RECT dest, source;
    uint8_t opacity;
    int32_t visible, clientOnly;
} PROPS;

static struct { intptr_t id; PROPS props; } thumbs[MAX_THUMBS];
static intptr_t nextId = 1, lastId;
static int updates;

static int slot(intptr_t id)
{
    for (int i = 0; i < MAX_THUMBS; i++)
        if (id && thumbs[i].id == id) return i;
    return -1;
}

int32_t DwmRegisterThumbnail(void *dest, void *src, intptr_t *thumb)
{
    int i;
    (void)dest; (void)src;
    for (i = 0; i < MAX_THUMBS && thumbs[i].id; i++) ;
    if (i == MAX_THUMBS) return E_INVALIDARG;
    thumbs[i].id = *thumb = nextId++;
    return 0;
}

int32_t DwmUnregisterThumbnail(intptr_t thumb)
{
    int i = slot(thumb);
    if (i < 0) return E_INVALIDARG;
    thumbs[i].id = 0;
    return 0;
}

int32_t DwmUpdateThumbnailProperties(intptr_t thumb, const PROPS *p)
{
    int i = slot(thumb);
    if (i < 0) return E_INVALIDARG;
    thumbs[i].props = *p;
    lastId = thumb;
    updates++;
    fprintf(stderr, "dwm thumbnail %ld: source (%d,%d)-(%d,%d) destination (%d,%d)-(%d,%d) visible %d\n",
            (long)thumb, p->source.left, p->source.top, p->source.right, p->source.bottom,
            p->dest.left, p->dest.top, p->dest.right, p->dest.bottom, p->visible);
    return 0;
}

/* Not in dwmapi.dll; for tests only. Gives the thumbnail last updated and its source rectangle,
   destination rectangle and visible flag, and returns how many updates were made in all. */
int DwmStubLastProperties(intptr_t *thumb, int32_t values[9])
{
    int i = slot(lastId);
    *thumb = lastId;
    if (i >= 0) {
        const PROPS *p = &thumbs[i].props;
        int32_t v[9] = { p->source.left, p->source.top, p->source.right, p->source.bottom,
                         p->dest.left, p->dest.top, p->dest.right, p->dest.bottom, p->visible };
        for (int k = 0; k < 9; k++) values[k] = v[k];
    }
    return updates;
}
