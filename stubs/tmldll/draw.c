/* Stand-in for the native map engine tmldll.dll: drawing through libgdiplus. Under Mono the hdc that
   Graphics.GetHdc() hands over is libgdiplus's own GpGraphics: released on entry, taken back before return. */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "tml.h"

typedef void GpGraphics, GpPen, GpBrush, GpPath, GpFont, GpFontFamily, GpStringFormat, GpImage;
typedef struct { float x, y; } PF;
typedef struct { float x, y, w, h; } RF;
extern int GdipCreateFromHDC(void *hdc, GpGraphics **g);
extern int GdipDeleteGraphics(GpGraphics *g);
extern int GdipGetDC(GpGraphics *g, void **hdc);
extern int GdipReleaseDC(GpGraphics *g, void *hdc);
extern int GdipSetSmoothingMode(GpGraphics *g, int mode);
extern int GdipCreatePen1(uint32_t argb, float width, int unit, GpPen **pen);
extern int GdipSetPenDashStyle(GpPen *pen, int style);
extern int GdipDeletePen(GpPen *pen);
extern int GdipCreateSolidFill(uint32_t argb, GpBrush **b);
extern int GdipCreateHatchBrush(int style, uint32_t fore, uint32_t back, GpBrush **b);
extern int GdipDeleteBrush(GpBrush *b);
extern int GdipCreatePath(int fillMode, GpPath **p);
extern int GdipAddPathPolygon(GpPath *p, const PF *pts, int n);
extern int GdipDeletePath(GpPath *p);
extern int GdipFillPath(GpGraphics *g, GpBrush *b, GpPath *p);
extern int GdipDrawPath(GpGraphics *g, GpPen *pen, GpPath *p);
extern int GdipDrawLines(GpGraphics *g, GpPen *pen, const PF *pts, int n);
extern int GdipFillPolygon(GpGraphics *g, GpBrush *b, const PF *pts, int n, int fillMode);
extern int GdipDrawPolygon(GpGraphics *g, GpPen *pen, const PF *pts, int n);
extern int GdipFillEllipse(GpGraphics *g, GpBrush *b, float x, float y, float w, float h);
extern int GdipDrawEllipse(GpGraphics *g, GpPen *pen, float x, float y, float w, float h);
extern int GdipFillRectangleI(GpGraphics *g, GpBrush *b, int x, int y, int w, int h);
extern int GdipCreateFontFamilyFromName(const u16 *name, void *coll, GpFontFamily **f);
extern int GdipGetGenericFontFamilySansSerif(GpFontFamily **f);
extern int GdipDeleteFontFamily(GpFontFamily *f);
extern int GdipCreateFont(GpFontFamily *f, float size, int style, int unit, GpFont **font);
extern int GdipDeleteFont(GpFont *font);
extern int GdipCreateStringFormat(int flags, int lang, GpStringFormat **fmt);
extern int GdipSetStringFormatAlign(GpStringFormat *fmt, int align);
extern int GdipSetStringFormatLineAlign(GpStringFormat *fmt, int align);
extern int GdipDeleteStringFormat(GpStringFormat *fmt);
extern int GdipDrawString(GpGraphics *g, const u16 *s, int len, GpFont *f, const RF *r, GpStringFormat *fmt, GpBrush *b);
extern int GdipLoadImageFromFile(const u16 *file, GpImage **img);
extern int GdipGetImageWidth(GpImage *img, unsigned *w);
extern int GdipGetImageHeight(GpImage *img, unsigned *h);
extern int GdipDrawImageRectI(GpGraphics *g, GpImage *img, int x, int y, int w, int h);
extern int GdipDisposeImage(GpImage *img);

/* tml.c / layer.c entry points reused here */
int TMLMapGetExtent(void *h, double *x0, double *y0, double *x1, double *y1);
int TMLMapGetFullExtent(void *h, double *x0, double *y0, double *x1, double *y1);
int TMLVectorLayerBaseFindFieldIndex(void *h, const u16 *name, int *index);
int TMLVectorLayerBaseReadStringAttribute(void *h, int rec, int fld, u16 *buf, int len);
int TMLVectorLayerBaseReadStringAttributeAsAnsi(void *h, int rec, int fld, char *buf, int len);

#define UNIT_PIXEL 2
#define UNIT_POINT 3

/* World -> device transform and the view it covers. */
typedef struct {
    GpGraphics *g;
    double x0, y1, upp, ox, oy, scale;
    double vx0, vy0, vx1, vy1;
} Ctx;

static PF pt(Ctx *c, TPt p) { PF r = { (p.x - c->x0) / c->upp + c->ox, (c->y1 - p.y) / c->upp + c->oy }; return r; }

/* TML colour 0x00BBGGRR -> GDI+ ARGB */
static uint32_t argb(int c, int a) { return (uint32_t)a << 24 | (c & 0xFF) << 16 | (c & 0xFF00) | (c >> 16 & 0xFF); }

static GpBrush *solid(int color, int a) { GpBrush *b = NULL; GdipCreateSolidFill(argb(color, a), &b); return b; }

static int scale_ok(double s, double mn, double mx) { return (mn <= 0 || s >= mn) && (mx <= 0 || s <= mx); }

static int in_view(Ctx *c, TGeom *g)
{
    double a, b, d, e;
    if (!g->nparts) return 0;
    geom_extent(g, &a, &b, &d, &e);
    return a <= c->vx1 && d >= c->vx0 && b <= c->vy1 && e >= c->vy0;
}

/* Field the renderer classifies by (-1 none). */
static int field_of(TLayer *l, TRenderer *r)
{
    int i = -1;
    if (r->type) TMLVectorLayerBaseFindFieldIndex(l, r->field, &i);
    return i;
}

/* Symbol the renderer gives record rec. */
static TSymbol *pick(TLayer *l, TRenderer *r, int rec, int fld)
{
    if (!r->type) return r->def;
    u16 *rv = l->recs[rec]->renderValue;
    char *v = rv ? to_cp1250(rv) : malloc(256);
    if (!rv && (fld < 0 || TMLVectorLayerBaseReadStringAttributeAsAnsi(l, rec, fld, v, 256))) { free(v); return r->def; }
    TSymbol *s = r->def;
    char *end;
    double d = strtod(v, &end);
    for (int i = 0; i < r->n && s == r->def; i++)
        if (r->type == 1 ? !strcmp(r->cls[i].key, v) : end != v && r->cls[i].min <= d && d <= r->cls[i].max) s = r->cls[i].sym;
    free(v);
    return s;
}

static GpFont *font(const u16 *name, float size, int style)
{
    static GpFontFamily *sans;
    GpFontFamily *fam = NULL;
    GpFont *f = NULL;
    if (!GdipCreateFontFamilyFromName(name, NULL, &fam)) {
        GdipCreateFont(fam, size, style, UNIT_POINT, &f);
        GdipDeleteFontFamily(fam);
    } else if (sans || !GdipGetGenericFontFamilySansSerif(&sans))
        GdipCreateFont(sans, size, style, UNIT_POINT, &f);
    return f;
}

/* Text centred on (x,y); "\n" breaks lines. */
static void text(Ctx *c, const u16 *s, GpFont *f, GpBrush *b, PF at)
{
    GpStringFormat *fmt = NULL;
    RF r = { at.x - 1000, at.y - 1000, 2000, 2000 };
    if (!f || GdipCreateStringFormat(0, 0, &fmt)) return;
    GdipSetStringFormatAlign(fmt, 1);
    GdipSetStringFormatLineAlign(fmt, 1);
    GdipDrawString(c->g, s, -1, f, &r, fmt, b);
    GdipDeleteStringFormat(fmt);
}

static void marker(Ctx *c, TSymbol *s, PF p, GpBrush *b, GpPen *pen)
{
    float r = s->pointSize / 2.0f;
    PF tri[3] = { { p.x, p.y - r }, { p.x + r, p.y + r }, { p.x - r, p.y + r } };
    PF rect[4] = { { p.x - r, p.y - r }, { p.x + r, p.y - r }, { p.x + r, p.y + r }, { p.x - r, p.y + r } };
    if (s->pointStyle == 3) return;
    if (s->pointStyle == 1 || s->pointStyle == 2) {
        int n = s->pointStyle == 1 ? 3 : 4;
        PF *q = n == 3 ? tri : rect;
        if (b) GdipFillPolygon(c->g, b, q, n, 0);
        if (pen) GdipDrawPolygon(c->g, pen, q, n);
    } else {
        if (b) GdipFillEllipse(c->g, b, p.x - r, p.y - r, 2 * r, 2 * r);
        if (pen) GdipDrawEllipse(c->g, pen, p.x - r, p.y - r, 2 * r, 2 * r);
    }
}

/* Arrow head or dot at the end b of segment a-b. */
static void ending(Ctx *c, TSymbol *s, PF a, PF b, GpBrush *br)
{
    float dx = b.x - a.x, dy = b.y - a.y, len = sqrtf(dx * dx + dy * dy), z = s->endSize;
    if (s->endType == 2) { GdipFillEllipse(c->g, br, b.x - z / 2, b.y - z / 2, z, z); return; }
    if (s->endType != 1 || len == 0) return;
    dx /= len; dy /= len;
    PF head[3] = { b, { b.x - dx * z - dy * z / 2, b.y - dy * z + dx * z / 2 }, { b.x - dx * z + dy * z / 2, b.y - dy * z - dx * z / 2 } };
    GdipFillPolygon(c->g, br, head, 3, 0);
}

/* One geometry with one symbol; alpha applies to fills (transparent renderers). */
static void draw_geom(Ctx *c, TGeom *g, TSymbol *s, int alpha)
{
    GpPen *pen = NULL;
    GpBrush *fill = NULL, *lineBrush = solid(s->lineColor, 255);
    if (s->lineStyle != 5) {
        GdipCreatePen1(argb(s->lineColor, 255), s->lineWidth > 0 ? s->lineWidth : 1, UNIT_PIXEL, &pen);
        GdipSetPenDashStyle(pen, s->lineStyle >= 1 && s->lineStyle <= 4 ? s->lineStyle : 0);
    }
    if (s->type != 1 && s->fillStyle != -1) {
        if (s->fillStyle == 0 && !(s->bitmapBrush && s->bitmapBrush[0])) fill = solid(s->fillColor, alpha);
        else GdipCreateHatchBrush(s->fillStyle > 0 ? 2 : 5, argb(s->fillColor, alpha), 0, &fill);
    }
    if (s->type == 3) {
        /* font symbol: its character on every point */
        u16 ch[2] = { s->fontIndex, 0 };
        GpFont *f = font(s->fontName, s->fontSize, (s->fontBold ? 1 : 0) | (s->fontItalic ? 2 : 0) | (s->fontUnderline ? 4 : 0));
        GpBrush *b = solid(s->fontColor, 255);
        for (int i = 0; i < g->nparts; i++)
            for (int j = 0; j < g->parts[i].n; j++) text(c, ch, f, b, pt(c, g->parts[i].p[j]));
        GdipDeleteBrush(b);
        if (f) GdipDeleteFont(f);
    } else if (s->type == 4) {
        /* icon symbol: its bitmap, else its file's image, centred on every point */
        GpImage *img = s->bitmap;
        unsigned w = 0, h = 0;
        if (img || !GdipLoadImageFromFile(s->iconPath, &img)) {
            GdipGetImageWidth(img, &w); GdipGetImageHeight(img, &h);
            for (int i = 0; i < g->nparts; i++)
                for (int j = 0; j < g->parts[i].n; j++) {
                    PF p = pt(c, g->parts[i].p[j]);
                    GdipDrawImageRectI(c->g, img, p.x - w / 2, p.y - h / 2, w, h);
                }
            if (img != s->bitmap) GdipDisposeImage(img);
        }
    } else if (g->type == 5) {
        GpPath *path = NULL;
        GdipCreatePath(0, &path);
        for (int i = 0; i < g->nparts; i++) {
            TPart *p = &g->parts[i];
            PF *q = malloc((p->n + 1) * sizeof(PF));
            for (int j = 0; j < p->n; j++) q[j] = pt(c, p->p[j]);
            if (p->n > 2) GdipAddPathPolygon(path, q, p->n);
            free(q);
        }
        if (fill) GdipFillPath(c->g, fill, path);
        if (pen) GdipDrawPath(c->g, pen, path);
        GdipDeletePath(path);
    } else if (g->type == 3) {
        for (int i = 0; pen && i < g->nparts; i++) {
            TPart *p = &g->parts[i];
            if (p->n < 2) continue;
            PF *q = malloc(p->n * sizeof(PF));
            for (int j = 0; j < p->n; j++) q[j] = pt(c, p->p[j]);
            GdipDrawLines(c->g, pen, q, p->n);
            ending(c, s, q[p->n - 2], q[p->n - 1], lineBrush);
            free(q);
        }
    } else {
        for (int i = 0; i < g->nparts; i++)
            for (int j = 0; j < g->parts[i].n; j++) marker(c, s, pt(c, g->parts[i].p[j]), fill, pen);
    }
    if (pen) GdipDeletePen(pen);
    if (fill) GdipDeleteBrush(fill);
    GdipDeleteBrush(lineBrush);
}

static void draw_layer(Ctx *c, TLayer *l)
{
    int fld = field_of(l, l->vr);
    for (int i = 0; i < l->n; i++)
        if (in_view(c, l->recs[i])) draw_geom(c, l->recs[i], pick(l, l->vr, i, fld), l->vr->transparent ? 128 : 255);
    fld = field_of(l, l->sr);
    for (int k = 0; k < l->nsel; k++)
        if (l->sel[k] >= 0 && l->sel[k] < l->n)
            draw_geom(c, l->recs[l->sel[k]], pick(l, l->sr, l->sel[k], fld), l->sr->transparent ? 128 : 255);
    if (l->edit) {
        /* the shape being edited: outline and vertex markers */
        TSymbol s = { .type = 1, .lineWidth = 1, .fillStyle = -1, .pointSize = 6, .pointStyle = 2 };
        draw_geom(c, l->edit, &s, 255);
        if (l->edit->type != 1) { TGeom v = *l->edit; v.type = 8; draw_geom(c, &v, &s, 255); }
    }
}

/* Labels: the record's label value, else the field text, at the shape's middle. */
static void draw_labels(Ctx *c, TLayer *l)
{
    TLabel *lr = l->lr;
    float size = lr->refScale > 0 ? lr->fontSize * lr->refScale / c->scale : lr->fontSize;
    int fld = -1;
    if (!lr->show || !scale_ok(c->scale, lr->minScale, lr->maxScale) || size < 1) return;
    TMLVectorLayerBaseFindFieldIndex(l, lr->field, &fld);
    GpFont *f = font(lr->fontName, size, (lr->bold ? 1 : 0) | (lr->italic ? 2 : 0) | (lr->underline ? 4 : 0));
    GpBrush *b = solid(lr->color, 255);
    for (int i = 0; f && i < l->n; i++) {
        TGeom *g = l->recs[i];
        u16 buf[256] = { 0 };
        const u16 *s = g->labelValue ? g->labelValue : buf;
        if (!in_view(c, g) || (!g->labelValue && (fld < 0 || TMLVectorLayerBaseReadStringAttribute(l, i, fld, buf, 256))) || !s[0]) continue;
        double a, bb, d, e;
        geom_extent(g, &a, &bb, &d, &e);
        TPart *p = &g->parts[0];
        TPt at = g->type == 5 ? (TPt){ (a + d) / 2, (bb + e) / 2 } : p->p[p->n / 2];
        text(c, s, f, b, pt(c, at));
    }
    GdipDeleteBrush(b);
    if (f) GdipDeleteFont(f);
}

static void draw_map(TMap *m, Ctx *c)
{
    for (int i = 0; i < m->n; i++)
        if (m->layers[i]->visible && scale_ok(c->scale, m->layers[i]->minScale, m->layers[i]->maxScale)) draw_layer(c, m->layers[i]);
    for (int i = 0; i < m->n; i++)
        if (m->layers[i]->visible && scale_ok(c->scale, m->layers[i]->minScale, m->layers[i]->maxScale)) draw_labels(c, m->layers[i]);
}

static double scale_of(TMap *m, double upp) { return upp * (m->units == 0 ? 111319.49 : 1.0) * 96 / 0.0254; }

/* A graphics on what hdc draws on, with hdc's DC given back meanwhile; NULL (DC kept) on failure. */
static GpGraphics *begin(void *hdc)
{
    GpGraphics *g = NULL;
    void *tmp;
    if (!hdc) return NULL;
    GdipReleaseDC(hdc, hdc);
    if (!GdipCreateFromHDC(hdc, &g)) { GdipSetSmoothingMode(g, 4); return g; }
    GdipGetDC(hdc, &tmp);
    return NULL;
}

static int end(void *hdc, GpGraphics *g)
{
    void *tmp;
    GdipDeleteGraphics(g);
    GdipGetDC(hdc, &tmp);
    return 0;
}

EXPORT int TMLMapDrawAsBitmap(void *h, void *hdc, int x, int y)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    GpGraphics *g = m ? begin(hdc) : NULL;
    if (!g) return 1;
    Ctx c = { g, 0, 0, m->upp, x, y, scale_of(m, m->upp) };
    TMLMapGetExtent(m, &c.x0, &c.vy0, &c.vx1, &c.y1);
    c.vx0 = c.x0; c.vy1 = c.y1;
    GpBrush *bg = solid(0xFFFFFF, 255);
    GdipFillRectangleI(g, bg, x, y, m->w, m->h);
    GdipDeleteBrush(bg);
    if (m->upp > 0) draw_map(m, &c);
    return end(hdc, g);
}

/* The whole map at drawScale pixels per map unit, its top-left corner at the offset. */
EXPORT int TMLMapDrawOnHdc(void *h, void *hdc, double drawScale, int ox, int oy)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    GpGraphics *g = m && drawScale > 0 ? begin(hdc) : NULL;
    if (!g) return 1;
    Ctx c = { g, 0, 0, 1 / drawScale, ox, oy, scale_of(m, 1 / drawScale) };
    TMLMapGetFullExtent(m, &c.vx0, &c.vy0, &c.vx1, &c.vy1);
    c.x0 = c.vx0; c.y1 = c.vy1;
    draw_map(m, &c);
    return end(hdc, g);
}

/* One shape in one colour, in the map's current view (the flash of a found shape). */
EXPORT int TMLMapDrawObject(void *h, void *hdc, void *shape, int color)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    TGeom *sh = live(shape, K_GEOM);
    GpGraphics *g = m && sh && m->upp > 0 ? begin(hdc) : NULL;
    if (!g) return 1;
    Ctx c = { g, 0, 0, m->upp };
    double a, b;
    TMLMapGetExtent(m, &c.x0, &a, &b, &c.y1);
    TSymbol s = { .type = 2, .lineColor = color, .lineWidth = 2, .fillColor = color, .pointSize = 8 };
    draw_geom(&c, sh, &s, 255);
    return end(hdc, g);
}

EXPORT int TMLMapDrawEditedPoint(void *h, void *hdc, double x, double y)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    GpGraphics *g = m && m->upp > 0 ? begin(hdc) : NULL;
    if (!g) return 1;
    Ctx c = { g, 0, 0, m->upp };
    double a, b;
    TMLMapGetExtent(m, &c.x0, &a, &b, &c.y1);
    TSymbol s = { .type = 2, .lineWidth = 1, .fillStyle = -1, .pointSize = 6, .pointStyle = 2 };
    TPt p = { x, y };
    TPart part = { 1, &p };
    TGeom v = { .type = 1, .nparts = 1, .parts = &part };
    draw_geom(&c, &v, &s, 255);
    return end(hdc, g);
}
