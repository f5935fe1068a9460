/*
 * Computes a cutting status and a planned measure for one subarea, keyed by ARODES_INT_NUM,
 * reading everything through the shared database manager. ComputeSubarea reads the existing cues
 * and the subarea attributes, derives an age-based SubareaCuttingStatus by comparing stand age
 * with rotation age, and turns it into a status letter using the CuttingConfigurator thresholds.
 * When a measure must be assigned, it calls readConfAssingTab, which searches F_CUT_ASSIGN with
 * progressively looser filters, and falls back to readAvgNawrotTab for an averaged recut interval.
 * Every string value placed into the built SQL goes through SqlQuote. Each reader is closed before
 * the next query runs on the same connection.
 */
using System;
using System.Data;
using System.Text;
using TalvaVo.DBManager;


namespace CuttingDesigner.Misc
{
    /// <summary>
    /// Holds only a database manager, so one instance can evaluate any number of subareas in
    /// sequence with no state carried between calls.
    /// </summary>
    public class ComputeCuttingDesginer
    {
        /// <summary>
        /// Compared with the upper-cased MEASURE_CD of each cue row. A match makes ComputeSubarea
        /// return early with all outputs at their defaults.
        /// </summary>
        public const string CONST_NO_CUE = "BRAK WSK";
        /// <summary>
        /// Provides the connection used for every query and scalar lookup in this class.
        /// </summary>
        private DBMBaseManager dbManager = null;

        /// <summary>
        /// The manager is only stored here. Its Connection is used on every call, so it must be
        /// open before ComputeSubarea runs.
        /// </summary>
        public ComputeCuttingDesginer(DBMBaseManager dbManager)
        {
            this.dbManager = dbManager;
        }

        /// <summary>
        /// iArodesIntNum selects the subarea being evaluated. iFDArodesIntNum selects which
        /// F_CUT_ASSIGN rows the measure lookup uses. forceStatus makes the measure lookup run even
        /// when no status letter was derived. sStatus ends as "o", "r", "p" or empty. desc is left
        /// empty when the method returns early.
        /// </summary>
        public void ComputeSubarea(int iArodesIntNum, CuttingConfigurator cuttingConf, int iFDArodesIntNum, bool forceStatus,
            out string sStatus, out string measureCd, out double nSubArea, out int iNawrot, out int iOkresOdn, out int iIsHal, out int iIsAc, out string desc,
            out int warningFl, out bool isOchronne, out int procent)
        {
            // Every out parameter is given its default first. These are exactly the values the
            // caller receives after either early return.
            measureCd = "";
            sStatus = "";
            nSubArea = 0.0;
            iNawrot = 0;
            iOkresOdn = 0;
            iIsHal = 0;
            iIsAc = 0;
            desc = "";
            warningFl = 0;
            isOchronne = false;
            procent = 0;

            string sSiteTypeCd = "";
            string sMoisturyCd = "";

            string sForestPecCd = "";
            string sSilviCultureCd = "";

            string sMeasureCdWSkJuz = "";
            string sMeasureCdWSkZamiar = "";

            int iProcentJuz = 0;
            int iReconstrPeriod = 0;

            bool bLasyGwar = false;

            bool bLasyOchr = false;

            bool bWysJuz = false;

            bool bWydzZupel = false;
            bool bWydzZlozone = false;
            bool bWydzIIIA = false;

            bool brakWSK = false;

            // NieRebny is the fallback. It stays in place whenever stand age falls in none of the
            // age bands below, or when the rotation age lies outside every handled range.
            SubareaCuttingStatus subareaCuttingStatus = SubareaCuttingStatus.NieRebny;

            subareaCuttingStatus = SubareaCuttingStatus.NieRebny;

            // Any matching row at all sets bLasyGwar. The row's contents are never read.
            IDataReader rdSP = this.dbManager.Connection.ExecuteReader("SELECT * FROM F_AROD_STAND_PEC WHERE FOREST_PEC_CD = 'WYŻYW' AND ARODES_INT_NUM = " + iArodesIntNum);
            if (rdSP.Read())
            {
                bLasyGwar = true;
            }
            rdSP.Close();
            // Only cues whose measure number is between 3111 and 3150 are read, plus the explicit
            // no-cue code. Any returned row counts as an existing cue.
            IDataReader rdCUE = this.dbManager.Connection.ExecuteReader("SELECT F_AROD_CUE.MEASURE_CD, F_AROD_CUE.LARGE_TIMBER_PERC FROM F_AROD_CUE INNER JOIN F_MEASURE ON F_AROD_CUE.MEASURE_CD = F_MEASURE.MEASURE_CD WHERE ((MEASURE_NR >= '3111' AND MEASURE_NR <= '3150' ) OR F_AROD_CUE.MEASURE_CD = 'BRAK WSK ') AND ARODES_INT_NUM = " + iArodesIntNum);
            // When several cue rows exist, the last one decides the measure code and the
            // percentage. The three bWydz flags, by contrast, accumulate across all rows.
            while (rdCUE.Read())
            {
                bWysJuz = true;
                sMeasureCdWSkJuz = rdCUE.GetString(0);
                sMeasureCdWSkJuz = sMeasureCdWSkJuz.ToUpper();
                if (sMeasureCdWSkJuz == CONST_NO_CUE)
                {
                    brakWSK = true;
                }
                // A trailing "U" is stripped before classification, so for example "IAU" becomes
                // "IA" and sets bWydzZupel.
                if (sMeasureCdWSkJuz.Length > 0 && sMeasureCdWSkJuz.Substring(sMeasureCdWSkJuz.Length - 1, 1) == "U")
                {
                    sMeasureCdWSkJuz = sMeasureCdWSkJuz.Substring(0, sMeasureCdWSkJuz.Length - 1);
                }
                if (sMeasureCdWSkJuz == "IA" || sMeasureCdWSkJuz == "IB" || sMeasureCdWSkJuz == "IC" || sMeasureCdWSkJuz == "ID")
                {
                    bWydzZupel = true;
                }
                else if (sMeasureCdWSkJuz == "IIIA" || sMeasureCdWSkJuz == "IIIAU")
                {
                    bWydzIIIA = true;
                }
                else
                {
                    bWydzZlozone = true;
                }
                // A null or unconvertible LARGE_TIMBER_PERC leaves the previous iProcentJuz value
                // in place, which is 0 if no row has set it.
                if (rdCUE.GetValue(1) != System.DBNull.Value)
                {
                    try
                    {
                        iProcentJuz = Convert.ToInt32(rdCUE.GetValue(1));
                    }
                    catch
                    {
                    }
                }
            }
            rdCUE.Close();

            // When the no-cue marker is present, no status, measure or description is produced at
            // all.
            if (brakWSK)
            {
                return;
            }

            string sqlString = "SELECT SITE_TYPE_CD, MOISTURY_CD, SILVICULTURE_CD, STAND_STRUCT_CD,   ROTATION_AGE, ADROD_CUTTING_AGE, SUB_AREA, FOREST_FUNC_CD, AREA_TYPE_CD, RECONSTR_PERIOD "
                + "FROM F_SUBAREA "
                + "WHERE ARODES_INT_NUM = " + iArodesIntNum;
            IDataReader reader = dbManager.Connection.ExecuteReader(sqlString);
            // ADROD_CUTTING_AGE (column 5) takes precedence over ROTATION_AGE (column 4). If both
            // are null, iRotationAge stays 0, so no age band below matches.
            int iRotationAge = 0;
            if (reader.Read())
            {
                if (reader.GetValue(0) != DBNull.Value)
                {
                    sSiteTypeCd = reader.GetString(0);
                }
                if (reader.GetValue(1) != DBNull.Value)
                {
                    sMoisturyCd = reader.GetString(1);
                }
                if (reader.GetValue(2) != DBNull.Value)
                {
                    sSilviCultureCd = reader.GetString(2);
                }
                if (reader.GetValue(3) != DBNull.Value)
                {
                    sForestPecCd = reader.GetString(3);
                }
                if (reader.GetValue(5) != DBNull.Value)
                {
                    iRotationAge = System.Convert.ToInt32(reader.GetValue(5));
                }
                else if (reader.GetValue(4) != DBNull.Value)
                {
                    iRotationAge = System.Convert.ToInt32(reader.GetValue(4));
                }

                if (reader.GetValue(6) != DBNull.Value)
                {
                    nSubArea = System.Convert.ToDouble(reader.GetValue(6));
                }
                if (reader.GetValue(7) != DBNull.Value)
                {
                    string sFunct = reader.GetValue(7).ToString();
                    if (sFunct == "OCHR" || (sFunct.Length >= 3 && sFunct.Substring(0, 3) == "REZ"))
                    {
                        bLasyOchr = true;
                    }
                }
                if (reader.GetValue(8) != DBNull.Value)
                {
                    if (reader.GetString(8) == "HAL")
                    {
                        iIsHal = 1;
                    }
                }
                if (reader.GetValue(9) != DBNull.Value)
                {
                    iReconstrPeriod = System.Convert.ToInt32(reader.GetValue(9));
                }
                // The reader is closed on both paths. A subarea with no F_SUBAREA row returns with
                // the defaults and an empty desc.
                reader.Close();
            }
            else
            {
                reader.Close();

                return;
            }
            // The reserve/protective flag is reported to the caller. It also chooses between the
            // _O and _G columns in the lookups below.
            isOchronne = bLasyOchr;

            int iStandAge = 0;

            // Stand age is taken from the first-ranked species of the first-ranked storey, and
            // only for D-STAN area types. With no such row the age stays 0.
            IDataReader readerPanst = this.dbManager.Connection.ExecuteReader("SELECT SPECIES_CD, SPECIES_AGE "
                + "FROM ((F_SUBAREA INNER JOIN F_AROD_STOREY ON F_SUBAREA.ARODES_INT_NUM = F_AROD_STOREY.ARODES_INT_NUM) INNER JOIN F_STOREY_SPECIES ON F_AROD_STOREY.ARODES_INT_NUM = F_STOREY_SPECIES.ARODES_INT_NUM AND F_AROD_STOREY.STOREY_CD = F_STOREY_SPECIES.STOREY_CD) "
                + "WHERE AREA_TYPE_CD = 'D-STAN' AND STOREY_RANK_ORDER = 1 AND SPECIES_RANK_ORDER = 1 AND F_AROD_STOREY.ARODES_INT_NUM = " + iArodesIntNum.ToString() + "");
            if (readerPanst.Read())
            {
                if (readerPanst.GetValue(0) != DBNull.Value)
                {
                    string s = readerPanst.GetValue(0).ToString();
                }
                if (readerPanst.GetValue(1) != DBNull.Value)
                {
                    iStandAge = System.Convert.ToInt32(readerPanst.GetValue(1));
                }
            }
            readerPanst.Close();

            // iIsAc is set when the stand is within ten years of rotation age. For example,
            // rotation 100 and age 91 gives 101 > 100, so the result is 1. With rotation age 0,
            // any non-negative stand age sets it.
            if (iStandAge + 10 > iRotationAge)
            {
                iIsAc = 1;
            }

            //Ac=od 30 do 70
            if (iRotationAge >= 30 && iRotationAge <= 70)
            {
                if (iStandAge >= iRotationAge - 9 && iStandAge <= iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Rebny;
                }

                if (iStandAge >= iRotationAge - 19 && iStandAge <= iRotationAge - 10)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                }

                if (iStandAge > iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Przeszlorebny;
                }
            }
            else if (iRotationAge == 80)
            {
                if (iStandAge >= iRotationAge - 19 && iStandAge <= iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Rebny;

                }
                if (iStandAge >= iRotationAge - 29 && iStandAge <= iRotationAge - 20)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                }

                if (iStandAge > iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Przeszlorebny;
                }
            }
            else if (iRotationAge >= 90 && iRotationAge <= 140)
            {
                if (iStandAge >= iRotationAge - 39 && iStandAge <= iRotationAge - 30)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Bliskorebny;
                }
                if (iStandAge >= iRotationAge - 29 && iStandAge <= iRotationAge - 20)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                }
                if (iStandAge >= iRotationAge - 19 && iStandAge <= iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Rebny;
                }
                if (iStandAge > iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Przeszlorebny;
                }
            }
            else if (iRotationAge >= 160)
            {
                if (iStandAge >= 121 && iStandAge <= 130)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Bliskorebny;
                }
                else if (iStandAge >= 131 && iStandAge <= 140)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                }
                else if (iStandAge >= 141 && iStandAge <= iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Rebny;
                }

                if (iStandAge > iRotationAge)
                {
                    subareaCuttingStatus = SubareaCuttingStatus.Przeszlorebny;
                }
            }

            // Branch order matters. The "o" conditions win even when a threshold would otherwise
            // give "r", and the KDO/S-without-cue case yields an empty status before the threshold
            // branch is ever tried.
            if ((sForestPecCd == "KO") || (sSilviCultureCd == "R") || bLasyGwar ||
                ((sSilviCultureCd == "S") && (bWysJuz != false)))
            {
                sStatus = "o";
            }
            else if ((sForestPecCd == "KDO" && !bWysJuz) || ((sSilviCultureCd == "S") && (!bWysJuz)))
            {
                sStatus = "";
            }
            else if ((sSilviCultureCd == "GZ" && cuttingConf.MinCuttingStatusGZ <= subareaCuttingStatus) ||
                (sSilviCultureCd == "GPZ" && cuttingConf.MinCuttingStatusGPZ <= subareaCuttingStatus) ||
                (sSilviCultureCd == "GP" && cuttingConf.MinCuttingStatusGP <= subareaCuttingStatus) ||
                (sSilviCultureCd == "O" && cuttingConf.MinCuttingStatusGO <= subareaCuttingStatus))
            {
                sStatus = "r";
            }

            // With forceStatus, the lookup runs even for an empty status. In the branch with no
            // enabled selection, however, only the "r" and "o" blocks assign outputs, so a forced
            // empty status leaves the defaults in place.
            if (sStatus == "r" || sStatus == "o" || forceStatus)
            {
                int iNawrotTab, iOkresOdnTab;
                int procentTab = 0;
                // The Nabor flags decide whether an existing cue is kept as the measure. Only here
                // does "R" have its own switch.
                if ((sSilviCultureCd == "GZ" && cuttingConf.NaborGZ) ||
                    (sSilviCultureCd == "GPZ" && cuttingConf.NaborGPZ) ||
                    (sSilviCultureCd == "GP" && cuttingConf.NaborGP) ||
                    (sSilviCultureCd == "O" && cuttingConf.NaborGO) ||
                    (sSilviCultureCd == "R" && cuttingConf.NaborGR))
                {
                    // An existing cue supplies the measure, percentage and the subarea's
                    // RECONSTR_PERIOD. The table is consulted only for the recut interval,
                    // filtered by that measure. Its period and percentage outputs are ignored
                    // here.
                    if (bWysJuz)
                    {
                        if (sStatus == "r")
                        {
                            sStatus = "p";
                        }
                        measureCd = sMeasureCdWSkJuz;
                        iOkresOdn = iReconstrPeriod;
                        procent = iProcentJuz;

                        if (readConfAssingTab(iArodesIntNum, iFDArodesIntNum, bLasyOchr, sMoisturyCd, sSiteTypeCd, sMeasureCdWSkJuz, out sMeasureCdWSkZamiar, out iNawrotTab, out iOkresOdnTab, out procentTab))
                        {
                            iNawrot = iNawrotTab;
                        }
                        else
                        {
                            // When no table row matches the existing measure, the interval falls
                            // back to the average across all F_CUT_ASSIGN rows with that first
                            // measure.
                            iNawrot = readAvgNawrotTab(bLasyOchr, sMeasureCdWSkJuz);
                        }
                    }
                    else
                    {
                        // Without a cue, every output comes from the unfiltered table lookup. If
                        // nothing matched, those outputs are the lookup's defaults: an empty
                        // string and zeros.
                        readConfAssingTab(iArodesIntNum, iFDArodesIntNum, bLasyOchr, sMoisturyCd, sSiteTypeCd, "", out sMeasureCdWSkZamiar, out iNawrotTab, out iOkresOdnTab, out procentTab);
                        iNawrot = iNawrotTab;
                        iOkresOdn = iOkresOdnTab;
                        measureCd = sMeasureCdWSkZamiar;
                        procent = procentTab;
                    }
                }
                else
                {
                    readConfAssingTab(iArodesIntNum, iFDArodesIntNum, bLasyOchr, sMoisturyCd, sSiteTypeCd, "", out sMeasureCdWSkZamiar, out iNawrotTab, out iOkresOdnTab, out procentTab);
                    // An "r" status becomes "p" and takes all of its values from the table lookup.
                    if (sStatus == "r")
                    {
                        sStatus = "p";
                        iNawrot = iNawrotTab;
                        iOkresOdn = iOkresOdnTab;
                        measureCd = sMeasureCdWSkZamiar;
                        procent = procentTab;
                    }

                    if (sStatus == "o")
                    {
                        // For "o", an existing cue keeps its own measure, period and percentage,
                        // with an averaged interval. Otherwise the table values are used.
                        if (bWysJuz)
                        {
                            iOkresOdn = iReconstrPeriod;
                            measureCd = sMeasureCdWSkJuz;
                            procent = iProcentJuz;
                            iNawrot = readAvgNawrotTab(bLasyOchr, sMeasureCdWSkJuz);
                        }
                        else
                        {
                            iOkresOdn = iOkresOdnTab;
                            measureCd = sMeasureCdWSkZamiar;
                            iNawrot = iNawrotTab;
                            procent = procentTab;
                        }
                    }

                }
            }

            // desc lists the read codes and flags as "label: value; " pairs. Null codes appear as
            // empty values.
            desc = "TSL: " + sSiteTypeCd + "; ";
            desc += "Uwilg: " + sMoisturyCd + "; ";
            desc += "Bud pion: " + sForestPecCd + "; ";
            desc += "Gosp: " + sSilviCultureCd + "; ";
            desc += "Ochr: ";
            if (bLasyOchr)
            {
                desc += "TAK; ";
            }
            else
            {
                desc += "NIE; ";
            }
            desc += "Wyżyw: ";
            if (bLasyGwar)
            {
                desc += "TAK; ";
            }
            else
            {
                desc += "NIE; ";
            }

            desc += "Wsk w wydz: ";
            // Only one category is named, in the order Zupel, Złoż, IIIA, even when cue rows of
            // several kinds set more than one flag.
            if (bWydzZupel)
            {
                desc += "Zupel: ";
            }
            else if (bWydzZlozone)
            {
                desc += "Złoż: ";
            }
            else if (bWydzIIIA)
            {
                desc += "IIIA: ";
            }
            else
            {
                desc += "Brak: ";
            }
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal. For example,
        /// O'B becomes O''B. A null value yields an empty literal.
        /// </summary>
        private static string SqlQuote(string value)
        {
            if (value == null)
            {
                return "";
            }
            return value.Replace("'", "''");
        }

        /// <summary>
        /// Returns the average RECUT_PERIOD_O or RECUT_PERIOD_G for rows whose first measure equals
        /// measureCd. It returns 0 when no row matches, when the average is null, or when
        /// conversion fails.
        /// </summary>
        private int readAvgNawrotTab(bool lasyOchronne, string measureCd)
        {
            int iNawrot = 0;
            object objResult;
            if (lasyOchronne)
            {
                objResult = this.dbManager.Connection.ExecuteScalar("SELECT AVG(RECUT_PERIOD_O) FROM F_CUT_ASSIGN "
                    + "WHERE MEASURE_CD_FIRST = '" + SqlQuote(measureCd) + "' ");
            }
            else
            {
                objResult = this.dbManager.Connection.ExecuteScalar("SELECT AVG(RECUT_PERIOD_G) FROM F_CUT_ASSIGN "
                    + "WHERE MEASURE_CD_FIRST = '" + SqlQuote(measureCd) + "' ");
            }
            if (objResult != null && objResult != DBNull.Value)
            {
                try
                {
                    // Convert.ToInt32 rounds a fractional average to the nearest integer, with
                    // ties going to the even value. For example, 7.5 becomes 8 and 6.5 becomes 6.
                    iNawrot = Convert.ToInt32(objResult);
                }
                catch
                {
                }
            }
            return iNawrot;
        }

        /// <summary>
        /// Searches F_CUT_ASSIGN rows belonging to iFDArodesIntNum in up to four passes, loosening
        /// the filter each time: goal species plus moisture plus site type, then goal species plus
        /// site type, then moisture plus site type, then site type alone. Each pass is optionally
        /// narrowed to measureCdIn. It returns true when any pass finds a row.
        /// </summary>
        private bool readConfAssingTab(int iArodesIntNum, int iFDArodesIntNum, bool bLasyOchr, string sMoisturyCd, string sSiteTypeCd, string measureCdIn, out string measureCdTab, out int iNawrotTab, out int iOkresOdnTab, out int procentTab)
        {
            measureCdTab = "";
            iNawrotTab = 0;
            iOkresOdnTab = 0;
            procentTab = 0;

            // Goal species are read in GOAL_RANK_ORDER. Their position must line up with
            // RANK_ORDER in the joined F_CUT_ASSIGN_GTD rows.
            IDataReader readerAssign = this.dbManager.Connection.ExecuteReader("SELECT SPECIES_CD FROM F_AROD_GOAL WHERE GOAL_TYPE_FL = 'D' AND ARODES_INT_NUM = " + iArodesIntNum + " ORDER BY GOAL_RANK_ORDER ");
            string sGTD = "";
            string sGTDWhere = "";
            string sSpec = "";
            string sSpeciesCd = "";
            int iPow = 0;

            // One F_CUT_ASSIGN_GTD alias is added per goal species. For example, two species
            // produce GTD0 with RANK_ORDER 1 and GTD1 with RANK_ORDER 2, each joined on
            // GTD_INT_NUM and tied to its species code. With no goal species, the fragments stay
            // empty, so the first and third passes run the same query.
            while (readerAssign.Read())
            {
                sSpeciesCd = readerAssign.GetString(0);

                sGTD = sGTD + ", F_CUT_ASSIGN_GTD GTD" + iPow.ToString();
                sGTDWhere = sGTDWhere + " AND F_CUT_ASSIGN.GTD_INT_NUM = GTD" + iPow.ToString() + ".GTD_INT_NUM ";

                sSpec = sSpec + " AND GTD" + iPow.ToString() + ".RANK_ORDER = " + (iPow + 1).ToString();
                sSpec = sSpec + " AND GTD" + iPow.ToString() + ".SPECIES_CD = '" + SqlQuote(sSpeciesCd) + "'";

                iPow++;
            }
            readerAssign.Close();


            string sql = "SELECT MEASURE_CD_FIRST, MEASURE_CD_SEC, RECUT_PERIOD_O,  RECUT_PERIOD_G, RECONSTR_PERIOD_O, RECONSTR_PERIOD_G, CUT_INTENSIV FROM F_CUT_ASSIGN  "
                + sGTD
                + " WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + iFDArodesIntNum.ToString() + " "
                + sGTDWhere
                + " " + sSpec + " AND MOISTURY_CD = '" + SqlQuote(sMoisturyCd) + "' AND SITE_TYPE_CD = '" + SqlQuote(sSiteTypeCd) + "' ";
            // An empty measureCdIn means any first measure is accepted. A non-empty value
            // restricts every pass to that measure.
            if (measureCdIn.Length > 0)
            {
                sql += "AND MEASURE_CD_FIRST = '" + SqlQuote(measureCdIn) + "' ";
            }

            IDataReader reader = dbManager.Connection.ExecuteReader(sql);
            Boolean bFind = false;

            // On success the reader is left open and positioned on the first matching row, which
            // is read after the passes. Any pass that does not match closes the reader before it
            // is replaced.
            if (reader.Read())
            {
                bFind = true;
            }

            if (!bFind)
            {
                reader.Close();

                sql = "SELECT MEASURE_CD_FIRST, MEASURE_CD_SEC, RECUT_PERIOD_O,  RECUT_PERIOD_G, RECONSTR_PERIOD_O, RECONSTR_PERIOD_G, CUT_INTENSIV FROM F_CUT_ASSIGN  "
                    + sGTD
                    + " WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + iFDArodesIntNum.ToString() + " "
                    + sGTDWhere
                    + " " + sSpec
                    + " AND SITE_TYPE_CD = '" + SqlQuote(sSiteTypeCd) + "'";
                if (measureCdIn.Length > 0)
                {
                    sql += "AND MEASURE_CD_FIRST = '" + SqlQuote(measureCdIn) + "' ";
                }

                reader = dbManager.Connection.ExecuteReader(sql);
                if (reader.Read())
                {
                    bFind = true;
                }
            }

            if (!bFind)
            {
                reader.Close();

                sql = "SELECT MEASURE_CD_FIRST, MEASURE_CD_SEC, RECUT_PERIOD_O,  RECUT_PERIOD_G, RECONSTR_PERIOD_O, RECONSTR_PERIOD_G, CUT_INTENSIV FROM F_CUT_ASSIGN WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + iFDArodesIntNum.ToString()
                    + " AND MOISTURY_CD = '" + SqlQuote(sMoisturyCd) + "' AND SITE_TYPE_CD = '" + SqlQuote(sSiteTypeCd) + "' ";
                if (measureCdIn.Length > 0)
                {
                    sql += "AND MEASURE_CD_FIRST = '" + SqlQuote(measureCdIn) + "' ";
                }

                reader = dbManager.Connection.ExecuteReader(sql);
                if (reader.Read())
                {
                    bFind = true;
                }
            }

            if (!bFind)
            {
                reader.Close();

                sql = "SELECT MEASURE_CD_FIRST, MEASURE_CD_SEC, RECUT_PERIOD_O,  RECUT_PERIOD_G, RECONSTR_PERIOD_O, RECONSTR_PERIOD_G, CUT_INTENSIV FROM F_CUT_ASSIGN WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + iFDArodesIntNum.ToString()
                    + " AND SITE_TYPE_CD = '" + SqlQuote(sSiteTypeCd) + "' ";
                if (measureCdIn.Length > 0)
                {
                    sql += "AND MEASURE_CD_FIRST = '" + SqlQuote(measureCdIn) + "' ";
                }

                reader = dbManager.Connection.ExecuteReader(sql);
                if (reader.Read())
                {
                    bFind = true;
                }
            }

            measureCdTab = "";
            if (bFind)
            {
                if (reader.GetValue(0) != DBNull.Value)
                {
                    measureCdTab = reader.GetString(0).Trim();
                }

                if (reader.GetValue(1) != DBNull.Value)
                {
                    string sMeasCdSec = reader.GetString(1).Trim();
                }

                // The protective flag selects RECUT_PERIOD_O and RECONSTR_PERIOD_O, while ordinary
                // stands use the _G columns. CUT_INTENSIV is read either way.
                if (bLasyOchr)
                {
                    if (reader.GetValue(2) != DBNull.Value)
                    {
                        iNawrotTab = System.Convert.ToInt32(reader.GetValue(2));
                    }
                    if (reader.GetValue(4) != DBNull.Value)
                    {
                        iOkresOdnTab = System.Convert.ToInt32(reader.GetValue(4));
                    }
                }
                else
                {
                    if (reader.GetValue(3) != DBNull.Value)
                    {
                        iNawrotTab = System.Convert.ToInt32(reader.GetValue(3));
                    }
                    if (reader.GetValue(5) != DBNull.Value)
                    {
                        iOkresOdnTab = System.Convert.ToInt32(reader.GetValue(5));
                    }
                }

                if (reader.GetValue(6) != DBNull.Value)
                {
                    procentTab = System.Convert.ToInt32(reader.GetValue(6));
                }
            }

            // The final reader is closed whether or not a row was found. When nothing matched,
            // every out value keeps its empty or zero default.
            reader.Close();

            return bFind;
        }
    }
}
