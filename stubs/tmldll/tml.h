/* Stand-in for the native map engine tmldll.dll: objects shared by the data and drawing files. */
#ifndef TML_H
#define TML_H

#include <stdint.h>
#include <shapefil.h>

#define EXPORT __attribute__((visibility("default")))
typedef uint16_t u16;

/* Every handle handed to C# starts with this header; live handles are kept in a registry. */
enum { K_MAP = 1, K_LAYER, K_GEOM, K_FIELD, K_RENDERER, K_LABEL, K_SYMBOL };
typedef struct { uint32_t magic; int kind; } TObj;

typedef struct { double x, y; } TPt;
typedef struct { int n; TPt *p; } TPart;

/* Geometry: type 0 null, 1 point, 3 line, 5 polygon (8 multipoint); polygon rings stored closed. */
typedef struct TGeom {
    TObj o;
    int type, nparts, clone;        /* clone: owned by the caller, freed by TMLObjectDispose */
    TPart *parts;
    u16 *renderValue, *labelValue;  /* per-shape values, NULL = not set */
} TGeom;

typedef struct TSymbol {
    TObj o;
    int type;                       /* 0 polygon, 1 line, 2 point, 3 font, 4 icon */
    int lineColor, lineWidth, lineStyle, endType, endSize;
    int fillColor, fillStyle;
    u16 *bitmapBrush;
    int pointSize, pointStyle;
    u16 *fontName;
    int fontSize, fontBold, fontItalic, fontUnderline, fontColor, fontAngle, fontIndex;
    u16 *iconPath;
    void *bitmap;                   /* icon: libgdiplus image drawn instead of the file's */
} TSymbol;

typedef struct { char *key; double min, max; TSymbol *sym; } TClass;  /* key: CP1250 bytes */

typedef struct TRenderer {
    TObj o;
    struct TLayer *layer;
    int type;                       /* 0 simple, 1 unique, 2 range */
    u16 *name, *field;
    int transparent;
    TSymbol *def;
    int n;
    TClass *cls;
} TRenderer;

typedef struct TLabel {
    TObj o;
    u16 *field, *fontName, *name;
    int fontSize, bold, italic, underline, color, show;
    double refScale, minScale, maxScale;
} TLabel;

typedef struct TField {
    TObj o;
    struct TLayer *layer;
    char name[12], type;            /* DBF type letter */
    int width, decimals, offset;
} TField;

typedef struct TLayer {
    TObj o;
    struct TMap *map;
    int vtype;                      /* 1 shapefile, 2 memory */
    int shapeType, shpType;         /* 0/1/3/5/8; shapefile's own type code */
    char *base;                     /* path without extension (UTF-8) */
    u16 *name, *source, *fileName;
    int visible;
    double minScale, maxScale;
    int n;
    TGeom **recs;                   /* one persistent geometry per record */
    int nfields, reclen;
    TField **fields;
    unsigned char *dbf;             /* raw DBF records, n * reclen bytes */
    int nsel, *sel;
    int editMode, editIndex;        /* 0 none, 1 edit shape, 2 add new shape */
    TGeom *edit;
    TRenderer *vr, *sr;
    TLabel *lr;
    long long dbfStamp;             /* size and mtime of the .dbf when it was read */
} TLayer;

typedef struct TMap {
    TObj o;
    int w, h, units, scaleBar, selColor, active, n;
    double cx, cy, upp;             /* view centre and map units per pixel */
    void *hwnd;
    TLayer **layers;                /* index 0 is drawn first */
} TMap;

/* tml.c */
int tml_lock(void);
void tml_unlock(int *unused);
#define LOCK __attribute__((cleanup(tml_unlock))) int tml_lk_ = tml_lock(); (void)tml_lk_
void *obj_new(size_t size, int kind);
void obj_free(void *p);
void *live(void *p, int kind);
u16 *u16dup(const u16 *s);
void u16out(const u16 *s, u16 *buf, int len);
char *to_cp1250(const u16 *s);
u16 *from_cp1250(const char *s);
u16 *from_utf8(const char *s);
char *to_utf8(const u16 *s);
TGeom *geom_new(int type);
TGeom *geom_clone(const TGeom *g);
void geom_free(TGeom *g);
void geom_extent(const TGeom *g, double *x0, double *y0, double *x1, double *y1);
int layer_extent(TLayer *l, double *x0, double *y0, double *x1, double *y1);
void layer_free(TLayer *l);
TLayer *layer_new(TMap *m, int vtype, int shapeType);
TSymbol *symbol_new(int type);
void symbol_free(TSymbol *s);
TRenderer *renderer_new(TLayer *l, int type, const u16 *field);
void renderer_free(TRenderer *r);
TLabel *label_new(const u16 *field);
void label_free(TLabel *lr);

#endif
