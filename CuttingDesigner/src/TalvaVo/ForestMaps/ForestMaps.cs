/*
 * Styles forest map layers loaded from shapefiles. Each method checks the layer's geometry type,
 * installs a simple, unique-value or label renderer, and fills in its symbols: colours, line
 * styles, or bitmap fill patterns from a given folder. The unique-value methods then walk every
 * shape and set its render value to one of the symbol keys, taken either from the layer's own
 * attributes or from database queries keyed by a shape attribute. CreatePasZreb and the two
 * RenderPasZrebShape overloads build the same key strings from the shared prefix constants, so a
 * single record can later be re-keyed against the symbols CreatePasZreb added. The point-layer
 * methods hide the marker and show two-line labels built from attribute fields, while the
 * database-driven methods open one reader per query and close it before the next.
 */
using System;
using System.Collections.Generic;
using System.Text;
using TalvaVo.TML;
#pragma warning disable 1591

namespace TalvaVo.ForestMaps
{
  /// <summary>
  /// Holds no state besides the two constants; every method works only on the layer and arguments
  /// passed in.
  /// </summary>
  static class ForestMaps
  {
    /// <summary>
    /// Prefix of the render key for shapes whose status is anything other than 1; the suffix is the
    /// number or "&gt; 9". Symbol keys and shape keys are both built from this text, so they must
    /// match exactly.
    /// </summary>
    public const string CONST_POZA_PLANEM = "poza pl. - dz. ";
    /// <summary>
    /// Prefix of the render key for shapes whose status equals 1, shared by CreatePasZreb and
    /// RenderPasZrebShape in the same way.
    /// </summary>
    public const string CONST_DO_PLANU = "do planu - dz. ";

    /// <summary>
    /// Only line layers are styled; any other layer is left untouched.
    /// </summary>
    public static void CreateOstLin( TMLVectorLayerShapefile layer, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.Line)
      {
        // Keyed by the is_tiny attribute. The default symbol is styled exactly like key "0": a
        // 2-pixel red solid line ending in a size-10 arrow.
        TMLVectorUniqueRenderer vur = layer.CreateVectorUniqueRenderer("is_tiny");
        TMLLineSymbol sym = (vur.GetDefaultSymbol() as TMLLineSymbol);
        sym.LineStyle = TMLSymbolLineStyle.LineStyleSolid;
        sym.LineWidth = 2;
        sym.LineColor = System.Drawing.Color.FromArgb(255, 20, 20);
        sym.SetLineEnding(TMLLineEndingType.EndingArrow, 10);

        TMLLineSymbol sym1 = (vur.AddSymbol("0", TMLSymbolType.smbtLine) as TMLLineSymbol);
        sym1.LineStyle = TMLSymbolLineStyle.LineStyleSolid;
        sym1.LineWidth = 2;
        sym1.LineColor = System.Drawing.Color.FromArgb(255, 20, 20);
        sym1.SetLineEnding(TMLLineEndingType.EndingArrow, 10);

        // Key "1" has no line, so those shapes are not drawn while the rest keep the red arrow.
        TMLLineSymbol sym2 = (vur.AddSymbol("1", TMLSymbolType.smbtLine) as TMLLineSymbol);
        sym2.LineStyle = TMLSymbolLineStyle.NoLine;
        sym2.LineWidth = 1;
        sym2.LineColor = System.Drawing.Color.FromArgb(255, 255, 255);

        // The selection renderer is styled separately, so selected lines keep the arrow but turn
        // dark grey and are drawn opaque.
        TMLVectorRenderer selRend = layer.GetSelectionVectorRenderer();
        TMLLineSymbol selSym = (selRend.GetDefaultSymbol() as TMLLineSymbol);
        selRend.SetTransparency(false);
        selSym.LineStyle = TMLSymbolLineStyle.LineStyleSolid;
        selSym.LineWidth = 2;
        selSym.LineColor = System.Drawing.Color.FromArgb(50, 50, 50);
        selSym.SetLineEnding(TMLLineEndingType.EndingArrow, 10);
      }
    }

    /// <summary>
    /// Runs without a geometry check: the layer always gets an outline-only red border of width 2
    /// and no fill.
    /// </summary>
    public static void CreateOstPol( TMLVectorLayerShapefile layer, bool bSetScale )
    {
      TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();

      TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
      sym.FillStyle=TMLSymbolFillStyle.NoFill;
      sym.LineWidth=2;
      sym.LineColor=System.Drawing.Color.FromArgb(200, 20, 20);
      sym.LineStyle=TMLSymbolLineStyle.LineStyleSolid;
      
      vr.SetTransparency(true);
    }

    public static void CreateWydzBl( TMLVectorLayerShapefile layer, bool bSetScale )
    {
      // Polygon layers get a solid yellow fill with a width-4 solid outline on a renderer with
      // transparency enabled; other layers are unchanged.
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();
        vr.SetTransparency(true);
        
        TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
        sym.FillStyle=TMLSymbolFillStyle.Solid;
        sym.FillColor=System.Drawing.Color.FromArgb(255, 255, 0);        
        sym.LineStyle = TMLSymbolLineStyle.LineStyleSolid;
        sym.LineWidth = 4;
      }
    }

    public static void CreateDzialZr( TMLVectorLayerShapefile layer, DBManager.IDBMBaseManager dbManager, string paternPath, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        TMLVectorUniqueRenderer vr = layer.CreateVectorUniqueRenderer("");
        vr.SetTransparency(true);

        // All six classes share the same red fill colour and differ only by the pattern file named
        // under paternPath.
        TMLPolygonSymbol symI = (vr.AddSymbol("I", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symI.FillColor = System.Drawing.Color.FromArgb(255, 0, 0);       
        symI.BitmapBrush = System.IO.Path.Combine(paternPath, "ri.bmp");

        TMLPolygonSymbol symII = (vr.AddSymbol("II", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symII.FillColor = System.Drawing.Color.FromArgb(255, 0, 0);
        symII.BitmapBrush = System.IO.Path.Combine(paternPath, "rii.bmp");

        TMLPolygonSymbol symIII = (vr.AddSymbol("III", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symIII.FillColor = System.Drawing.Color.FromArgb(255, 0, 0);
        symIII.BitmapBrush = System.IO.Path.Combine(paternPath, "riii.bmp");

        TMLPolygonSymbol symIV = (vr.AddSymbol("IV", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symIV.FillColor = System.Drawing.Color.FromArgb(255, 0, 0);
        symIV.BitmapBrush = System.IO.Path.Combine(paternPath, "riv.bmp");

        TMLPolygonSymbol symV = (vr.AddSymbol("V", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symV.FillColor = System.Drawing.Color.FromArgb(255, 0, 0);
        symV.BitmapBrush = System.IO.Path.Combine(paternPath, "rv.bmp");

        TMLPolygonSymbol symBrak = (vr.AddSymbol("Brak", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symBrak.FillColor = System.Drawing.Color.FromArgb(255, 0, 0);
        symBrak.BitmapBrush = System.IO.Path.Combine(paternPath, "rbrak.bmp");
      }

      // Without an adr_for field no shape receives a render value.
      int iAdresFieldIndex = layer.FindFieldIndex("adr_for");
      if (iAdresFieldIndex >= 0)
      {
        int iShapeCount = layer.GetShapesCount();
        for (int i = 0; i < iShapeCount; i++)
        {
          string sAdresField = layer.ReadStringAttribute(i, iAdresFieldIndex);
          // Joins stand measures to stands and to the measure table, keeps MEASURE_NR between
          // '3111' and '3150' compared as strings, and matches the stand by TEMP_ADRESS_FOREST. A
          // null attribute becomes an empty string, and each single quote is doubled so the
          // address stays inside the SQL literal.
          string sql = "SELECT F_AROD_CUE.MEASURE_CD FROM ((F_AROD_CUE INNER JOIN F_ARODES ON F_AROD_CUE.ARODES_INT_NUM = F_ARODES.ARODES_INT_NUM)"
                     + "    INNER JOIN F_MEASURE ON F_AROD_CUE.MEASURE_CD = F_MEASURE.MEASURE_CD)"
                     + " WHERE MEASURE_NR >= '3111' AND MEASURE_NR <= '3150' AND F_ARODES.TEMP_ADRESS_FOREST = '" + (sAdresField ?? string.Empty).Replace("'", "''") + "'";
          System.Data.IDataReader dr = dbManager.Connection.ExecuteReader(sql);
          // Only the first returned row is used; when no row comes back the shape is keyed Brak.
          if (dr.Read())
          {
            string sValue = dr.GetString(0);
            // Prefixes are tested so that a longer numeral wins over its shorter prefixes: "IV"
            // before "I", and "III" before "II" and "I". For example "IVb" fails the "V" test on
            // its first letter and then matches "IV"; "IIa" fails "IV" and "III" and matches "II".
            // Any value not starting with V or I, including an empty one, is keyed Brak.
            if (sValue.Length > 0 && sValue.Substring(0, 1) == "V")
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("V");
            }
            else if (sValue.Length > 1 && sValue.Substring(0, 2) == "IV")
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("IV");
            }
            else if (sValue.Length > 2 && sValue.Substring(0, 3) == "III")
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("III");
            }
            else if (sValue.Length > 1 && sValue.Substring(0, 2) == "II")
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("II");
            }
            else if (sValue.Length > 0 && sValue.Substring(0, 1) == "I")
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("I");
            }
            else
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("Brak");
            }
          }
          else
          {
            ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("Brak");
          }
          // Closed inside the loop, so each shape's reader is released before the next query
          // opens.
          dr.Close();
        }
      }
    }

    /// <summary>
    /// Builds twenty polygon symbols with dashed 1-pixel outlines: ten red-toned keys with the
    /// CONST_DO_PLANU prefix and ten blue-toned keys with the CONST_POZA_PLANEM prefix, each
    /// numbered 1 to 9 plus "&gt; 9". Each shape is then keyed by its NR_DZ and STATUS attributes.
    /// </summary>
    public static void CreatePasZreb( TMLVectorLayerShapefile layer, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        TMLVectorUniqueRenderer vr = layer.CreateVectorUniqueRenderer("");
        vr.SetTransparency(true);
        TMLPolygonSymbol symbols;

        for (int i = 1; i <= 10; ++i)
        {
          string value = ForestMaps.CONST_DO_PLANU + i.ToString();
          // The tenth key collects every number above 9, matching the "> 9" text produced for such
          // shapes below.
          if (i == 10)
            value = "do planu - dz. > 9";

          symbols = (vr.AddSymbol(value, TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
          // Shade index: from 1 to 6 it follows i, then it alternates 5, 6, 5, 6 for i = 7 to 10,
          // so the two darkest shades repeat.
          int iColorValue = i;
          if (i <= 6)
            iColorValue = i;
          else if (i % 2 == 0)
            iColorValue = 6;
          else
            iColorValue = 5;
          // Red stays 255 while green and blue drop by 40 per shade: index 1 gives (255, 200, 200)
          // and index 6 gives (255, 0, 0).
          symbols.FillColor = System.Drawing.Color.FromArgb(255, 240 - iColorValue * 40, 240 - iColorValue * 40);
          symbols.LineWidth = 1;
          symbols.LineStyle = TMLSymbolLineStyle.LineStyleDash;
        }

        for (int i = 1; i <= 10; ++i)
        {
          string value = ForestMaps.CONST_POZA_PLANEM + i.ToString();
          if (i == 10)
            value = "poza pl. - dz. > 9";

          symbols = (vr.AddSymbol(value, TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
          int iColorValue = i;
          if (i <= 6)
            iColorValue = i;
          else if (i % 2 == 0)
            iColorValue = 6;
          else
            iColorValue = 5;
          // Same shade steps with blue held at 255; for example index 3 gives (120, 120, 255).
          symbols.FillColor = System.Drawing.Color.FromArgb(240 - iColorValue * 40, 240 - iColorValue * 40, 255);
          symbols.LineWidth = 1;
          symbols.LineStyle = TMLSymbolLineStyle.LineStyleDash;
        }

        int iNumFieldIndex = layer.FindFieldIndex("NR_DZ");
        int iStatusFieldIndex = layer.FindFieldIndex("STATUS");
        int iShapeCount = layer.GetShapesCount();
        // Shapes are keyed only when both NR_DZ and STATUS exist. A number of 0 or below yields a
        // key such as the prefix followed by "0", and no symbol was added for that key.
        if (iNumFieldIndex >= 0 && iStatusFieldIndex >= 0)
        {
          for (int i = 0; i < iShapeCount; i++)
          {
            string value;
            int iValue = layer.ReadIntegerAttribute(i, iNumFieldIndex);
            string text;
            if (iValue > 9)
              text = "> 9"; 
            else
              text = iValue.ToString();

            // Only a STATUS of exactly 1 selects CONST_DO_PLANU; every other value, including 0,
            // selects CONST_POZA_PLANEM.
            if (layer.ReadIntegerAttribute(i, iStatusFieldIndex) == 1)
              value = ForestMaps.CONST_DO_PLANU + text; 
            else
              value = ForestMaps.CONST_POZA_PLANEM + text; 

            ((TMLVectorLayer)layer).GetShape(i).SetRenderValue(value);
          }
        }
      }
    }

    /// <summary>
    /// Keys polygons by the status_txt attribute. The four listed status texts get pattern fills
    /// from patternPath with no outline. An empty status and the default symbol both have neither
    /// fill nor outline, so those shapes are invisible. No per-shape render values are set here.
    /// </summary>
    public static void CreateWydzReb( TMLVectorLayerShapefile layer, string patternPath, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        TMLVectorUniqueRenderer vr = layer.CreateVectorUniqueRenderer("status_txt");
        vr.SetTransparency(true);

        TMLPolygonSymbol obligatoryjny = (vr.AddSymbol("obligatoryjny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        obligatoryjny.LineStyle = TMLSymbolLineStyle.NoLine;
        obligatoryjny.BitmapBrush = System.IO.Path.Combine(patternPath, "o.bmp");
        
        TMLPolygonSymbol rezerwowy = (vr.AddSymbol("rezerwowy", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        rezerwowy.LineStyle = TMLSymbolLineStyle.NoLine;
        rezerwowy.BitmapBrush = System.IO.Path.Combine(patternPath, "r.bmp");

        TMLPolygonSymbol potencjalny = (vr.AddSymbol("potencjalny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        potencjalny.LineStyle = TMLSymbolLineStyle.NoLine;
        potencjalny.BitmapBrush = System.IO.Path.Combine(patternPath, "p.bmp");

        TMLPolygonSymbol rozHorDem = (vr.AddSymbol("błąd", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        rozHorDem.LineStyle = TMLSymbolLineStyle.NoLine;
        rozHorDem.BitmapBrush = System.IO.Path.Combine(patternPath, "b.bmp");

        TMLPolygonSymbol symEmpty = (vr.AddSymbol("", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symEmpty.LineStyle = TMLSymbolLineStyle.NoLine;
        symEmpty.FillStyle = TMLSymbolFillStyle.NoFill;

        TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
        sym.FillStyle = TMLSymbolFillStyle.NoFill;
        sym.LineStyle = TMLSymbolLineStyle.NoLine;
      }
    }

    public static void CreateWydzPol( TMLVectorLayerShapefile layer, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        // Without an id_adres field the method returns before creating any renderer.
        int iAdresField = layer.FindFieldIndex("id_adres");
        if (iAdresField < 0)
          return;

        // Polygons get a light grey (200, 200, 200) outline and no fill.
        TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();
        
        TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
        sym.LineColor=System.Drawing.Color.FromArgb(200, 200, 200);
        sym.FillStyle = TMLSymbolFillStyle.NoFill;        
      }
    }

    /// <summary>
    /// Classifies each polygon stand by comparing the age of its leading species with a target age
    /// from the database. Each shape is keyed rębny, bliskorębny, przeszłorębny, or an empty value.
    /// When silv is not empty, the first query is limited to rows with that SILVICULTURE_CD.
    /// </summary>
    public static void CreateWydzPolRebPrzed( TMLVectorLayerShapefile layer, DBManager.IDBMBaseManager dbManager, ProgressMapDelegate progressDelgate,
      String silv, bool bSetScale )
    {
      // Age-band flags, reset at the top of every loop pass so one shape's result never carries
      // into the next.
      bool valueB = false;
      bool valueA = false;
      bool valueC = false;
      bool valueP = false;

      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        int iAdresField = layer.FindFieldIndex("id_adres");
        if (iAdresField < 0)
          return;

        TMLVectorUniqueRenderer vr = (TMLVectorUniqueRenderer)layer.CreateVectorUniqueRenderer("");
        vr.SetTransparency(true);

        // Three grey fills from light to dark share a dark grey outline; the default symbol has no
        // fill.
        TMLPolygonSymbol blizNorm = (vr.AddSymbol("bliskorębny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        blizNorm.FillColor = System.Drawing.Color.FromArgb(225, 225, 225);
        blizNorm.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);
        
        TMLPolygonSymbol reb = (vr.AddSymbol("rębny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        reb.FillColor = System.Drawing.Color.FromArgb(130, 130, 130);
        reb.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol przeszRebny = (vr.AddSymbol("przeszłorębny", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        przeszRebny.FillColor = System.Drawing.Color.FromArgb(80, 80, 80);
        przeszRebny.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);
        
        TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
        sym.FillColor = System.Drawing.Color.FromArgb(255, 255, 255);
        sym.FillStyle = TMLSymbolFillStyle.NoFill;

        int iPrecentFull = 0;
        {
          int iShapeCount = layer.GetShapesCount();
          for (int i = 0; i < iShapeCount; i++)
          {
            // Truncated percentage of shapes processed; the delegate fires only when it rises, so
            // at most once per percent. With 250 shapes it first fires at i = 3, where 1.2
            // truncates to 1. An empty layer never enters the loop.
            int iPrecent = (int)((double)i / iShapeCount * 100);
            if (iPrecent > iPrecentFull)
            {
              iPrecentFull = iPrecent;
              progressDelgate.Invoke();
            }

            valueA = false;
            valueC = false;
            valueB = false;
            valueP = false;
            string sql;
            int iTargetAge = 0;
            int iActualAge = 0;

            int iAdresId = layer.ReadIntegerAttribute(i, iAdresField);
            // Apostrophes in silv are doubled so it stays inside the SQL literal; the stand id is
            // an integer and is appended directly.
            if (silv.Length > 0)
              sql = "SELECT AREA_TYPE_CD, ROTATION_AGE, ADROD_CUTTING_AGE FROM F_SUBAREA WHERE SILVICULTURE_CD = '" + silv.Replace("'", "''")
                  + "' AND ARODES_INT_NUM = " + iAdresId.ToString();
            else
              sql = "SELECT AREA_TYPE_CD, ROTATION_AGE, ADROD_CUTTING_AGE FROM F_SUBAREA WHERE ARODES_INT_NUM = " + iAdresId.ToString();
            System.Data.IDataReader dr = dbManager.Connection.ExecuteReader( sql );
            if (dr.Read() == true)
            {
              // The target age comes from ROTATION_AGE, falling back to ADROD_CUTTING_AGE when
              // that is null. If both are null it stays 0, matches no band below, and the shape
              // ends with an empty key. Only the first row is read.
              if (dr.GetValue(1) != DBNull.Value)
                iTargetAge = Convert.ToInt32(dr.GetValue(1));
              else if (dr.GetValue(2) != DBNull.Value)
                iTargetAge = Convert.ToInt32(dr.GetValue(2));
            }
            else
            {
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("");
              // A stand with no F_SUBAREA row gets an empty key and skips the age query; the
              // reader is closed first so none is left open when the loop moves on.
              dr.Close();
              continue;
            }
            dr.Close();

            // The actual age is the SPECIES_AGE of the first-ranked species in the first-ranked
            // storey; with no row or a null age it stays 0.
            sql = "SELECT SPECIES_CD, SPECIES_AGE FROM F_AROD_STOREY"
                + " INNER JOIN F_STOREY_SPECIES ON F_AROD_STOREY.ARODES_INT_NUM = F_STOREY_SPECIES.ARODES_INT_NUM AND F_AROD_STOREY.STOREY_CD = F_STOREY_SPECIES.STOREY_CD"
                + " WHERE STOREY_RANK_ORDER = 1 AND SPECIES_RANK_ORDER = 1 AND F_AROD_STOREY.ARODES_INT_NUM = " + iAdresId.ToString();
            dr = dbManager.Connection.ExecuteReader( sql );
            if (dr.Read() == true && dr.GetValue(1) != DBNull.Value)
              iActualAge = Convert.ToInt32(dr.GetValue(1));
            dr.Close();

            // Bands are counted back from the target. For targets 30 to 70, P covers target-9 to
            // target, A covers target-19 to target-10, and C anything above target. For example,
            // target 60 gives A 41–50, P 51–60 and C 61 up, so an age of 45 sets A.
            if (iTargetAge >= 30 && iTargetAge <= 70)
            {
              if (iActualAge >= iTargetAge - 9 && iActualAge <= iTargetAge)
                valueP = true;
              if (iActualAge >= iTargetAge - 19 && iActualAge <= iTargetAge - 10)
                valueA = true;
              if (iActualAge > iTargetAge)
                valueC = true;
            }
            else if (iTargetAge == 80)
            {
              // A target of exactly 80 uses wider bands: P 61–80, A 51–60, C above 80. Targets
              // between the branches, such as 75 or 85, set no flag.
              if (iActualAge >= iTargetAge - 19 && iActualAge <= iTargetAge)
                valueP = true;
              if (iActualAge >= iTargetAge - 29 && iActualAge <= iTargetAge - 20)
                valueA = true;
              if (iActualAge > iTargetAge)
                valueC = true;
            }
            else if (iTargetAge >= 90 && iTargetAge <= 140)
            {
              // For targets 90 to 140 a fourth band B is added: B target-39 to target-30, A
              // target-29 to target-20, P target-19 to target. For example, target 100 gives B
              // 61–70, A 71–80, P 81–100 and C 101 up, so an age of 85 sets P.
              if (iActualAge >= iTargetAge - 39 && iActualAge <= iTargetAge - 30)
                valueB = true;
              if (iActualAge >= iTargetAge - 29 && iActualAge <= iTargetAge - 20)
                valueA = true;
              if (iActualAge >= iTargetAge - 19 && iActualAge <= iTargetAge)
                valueP = true;
              if (iActualAge > iTargetAge)
                valueC = true;
            }
            else if (iTargetAge >= 160)
            {
              // From 160 upward the lower bands are fixed ages rather than offsets: B 121–130, A
              // 131–140, P 141 up to the target. Targets from 141 to 159 match no branch.
              if (iActualAge >= 121 && iActualAge <= 130)
                valueB = true;
              if (iActualAge >= 131 && iActualAge <= 140)
                valueA = true;
              if (iActualAge >= 141 && iActualAge <= iTargetAge)
                valueP = true;
              if (iActualAge > iTargetAge)
                valueC = true;
            }

            // P is checked first, then A or B (both give bliskorębny), then C. Within each branch
            // the bands do not overlap, so at most one flag is set. An age below every band leaves
            // the key empty.
            if (valueP == true)
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("rębny");
            else if (valueA == true || valueB == true)
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("bliskorębny");
            else if (valueC == true)
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("przeszłorębny");
            else
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue("");

          }
        }

      }
    }

    /// <summary>
    /// Keys each polygon by the SILVICULTURE_CD of its stand's first F_SUBAREA row, looked up
    /// through id_adres. Six codes get grey fills running from light (GZ) to dark (O), all with the
    /// same outline; the default symbol has no fill.
    /// </summary>
    public static void CreateWydzPolGosp( TMLVectorLayerShapefile layer, DBManager.IDBMBaseManager dbManager, ProgressMapDelegate progressDelgate,
      bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        int iAdresField = layer.FindFieldIndex("id_adres");
        if (iAdresField < 0)
          return;

        TMLVectorUniqueRenderer vr = (TMLVectorUniqueRenderer)layer.CreateVectorUniqueRenderer("");
        vr.SetTransparency(true);

        TMLPolygonSymbol symGZ = (vr.AddSymbol("GZ", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symGZ.FillColor = System.Drawing.Color.FromArgb(200, 200, 200);
        symGZ.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol symGPZ = (vr.AddSymbol("GPZ", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symGPZ.FillColor = System.Drawing.Color.FromArgb(160, 160, 160);
        symGPZ.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol symGP = (vr.AddSymbol("GP", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symGP.FillColor = System.Drawing.Color.FromArgb(120, 120, 120);
        symGP.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol symR = (vr.AddSymbol("R", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symR.FillColor = System.Drawing.Color.FromArgb(100, 100, 100);
        symR.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol symS = (vr.AddSymbol("S", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symS.FillColor = System.Drawing.Color.FromArgb(80, 80, 80);
        symS.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol symO = (vr.AddSymbol("O", TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
        symO.FillColor = System.Drawing.Color.FromArgb(60, 60, 60);
        symO.LineColor = System.Drawing.Color.FromArgb(100, 100, 100);

        TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
        sym.FillColor = System.Drawing.Color.FromArgb(255, 255, 255);
        sym.FillStyle = TMLSymbolFillStyle.NoFill;

        int iPrecentFull = 0;
        {
          int iShapeCount = layer.GetShapesCount();
          for (int i = 0; i < iShapeCount; i++)
          {
            int iPrecent = (int)((double)i / iShapeCount * 100);
            if (iPrecent > iPrecentFull)
            {
              iPrecentFull = iPrecent;
              progressDelgate.Invoke();
            }
            int iAdresId = layer.ReadIntegerAttribute(i, iAdresField);
            string sql = "SELECT SILVICULTURE_CD FROM F_SUBAREA WHERE ARODES_INT_NUM = " + iAdresId.ToString();
            System.Data.IDataReader dr = dbManager.Connection.ExecuteReader(sql);
            // When the stand has no row, the shape's render value is not set at all, whereas
            // CreateWydzPolRebPrzed sets an empty key. A null code becomes an empty string through
            // Convert.ToString.
            if (dr.Read() == true)
            {
              string sil = Convert.ToString(dr.GetValue(0));
              ((TMLVectorLayer)layer).GetShape(i).SetRenderValue(sil);
            }
            dr.Close();
          }
        }
      }
    }

    /// <summary>
    /// ostColor chooses between a unique renderer that gives each distinct nr_ost value its own
    /// random colour and a simple dashed dark grey outline of width 3. The labels flag separately
    /// decides whether nr_ost labels are set up.
    /// </summary>
    public static void CreateOddzPol( TMLVectorLayerShapefile layer, bool ostColor, bool labels, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPolygon)
      {
        if (ostColor)
        {
          int iOstFieldNumber = layer.FindFieldIndex("nr_ost");
          if (iOstFieldNumber >= 0)
          {
            TMLVectorUniqueRenderer vr = layer.CreateVectorUniqueRenderer("nr_ost");
            Random rand = new Random();
            // Tracks which nr_ost values already have a symbol, so each distinct value is added
            // once however many shapes share it.
            List<int> vals = new List<int>();
            for (int i = 0, si = layer.GetShapesCount(); i < si; ++i)
            {
              int val = layer.ReadIntegerAttribute(i, iOstFieldNumber);
              if (vals.Contains(val) == false)
              {
                TMLPolygonSymbol sym = (vr.AddSymbol(val.ToString(), TMLSymbolType.smbtPolygon) as TMLPolygonSymbol);
                // Each channel is 100 plus up to 150, giving 100 to 249 and avoiding very dark
                // tones. A new Random per call means the colours are not reproducible between
                // calls.
                sym.FillColor = System.Drawing.Color.FromArgb(100 + (int)(rand.NextDouble() * 150.0), 100 + (int)(rand.NextDouble() * 150.0), 100 + (int)(rand.NextDouble() * 150.0));
                vals.Add(val);
              }
            }
          }
        }
        else
        {
          TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();

          TMLPolygonSymbol sym = (vr.GetDefaultSymbol() as TMLPolygonSymbol);
          sym.FillStyle = TMLSymbolFillStyle.NoFill;
          sym.LineWidth = 3;
          sym.LineColor = System.Drawing.Color.FromArgb(80, 80, 80);
          sym.LineStyle = TMLSymbolLineStyle.LineStyleDash;
        }

        if (labels)
        {
          // Labels are set up only when the nr_ost field exists; otherwise no label renderer is
          // created on this branch.
          int iOstFieldNumber = layer.FindFieldIndex("nr_ost");
          if (iOstFieldNumber >= 0)
          {
            TMLLabelRenderer lr = layer.CreateLabelRenderer("nr_ost");
            lr.FontSize = 16;
            lr.FontName = "Arial";
            lr.FontItalic = true;
            lr.FontBold = true;
            lr.LabelColor = System.Drawing.Color.Black;
            lr.RefScale = 11000;
          }
        }
        else
        {
          layer.CreateLabelRenderer("");
        }
      }
    }

    /// <summary>
    /// For point layers, hides the marker so only text shows and labels each point with g_l above
    /// g_m on two lines. If g_m is missing, the label renderer is still keyed on g_l but no
    /// combined label values are set.
    /// </summary>
    public static void CreateCompartmentDesc( TMLVectorLayerShapefile layer, bool bSetScale )
    {
      if (layer.GetShapeType() == TMLGGeometryType.geomtPoint)
      {
        TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();
        TMLPointSymbol sym = (vr.GetDefaultSymbol() as TMLPointSymbol);
        sym.PointStyle = TMLSymbolPointStyle.PointStyleNoPoint;

        int g_l = layer.FindFieldIndex("g_l");
        if (g_l >= 0)
        {
          TMLLabelRenderer labels = layer.CreateLabelRenderer( "g_l" );
          labels.FontSize = 14;
          labels.FontName = "Arial";
          labels.FontItalic = true;
          labels.FontBold = true;
          labels.RefScale = 11000;
          int g_m = layer.FindFieldIndex("g_m");
          if (g_m >= 0)
          {
            int iShapeCount = layer.GetShapesCount();
            for (int i = 0; i < iShapeCount; i++)
            {
              ((TMLVectorLayer)layer).GetShape(i).SetLabelValue(layer.ReadStringAttribute(i, g_l) + "\n" + layer.ReadStringAttribute( i, g_m ));
            }
          }
        }
      }
    }

    /// <summary>
    /// Same pattern as CreateCompartmentDesc using p_l over p_m, with smaller grey text at
    /// reference scale 10000.
    /// </summary>
    public static void CreateSubareaDesc(TMLVectorLayerShapefile layer, string sMapType, bool bSetScale)
    {
      string p_l = "p_l";
      string p_m = "p_m";      

      if (layer.GetShapeType() == TMLGGeometryType.geomtPoint)
      {
        TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();
        TMLPointSymbol sym = (vr.GetDefaultSymbol() as TMLPointSymbol);
        sym.PointStyle = TMLSymbolPointStyle.PointStyleNoPoint;

        int p_l_adr = layer.FindFieldIndex(p_l);
        if (p_l_adr >= 0)
        {
          TMLLabelRenderer labels = layer.CreateLabelRenderer(p_l);
          labels.FontSize = 8;
          labels.FontName = "Arial";
          labels.FontItalic = true;
          labels.FontBold = true;
          labels.LabelColor = System.Drawing.Color.FromArgb(100, 100, 100);
          labels.RefScale = 10000;
          int p_m_adr = layer.FindFieldIndex(p_m);
          if (p_m_adr >= 0)
          {
            int iShapeCount = layer.GetShapesCount();
            for (int i = 0; i < iShapeCount; i++)
            {
              ((TMLVectorLayer)layer).GetShape(i).SetLabelValue(layer.ReadStringAttribute(i, p_l_adr) + "\n" + layer.ReadStringAttribute(i, p_m_adr));
            }
          }
        }       
      }
    }

    /// <summary>
    /// Like CreateSubareaDesc, but the first label line is p_l and g_m joined by a space, with p_m
    /// on the second line. For example, p_l "a", g_m "1.5" and p_m "x" give "a 1.5\nx". Labels are
    /// set up only when p_l is found and g_m has an index greater than 0.
    /// </summary>
    public static void CreateSubareaDescWArea(TMLVectorLayerShapefile layer, string sMapType, bool bSetScale)
    {
      string p_l = "p_l";
      string p_m = "p_m";
      string g_m = "g_m";

      if (layer.GetShapeType() == TMLGGeometryType.geomtPoint)
      {
        TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();
        TMLPointSymbol sym = (vr.GetDefaultSymbol() as TMLPointSymbol);
        sym.PointStyle = TMLSymbolPointStyle.PointStyleNoPoint;

        int p_l_adr = layer.FindFieldIndex(p_l);
        int g_m_adr = layer.FindFieldIndex(g_m);
        if (p_l_adr >= 0 && g_m_adr > 0)
        {
          TMLLabelRenderer labels = layer.CreateLabelRenderer(p_l);
          labels.FontSize = 8;
          labels.FontName = "Arial";
          labels.FontItalic = true;
          labels.FontBold = true;
          labels.LabelColor = System.Drawing.Color.FromArgb(100, 100, 100);
          labels.RefScale = 10000;
          int p_m_adr = layer.FindFieldIndex(p_m);
          if (p_m_adr >= 0)
          {
            int iShapeCount = layer.GetShapesCount();
            for (int i = 0; i < iShapeCount; i++)
            {
              TMLGGeometry shape = ((TMLVectorLayer)layer).GetShape(i);
              shape.SetLabelValue(layer.ReadStringAttribute(i, p_l_adr) + " " + layer.ReadStringAttribute(i, g_m_adr) + "\n" + layer.ReadStringAttribute(i, p_m_adr));
            }
          }
        }
      }
    }

    /// <summary>
    /// Like CreateSubareaDesc, except the second label line is g_m instead of p_m.
    /// </summary>
    public static void CreateSubareaDescWAreaGosp(TMLVectorLayerShapefile layer, string sMapType, bool bSetScale)
    {
      string p_l = "p_l";
      string g_m = "g_m";

      if (layer.GetShapeType() == TMLGGeometryType.geomtPoint)
      {
        TMLVectorRenderer vr = layer.CreateVectorSimpleRenderer();
        TMLPointSymbol sym = (vr.GetDefaultSymbol() as TMLPointSymbol);
        sym.PointStyle = TMLSymbolPointStyle.PointStyleNoPoint;

        int p_l_adr = layer.FindFieldIndex(p_l);
        if (p_l_adr >= 0)
        {
          TMLLabelRenderer labels = layer.CreateLabelRenderer(p_l);
          labels.FontSize = 8;
          labels.FontName = "Arial";
          labels.FontItalic = true;
          labels.FontBold = true;
          labels.LabelColor = System.Drawing.Color.FromArgb(100, 100, 100);
          labels.RefScale = 10000;
          int g_m_adr = layer.FindFieldIndex(g_m);
          if (g_m_adr >= 0)
          {
            int iShapeCount = layer.GetShapesCount();
            for (int i = 0; i < iShapeCount; i++)
            {
              ((TMLVectorLayer)layer).GetShape(i).SetLabelValue(layer.ReadStringAttribute(i, p_l_adr) + "\n" + layer.ReadStringAttribute(i, g_m_adr));
            }
          }
        }
      }
    }

    /// <summary>
    /// Re-keys one record from its status and nr_dz attributes; if either field is missing, the
    /// shape keeps its current render value.
    /// </summary>
    public static void RenderPasZrebShape(TMLVectorLayerBase layer, int recordIndex)
    {
      int iSTATUSFieldIndex = layer.FindFieldIndex("status");
      int iNR_DZFieldIndex = layer.FindFieldIndex("nr_dz");
      if (iNR_DZFieldIndex >= 0 && iSTATUSFieldIndex >= 0)
      {
        int iStatus = layer.ReadIntegerAttribute(recordIndex, iSTATUSFieldIndex);
        int iNr = layer.ReadIntegerAttribute(recordIndex, iNR_DZFieldIndex);

        RenderPasZrebShape(layer, recordIndex, iNr, iStatus);
      }
    }

    /// <summary>
    /// Builds the same key as the loop in CreatePasZreb: numbers above 9 become "&gt; 9", a status
    /// of 1 selects CONST_DO_PLANU and anything else CONST_POZA_PLANEM. For example, nrDz 12 with
    /// status 1 gives "do planu - dz. &gt; 9", and nrDz 4 with status 0 gives "poza pl. - dz. 4".
    /// </summary>
    public static void RenderPasZrebShape(TMLVectorLayerBase layer, int recordIndex, int nrDz, int status)
    {

      string value;
      string text;
      if (nrDz > 9)
        text = "> 9";
      else
        text = nrDz.ToString();

      if (status == 1)
        value = ForestMaps.CONST_DO_PLANU + text;
      else
        value = ForestMaps.CONST_POZA_PLANEM + text;

      layer.GetShape(recordIndex).SetRenderValue(value);
    }
  }
}
