/* Stand-in for the native map engine tmldll.dll: geometries (parts, points, values, measures). */
#include <stdlib.h>
#include <string.h>
#include <math.h>
#include "tml.h"

TGeom *geom_new(int type)
{
    TGeom *g = obj_new(sizeof(TGeom), K_GEOM);
    g->type = type;
    return g;
}

TGeom *geom_clone(const TGeom *src)
{
    TGeom *g = geom_new(src->type);
    g->nparts = src->nparts;
    g->parts = calloc(src->nparts + 1, sizeof(TPart));
    for (int i = 0; i < src->nparts; i++) {
        g->parts[i].n = src->parts[i].n;
        g->parts[i].p = malloc((src->parts[i].n + 1) * sizeof(TPt));
        memcpy(g->parts[i].p, src->parts[i].p, src->parts[i].n * sizeof(TPt));
    }
    if (src->renderValue) g->renderValue = u16dup(src->renderValue);
    if (src->labelValue) g->labelValue = u16dup(src->labelValue);
    return g;
}

void geom_free(TGeom *g)
{
    for (int i = 0; i < g->nparts; i++) free(g->parts[i].p);
    free(g->parts); free(g->renderValue); free(g->labelValue);
    obj_free(g);
}

void geom_extent(const TGeom *g, double *x0, double *y0, double *x1, double *y1)
{
    int any = 0;
    *x0 = *y0 = *x1 = *y1 = 0;
    for (int i = 0; i < g->nparts; i++)
        for (int j = 0; j < g->parts[i].n; j++, any = 1) {
            TPt p = g->parts[i].p[j];
            if (!any || p.x < *x0) *x0 = p.x;
            if (!any || p.y < *y0) *y0 = p.y;
            if (!any || p.x > *x1) *x1 = p.x;
            if (!any || p.y > *y1) *y1 = p.y;
        }
}

#define GEOM(h) TGeom *g = live(h, K_GEOM); if (!g) return 1
#define PART(i) if (i < 0 || i >= g->nparts) { *ok = 0; return 0; } TPart *pt = &g->parts[i]

/* Polygon rings are kept closed: edits work on the open ring, then the first point is repeated. */
static int ring_open(TGeom *g, TPart *pt) { if (g->type == 5 && pt->n > 1) { pt->n--; return 1; } return 0; }
static void ring_close(TPart *pt, int was) { if (was) pt->p[pt->n++] = pt->p[0]; }

static void insert_at(TPart *pt, int i, double x, double y)
{
    pt->p = realloc(pt->p, (pt->n + 2) * sizeof(TPt));
    memmove(pt->p + i + 1, pt->p + i, (pt->n - i) * sizeof(TPt));
    pt->p[i].x = x; pt->p[i].y = y;
    pt->n++;
}

EXPORT int TMLGGeometryGetGeometryType(void *h, int *type) { LOCK; GEOM(h); *type = g->type; return 0; }
EXPORT int TMLGGeometryGetPartsCount(void *h, int *count) { LOCK; GEOM(h); *count = g->nparts; return 0; }

EXPORT int TMLGGeometryGetPointsCount(void *h, int part, int *count)
{
    LOCK; GEOM(h);
    if (part < 0 || part >= g->nparts) return 1;
    *count = g->parts[part].n;
    return 0;
}

EXPORT int TMLGGeometryGetPointCoords(void *h, int part, int i, double *x, double *y)
{
    LOCK; GEOM(h);
    if (part < 0 || part >= g->nparts || i < 0 || i >= g->parts[part].n) return 1;
    *x = g->parts[part].p[i].x; *y = g->parts[part].p[i].y;
    return 0;
}

EXPORT int TMLGGeometrySetPointCoords(void *h, int part, int i, double x, double y)
{
    LOCK; GEOM(h);
    if (part < 0 || part >= g->nparts || i < 0 || i >= g->parts[part].n) return 1;
    TPart *pt = &g->parts[part];
    pt->p[i].x = x; pt->p[i].y = y;
    if (g->type == 5 && pt->n > 1 && (i == 0 || i == pt->n - 1)) pt->p[i ? 0 : pt->n - 1] = pt->p[i];
    return 0;
}

EXPORT int TMLGGeometryGetExtent(void *h, double *x0, double *y0, double *x1, double *y1)
{
    LOCK; GEOM(h);
    geom_extent(g, x0, y0, x1, y1);
    return 0;
}

EXPORT int TMLGGeometryAddPart(void *h, double x, double y, int *ok)
{
    LOCK; GEOM(h);
    g->parts = realloc(g->parts, (g->nparts + 1) * sizeof(TPart));
    TPart *pt = &g->parts[g->nparts++];
    pt->n = 0; pt->p = NULL;
    insert_at(pt, 0, x, y);
    if (g->type == 5) insert_at(pt, 1, x, y);
    *ok = 1;
    return 0;
}

EXPORT int TMLGGeometryAddPoint(void *h, int part, double x, double y, int *ok)
{
    LOCK; GEOM(h);
    if ((g->type == 1 || g->type == 8) && g->nparts == 0) return TMLGGeometryAddPart(h, x, y, ok);
    if (g->type == 1 || g->type == 8) part = 0;
    PART(part);
    int was = ring_open(g, pt);
    insert_at(pt, pt->n, x, y);
    ring_close(pt, was);
    *ok = 1;
    return 0;
}

EXPORT int TMLGGeometryInsertPoint(void *h, int part, int i, double x, double y, int *ok)
{
    LOCK; GEOM(h);
    PART(part);
    if (i < 0 || i > pt->n) { *ok = 0; return 0; }
    int was = ring_open(g, pt);
    insert_at(pt, i > pt->n ? pt->n : i, x, y);
    ring_close(pt, was);
    *ok = 1;
    return 0;
}

EXPORT int TMLGGeometryRemovePoint(void *h, int part, int i, int *ok)
{
    LOCK; GEOM(h);
    PART(part);
    if (i < 0 || i >= pt->n) { *ok = 0; return 0; }
    int was = ring_open(g, pt);
    if (i == pt->n) i = 0;
    memmove(pt->p + i, pt->p + i + 1, (pt->n - i - 1) * sizeof(TPt));
    pt->n--;
    ring_close(pt, was && pt->n > 0);
    *ok = 1;
    return 0;
}

EXPORT int TMLGGeometryRemovePart(void *h, int part, int *ok)
{
    LOCK; GEOM(h);
    PART(part);
    free(pt->p);
    memmove(pt, pt + 1, (g->nparts - part - 1) * sizeof(TPart));
    g->nparts--;
    *ok = 1;
    return 0;
}

EXPORT int TMLGGeometryMoveShape(void *h, double dx, double dy)
{
    LOCK; GEOM(h);
    for (int i = 0; i < g->nparts; i++)
        for (int j = 0; j < g->parts[i].n; j++) { g->parts[i].p[j].x += dx; g->parts[i].p[j].y += dy; }
    return 0;
}

EXPORT void *TMLGGeometryClone(void *h)
{
    LOCK;
    TGeom *g = live(h, K_GEOM), *c;
    if (!g) return NULL;
    c = geom_clone(g);
    c->clone = 1;
    return c;
}

EXPORT int TMLGGeometryGetArea(void *h, double *area)
{
    LOCK; GEOM(h);
    double a = 0;
    for (int i = 0; g->type == 5 && i < g->nparts; i++)
        for (int j = 0; j + 1 < g->parts[i].n; j++)
            a += g->parts[i].p[j].x * g->parts[i].p[j + 1].y - g->parts[i].p[j + 1].x * g->parts[i].p[j].y;
    *area = fabs(a) / 2;
    return 0;
}

EXPORT int TMLGGeometryFindNearestPartAndPoint(void *h, double x, double y, int *part, int *point, double *dist)
{
    LOCK; GEOM(h);
    *part = *point = -1; *dist = 1e300;
    for (int i = 0; i < g->nparts; i++)
        for (int j = 0; j < g->parts[i].n; j++) {
            double d = hypot(g->parts[i].p[j].x - x, g->parts[i].p[j].y - y);
            if (d < *dist) { *dist = d; *part = i; *point = j; }
        }
    return 0;
}

static int set_value(void *h, const u16 *v, int label)
{
    LOCK; GEOM(h);
    u16 **f = label ? &g->labelValue : &g->renderValue;
    free(*f);
    *f = u16dup(v);
    return 0;
}

EXPORT int TMLGGeometrySetRenderValue(void *h, const u16 *v) { return set_value(h, v, 0); }
EXPORT int TMLGGeometrySetLabelValue(void *h, const u16 *v) { return set_value(h, v, 1); }
