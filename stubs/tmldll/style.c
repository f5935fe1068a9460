/* Stand-in for the native map engine tmldll.dll: renderers, symbols and label renderers, held in
   memory so that getters return what setters stored. */
#include <stdlib.h>
#include <string.h>
#include "tml.h"

extern int GdipCloneImage(void *img, void **clone);
extern int GdipDisposeImage(void *img);

/* ---- symbols ---- */
TSymbol *symbol_new(int type)
{
    TSymbol *s = obj_new(sizeof(TSymbol), K_SYMBOL);
    s->type = type;
    s->lineWidth = 1;
    s->fillColor = type == 2 ? 0x0000FF : 0xC0C0C0;
    s->pointSize = 5;
    s->fontName = from_utf8("Arial");
    s->fontSize = 10;
    s->fontIndex = 'A';
    s->bitmapBrush = from_utf8("");
    return s;
}

void symbol_free(TSymbol *s)
{
    free(s->fontName); free(s->bitmapBrush); free(s->iconPath);
    GdipDisposeImage(s->bitmap);
    obj_free(s);
}

/* Symbol type that suits the layer's shapes: polygon 0, line 1, point 2. */
static int layer_symbol_type(TLayer *l) { return l->shapeType == 3 ? 1 : l->shapeType == 1 || l->shapeType == 8 ? 2 : 0; }

#define GET(fn, T, K, f) EXPORT int fn(void *h, int *v) { LOCK; T *o = live(h, K); if (!o) return 1; *v = o->f; return 0; }
#define SET(fn, T, K, f) EXPORT int fn(void *h, int v) { LOCK; T *o = live(h, K); if (!o) return 1; o->f = v; return 0; }
#define GETS(fn, T, K, f) EXPORT int fn(void *h, u16 *buf, int len) { LOCK; T *o = live(h, K); if (!o) return 1; u16out(o->f, buf, len); return 0; }
#define SETS(fn, T, K, f) EXPORT int fn(void *h, const u16 *s) { LOCK; T *o = live(h, K); if (!o) return 1; free(o->f); o->f = u16dup(s); return 0; }

GET(TMLSymbolGetSymbolType, TSymbol, K_SYMBOL, type)
GET(TMLLineSymbolGetLineColor, TSymbol, K_SYMBOL, lineColor)
GET(TMLLineSymbolGetLineStyle, TSymbol, K_SYMBOL, lineStyle)
GET(TMLLineSymbolGetLineWidth, TSymbol, K_SYMBOL, lineWidth)
SET(TMLLineSymbolSetLineColor, TSymbol, K_SYMBOL, lineColor)
SET(TMLLineSymbolSetLineStyle, TSymbol, K_SYMBOL, lineStyle)
SET(TMLLineSymbolSetLineWidth, TSymbol, K_SYMBOL, lineWidth)
GETS(TMLPolygonSymbolGetBitmapBrush, TSymbol, K_SYMBOL, bitmapBrush)
SETS(TMLPolygonSymbolSetBitmapBrush, TSymbol, K_SYMBOL, bitmapBrush)
GET(TMLPolygonSymbolGetFillColor, TSymbol, K_SYMBOL, fillColor)
GET(TMLPolygonSymbolGetFillStyle, TSymbol, K_SYMBOL, fillStyle)
SET(TMLPolygonSymbolSetFillColor, TSymbol, K_SYMBOL, fillColor)
SET(TMLPolygonSymbolSetFillStyle, TSymbol, K_SYMBOL, fillStyle)
GET(TMLPointSymbolGetPointSize, TSymbol, K_SYMBOL, pointSize)
GET(TMLPointSymbolGetPointStyle, TSymbol, K_SYMBOL, pointStyle)
SET(TMLPointSymbolSetPointSize, TSymbol, K_SYMBOL, pointSize)
SET(TMLPointSymbolSetPointStyle, TSymbol, K_SYMBOL, pointStyle)
GET(TMLLineSymbolGetLineEndingType, TSymbol, K_SYMBOL, endType)
GET(TMLLineSymbolGetLineEndingSize, TSymbol, K_SYMBOL, endSize)
GET(TMLFontSymbolGetFontAngle, TSymbol, K_SYMBOL, fontAngle)
GET(TMLFontSymbolGetFontBold, TSymbol, K_SYMBOL, fontBold)
GET(TMLFontSymbolGetFontColor, TSymbol, K_SYMBOL, fontColor)
GET(TMLFontSymbolGetFontIndex, TSymbol, K_SYMBOL, fontIndex)
GET(TMLFontSymbolGetFontItalic, TSymbol, K_SYMBOL, fontItalic)
GETS(TMLFontSymbolGetFontName, TSymbol, K_SYMBOL, fontName)
GET(TMLFontSymbolGetFontSize, TSymbol, K_SYMBOL, fontSize)
GET(TMLFontSymbolGetFontUnderLine, TSymbol, K_SYMBOL, fontUnderline)
SET(TMLFontSymbolSetFontAngle, TSymbol, K_SYMBOL, fontAngle)
SET(TMLFontSymbolSetFontBold, TSymbol, K_SYMBOL, fontBold)
SET(TMLFontSymbolSetFontColor, TSymbol, K_SYMBOL, fontColor)
SET(TMLFontSymbolSetFontIndex, TSymbol, K_SYMBOL, fontIndex)
SET(TMLFontSymbolSetFontItalic, TSymbol, K_SYMBOL, fontItalic)
SETS(TMLFontSymbolSetFontName, TSymbol, K_SYMBOL, fontName)
SET(TMLFontSymbolSetFontSize, TSymbol, K_SYMBOL, fontSize)
SET(TMLFontSymbolSetFontUnderLine, TSymbol, K_SYMBOL, fontUnderline)
GETS(TMLIconSymbolGetIconFilePath, TSymbol, K_SYMBOL, iconPath)
SETS(TMLIconSymbolSetIconFilePath, TSymbol, K_SYMBOL, iconPath)

EXPORT int TMLLineSymbolSetLineEnding(void *h, int type, int size)
{
    LOCK;
    TSymbol *s = live(h, K_SYMBOL);
    if (!s) return 1;
    s->endType = type; s->endSize = size;
    return 0;
}

/* The hbitmap of Mono's Bitmap.GetHbitmap() is a libgdiplus image: the symbol keeps a copy, NULL clears it. */
EXPORT int TMLIconSymbolSetHBitmap(void *h, void *hbitmap)
{
    LOCK;
    TSymbol *s = live(h, K_SYMBOL);
    if (!s) return 1;
    GdipDisposeImage(s->bitmap);
    s->bitmap = NULL;
    return hbitmap && GdipCloneImage(hbitmap, &s->bitmap);
}

/* ---- label renderers ---- */
TLabel *label_new(const u16 *field)
{
    TLabel *lr = obj_new(sizeof(TLabel), K_LABEL);
    lr->field = field ? u16dup(field) : from_utf8("");
    lr->show = lr->field[0] != 0;
    lr->fontName = from_utf8("Arial");
    lr->name = from_utf8("");
    lr->fontSize = 8;
    return lr;
}

void label_free(TLabel *lr)
{
    free(lr->field); free(lr->fontName); free(lr->name);
    obj_free(lr);
}

GETS(TMLLabelRendererGetFieldName, TLabel, K_LABEL, field)
GETS(TMLLabelRendererGetFontName, TLabel, K_LABEL, fontName)
GETS(TMLLabelRendererGetName, TLabel, K_LABEL, name)
SETS(TMLLabelRendererSetFontName, TLabel, K_LABEL, fontName)
SETS(TMLLabelRendererSetName, TLabel, K_LABEL, name)
GET(TMLLabelRendererGetFontBold, TLabel, K_LABEL, bold)
GET(TMLLabelRendererGetFontColor, TLabel, K_LABEL, color)
GET(TMLLabelRendererGetFontItalic, TLabel, K_LABEL, italic)
GET(TMLLabelRendererGetFontSize, TLabel, K_LABEL, fontSize)
GET(TMLLabelRendererGetFontUnderline, TLabel, K_LABEL, underline)
GET(TMLLabelRendererGetShowLabel, TLabel, K_LABEL, show)
SET(TMLLabelRendererSetFontBold, TLabel, K_LABEL, bold)
SET(TMLLabelRendererSetFontColor, TLabel, K_LABEL, color)
SET(TMLLabelRendererSetFontItalic, TLabel, K_LABEL, italic)
SET(TMLLabelRendererSetFontSize, TLabel, K_LABEL, fontSize)
SET(TMLLabelRendererSetShowLabel, TLabel, K_LABEL, show)
SET(TMLLabelRendererSetFontUnderline, TLabel, K_LABEL, underline)

#define GETD(fn, f) EXPORT int fn(void *h, double *v) { LOCK; TLabel *o = live(h, K_LABEL); if (!o) return 1; *v = o->f; return 0; }
GETD(TMLLabelRendererGetRefScale, refScale)
GETD(TMLLabelRendererGetMinScale, minScale)
GETD(TMLLabelRendererGetMaxScale, maxScale)

EXPORT int TMLLabelRendererSetMinMaxScale(void *h, double mn, double mx)
{
    LOCK;
    TLabel *lr = live(h, K_LABEL);
    if (!lr) return 1;
    lr->minScale = mn; lr->maxScale = mx;
    return 0;
}

EXPORT int TMLLabelRendererSetRefScale(void *h, double v)
{
    LOCK;
    TLabel *lr = live(h, K_LABEL);
    if (!lr) return 1;
    lr->refScale = v;
    return 0;
}

EXPORT int TMLLabelRendererSetFontParams(void *h, const u16 *name, int size, int bold, int italic, int underline)
{
    LOCK;
    TLabel *lr = live(h, K_LABEL);
    if (!lr) return 1;
    free(lr->fontName); lr->fontName = u16dup(name);
    lr->fontSize = size; lr->bold = bold; lr->italic = italic; lr->underline = underline;
    return 0;
}

/* ---- vector renderers ---- */
TRenderer *renderer_new(TLayer *l, int type, const u16 *field)
{
    TRenderer *r = obj_new(sizeof(TRenderer), K_RENDERER);
    r->layer = l; r->type = type;
    r->name = from_utf8("");
    r->field = field ? u16dup(field) : from_utf8("");
    r->def = symbol_new(layer_symbol_type(l));
    return r;
}

void renderer_free(TRenderer *r)
{
    for (int i = 0; i < r->n; i++) { free(r->cls[i].key); symbol_free(r->cls[i].sym); }
    symbol_free(r->def);
    free(r->cls); free(r->name); free(r->field);
    obj_free(r);
}

#define REND(h) TRenderer *r = live(h, K_RENDERER); if (!r) return 1
#define RENDP(h, t) TRenderer *r = live(h, K_RENDERER); if (!r || r->type != t) return NULL

static TRenderer *replace(TRenderer **slot, TLayer *l, int type, const u16 *field)
{
    renderer_free(*slot);
    return *slot = renderer_new(l, type, field);
}

#define LAYERP(h) TLayer *l = live(h, K_LAYER); if (!l) return NULL
EXPORT void *TMLVectorLayerBaseGetVectorRenderer(void *h) { LOCK; LAYERP(h); return l->vr; }
EXPORT void *TMLVectorLayerBaseGetSelectionVectorRenderer(void *h) { LOCK; LAYERP(h); return l->sr; }
EXPORT void *TMLVectorLayerBaseGetLabelRenderer(void *h) { LOCK; LAYERP(h); return l->lr; }
EXPORT void *TMLVectorLayerBaseCreateVectorSimpleRenderer(void *h) { LOCK; LAYERP(h); return replace(&l->vr, l, 0, NULL); }
EXPORT void *TMLVectorLayerBaseCreateVectorUniqueRenderer(void *h, const u16 *f) { LOCK; LAYERP(h); return replace(&l->vr, l, 1, f); }
EXPORT void *TMLVectorLayerBaseCreateVectorRangeRenderer(void *h, const u16 *f) { LOCK; LAYERP(h); return replace(&l->vr, l, 2, f); }

EXPORT void *TMLVectorLayerBaseCreateLabelRenderer(void *h, const u16 *field)
{
    LOCK; LAYERP(h);
    label_free(l->lr);
    return l->lr = label_new(field);
}

GET(TMLVectorRendererGetRendererType, TRenderer, K_RENDERER, type)
SET(TMLVectorRendererSetTransparency, TRenderer, K_RENDERER, transparent)
GETS(TMLVectorRendererGetName, TRenderer, K_RENDERER, name)
SETS(TMLVectorRendererSetName, TRenderer, K_RENDERER, name)
GETS(TMLVectorRendererUniqueGetFieldName, TRenderer, K_RENDERER, field)
GETS(TMLVectorRendererRangeGetFieldName, TRenderer, K_RENDERER, field)
GET(TMLVectorRendererUniqueGetCount, TRenderer, K_RENDERER, n)
GET(TMLVectorRendererRangeGetCount, TRenderer, K_RENDERER, n)

EXPORT void *TMLVectorRendererGetDefaultSymbol(void *h)
{
    LOCK;
    TRenderer *r = live(h, K_RENDERER);
    return r ? r->def : NULL;
}

EXPORT void *TMLVectorRendererCreateDefaultSymbol(void *h, int type)
{
    LOCK;
    TRenderer *r = live(h, K_RENDERER);
    if (!r || type < 0 || type > 4) return NULL;
    symbol_free(r->def);
    return r->def = symbol_new(type);
}

static TSymbol *add_class(TRenderer *r, char *key, double mn, double mx, int type)
{
    if (type < 0 || type > 4) { free(key); return NULL; }
    r->cls = realloc(r->cls, (r->n + 1) * sizeof(TClass));
    TClass *c = &r->cls[r->n++];
    c->key = key; c->min = mn; c->max = mx;
    return c->sym = symbol_new(type);
}

EXPORT void *TMLVectorRendererUniqueAddSymbol(void *h, const u16 *value, int type)
{
    LOCK; RENDP(h, 1);
    return add_class(r, to_cp1250(value), 0, 0, type);
}

EXPORT void *TMLVectorRendererUniqueAddSymbolAsAnsi(void *h, const char *value, int type)
{
    LOCK; RENDP(h, 1);
    return add_class(r, strdup(value ? value : ""), 0, 0, type);
}

EXPORT void *TMLVectorRendererRangeAddSymbol(void *h, double mn, double mx, int type)
{
    LOCK; RENDP(h, 2);
    return add_class(r, NULL, mn, mx, type);
}

static TClass *class_at(void *h, int i)
{
    TRenderer *r = live(h, K_RENDERER);
    return r && i >= 0 && i < r->n ? &r->cls[i] : NULL;
}

EXPORT void *TMLVectorRendererUniqueGetSymbol(void *h, int i) { LOCK; TClass *c = class_at(h, i); return c ? c->sym : NULL; }
EXPORT void *TMLVectorRendererRangeGetSymbol(void *h, int i) { LOCK; TClass *c = class_at(h, i); return c ? c->sym : NULL; }
EXPORT int TMLVectorRendererRangeGetMin(void *h, int i, double *v) { LOCK; TClass *c = class_at(h, i); if (!c) return 1; *v = c->min; return 0; }
EXPORT int TMLVectorRendererRangeGetMax(void *h, int i, double *v) { LOCK; TClass *c = class_at(h, i); if (!c) return 1; *v = c->max; return 0; }

EXPORT int TMLVectorRendererUniqueGetKey(void *h, int i, u16 *buf, int len)
{
    LOCK;
    TClass *c = class_at(h, i);
    if (!c || !c->key) return 1;
    u16 *w = from_cp1250(c->key);
    u16out(w, buf, len);
    free(w);
    return 0;
}

EXPORT int TMLVectorRendererUniqueGetKeyAsAnsi(void *h, int i, char *buf, int len)
{
    LOCK;
    TClass *c = class_at(h, i);
    if (!c || !c->key || len <= 0) return 1;
    strncpy(buf, c->key, len - 1);
    buf[len - 1] = 0;
    return 0;
}
