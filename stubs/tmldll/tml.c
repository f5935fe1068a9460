/* Stand-in for the native map engine tmldll.dll: handle registry, strings, the map and its view. */
#define _GNU_SOURCE
#include <stdlib.h>
#include <string.h>
#include <pthread.h>
#include <iconv.h>
#include <errno.h>
#include "tml.h"

#define MAGIC 0x544D4C31u
#define M_PER_PIXEL (0.0254 / 96.0)

static pthread_mutex_t mtx = PTHREAD_RECURSIVE_MUTEX_INITIALIZER_NP;
int tml_lock(void) { pthread_mutex_lock(&mtx); return 0; }
void tml_unlock(int *unused) { (void)unused; pthread_mutex_unlock(&mtx); }

/* ---- registry of live handles (open addressing, pointer keys) ---- */
#define TOMB ((void *)1)
static void **tab;
static size_t cap, used;

static size_t slot(void *p) { return (size_t)(((uintptr_t)p >> 4) * 0x9E3779B97F4A7C15ull) & (cap - 1); }

static void reg_add(void *p)
{
    if ((used + 1) * 2 > cap) {
        void **old = tab; size_t oc = cap;
        cap = cap ? cap * 2 : 1024; tab = calloc(cap, sizeof *tab); used = 0;
        for (size_t i = 0; i < oc; i++) if (old[i] && old[i] != TOMB) reg_add(old[i]);
        free(old);
    }
    size_t i = slot(p);
    while (tab[i] && tab[i] != TOMB) i = (i + 1) & (cap - 1);
    if (!tab[i]) used++;
    tab[i] = p;
}

static void **reg_find(void *p)
{
    if (!cap) return NULL;
    for (size_t i = slot(p); tab[i]; i = (i + 1) & (cap - 1))
        if (tab[i] == p) return &tab[i];
    return NULL;
}

void *obj_new(size_t size, int kind)
{
    TObj *o = calloc(1, size);
    o->magic = MAGIC; o->kind = kind;
    reg_add(o);
    return o;
}

void obj_free(void *p)
{
    void **s = reg_find(p);
    if (s) *s = TOMB;
    free(p);
}

/* The object if p is a live handle of that kind, else NULL. */
void *live(void *p, int kind)
{
    if (!p || !reg_find(p)) return NULL;
    return ((TObj *)p)->kind == kind ? p : NULL;
}

/* ---- UTF-16 strings ---- */
static size_t u16len(const u16 *s) { size_t n = 0; while (s && s[n]) n++; return n; }

u16 *u16dup(const u16 *s)
{
    size_t n = u16len(s);
    u16 *d = malloc((n + 1) * 2);
    if (n) memcpy(d, s, n * 2);
    d[n] = 0;
    return d;
}

/* Copies into a caller buffer of len units: at most len-1 units and a NUL. */
void u16out(const u16 *s, u16 *buf, int len)
{
    size_t n = u16len(s);
    if (len <= 0) return;
    if (n > (size_t)len - 1) n = len - 1;
    if (n) memcpy(buf, s, n * 2);
    buf[n] = 0;
}

/* iconv of a whole string; the result is NUL-terminated (two zero bytes) and malloc'ed. */
static char *conv(const char *to, const char *from, const char *in, size_t inlen)
{
    iconv_t cd = iconv_open(to, from);
    size_t left = inlen * 4, step = strncmp(from, "UTF-16", 6) ? 1 : 2;
    char *out = calloc(1, left + 4), *op = out, *ip = (char *)in;
    while (inlen >= step && iconv(cd, &ip, &inlen, &op, &left) == (size_t)-1 && errno == EILSEQ) {
        ip += step; inlen -= step;
    }
    iconv_close(cd);
    return out;
}

char *to_cp1250(const u16 *s) { return conv("CP1250//TRANSLIT", "UTF-16LE", (const char *)s, u16len(s) * 2); }
char *to_utf8(const u16 *s) { return conv("UTF-8", "UTF-16LE", (const char *)s, u16len(s) * 2); }
u16 *from_cp1250(const char *s) { return (u16 *)conv("UTF-16LE", "CP1250", s, s ? strlen(s) : 0); }
u16 *from_utf8(const char *s) { return (u16 *)conv("UTF-16LE", "UTF-8", s, s ? strlen(s) : 0); }

/* ---- version, dispose ---- */
EXPORT int TMLGetVersionInfo(int *versionId, int *dllReleaseId)
{
    *versionId = 100;
    *dllReleaseId = 200801030;
    return 0;
}

static void map_free(TMap *m)
{
    for (int i = 0; i < m->n; i++) layer_free(m->layers[i]);
    free(m->layers);
    obj_free(m);
}

EXPORT void TMLObjectDispose(void *p)
{
    LOCK;
    TGeom *g;
    if (live(p, K_MAP)) map_free(p);
    else if ((g = live(p, K_GEOM)) && g->clone) geom_free(g);
}

/* ---- map ---- */
EXPORT void *TMLMapInitialize(int width, int height)
{
    LOCK;
    TMap *m = obj_new(sizeof(TMap), K_MAP);
    m->w = width; m->h = height; m->units = 1; m->selColor = 0x00FFFF; m->active = -1;
    return m;
}

#define MAP(h) TMap *m = live(h, K_MAP); if (!m) return 1
static double win(int v) { return v > 0 ? v : 1; }

static void extent(TMap *m, double *x0, double *y0, double *x1, double *y1)
{
    *x0 = m->cx - win(m->w) * m->upp / 2; *x1 = m->cx + win(m->w) * m->upp / 2;
    *y0 = m->cy - win(m->h) * m->upp / 2; *y1 = m->cy + win(m->h) * m->upp / 2;
}

static void set_extent(TMap *m, double x0, double y0, double x1, double y1)
{
    double a, b, c, d;
    extent(m, &a, &b, &c, &d);
    if (a == x0 && b == y0 && c == x1 && d == y1) return;
    double rw = x1 > x0 ? x1 - x0 : x0 - x1, rh = y1 > y0 ? y1 - y0 : y0 - y1;
    m->cx = (x0 + x1) / 2; m->cy = (y0 + y1) / 2;
    if (rw > 0 || rh > 0) m->upp = rw / win(m->w) > rh / win(m->h) ? rw / win(m->w) : rh / win(m->h);
}

static void to_real(TMap *m, double sx, double sy, double *x, double *y)
{
    double x0, y0, x1, y1;
    extent(m, &x0, &y0, &x1, &y1);
    *x = x0 + sx * m->upp; *y = y1 - sy * m->upp;
}

EXPORT int TMLMapAttachWindow(void *h, void *hWnd) { LOCK; MAP(h); m->hwnd = hWnd; return 0; }
EXPORT int TMLMapSetDirty(void *h) { LOCK; MAP(h); return 0; }
EXPORT int TMLMapSetScaleBarDrawMode(void *h, int mode) { LOCK; MAP(h); m->scaleBar = mode; return 0; }
EXPORT int TMLMapSetMapUnits(void *h, int units) { LOCK; MAP(h); m->units = units; return 0; }
EXPORT int TMLMapSetWindowSize(void *h, int w, int hh) { LOCK; MAP(h); m->w = w; m->h = hh; return 0; }
EXPORT int TMLMapGetWindowSize(void *h, double *w, double *hh) { LOCK; MAP(h); *w = m->w; *hh = m->h; return 0; }
EXPORT int TMLMapGetMapUnitPerPixel(void *h, double *upp) { LOCK; MAP(h); *upp = m->upp; return 0; }

EXPORT int TMLMapGetScale(void *h, double *scale)
{
    LOCK; MAP(h);
    *scale = m->upp * (m->units == 0 ? 111319.49 : 1.0) / M_PER_PIXEL;
    return 0;
}

EXPORT int TMLMapGetExtent(void *h, double *x0, double *y0, double *x1, double *y1)
{
    LOCK; MAP(h);
    extent(m, x0, y0, x1, y1);
    return 0;
}

EXPORT int TMLMapSetExtent(void *h, double x0, double y0, double x1, double y1)
{
    LOCK; MAP(h);
    set_extent(m, x0, y0, x1, y1);
    return 0;
}

EXPORT int TMLMapGetFullExtent(void *h, double *x0, double *y0, double *x1, double *y1)
{
    LOCK; MAP(h);
    int any = 0;
    *x0 = *y0 = *x1 = *y1 = 0;
    for (int i = 0; i < m->n; i++) {
        double a, b, c, d;
        if (!layer_extent(m->layers[i], &a, &b, &c, &d)) continue;
        if (!any || a < *x0) *x0 = a;
        if (!any || b < *y0) *y0 = b;
        if (!any || c > *x1) *x1 = c;
        if (!any || d > *y1) *y1 = d;
        any = 1;
    }
    return 0;
}

EXPORT int TMLMapScreen2RealCoords(void *h, int sx, int sy, double *x, double *y)
{
    LOCK; MAP(h);
    to_real(m, sx, sy, x, y);
    return 0;
}

EXPORT int TMLMapScreen2RealSize(void *h, int w, int hh, double *rw, double *rh)
{
    LOCK; MAP(h);
    *rw = w * m->upp; *rh = hh * m->upp;
    return 0;
}

EXPORT int TMLMapReal2ScreenCoords(void *h, double x, double y, double *sx, double *sy)
{
    LOCK; MAP(h);
    double x0, y0, x1, y1;
    extent(m, &x0, &y0, &x1, &y1);
    *sx = m->upp ? (x - x0) / m->upp : 0; *sy = m->upp ? (y1 - y) / m->upp : 0;
    return 0;
}

EXPORT int TMLMapCenterView(void *h, int x, int y) { LOCK; MAP(h); to_real(m, x, y, &m->cx, &m->cy); return 0; }
EXPORT int TMLMapPanView(void *h, int x, int y) { LOCK; MAP(h); m->cx += x * m->upp; m->cy += y * m->upp; return 0; }
EXPORT int TMLMapZoomIn2xView(void *h, int x, int y) { LOCK; MAP(h); to_real(m, x, y, &m->cx, &m->cy); m->upp /= 2; return 0; }
EXPORT int TMLMapZoomOut2xView(void *h, int x, int y) { LOCK; MAP(h); to_real(m, x, y, &m->cx, &m->cy); m->upp *= 2; return 0; }

EXPORT int TMLMapZoomInView(void *h, int x1, int y1, int x2, int y2)
{
    LOCK; MAP(h);
    double a, b, c, d;
    to_real(m, x1, y1, &a, &b); to_real(m, x2, y2, &c, &d);
    set_extent(m, a < c ? a : c, b < d ? b : d, a < c ? c : a, b < d ? d : b);
    return 0;
}

/* ---- layer list (layerType 0 vector; no image layers are ever added) ---- */
EXPORT int TMLMapGetLayersCount(void *h, int layerType, int *count) { LOCK; MAP(h); *count = layerType == 0 ? m->n : 0; return 0; }

EXPORT void *TMLMapGetLayer(void *h, int index, int layerType)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    return m && layerType == 0 && index >= 0 && index < m->n ? m->layers[index] : NULL;
}

EXPORT int TMLMapGetActiveLayerIndex(void *h, int *index) { LOCK; MAP(h); *index = m->active; return 0; }

EXPORT int TMLMapSetActiveLayerIndex(void *h, int index)
{
    LOCK; MAP(h);
    if (index < -1 || index >= m->n) return 1;
    m->active = index;
    return 0;
}

EXPORT int TMLMapMoveLayer(void *h, int from, int to, int layerType)
{
    LOCK; MAP(h);
    if (layerType != 0 || from < 0 || from >= m->n || to < 0 || to >= m->n) return 1;
    TLayer *l = m->layers[from], *act = m->active >= 0 ? m->layers[m->active] : NULL;
    if (from < to) memmove(m->layers + from, m->layers + from + 1, (to - from) * sizeof *m->layers);
    else memmove(m->layers + to + 1, m->layers + to, (from - to) * sizeof *m->layers);
    m->layers[to] = l;
    for (int i = 0; i < m->n; i++) if (m->layers[i] == act) m->active = i;
    return 0;
}

EXPORT int TMLMapRemoveLayer(void *h, int index, int layerType)
{
    LOCK; MAP(h);
    if (layerType != 0 || index < 0 || index >= m->n) return 1;
    layer_free(m->layers[index]);
    memmove(m->layers + index, m->layers + index + 1, (m->n - index - 1) * sizeof *m->layers);
    m->n--;
    if (m->active == index) m->active = -1;
    else if (m->active > index) m->active--;
    return 0;
}
