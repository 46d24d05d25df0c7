/* Stands in for the Windows gdi32 and kernel32 calls of CDib (CreateCompatibleDC, CreateDIBSection,
   SelectObject, DeleteObject, DeleteDC, StretchDIBits, RtlMoveMemory), with X11. A DC is either a
   window DC (WindowDC, made by the Tao.Platform.Windows stand-in's User.GetDC) or a memory DC with a
   DIB selected; DCInfo tells the GL stand-in which. CDib keeps the DIB's address in an int, so DIB
   memory lies below 2^31. */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <sys/mman.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>

typedef struct { int biSize, biWidth, biHeight; short biPlanes, biBitCount; } BITMAPINFO;
typedef struct { int w, h; size_t size; unsigned char *bits; } DIB;
typedef struct { Display *dpy; Window win; DIB *dib; } DC;

DC *WindowDC(Display *dpy, Window win)
{
	DC *dc = calloc(1, sizeof(DC));
	dc->dpy = dpy;
	dc->win = win;
	return dc;
}

Window DCInfo(DC *dc, int *w, int *h, void **bits)
{
	DIB none = {0}, *b = dc->dib ? dc->dib : &none;
	*w = b->w; *h = b->h; *bits = b->bits;
	return dc->win;
}

DC *CreateCompatibleDC(DC *dc) { return calloc(1, sizeof(DC)); }

int DeleteDC(DC *dc) { free(dc); return 1; }

DIB *SelectObject(DC *dc, DIB *obj)
{
	DIB *old = dc->dib;
	dc->dib = obj;
	return old;
}

/* 24-bit bottom-up DIB, rows padded to 4 bytes; *bits gets its address. */
DIB *CreateDIBSection(DC *dc, BITMAPINFO *bi, int usage, int *bits, int section, int offset)
{
	size_t size = (size_t)((bi->biWidth * 3 + 3) & ~3) * abs(bi->biHeight);
	for (uintptr_t a = 0x10000000; a + size < 0x80000000; a += 0x1000000) {
		void *p = mmap((void *)a, size, PROT_READ | PROT_WRITE, MAP_PRIVATE | MAP_ANONYMOUS, -1, 0);
		if (p == MAP_FAILED) return NULL;
		if ((uintptr_t)p + size <= 0x80000000) {
			DIB *b = malloc(sizeof(DIB));
			b->w = bi->biWidth; b->h = abs(bi->biHeight); b->size = size; b->bits = p;
			*bits = (int)(uintptr_t)p;
			return b;
		}
		munmap(p, size);
	}
	return NULL;
}

int DeleteObject(DIB *b)
{
	munmap(b->bits, b->size);
	free(b);
	return 1;
}

static unsigned long Channel(unsigned c, unsigned long mask)
{
	int shift = __builtin_ctzl(mask);
	return ((c * (mask >> shift)) / 255) << shift;
}

/* Draws the DIB bits, stretched, into a window DC's X window; other DCs draw nothing. */
int StretchDIBits(DC *dc, int x, int y, int dx, int dy, int sx, int sy, int sw, int sh, int bits, BITMAPINFO *bi, int usage, int rop)
{
	if (!dc->win || dx <= 0 || dy <= 0) return 0;
	XWindowAttributes wa;
	XGetWindowAttributes(dc->dpy, dc->win, &wa);
	XImage *img = XCreateImage(dc->dpy, wa.visual, wa.depth, ZPixmap, 0, NULL, dx, dy, 32, 0);
	img->data = malloc((size_t)img->bytes_per_line * dy);
	unsigned char *src = (unsigned char *)(uintptr_t)(unsigned)bits;
	int stride = (bi->biWidth * 3 + 3) & ~3;
	for (int j = 0; j < dy; j++) {
		/* A bottom-up DIB's source rectangle counts from its lower-left corner. */
		unsigned char *row = src + (size_t)stride * (bi->biHeight > 0 ? sy + sh - 1 - j * sh / dy : sy + j * sh / dy);
		for (int i = 0; i < dx; i++) {
			unsigned char *p = row + 3 * (sx + i * sw / dx);
			XPutPixel(img, i, j, Channel(p[2], wa.visual->red_mask) | Channel(p[1], wa.visual->green_mask) | Channel(p[0], wa.visual->blue_mask));
		}
	}
	GC gc = XCreateGC(dc->dpy, dc->win, 0, NULL);
	XPutImage(dc->dpy, dc->win, gc, img, 0, 0, x, y, dx, dy);
	XFreeGC(dc->dpy, gc);
	XDestroyImage(img);
	XFlush(dc->dpy);
	return dy;
}

void RtlMoveMemory(void *dest, int src, int n) { memmove(dest, (void *)(uintptr_t)(unsigned)src, n); }
