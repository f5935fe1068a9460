/* Stand-in for the native map engine tmldll.dll: vector layers (shapefile and memory), fields,
   attributes, selection and shape editing. Shapefiles are read and written with shapelib. */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <math.h>
#include <sys/stat.h>
#include "tml.h"

#define LAYER(h) TLayer *l = live(h, K_LAYER); if (!l) return 1
#define LAYERP(h) TLayer *l = live(h, K_LAYER); if (!l) return NULL

/* ---- conversions between shapelib objects and geometries ---- */
static int geom_type(int shp)
{
    int t = shp % 10;
    return shp < 30 && (t == 1 || t == 3 || t == 5 || t == 8) ? t : shp;
}

static TGeom *geom_from_shp(SHPObject *o)
{
    TGeom *g = geom_new(o ? geom_type(o->nSHPType) : 0);
    if (!o || !o->nVertices) return g;
    g->nparts = o->nParts ? o->nParts : 1;
    g->parts = calloc(g->nparts, sizeof(TPart));
    for (int i = 0; i < g->nparts; i++) {
        int s = o->nParts ? o->panPartStart[i] : 0, e = i + 1 < o->nParts ? o->panPartStart[i + 1] : o->nVertices;
        TPart *pt = &g->parts[i];
        pt->p = malloc((e - s + 1) * sizeof(TPt));
        for (int j = s; j < e; j++) { pt->p[pt->n].x = o->padfX[j]; pt->p[pt->n++].y = o->padfY[j]; }
    }
    return g;
}

static SHPObject *shp_from_geom(TLayer *l, TGeom *g)
{
    int nv = 0, k = 0, multi = g->type == 3 || g->type == 5;
    for (int i = 0; i < g->nparts; i++) nv += g->parts[i].n;
    int *starts = calloc(g->nparts + 1, sizeof(int));
    double *x = malloc((nv + 1) * sizeof(double)), *y = malloc((nv + 1) * sizeof(double));
    for (int i = 0; i < g->nparts; i++) {
        starts[i] = k;
        for (int j = 0; j < g->parts[i].n; j++, k++) { x[k] = g->parts[i].p[j].x; y[k] = g->parts[i].p[j].y; }
    }
    SHPObject *o = SHPCreateObject(nv ? l->shpType : SHPT_NULL, -1, multi ? g->nparts : 0, starts, NULL, nv, x, y, NULL, NULL);
    if (g->type == 5) SHPRewindObject(NULL, o);
    free(starts); free(x); free(y);
    return o;
}

/* Writes geometry g as record index (-1 appends) of the layer's .shp/.shx. */
static void shp_write(TLayer *l, int index, TGeom *g)
{
    if (l->vtype != 1) return;
    SHPHandle s = SHPOpen(l->base, "r+b");
    if (!s) return;
    SHPObject *o = shp_from_geom(l, g);
    SHPWriteObject(s, index, o);
    SHPDestroyObject(o);
    SHPClose(s);
}

/* ---- DBF: raw records cached in memory, re-read when the file changes on disk ---- */
static char *dbf_path(TLayer *l)
{
    static char path[4200];
    snprintf(path, sizeof path, "%s.dbf", l->base);
    struct stat st;
    if (stat(path, &st)) snprintf(path, sizeof path, "%s.DBF", l->base);
    return path;
}

static long long dbf_stamp(TLayer *l)
{
    struct stat st;
    return stat(dbf_path(l), &st) ? 0 : st.st_mtim.tv_sec * 1000000000LL + st.st_mtim.tv_nsec + st.st_size;
}

static void dbf_load(TLayer *l)
{
    DBFHandle d = DBFOpen(dbf_path(l), "rb");
    l->dbfStamp = dbf_stamp(l);
    free(l->dbf); l->dbf = NULL;
    if (!d) return;
    int nf = DBFGetFieldCount(d), nr = DBFGetRecordCount(d);
    for (int i = nf; i < l->nfields; i++) obj_free(l->fields[i]);
    l->fields = realloc(l->fields, (nf + 1) * sizeof(TField *));
    for (int i = l->nfields; i < nf; i++) { l->fields[i] = obj_new(sizeof(TField), K_FIELD); l->fields[i]->layer = l; }
    l->nfields = nf;
    for (int i = 0; i < nf; i++) {
        TField *f = l->fields[i];
        DBFGetFieldInfo(d, i, f->name, &f->width, &f->decimals);
        f->type = DBFGetNativeFieldType(d, i);
        f->offset = d->panFieldOffset[i];
    }
    l->reclen = d->nRecordLength;
    size_t rows = nr > l->n ? nr : l->n;
    l->dbf = malloc(rows * l->reclen + 1);
    memset(l->dbf, ' ', rows * l->reclen);
    for (int i = 0; i < nr; i++) memcpy(l->dbf + (size_t)i * l->reclen, DBFReadTuple(d, i), l->reclen);
    DBFClose(d);
}

static void dbf_sync(TLayer *l)
{
    if (l->vtype == 1 && dbf_stamp(l) != l->dbfStamp) dbf_load(l);
}

/* Trimmed raw text of a cell into out (256 bytes); non-zero for a bad record or field. */
static int cell(TLayer *l, int rec, int fld, char *out)
{
    dbf_sync(l);
    if (!l->dbf || rec < 0 || rec >= l->n || fld < 0 || fld >= l->nfields) return 1;
    TField *f = l->fields[fld];
    const char *s = (char *)l->dbf + (size_t)rec * l->reclen + f->offset;
    int n = f->width;
    while (n > 0 && (s[n - 1] == ' ' || s[n - 1] == 0)) n--;
    while (f->type != 'C' && n > 0 && *s == ' ') { s++; n--; }
    memcpy(out, s, n);
    out[n] = 0;
    return 0;
}

/* ---- layers ---- */
TLayer *layer_new(TMap *m, int vtype, int shapeType)
{
    TLayer *l = obj_new(sizeof(TLayer), K_LAYER);
    l->map = m; l->vtype = vtype; l->shapeType = l->shpType = shapeType;
    l->visible = 1; l->editIndex = -1;
    l->name = from_utf8(""); l->source = from_utf8(""); l->fileName = from_utf8("");
    l->vr = renderer_new(l, 0, NULL);
    l->sr = renderer_new(l, 0, NULL);
    l->sr->def->fillColor = l->sr->def->lineColor = m->selColor;
    l->lr = label_new(NULL);
    m->layers = realloc(m->layers, (m->n + 1) * sizeof(TLayer *));
    m->layers[m->n++] = l;
    return l;
}

void layer_free(TLayer *l)
{
    for (int i = 0; i < l->n; i++) geom_free(l->recs[i]);
    for (int i = 0; i < l->nfields; i++) obj_free(l->fields[i]);
    if (l->edit) geom_free(l->edit);
    renderer_free(l->vr); renderer_free(l->sr); label_free(l->lr);
    free(l->recs); free(l->fields); free(l->dbf); free(l->sel);
    free(l->base); free(l->name); free(l->source); free(l->fileName);
    obj_free(l);
}

int layer_extent(TLayer *l, double *x0, double *y0, double *x1, double *y1)
{
    int any = 0;
    for (int i = 0; i < l->n; i++) {
        double a, b, c, d;
        if (!l->recs[i]->nparts) continue;
        geom_extent(l->recs[i], &a, &b, &c, &d);
        if (!any || a < *x0) *x0 = a;
        if (!any || b < *y0) *y0 = b;
        if (!any || c > *x1) *x1 = c;
        if (!any || d > *y1) *y1 = d;
        any = 1;
    }
    return any;
}

EXPORT void *TMLMapAddVectorLayerShapefile(void *h, const u16 *filePath)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    if (!m || !filePath) return NULL;
    char *path = to_utf8(filePath), *slash, *dot;
    for (char *c = path; *c; c++) if (*c == '\\') *c = '/';
    SHPHandle s = SHPOpen(path, "rb");
    if (!s) { free(path); return NULL; }
    int n, type;
    double mn[4], mx[4];
    SHPGetInfo(s, &n, &type, mn, mx);
    TLayer *l = layer_new(m, 1, geom_type(type));
    l->shpType = type;
    l->recs = calloc(n + 1, sizeof(TGeom *));
    for (; l->n < n; l->n++) {
        SHPObject *o = SHPReadObject(s, l->n);
        l->recs[l->n] = geom_from_shp(o);
        if (o) SHPDestroyObject(o);
    }
    SHPClose(s);
    slash = strrchr(path, '/');
    free(l->name); free(l->fileName); free(l->source);
    l->name = from_utf8(slash ? slash + 1 : path);
    l->fileName = u16dup(l->name);
    l->base = strdup(path);
    if ((dot = strrchr(l->base, '.')) && (!slash || dot > l->base + (slash - path))) *dot = 0;
    if (slash) *slash = 0;
    l->source = from_utf8(slash ? path : "");
    free(path);
    dbf_load(l);
    return l;
}

EXPORT void *TMLMapAddVectorLayerMemory(void *h, int shapeType)
{
    LOCK;
    TMap *m = live(h, K_MAP);
    return m ? layer_new(m, 2, shapeType) : NULL;
}

EXPORT int TMLLayerGetName(void *h, u16 *buf, int len) { LOCK; LAYER(h); u16out(l->name, buf, len); return 0; }
EXPORT int TMLLayerSetName(void *h, const u16 *name) { LOCK; LAYER(h); free(l->name); l->name = u16dup(name); return 0; }
EXPORT int TMLLayerGetSource(void *h, u16 *buf, int len) { LOCK; LAYER(h); u16out(l->source, buf, len); return 0; }
EXPORT int TMLLayerGetVisible(void *h, int *v) { LOCK; LAYER(h); *v = l->visible != 0; return 0; }
EXPORT int TMLLayerSetVisible(void *h, int v) { LOCK; LAYER(h); l->visible = v; return 0; }
EXPORT int TMLLayerGetMinScale(void *h, double *v) { LOCK; LAYER(h); *v = l->minScale; return 0; }
EXPORT int TMLLayerGetMaxScale(void *h, double *v) { LOCK; LAYER(h); *v = l->maxScale; return 0; }
EXPORT int TMLLayerSetMinMaxScale(void *h, double mn, double mx) { LOCK; LAYER(h); l->minScale = mn; l->maxScale = mx; return 0; }

/* The layer itself stands for its only data set. */
EXPORT void *TMLVectorLayerShapefileGetShapefileData(void *h, int index)
{
    LOCK; LAYERP(h);
    return l->vtype == 1 && index == 0 ? l : NULL;
}

EXPORT int TMLShapefileDataGetFileName(void *h, u16 *buf, int len) { LOCK; LAYER(h); u16out(l->fileName, buf, len); return 0; }

EXPORT int TMLVectorLayerBaseGetVectorLayerType(void *h, int *t) { LOCK; LAYER(h); *t = l->vtype; return 0; }
EXPORT int TMLVectorLayerBaseGetShapeType(void *h, int *t) { LOCK; LAYER(h); *t = l->shapeType; return 0; }
EXPORT int TMLVectorLayerBaseGetShapesCount(void *h, int *n) { LOCK; LAYER(h); *n = l->n; return 0; }

EXPORT void *TMLVectorLayerBaseGetShape(void *h, int i)
{
    LOCK; LAYERP(h);
    return i >= 0 && i < l->n ? l->recs[i] : NULL;
}

/* ---- fields and attributes ---- */
#define FIELD(h) TField *f = live(h, K_FIELD); if (!f) return 1

EXPORT int TMLVectorLayerBaseGetFieldsCount(void *h, int *n) { LOCK; LAYER(h); dbf_sync(l); *n = l->nfields; return 0; }

EXPORT void *TMLVectorLayerBaseGetField(void *h, int i)
{
    LOCK; LAYERP(h);
    dbf_sync(l);
    return i >= 0 && i < l->nfields ? l->fields[i] : NULL;
}

EXPORT int TMLVectorLayerBaseFindFieldIndex(void *h, const u16 *name, int *index)
{
    LOCK; LAYER(h);
    char *s = to_cp1250(name);
    dbf_sync(l);
    *index = -1;
    for (int i = 0; *s && i < l->nfields && *index < 0; i++) if (!strcasecmp(s, l->fields[i]->name)) *index = i;
    free(s);
    return 0;
}

EXPORT int TMLFieldGetFieldName(void *h, u16 *buf, int len)
{
    LOCK; FIELD(h);
    u16 *s = from_cp1250(f->name);
    u16out(s, buf, len);
    free(s);
    return 0;
}

EXPORT int TMLFieldGetFieldLength(void *h, int *v) { LOCK; FIELD(h); *v = f->width; return 0; }
EXPORT int TMLDbfFieldGetFieldDecimals(void *h, int *v) { LOCK; FIELD(h); *v = f->decimals; return 0; }
EXPORT int TMLFieldGetFieldSource(void *h, int *v) { LOCK; FIELD(h); *v = 1; return 0; }

/* Numeric DBF fields are all reported as Double (13); callers narrow them by decimals and width. */
EXPORT int TMLFieldGetFieldType(void *h, int *v)
{
    LOCK; FIELD(h);
    *v = f->type == 'C' ? 11 : f->type == 'D' ? 12 : f->type == 'N' || f->type == 'F' ? 13 : f->type == 'L' ? 15 : 10;
    return 0;
}

EXPORT int TMLVectorLayerBaseReadStringAttribute(void *h, int rec, int fld, u16 *buf, int len)
{
    LOCK; LAYER(h);
    char s[256];
    if (cell(l, rec, fld, s)) return 1;
    u16 *w = from_cp1250(s);
    u16out(w, buf, len);
    free(w);
    return 0;
}

EXPORT int TMLVectorLayerBaseReadStringAttributeAsAnsi(void *h, int rec, int fld, char *buf, int len)
{
    LOCK; LAYER(h);
    char s[256];
    if (cell(l, rec, fld, s) || len <= 0) return 1;
    snprintf(buf, len, "%s", s);
    return 0;
}

EXPORT int TMLVectorLayerBaseReadDoubleAttribute(void *h, int rec, int fld, double *v)
{
    LOCK; LAYER(h);
    char s[256];
    if (cell(l, rec, fld, s)) return 1;
    *v = atof(s);
    return 0;
}

EXPORT int TMLVectorLayerBaseReadIntegerAttribute(void *h, int rec, int fld, int *v)
{
    LOCK; LAYER(h);
    char s[256];
    if (cell(l, rec, fld, s)) return 1;
    *v = atoi(s);
    return 0;
}

EXPORT int TMLVectorLayerBaseReadIsNullAttribute(void *h, int rec, int fld, int *v)
{
    LOCK; LAYER(h);
    char s[256];
    if (cell(l, rec, fld, s)) return 1;
    *v = !*s || (l->fields[fld]->type != 'C' && *s == '*');
    return 0;
}

/* Writes one cell straight to the .dbf; what: 'd' double, 'i' integer, 's' string, '0' null. */
static int dbf_write(TLayer *l, int rec, int fld, char what, double d, const u16 *s, int *result)
{
    *result = 0;
    dbf_sync(l);
    if (l->vtype != 1 || rec < 0 || rec >= l->n || fld < 0 || fld >= l->nfields) return 0;
    DBFHandle h = DBFOpen(dbf_path(l), "r+b");
    if (!h) return 1;
    char *a = what == 's' ? to_cp1250(s) : NULL;
    *result = what == 'd' ? DBFWriteDoubleAttribute(h, rec, fld, d)
            : what == 'i' ? DBFWriteIntegerAttribute(h, rec, fld, (int)d)
            : what == 's' ? DBFWriteStringAttribute(h, rec, fld, a)
            : DBFWriteNULLAttribute(h, rec, fld);
    memcpy(l->dbf + (size_t)rec * l->reclen, DBFReadTuple(h, rec), l->reclen);
    DBFClose(h);
    free(a);
    l->dbfStamp = dbf_stamp(l);
    return 0;
}

EXPORT int TMLVectorLayerBaseWriteDoubleAttribute(void *h, int rec, int fld, double v, int *r) { LOCK; LAYER(h); return dbf_write(l, rec, fld, 'd', v, NULL, r); }
EXPORT int TMLVectorLayerBaseWriteIntegerAttribute(void *h, int rec, int fld, int v, int *r) { LOCK; LAYER(h); return dbf_write(l, rec, fld, 'i', v, NULL, r); }
EXPORT int TMLVectorLayerBaseWriteStringAttribute(void *h, int rec, int fld, const u16 *v, int *r) { LOCK; LAYER(h); return dbf_write(l, rec, fld, 's', 0, v, r); }
EXPORT int TMLVectorLayerBaseWriteIsNullAttribute(void *h, int rec, int fld, int *r) { LOCK; LAYER(h); return dbf_write(l, rec, fld, '0', 0, NULL, r); }

EXPORT int TMLVectorLayerBaseCalculateFieldSummarize(void *h, int fld, double *mn, double *mx, int *count)
{
    LOCK; LAYER(h);
    char s[256];
    if (fld < 0 || fld >= l->nfields) return 1;
    *count = 0;
    for (int i = 0; i < l->n; i++) {
        if (cell(l, i, fld, s) || !*s || *s == '*') continue;
        double v = atof(s);
        if (!*count || v < *mn) *mn = v;
        if (!*count || v > *mx) *mx = v;
        ++*count;
    }
    return 0;
}

/* ---- finding shapes ---- */
static double seg_dist(TPt a, TPt b, double x, double y)
{
    double dx = b.x - a.x, dy = b.y - a.y, t = dx || dy ? ((x - a.x) * dx + (y - a.y) * dy) / (dx * dx + dy * dy) : 0;
    t = t < 0 ? 0 : t > 1 ? 1 : t;
    return hypot(a.x + t * dx - x, a.y + t * dy - y);
}

static int in_polygon(TGeom *g, double x, double y)
{
    int in = 0;
    for (int i = 0; g->type == 5 && i < g->nparts; i++)
        for (int j = 0, k = g->parts[i].n - 1; j < g->parts[i].n; k = j++) {
            TPt a = g->parts[i].p[j], b = g->parts[i].p[k];
            if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x) in = !in;
        }
    return in;
}

/* Distance from (x, y) to the geometry; 0 inside a polygon. */
static double geom_dist(TGeom *g, double x, double y)
{
    double d = 1e300;
    if (in_polygon(g, x, y)) return 0;
    for (int i = 0; i < g->nparts; i++)
        for (int j = 0; j < g->parts[i].n; j++) {
            TPt *p = g->parts[i].p;
            double e = g->type == 3 || g->type == 5 ? seg_dist(p[j], p[j + 1 < g->parts[i].n ? j + 1 : j], x, y) : hypot(p[j].x - x, p[j].y - y);
            if (e < d) d = e;
        }
    return d;
}

EXPORT int TMLVectorLayerBaseFindShapeIndex(void *h, double x, double y, double dist, int nearest, int *index)
{
    LOCK; LAYER(h);
    double best = 1e300;
    *index = -1;
    for (int i = 0; i < l->n; i++) {
        double d = geom_dist(l->recs[i], x, y);
        if (d <= dist && d < best) {
            best = d; *index = i;
            if (!nearest) break;
        }
    }
    return 0;
}

static int cross(TPt a, TPt b, TPt c, TPt d)
{
    double d1 = (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x), d2 = (b.x - a.x) * (d.y - a.y) - (b.y - a.y) * (d.x - a.x);
    double d3 = (d.x - c.x) * (a.y - c.y) - (d.y - c.y) * (a.x - c.x), d4 = (d.x - c.x) * (b.y - c.y) - (d.y - c.y) * (b.x - c.x);
    return d1 * d2 <= 0 && d3 * d4 <= 0;
}

static int in_rect(TGeom *g, double x0, double y0, double x1, double y1)
{
    double a, b, c, d;
    if (!g->nparts) return 0;
    geom_extent(g, &a, &b, &c, &d);
    if (a > x1 || c < x0 || b > y1 || d < y0) return 0;
    if (in_polygon(g, x0, y0)) return 1;
    TPt r[5] = { { x0, y0 }, { x1, y0 }, { x1, y1 }, { x0, y1 }, { x0, y0 } };
    for (int i = 0; i < g->nparts; i++)
        for (int j = 0; j < g->parts[i].n; j++) {
            TPt p = g->parts[i].p[j];
            if (p.x >= x0 && p.x <= x1 && p.y >= y0 && p.y <= y1) return 1;
            for (int k = 0; j + 1 < g->parts[i].n && k < 4; k++) if (cross(p, g->parts[i].p[j + 1], r[k], r[k + 1])) return 1;
        }
    return 0;
}

/* ---- selection ---- */
static void select_add(TLayer *l, int i)
{
    for (int k = 0; k < l->nsel; k++) if (l->sel[k] == i) return;
    l->sel = realloc(l->sel, (l->nsel + 1) * sizeof(int));
    l->sel[l->nsel++] = i;
}

EXPORT int TMLVectorLayerBaseAddSelection(void *h, int i)
{
    LOCK; LAYER(h);
    if (i < 0 || i >= l->n) return 1;
    select_add(l, i);
    return 0;
}

EXPORT int TMLVectorLayerBaseAddSelectionByRectangle(void *h, double x0, double y0, double x1, double y1)
{
    LOCK; LAYER(h);
    for (int i = 0; i < l->n; i++) if (in_rect(l->recs[i], x0, y0, x1, y1)) select_add(l, i);
    return 0;
}

EXPORT int TMLVectorLayerBaseClearSelection(void *h) { LOCK; LAYER(h); l->nsel = 0; return 0; }
EXPORT int TMLVectorLayerBaseGetSelectionCount(void *h, int *n) { LOCK; LAYER(h); *n = l->nsel; return 0; }

EXPORT int TMLVectorLayerBaseGetSelectionShapeIndex(void *h, int si, int *i)
{
    LOCK; LAYER(h);
    if (si < 0 || si >= l->nsel) return 1;
    *i = l->sel[si];
    return 0;
}

/* ---- editing ---- */
static void edit_end(TLayer *l)
{
    if (l->edit) geom_free(l->edit);
    l->edit = NULL; l->editMode = 0; l->editIndex = -1;
}

EXPORT void *TMLVectorLayerBaseEditShape(void *h, int i)
{
    LOCK; LAYERP(h);
    if (i < 0 || i >= l->n) return NULL;
    edit_end(l);
    l->edit = geom_clone(l->recs[i]);
    l->editMode = 1; l->editIndex = i;
    return l->edit;
}

EXPORT void *TMLVectorLayerBaseEditShapeWithTopology(void *h, int i) { return TMLVectorLayerBaseEditShape(h, i); }

EXPORT void *TMLVectorLayerBaseAddNewEmptyShape(void *h)
{
    LOCK; LAYERP(h);
    edit_end(l);
    l->edit = geom_new(l->shapeType);
    l->editMode = 2;
    return l->edit;
}

EXPORT void *TMLVectorLayerBaseGetEditableShape(void *h) { LOCK; LAYERP(h); return l->edit; }
EXPORT int TMLVectorLayerBaseGetEditableShapeIndex(void *h, int *i) { LOCK; LAYER(h); *i = l->editIndex; return 0; }
EXPORT int TMLVectorLayerBaseGetEditMode(void *h, int *mode) { LOCK; LAYER(h); *mode = l->editMode; return 0; }

int TMLGGeometrySetPointCoords(void *h, int part, int i, double x, double y);
EXPORT int TMLVectorLayerBaseMovePointInEdition(void *h, int part, int i, double x, double y)
{
    LOCK; LAYER(h);
    return TMLGGeometrySetPointCoords(l->edit, part, i, x, y);
}

EXPORT int TMLVectorLayerBaseCancelUpdateShape(void *h, int *result)
{
    LOCK; LAYER(h);
    *result = l->editMode != 0;
    edit_end(l);
    return 0;
}

/* Commits the editable shape: replaces the record (mode 1) or appends a new one (mode 2). */
EXPORT int TMLVectorLayerBaseUpdateShape(void *h, int *ok)
{
    LOCK; LAYER(h);
    *ok = l->editMode != 0;
    if (l->editMode == 1) {
        TGeom *r = l->recs[l->editIndex], *e = l->edit;
        TPart *p = r->parts; int n = r->nparts;
        r->parts = e->parts; r->nparts = e->nparts; e->parts = p; e->nparts = n;
        shp_write(l, l->editIndex, r);
    } else if (l->editMode == 2) {
        l->recs = realloc(l->recs, (l->n + 1) * sizeof(TGeom *));
        l->recs[l->n++] = l->edit;
        shp_write(l, -1, l->edit);
        DBFHandle d = l->vtype == 1 ? DBFOpen(dbf_path(l), "r+b") : NULL;
        for (int f = 0; d && f < l->nfields; f++) DBFWriteNULLAttribute(d, l->n - 1, f);
        if (d) { DBFClose(d); dbf_load(l); }
        l->edit = NULL;
    }
    edit_end(l);
    return 0;
}

/* Removes record i from memory and rewrites the shapefile without it. */
EXPORT int TMLVectorLayerBaseDeleteShape(void *h, int i, int *result)
{
    LOCK; LAYER(h);
    *result = i >= 0 && i < l->n;
    if (!*result) return 0;
    if (l->editIndex == i) edit_end(l);
    else if (l->editIndex > i) l->editIndex--;
    int k = 0;
    for (int s = 0; s < l->nsel; s++) if (l->sel[s] != i) l->sel[k++] = l->sel[s] - (l->sel[s] > i);
    l->nsel = k;
    geom_free(l->recs[i]);
    memmove(l->recs + i, l->recs + i + 1, (l->n - i - 1) * sizeof(TGeom *));
    l->n--;
    if (l->vtype != 1) return 0;
    SHPHandle s = SHPCreate(l->base, l->shpType);
    for (int r = 0; s && r < l->n; r++) {
        SHPObject *o = shp_from_geom(l, l->recs[r]);
        SHPWriteObject(s, -1, o);
        SHPDestroyObject(o);
    }
    if (s) SHPClose(s);
    char tmp[4300], cpg[4300], *path = dbf_path(l);
    snprintf(tmp, sizeof tmp, "%s.tmp.dbf", l->base);
    snprintf(cpg, sizeof cpg, "%s.tmp.cpg", l->base);
    DBFHandle d = DBFOpen(path, "rb"), t = d ? DBFCloneEmpty(d, tmp) : NULL;
    for (int r = 0, n = d ? DBFGetRecordCount(d) : 0; t && r < n; r++)
        if (r != i) DBFWriteTuple(t, r - (r > i), (void *)DBFReadTuple(d, r));
    if (d) DBFClose(d);
    if (t) { DBFClose(t); rename(tmp, path); remove(cpg); }
    dbf_load(l);
    return 0;
}
