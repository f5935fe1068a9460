#!/bin/bash
# Tworzy o_podst.shp/.shx/.dbf i op_loc.dbf zgodne z las.sql (narzędzia shapelib).
set -euo pipefail
cd "$(dirname "$0")"
rm -f o_podst.shp o_podst.shx o_podst.dbf op_loc.dbf

shpcreate o_podst polygon
dbfcreate o_podst -n ID 10 0 -s ADR_FOR 25
dbfcreate op_loc -s ADR_FOR 25 -n X_POS 12 2 -n Y_POS 12 2 -n X_MOVE 10 2 -n Y_MOVE 10 2

# id, adres, x od, x do (y 600000-600400), jak g_subarea
id=0
while read -r x0 x1 adr; do
    id=$((id + 1))
    shpadd o_podst $x0 600000 $x0 600400 $x1 600400 $x1 600000 $x0 600000
    dbfadd o_podst $id "$adr"
    dbfadd op_loc "$adr" $(((x0 + x1) / 2)) 600200 0 0
done <<'EOF'
500000 500200 01-23-1-01-1     -a   -00
500200 500400 01-23-1-01-1     -b   -00
500400 500600 01-23-1-01-1     -c   -00
500600 500850 01-23-1-01-2     -a   -00
500850 501000 01-23-1-01-2     -b   -00
501000 501200 01-23-1-01-2     -c   -00
EOF

# Opisy oddziałów (część 6 adresu pusta)
dbfadd op_loc "01-23-1-01-1     -    -00" 500300 600350 0 0
dbfadd op_loc "01-23-1-01-2     -    -00" 500900 600350 0 0
