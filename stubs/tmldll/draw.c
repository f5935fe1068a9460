/* Stand-in for the native map engine tmldll.dll: drawing entry points. They draw nothing yet; the
   hdc they get under Mono is libgdiplus's GpGraphics (see tml.h for the objects to draw). */
#include "tml.h"

EXPORT int TMLMapDrawAsBitmap(void *h, void *hdc, int x, int y) { LOCK; return live(h, K_MAP) ? 0 : 1; }
EXPORT int TMLMapDrawObject(void *h, void *hdc, void *shape, int color) { LOCK; return live(h, K_MAP) ? 0 : 1; }
EXPORT int TMLMapDrawEditedPoint(void *h, void *hdc, double x, double y) { LOCK; return live(h, K_MAP) ? 0 : 1; }
