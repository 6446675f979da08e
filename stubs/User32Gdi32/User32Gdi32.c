/* Stand-in for the Windows user32.dll and gdi32.dll functions that part 005's GetScreenshot calls
 * (GuiBarCallModuleButtonItem), for Mono on Linux, where they are missing. Mono maps both dlls to this
 * library (ZenbeFen.Frameworks.GenericUI.Presentation.dll.config).
 *
 * There is one stand-in window (the "foreground window") of STANDIN_WIDTH x STANDIN_HEIGHT pixels, all
 * white. Device contexts are small records; a bitmap is a libgdiplus GpBitmap, which is what Mono's
 * Image.FromHbitmap takes as an HBITMAP. BitBlt never reaches libgdiplus's own BitBlt (which crashes
 * on such handles): it paints the copied rectangle white, as the blank window would give it.
 */
#include <stdint.h>
#include <stdlib.h>

#define STANDIN_WINDOW ((intptr_t)0x5704)
#define STANDIN_WIDTH 640
#define STANDIN_HEIGHT 480
#define PIXEL_FORMAT_32BPP_ARGB 0x26200A
#define GDIP_OK 0

typedef struct { int32_t left, top, right, bottom; } RECT;

typedef struct {
    int is_window;   /* a window DC: its pixels are the blank window's */
    void *bitmap;    /* GpBitmap selected into a memory DC, or NULL */
} DC;

/* libgdiplus (already loaded by System.Drawing) */
extern int GdipCreateBitmapFromScan0(int width, int height, int stride, int format, void *scan0, void **bitmap);
extern int GdipDisposeImage(void *image);
extern int GdipGetImageGraphicsContext(void *image, void **graphics);
extern int GdipCreateSolidFill(uint32_t argb, void **brush);
extern int GdipFillRectangleI(void *graphics, void *brush, int x, int y, int width, int height);
extern int GdipDeleteBrush(void *brush);
extern int GdipDeleteGraphics(void *graphics);

/* ---- user32 ---- */

intptr_t GetForegroundWindow(void)
{
    return STANDIN_WINDOW;
}

intptr_t GetWindowRect(intptr_t hwnd, RECT *rect)
{
    if (hwnd != STANDIN_WINDOW || rect == NULL)
        return 0;
    rect->left = 0;
    rect->top = 0;
    rect->right = STANDIN_WIDTH;
    rect->bottom = STANDIN_HEIGHT;
    return 1;
}

intptr_t GetWindowDC(intptr_t hwnd)
{
    DC *dc;
    if (hwnd != STANDIN_WINDOW)
        return 0;
    dc = calloc(1, sizeof(DC));
    if (dc != NULL)
        dc->is_window = 1;
    return (intptr_t)dc;
}

intptr_t ReleaseDC(intptr_t hwnd, DC *dc)
{
    if (dc == NULL || !dc->is_window)
        return 0;
    free(dc);
    return 1;
}

/* ---- gdi32 ---- */

DC *CreateCompatibleDC(DC *dc)
{
    (void)dc;
    return calloc(1, sizeof(DC));
}

int DeleteDC(DC *dc)
{
    if (dc == NULL || dc->is_window)
        return 0;
    free(dc);
    return 1;
}

void *CreateCompatibleBitmap(DC *dc, int width, int height)
{
    void *bitmap = NULL;
    if (dc == NULL || width <= 0 || height <= 0)
        return NULL;
    if (GdipCreateBitmapFromScan0(width, height, 0, PIXEL_FORMAT_32BPP_ARGB, NULL, &bitmap) != GDIP_OK)
        return NULL;
    return bitmap;
}

void *SelectObject(DC *dc, void *object)
{
    void *previous;
    if (dc == NULL || dc->is_window)
        return NULL;
    previous = dc->bitmap;
    dc->bitmap = object;
    return previous;
}

int DeleteObject(void *object)
{
    return object != NULL && GdipDisposeImage(object) == GDIP_OK;
}

int BitBlt(DC *dest, int x, int y, int width, int height, DC *src, int xSrc, int ySrc, int rop)
{
    void *graphics = NULL, *brush = NULL;
    int ok;
    (void)xSrc; (void)ySrc; (void)rop;
    if (dest == NULL || src == NULL || dest->bitmap == NULL || !src->is_window)
        return 0;
    if (GdipGetImageGraphicsContext(dest->bitmap, &graphics) != GDIP_OK)
        return 0;
    ok = GdipCreateSolidFill(0xFFFFFFFFu, &brush) == GDIP_OK
        && GdipFillRectangleI(graphics, brush, x, y, width, height) == GDIP_OK;
    if (brush != NULL)
        GdipDeleteBrush(brush);
    GdipDeleteGraphics(graphics);
    return ok;
}
