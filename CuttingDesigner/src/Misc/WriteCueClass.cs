/*
 * Turns cutting features read from a GIS vector layer into rows of the F_AROD_CUE table and counts
 * the instructions it writes by cut type. WriteCue first copies every feature whose status is 1
 * into a freshly created TEMP_AROD_CUE staging table. It then reads the staged rows back sorted by
 * ARODES_INT_NUM and SITE_NR and collects one group per ARODES_INT_NUM. Rows with the same SITE_NR
 * are merged into one site. InsertArodCueSubarea clears the stored instructions for each finished
 * group and writes an ordered series of rows through InsertOneCue. The optional progress delegate
 * is called during both passes.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using TalvaVo.DBManager;
using TalvaVo.TML;

namespace CuttingDesigner.Misc
{
    /// <summary>
    /// Klasa do zapisu poleceń cięć
    /// </summary>
// ReSharper disable once CheckNamespace
    class WriteCueClass
    {
        /// <summary>
        /// Warstwa zawierająca informację o cięciach z GIS
        /// </summary>
        private TMLVectorLayerBase layer;

        /// <summary>
        /// Obiekt połączenia do bazy danych
        /// </summary>
        private DBMBaseManager dbManager;

        /// <summary>
        /// Obręb leśny
        /// </summary>
        private string forestDistrict;

        /// <summary>
        /// Delegata wskazująca metodę realizującą postęp
        /// </summary>
        private ProgressStepDelegate ProgressStep;

        /// <summary>
        /// Tworzy obiekt zapisu poleceń cięć
        /// </summary>
        /// <param name="layer">Warstwa zawierająca informację o cięciach z GIS</param>
        /// <param name="dbManager">Obiekt połączenia do bazy danych</param>
        /// <param name="forestDistrict">Obręb leśny</param>
        /// <param name="ProgressStep">Delegata wskazująca metodę realizującą postęp</param>
        public WriteCueClass(TMLVectorLayerBase layer, DBMBaseManager dbManager, string forestDistrict, ProgressStepDelegate ProgressStep)
        {
            // The delegate may be null; both loops in WriteCue check for null before calling it.
            this.ProgressStep = ProgressStep;
            this.dbManager = dbManager;
            this.layer = layer;
            this.forestDistrict = forestDistrict;
        }


        /// <summary>
        /// Główna metoda, wykonuje zapis poleceń cięć
        /// </summary>
        /// <param name="zup">Liczba poleceń zrębów zupełnych (IA, IB, IC)</param>
        /// <param name="iiia">Liczba poleceń zrębów IIIA</param>
        /// <param name="zloz">Liczba poleceń pozostałych cięć</param>
        public void WriteCue(out int zup, out int iiia, out int zloz)
        {
            // The counts are set to zero first, so an early return leaves all three at 0.
            zup = 0;
            iiia = 0;
            zloz = 0;

            // A negative index means the field is missing; five of these six indexes are checked
            // below.
            int nrdzIndex = layer.FindFieldIndex("nr_dz");
            int aprodIndex = layer.FindFieldIndex("id_adres");
            int rebniaIndex = layer.FindFieldIndex("rebnia");
            int powIndex = layer.FindFieldIndex("pow");
            int zabezpIndex = layer.FindFieldIndex("proc");
            int statusIndex = layer.FindFieldIndex("status");
            if (nrdzIndex < 0 ||
                aprodIndex < 0 ||
                rebniaIndex < 0 ||
                powIndex < 0 ||
                zabezpIndex < 0)
            {
                // Nothing in the database is touched on this path.
                return;
            }

            //Tworzenie tabeli tymczasowej
            if (dbManager.Connection.ContainsTable("TEMP_AROD_CUE")) dbManager.Connection.ExecuteNonQuery("DROP TABLE TEMP_AROD_CUE ");
            // Any earlier staging table is dropped just above, so each run starts with an empty
            // TEMP_AROD_CUE.
            dbManager.Connection.ExecuteNonQuery("CREATE TABLE TEMP_AROD_CUE(NR_OBR INTEGER, ARODES_INT_NUM INTEGER, MEASURE_CD CHAR(9), SITE_NR INTEGER, CUTTING_AREA DOUBLE PRECISION, LARGE_TIMBER_PERC INTEGER) ");
            if (!dbManager.Connection.ContainsTable("FX_AROD_CUE"))
            {
                // SELECT INTO with a false condition copies the column layout of F_AROD_CUE but no
                // rows.
                dbManager.Connection.ExecuteNonQuery("SELECT * INTO FX_AROD_CUE FROM F_AROD_CUE WHERE 1=0");
            }
            // These variables are reused by the staging loop and by the grouping loop.
            int Aprod = 0;
            int nrdz;
            string rebnia;
            double pow;
            int zaben;
            int status;

            int PROC_POPR = 0;
            // Takes the first PROC_POPR for areas whose TEMP_ADRESS_FOREST starts with the trimmed
            // district. The district is compared on seven characters from position 1, and single
            // quotes are doubled so they stay inside the SQL literal.
            object oPROC_POPR = dbManager.Connection.ExecuteScalar(
                "SELECT PROC_POPR " +
                "FROM F_CUTTING_CONF " +
                "INNER JOIN F_ARODES " +
                "ON F_CUTTING_CONF.ARODES_INT_NUM = F_ARODES.ARODES_INT_NUM " +
                "WHERE MID(F_ARODES.TEMP_ADRESS_FOREST,1,7) = '" + forestDistrict.Trim().Replace("'", "''") + "'");
            // If there is no row or the value is NULL, PROC_POPR stays 0 and every POPR
            // instruction gets area 0.
            if (oPROC_POPR != null)
            {
                if (oPROC_POPR != DBNull.Value)
                {
                    PROC_POPR = Convert.ToInt32(oPROC_POPR);
                }
            }

            // wstawianie do tabeli tymczasowej cięć
            int steps = 0;
            int steps_x;
            int nRecords = layer.GetShapesCount();
            for (int n = 0; n < nRecords; n++)
            {
                // Progress is measured in fiftieths of the layer, and the delegate fires only when
                // that number goes up. With 200 shapes, n = 4 gives 1 and n = 8 gives 2, so this
                // pass makes at most 49 calls.
                steps_x = (int)((double)n / nRecords * 50);
                if (steps_x > steps)
                {
                    steps = steps_x;
                    if (ProgressStep != null)
                        ProgressStep();
                }
                Aprod = layer.ReadIntegerAttribute(n, aprodIndex);
                nrdz = layer.ReadIntegerAttribute(n, nrdzIndex);
                rebnia = layer.ReadStringAttribute(n, rebniaIndex);
                pow = layer.ReadDoubleAttribute(n, powIndex);
                zaben = layer.ReadIntegerAttribute(n, zabezpIndex);
                status = layer.ReadIntegerAttribute(n, statusIndex);
                // Features whose status is not 1 are read but not staged.
                if (status == 1)
                {
                    // A null measure code is stored as an empty string, and the area is rounded to
                    // two decimals (1.236 becomes 1.24).
                    string ins = "INSERT INTO TEMP_AROD_CUE (ARODES_INT_NUM, SITE_NR, MEASURE_CD, CUTTING_AREA, LARGE_TIMBER_PERC) VALUES (" + Aprod + "," + nrdz + ",'" + (rebnia ?? string.Empty).Replace("'", "''") + "'," + dbManager.NumericToSql(Math.Round(pow, 2));
                    // A percentage of 0 is stored as NULL. The second pass reads NULL back as 0,
                    // so the value survives the round trip.
                    if (zaben == 0)
                    {
                        ins += ",null )";
                    }
                    else
                    {
                        ins += "," + zaben + ")";
                    }
                    dbManager.Connection.ExecuteNonQuery(ins);
                }
            }
            // The sort places all rows of one ARODES_INT_NUM next to each other, with sites in
            // ascending order. The grouping loop below needs this, because it writes a group as
            // soon as the id changes.
            IDataReader reader = dbManager.Connection.ExecuteReader("SELECT ARODES_INT_NUM, SITE_NR, MEASURE_CD, CUTTING_AREA, LARGE_TIMBER_PERC FROM TEMP_AROD_CUE  ORDER BY ARODES_INT_NUM, SITE_NR ");

            int ArodesIntNumLast = 0;
            List<int> siteNrS = new List<int>();
            List<double> powS = new List<double>();
            List<string> measureCdS = new List<string>();
            List<int> procentS = new List<int>();

            // rekordy uzupełniają listy podobszarów;
            // gdy zmieni się ARODES_INT_NUM, polecenia dla poprzedniego wydzielenia są zapisywane, a listy czyszczone
            // po zakończeniu pętli zapisywane jest ostatnie wydzielenie

            int step = 0;
            int n2 = 0;
            while (reader.Read())
            {
                // This still divides by the layer's shape count, not by the number of staged rows.
                // When features were filtered out, this pass fires fewer progress calls.
                int step_x = (int)((double)n2 / nRecords * 50);
                if (step_x > step)
                {
                    step = step_x;
                    if (ProgressStep != null)
                        ProgressStep();
                }
                Aprod = Convert.ToInt32(reader.GetValue(0));
                nrdz = Convert.ToInt32(reader.GetValue(1));
                rebnia = Convert.ToString(reader.GetValue(2));
                pow = Convert.ToDouble(reader.GetValue(3));
                if (reader.GetValue(4) != DBNull.Value)
                {
                    zaben = Convert.ToInt32(reader.GetValue(4));
                }
                else
                {
                    zaben = 0;
                }
                // Setting the last id from the first row stops the change test below from writing
                // an empty group.
                if (n2 == 0)
                {
                    // inicjalizacja przy pierwszym rekordzie
                    ArodesIntNumLast = Aprod;
                    siteNrS.Clear();
                    powS.Clear();
                    measureCdS.Clear();
                    procentS.Clear();
                }
                // wstawiane rekordy, jeżeli będzie zmiana ARODES_INT_NUM
                if (Aprod != ArodesIntNumLast)
                {

                    // The group for the previous id is complete and is written before the lists
                    // are reset for the new id.
                    InsertArodCueSubarea(PROC_POPR, ArodesIntNumLast, siteNrS, powS, measureCdS, procentS, ref zup, ref iiia, ref zloz);

                    ArodesIntNumLast = Aprod;
                    siteNrS.Clear();
                    powS.Clear();
                    measureCdS.Clear();
                    procentS.Clear();

                }
                // aktualizacja list
                if (!siteNrS.Contains(nrdz))
                {
                    // The four lists stay parallel: index i of each list describes the same site.
                    siteNrS.Add(nrdz);
                    powS.Add(pow);
                    measureCdS.Add(rebnia);
                    procentS.Add(zaben);
                }
                else
                {
                    // For a repeated site only the area is added up, and the first row's code and
                    // percentage are kept. For example, site 3 with 0.5 and then 0.7 ends as one
                    // site of area 1.2.
                    int t = siteNrS.IndexOf(nrdz);
                    powS[t] = powS[t] + pow;
                }
                n2++;
            }
            // wstawianie ostatniego wydzielenia
            if (n2 != 0)
            {
                // The loop writes a group only when the id changes, so the last group is written
                // here. An empty staging table gives no call.
                InsertArodCueSubarea(PROC_POPR, ArodesIntNumLast, siteNrS, powS, measureCdS, procentS, ref zup, ref iiia, ref zloz);
            }
            // The staging table is left in place and is dropped at the start of the next run.
            reader.Close();
        }

        /// <summary>
        /// Wstawienie poleceń cięć
        /// </summary>
        /// <param name="procPopr">Procent poprawek</param>
        /// <param name="arodesIntNum">Identyfikator arodesu</param>
        /// <param name="siteNrS">Lista identyfikatorów podobszarów</param>
        /// <param name="powS">Lista powierzchni</param>
        /// <param name="measureCdS">Lista rodzajów cięć</param>
        /// <param name="procentS">Lista procentu drewna wartościowego</param>
        /// <param name="zup">Liczba poleceń zrębów zupełnych (IA, IB, IC)</param>
        /// <param name="iiia">Liczba poleceń zrębów IIIA</param>
        /// <param name="zloz">Liczba poleceń pozostałych cięć</param>
        private void InsertArodCueSubarea(int procPopr, int arodesIntNum, List<int> siteNrS, List<double> powS, List<string> measureCdS, List<int> procentS, ref int zup, ref int iiia, ref int zloz)
        {
            // The rank runs across all sites of one id. Two sites producing six rows each get
            // ranks 1 to 12.
            int rankOrder = 1;
            // Existing instructions for this id are deleted first, so running again replaces them
            // instead of adding to them.
            dbManager.Connection.ExecuteNonQuery("DELETE FROM F_AROD_CUE WHERE ARODES_INT_NUM = " + arodesIntNum.ToString());
            string s;
            bool iai = false;
            bool iiia2 = false;
            int siteNr = 1;
            for (int n = 0; n < siteNrS.Count; n++)
            {
                // The flags are reset for each site, because each site is classified by its own
                // trimmed code.
                iai = false;
                iiia2 = false;

                s = measureCdS[n].Trim();
                // IA, IB and IC count as clear cuts. IIIA and IIIAU form the second class, and
                // every other non-empty code falls into the third.
                if (s == "IA" || s == "IB" || s == "IC")
                {
                    iai = true;
                }
                else if (s == "IIIA" || s == "IIIAU")
                {
                    iiia2 = true;
                }
                siteNr = siteNrS[n];
                // Sites with an empty or blank code produce no rows and are not counted. This
                // check also makes the Substring calls below safe, since s has at least one
                // character.
                if (measureCdS[n].Trim().Length > 0)
                {
                    if (iai)
                    {
                        // A clear cut writes six rows: the cut itself with its percentage, then
                        // AGROT, ODN-ZRB, PIEL, POPR and CW with percentage 0.
                        InsertOneCue(arodesIntNum, siteNr, measureCdS[n], powS[n], procentS[n], rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "AGROT", powS[n], 0, rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "ODN-ZRB", powS[n], 0, rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "PIEL", powS[n], 0, rankOrder++);
                        // POPR takes a share of the site area. With area 2.0 and procPopr 20 it
                        // gets 2.0 * 20 / 100 = 0.4.
                        InsertOneCue(arodesIntNum, siteNr, "POPR", powS[n] * procPopr / 100, 0, rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "CW", powS[n], 0, rankOrder++);
                        // Each counter goes up once per site, not once per row written.
                        zup = zup + 1;
                    }
                    else if (iiia2)
                    {
                        InsertOneCue(arodesIntNum, siteNr, measureCdS[n], powS[n], procentS[n], rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "AGROT", powS[n], 0, rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "ODN-ZŁOŻ", powS[n], 0, rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "PIEL", powS[n], 0, rankOrder++);

                        // IIIAU ends with U and adds a POPR row before CW, giving six rows in
                        // total. Plain IIIA writes five.
                        if (s.Substring(s.Length - 1) == "U")
                        {
                            InsertOneCue(arodesIntNum, siteNr, "POPR", powS[n] * procPopr / 100, 0, rankOrder++);
                            InsertOneCue(arodesIntNum, siteNr, "CW", powS[n], 0, rankOrder++);
                        }
                        else
                            InsertOneCue(arodesIntNum, siteNr, "CW", powS[n], 0, rankOrder++);

                        iiia = iiia + 1;
                    }
                    else
                    {
                        InsertOneCue(arodesIntNum, siteNr, measureCdS[n], powS[n], procentS[n], rankOrder++);
                        // For other codes the trailing U decides two things: whether AGROT gets
                        // the full site area or 0, and whether a POPR row is written. A code
                        // ending in U therefore writes six rows, and any other code writes five.
                        if (s.Substring(s.Length - 1) == "U")
                            InsertOneCue(arodesIntNum, siteNr, "AGROT", powS[n], 0, rankOrder++);
                        else
                            InsertOneCue(arodesIntNum, siteNr, "AGROT", 0, 0, rankOrder++);

                        InsertOneCue(arodesIntNum, siteNr, "ODN-ZŁOŻ", powS[n], 0, rankOrder++);
                        InsertOneCue(arodesIntNum, siteNr, "PIEL", powS[n], 0, rankOrder++);

                        if (s.Substring(s.Length - 1) == "U")
                        {
                            InsertOneCue(arodesIntNum, siteNr, "POPR", powS[n] * procPopr / 100, 0, rankOrder++);
                            InsertOneCue(arodesIntNum, siteNr, "CW", powS[n], 0, rankOrder++);
                        }
                        else
                            InsertOneCue(arodesIntNum, siteNr, "CW", powS[n], 0, rankOrder++);

                        zloz = zloz + 1;
                    }
                    siteNr++;
                }
            }
        }

        /// <summary>
        /// Wstawienie pojedynczego polecenia cięcia
        /// </summary>
        /// <param name="intArodesIntNum">Identyfikator arodesu</param>
        /// <param name="siteNr">Numer podobszaru</param>
        /// <param name="strMeasureCD">Rodzaj cięcia</param>
        /// <param name="dPow">Powierzchnia</param>
        /// <param name="dProc">Procent</param>
        /// <param name="intOrder">Kolejność</param>
        private void InsertOneCue(int intArodesIntNum, int siteNr, string strMeasureCD, double dPow, int dProc, int intOrder)
        {
            // URGENCY is always written as False. The code is trimmed and its single quotes are
            // doubled, and the area is formatted by NumericToSql.
            string sSql = "INSERT INTO F_AROD_CUE(ARODES_INT_NUM, MEASURE_CD, SITE_NR, CUTTING_AREA, URGENCY, LARGE_TIMBER_PERC, CUE_RANK_ORDER) VALUES (" +
                intArodesIntNum.ToString() + ",'" + strMeasureCD.Trim().Replace("'", "''") + "'," + siteNr.ToString() + "," + dbManager.NumericToSql(dPow) + ",False,";

            // A percentage of 0 becomes SQL NULL. Every row except the cut row itself is passed 0,
            // so those rows get NULL in LARGE_TIMBER_PERC.
            if (dProc == 0)
            {
                sSql += "NULL, ";
            }
            else
            {
                sSql += " " + dProc.ToString() + ",";
            }
            // The rank is the last value and closes the VALUES list.
            sSql += intOrder.ToString() + ")";
            dbManager.Connection.ExecuteNonQuery(sSql);
        }
    }
}
