/* Stand-in for PolygonClipper.dll (Aggregate, ClipLayers), written with shapelib and GEOS. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <shapefil.h>
#include <geos_c.h>

typedef void (*progress_cb)(int32_t percent);
typedef struct { double *x, *y; int *start; int nv, np; } Rings;

/* Windows-style separators in paths coming from C# become '/'. */
static char *fix_path(const char *p)
{
    char *s = strdup(p), *c;
    for (c = s; *c; c++) if (*c == '\\') *c = '/';
    return s;
}

/* Shapefile polygon -> GEOS geometry; rings are combined even-odd, so their orientation does not matter. */
static GEOSGeometry *shp2geos(GEOSContextHandle_t h, SHPObject *o)
{
    GEOSGeometry *acc = NULL;
    int p, i;
    for (p = 0; o && p < o->nParts; p++) {
        int s = o->panPartStart[p], e = p + 1 < o->nParts ? o->panPartStart[p + 1] : o->nVertices;
        int n = e - s, open = n > 0 && (o->padfX[s] != o->padfX[e - 1] || o->padfY[s] != o->padfY[e - 1]);
        if (n + open < 4) continue;
        GEOSCoordSequence *cs = GEOSCoordSeq_create_r(h, n + open, 2);
        for (i = 0; i < n + open; i++)
            GEOSCoordSeq_setXY_r(h, cs, i, o->padfX[s + i % n], o->padfY[s + i % n]);
        GEOSGeometry *ring = GEOSGeom_createLinearRing_r(h, cs);
        GEOSGeometry *poly = ring ? GEOSGeom_createPolygon_r(h, ring, NULL, 0) : NULL, *g;
        if (!poly) continue;
        if (GEOSisValid_r(h, poly) != 1) { g = GEOSMakeValid_r(h, poly); GEOSGeom_destroy_r(h, poly); poly = g; }
        if (!poly) continue;
        if (!acc) { acc = poly; continue; }
        g = GEOSSymDifference_r(h, acc, poly);
        GEOSGeom_destroy_r(h, poly);
        if (g) { GEOSGeom_destroy_r(h, acc); acc = g; }
    }
    return acc;
}

static void add_ring(GEOSContextHandle_t h, const GEOSGeometry *ring, Rings *r)
{
    const GEOSCoordSequence *cs = GEOSGeom_getCoordSeq_r(h, ring);
    unsigned int n = 0, i;
    if (!cs || !GEOSCoordSeq_getSize_r(h, cs, &n) || n < 4) return;
    r->x = realloc(r->x, (r->nv + n) * sizeof(double));
    r->y = realloc(r->y, (r->nv + n) * sizeof(double));
    r->start = realloc(r->start, (r->np + 1) * sizeof(int));
    r->start[r->np++] = r->nv;
    for (i = 0; i < n; i++, r->nv++) GEOSCoordSeq_getXY_r(h, cs, i, &r->x[r->nv], &r->y[r->nv]);
}

/* Polygons of g (nested collections too); lines and points left by an overlay are dropped. */
static void collect(GEOSContextHandle_t h, const GEOSGeometry *g, Rings *r)
{
    int t = GEOSGeomTypeId_r(h, g), i;
    double a = 0;
    if (t == GEOS_POLYGON) {
        if (!GEOSArea_r(h, g, &a) || a <= 0) return;
        add_ring(h, GEOSGetExteriorRing_r(h, g), r);
        for (i = 0; i < GEOSGetNumInteriorRings_r(h, g); i++) add_ring(h, GEOSGetInteriorRingN_r(h, g, i), r);
    } else if (t == GEOS_MULTIPOLYGON || t == GEOS_GEOMETRYCOLLECTION) {
        for (i = 0; i < GEOSGetNumGeometries_r(h, g); i++) collect(h, GEOSGetGeometryN_r(h, g, i), r);
    }
}

/* Writes g as one SHPT_POLYGON record with ESRI orientation (GEOSNormalize: shells CW, holes CCW); 1 if written. */
static int write_geos(GEOSContextHandle_t h, SHPHandle out, const GEOSGeometry *g)
{
    Rings r = {0};
    int ok = 0;
    GEOSGeometry *c = g ? GEOSGeom_clone_r(h, g) : NULL;
    if (!c) return 0;
    GEOSNormalize_r(h, c);
    collect(h, c, &r);
    if (r.np > 0) {
        SHPObject *o = SHPCreateObject(SHPT_POLYGON, -1, r.np, r.start, NULL, r.nv, r.x, r.y, NULL, NULL);
        ok = o && SHPWriteObject(out, -1, o) >= 0;
        if (o) SHPDestroyObject(o);
    }
    free(r.x); free(r.y); free(r.start);
    GEOSGeom_destroy_r(h, c);
    return ok;
}

static void report(progress_cb pc, int p, int *last)
{
    if (pc && p != *last) { *last = p; pc(p); }
}

int32_t Aggregate(const char *src, const char *dest, const int32_t *indexes, int32_t len,
                  int32_t startPercent, progress_cb pc)
{
    SHPHandle si = NULL, so = NULL;
    DBFHandle di = NULL, dout = NULL;
    GEOSContextHandle_t h = NULL;
    char *ps, *pd;
    int k, i, n = 0, nrec = 0, last = -1;
    if (!src || !dest || !indexes || len < 2) return -1;
    ps = fix_path(src); pd = fix_path(dest);
    si = SHPOpen(ps, "rb"); di = DBFOpen(ps, "rb");
    if (si && di) {
        SHPGetInfo(si, &nrec, NULL, NULL, NULL);
        if (DBFGetRecordCount(di) < nrec) nrec = DBFGetRecordCount(di);
    }
    for (k = 0; k < len; k++)
        if (indexes[k] < 0 || indexes[k] > nrec || (k > 0 && indexes[k] < indexes[k - 1])) nrec = -1;
    if (!si || !di || nrec < 0 || !(so = SHPCreate(pd, SHPT_POLYGON)) || !(dout = DBFCloneEmpty(di, pd))) {
        n = -1;
        goto done;
    }
    h = GEOS_init_r();
    report(pc, startPercent, &last);
    for (k = 0; k + 1 < len; k++) {
        int cnt = indexes[k + 1] - indexes[k], m = 0;
        GEOSGeometry **parts = calloc(cnt > 0 ? cnt : 1, sizeof *parts);
        for (i = indexes[k]; i < indexes[k + 1]; i++) {
            SHPObject *o = SHPReadObject(si, i);
            GEOSGeometry *g = shp2geos(h, o);
            if (o) SHPDestroyObject(o);
            if (g) parts[m++] = g;
        }
        if (m > 0) {
            GEOSGeometry *coll = GEOSGeom_createCollection_r(h, GEOS_GEOMETRYCOLLECTION, parts, m);
            GEOSGeometry *u = coll ? GEOSUnaryUnion_r(h, coll) : NULL;
            if (u && write_geos(h, so, u)) {
                DBFWriteTuple(dout, n, (void *)DBFReadTuple(di, indexes[k]));
                n++;
            }
            if (u) GEOSGeom_destroy_r(h, u);
            if (coll) GEOSGeom_destroy_r(h, coll);
        }
        free(parts);
        report(pc, startPercent + (100 - startPercent) * (k + 1) / (len - 1), &last);
    }
    report(pc, 100, &last);
done:
    if (h) GEOS_finish_r(h);
    if (so) SHPClose(so);
    if (dout) DBFClose(dout);
    if (si) SHPClose(si);
    if (di) DBFClose(di);
    free(ps); free(pd);
    return n;
}

/* Adds the fields of d to out; a name already there gets "1" (then "2", ...) within 10 characters. */
static void add_fields(DBFHandle out, DBFHandle d)
{
    char name[XBASE_FLDNAME_LEN_READ + 1], nn[16];
    int i, k, w, dec;
    for (i = 0; d && i < DBFGetFieldCount(d); i++) {
        DBFGetFieldInfo(d, i, name, &w, &dec);
        snprintf(nn, sizeof nn, "%s", name);
        for (k = 1; DBFGetFieldIndex(out, nn) >= 0; k++)
            snprintf(nn, sizeof nn, "%.*s%d", k < 10 ? 9 : 8, name, k);
        DBFAddNativeFieldType(out, nn, DBFGetNativeFieldType(d, i), w, dec);
    }
}

static void copy_fields(char *rec, DBFHandle out, int first, DBFHandle d, const char *t)
{
    int i;
    for (i = 0; t && i < d->nFields; i++)
        memcpy(rec + out->panFieldOffset[first + i], t + d->panFieldOffset[i], d->panFieldSize[i]);
}

int32_t ClipLayers(const char *src1, const char *src2, const char *dest,
                   int32_t startPercent, int32_t stopPercent, int32_t freq, progress_cb pc)
{
    SHPHandle s1 = NULL, s2 = NULL, so = NULL;
    DBFHandle d1 = NULL, d2 = NULL, dout = NULL;
    GEOSContextHandle_t h = NULL;
    GEOSGeometry **gb = NULL;
    SHPObject **ob = NULL;
    char *p1, *p2, *pd, *rec = NULL;
    int i, j, n1 = 0, n2 = 0, n = 0, last = -1;
    if (!src1 || !src2 || !dest) return -1;
    p1 = fix_path(src1); p2 = fix_path(src2); pd = fix_path(dest);
    s1 = SHPOpen(p1, "rb"); d1 = DBFOpen(p1, "rb");
    s2 = SHPOpen(p2, "rb"); d2 = DBFOpen(p2, "rb");
    so = SHPCreate(pd, SHPT_POLYGON); dout = DBFCreate(pd);
    if (!so || !dout || !s1 || !s2 || !d1 || !d2) {
        n = -1;
        if (dout) { add_fields(dout, d1); add_fields(dout, d2); }
        goto done;
    }
    add_fields(dout, d1);
    add_fields(dout, d2);
    if (freq <= 0) freq = 1;
    h = GEOS_init_r();
    SHPGetInfo(s1, &n1, NULL, NULL, NULL);
    SHPGetInfo(s2, &n2, NULL, NULL, NULL);
    if (n1 > DBFGetRecordCount(d1)) n1 = DBFGetRecordCount(d1);
    if (n2 > DBFGetRecordCount(d2)) n2 = DBFGetRecordCount(d2);
    gb = calloc(n2 + 1, sizeof *gb);
    ob = calloc(n2 + 1, sizeof *ob);
    for (j = 0; j < n2; j++) {
        ob[j] = SHPReadObject(s2, j);
        gb[j] = shp2geos(h, ob[j]);
    }
    rec = malloc(dout->nRecordLength);
    report(pc, startPercent, &last);
    for (i = 0; i < n1; i++) {
        SHPObject *a = SHPReadObject(s1, i);
        GEOSGeometry *ga = shp2geos(h, a);
        for (j = 0; ga && j < n2; j++) {
            SHPObject *b = ob[j];
            double area = 0;
            if (!gb[j] || b->dfXMin > a->dfXMax || b->dfXMax < a->dfXMin || b->dfYMin > a->dfYMax || b->dfYMax < a->dfYMin)
                continue;
            GEOSGeometry *x = GEOSIntersection_r(h, ga, gb[j]);
            if (x && GEOSArea_r(h, x, &area) && area > 0 && write_geos(h, so, x)) {
                memset(rec, ' ', dout->nRecordLength);
                copy_fields(rec, dout, 0, d1, DBFReadTuple(d1, i));
                copy_fields(rec, dout, d1->nFields, d2, DBFReadTuple(d2, j));
                DBFWriteTuple(dout, n++, rec);
            }
            if (x) GEOSGeom_destroy_r(h, x);
        }
        if (ga) GEOSGeom_destroy_r(h, ga);
        if (a) SHPDestroyObject(a);
        int p = (stopPercent - startPercent) * (i + 1) / n1;
        if (startPercent + p / freq * freq > last) report(pc, startPercent + p / freq * freq, &last);
    }
    report(pc, stopPercent, &last);
done:
    for (j = 0; j < n2; j++) {
        if (gb[j]) GEOSGeom_destroy_r(h, gb[j]);
        if (ob[j]) SHPDestroyObject(ob[j]);
    }
    free(gb); free(ob); free(rec);
    if (h) GEOS_finish_r(h);
    if (so) SHPClose(so);
    if (dout) DBFClose(dout);
    if (s1) SHPClose(s1);
    if (s2) SHPClose(s2);
    if (d1) DBFClose(d1);
    if (d2) DBFClose(d2);
    free(p1); free(p2); free(pd);
    return n;
}
