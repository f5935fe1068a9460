/*
 * Computes area-weighted averages per block from a table of stand records, and offers static
 * helpers that look up forest stand attributes in the database by address or internal number.
 * calcUrgencyPasZreb first calls populatePasZreb, then sorts the record table by its three number
 * columns. It reduces each run of equal keys to one row of the block table. The query helpers
 * build SQL text, using QuoteValue to escape string literals, and return 0, an empty string or
 * false when no row matches. WriteTotalVSubarea reads the stand number, area and percent from a
 * shapefile layer record, passes them to GetTotalVSubarea and writes the resulting volume back to
 * that record.
 */
using System;
using System.Data;
using System.Text;
using TalvaVo.DBManager;
using TalvaVo.TML;

namespace CuttingDesigner
{
    class UrgencyCalculator
    {
        /// <summary>
        /// Per-record input for calcUrgencyPasZreb. nr_obr, nr_ost and nr_bl are int and r and pow
        /// are double, so the unboxing casts in the loop need exactly these types; a null cell
        /// there throws InvalidCastException.
        /// </summary>
        private DataTable pasZrebDataTable;
        /// <summary>
        /// Holds one output row per run of equal keys. Its columns are added without a type, so
        /// they are string columns, and the numbers added in calcUrgencyPasZreb are stored as text.
        /// </summary>
        private DataTable wydzBlDataTable;
        private IDBMBaseManager dbManager;

        public UrgencyCalculator(DBMBaseManager dbManager)
        {
            this.dbManager = dbManager;
            pasZrebDataTable = new DataTable();
            pasZrebDataTable.Columns.Add("arodes_int_num");
            pasZrebDataTable.Columns.Add("adress_forest");
            pasZrebDataTable.Columns.Add("nr_obr", typeof(int));
            pasZrebDataTable.Columns.Add("nr_ost", typeof(int));
            pasZrebDataTable.Columns.Add("nr_bl", typeof(int));
            pasZrebDataTable.Columns.Add("r", typeof(double));
            pasZrebDataTable.Columns.Add("pow", typeof(double));
            pasZrebDataTable.Columns.Add("oblig", typeof(int));
            pasZrebDataTable.Columns.Add("nr_dz");
            pasZrebDataTable.Columns.Add("zapas");
            pasZrebDataTable.Columns.Add("error");
            pasZrebDataTable.Columns.Add("id");

            wydzBlDataTable = new DataTable();
            wydzBlDataTable.Columns.Add("nr_bl");
            wydzBlDataTable.Columns.Add("r_sr");
            wydzBlDataTable.Columns.Add("urgency");
            wydzBlDataTable.Columns.Add("oblig");
        }

        /// <summary>
        /// Doubles each single quote so the value can sit inside a quoted SQL literal, for example
        /// a'b becomes a''b. A null value gives an empty literal instead of throwing.
        /// </summary>
        private static string QuoteValue(string value)
        {
            if (value == null)
                return "";
            return value.Replace("'", "''");
        }

        public void calcUrgencyPasZreb(TMLVectorLayerShapefile pasZrebLayer, TMLVectorLayerShapefile wydzRebLayer)
        {
            populatePasZreb(pasZrebLayer, wydzRebLayer);
            DataView view = new DataView(pasZrebDataTable);
            // Sorting places all rows with the same nr_obr, nr_ost and nr_bl next to each other.
            // The loop closes a block only when the key changes, so without the sort one block
            // could produce several output rows.
            view.Sort = "nr_obr, nr_ost, nr_bl ";

            int nr_obr_new, nr_ost_new, nr_bl_new;
            int nr_obr_temp, nr_ost_temp, nr_bl_temp;
            double r, pow;
            int oblig;
            double a = 0;
            double w = 0;
            double ra = 0;
            double urgency = 0;
            int oblig_sum = 0;

            if (view.Count > 0)
            {
                nr_obr_temp = (int)view[0]["nr_obr"];
                nr_ost_temp = (int)view[0]["nr_ost"];
                nr_bl_temp = (int)view[0]["nr_bl"];
                for (int i = 0; i < view.Count; i++)
                {
                    nr_obr_new = (int)view[i]["nr_obr"];
                    nr_ost_new = (int)view[i]["nr_ost"];
                    nr_bl_new = (int)view[i]["nr_bl"];
                    r = (double)view[i]["r"];
                    pow = (double)view[i]["pow"];
                    oblig = (int)view[i]["oblig"];

                    // A key change closes the previous block. The output row keeps only nr_bl, so
                    // blocks with the same nr_bl under different nr_obr or nr_ost give separate
                    // rows carrying the same number.
                    if ((nr_obr_temp != nr_obr_new) || (nr_ost_temp != nr_ost_new) || (nr_bl_temp != nr_bl_new))
                    {
                        // Double division 0/0 yields NaN rather than an exception, so a block
                        // whose total area is zero gets ra = 0 instead.
                        if (w != 0)
                            ra = a / w;
                        else
                            ra = 0;

                        wydzBlDataTable.Rows.Add(nr_bl_temp, ra, urgency, oblig_sum);
                        nr_obr_temp = nr_obr_new;
                        nr_ost_temp = nr_ost_new;
                        nr_bl_temp = nr_bl_new;
                        a = 0;
                        w = 0;
                        oblig_sum = 0;
                        urgency = 0;
                    }
                    // These running sums give the area-weighted mean of r. For example, rows with
                    // r=40, pow=2 and r=60, pow=3 give a=260, w=5 and ra=52.
                    a = a + r * pow;
                    w = w + pow;
                    // If any record in the block has oblig -1, the whole block is marked -1;
                    // otherwise the block's value stays 0, whatever other oblig values appear.
                    if (oblig == -1) oblig_sum = -1;
                    
                }            
                // The last block has no key change after it, so it is added once the loop ends.
                if (w != 0)
                    ra = a / w;
                else
                    ra = 0;
                wydzBlDataTable.Rows.Add(nr_bl_temp, ra, urgency, oblig_sum);
            }
        }

        private void populatePasZreb(TMLVectorLayerShapefile pasZrebLayer, TMLVectorLayerShapefile wydzRebLayer)
        {
        }

        /// <summary>
        /// Returns ARODES_INT_NUM from the row whose TEMP_ADRESS_FOREST equals the address.
        /// Unboxing with (int) succeeds only if the provider returns a boxed Int32; null, DBNull or
        /// another numeric type throws, the exception is swallowed and the result is 0.
        /// </summary>
        public static int GetArodesIntNum(IDBMBaseManager dbManager, string adressForest)
        {
            int arodesIntNum = 0;
            string query = "SELECT ARODES_INT_NUM FROM F_ARODES WHERE TEMP_ADRESS_FOREST = '" + QuoteValue(adressForest) + "' ";
            object obj = dbManager.Connection.ExecuteScalar(query);
            try
            {
                arodesIntNum = (int)obj;
            }
            catch
            {
            }
            return arodesIntNum;            
        }

        /// <summary>
        /// Parses the character at index 6 as a single digit, but only when the address is longer
        /// than seven characters. A '3' there yields 3, and a non-digit yields 0. A null address
        /// throws at Length.
        /// </summary>
        public static int GetNrObrAdress(IDBMBaseManager dbManager, string adressForest)
        {
            if (adressForest.Length > 7)
            {
                int nr_obr = 0;
                try
                {
                    nr_obr = int.Parse(adressForest.Substring(6, 1));
                }
                catch
                {
                }
                return nr_obr;
            }
            return 0;
        }

        /// <summary>
        /// Uses the instance dbManager to fetch FOREST_BELT for the 17-character prefix of the
        /// address. Substring runs outside the try, so an address shorter than 17 characters throws
        /// ArgumentOutOfRangeException. A missing row or a non-Int32 result yields 0.
        /// </summary>
        private int getNrOstAdress(string adressForest)
        {
            int nr_ost = 0;
            string query = "SELECT FOREST_BELT FROM F_ARODES INNER JOIN F_COMPARTMENT ON F_ARODES.ARODES_INT_NUM = F_COMPARTMENT.ARODES_INT_NUM WHERE  "
                + dbManager.MidExpression("TEMP_ADRESS_FOREST", 1, 17) + " = '"
                + QuoteValue(adressForest.Substring(0, 17))+"' ";
            object obj = dbManager.Connection.ExecuteScalar(query);
            try
            {
                nr_ost = (int)obj;
            }
            catch
            {
            }
            return nr_ost;
        }

        public static int GetTotalVSubarea(IDBMBaseManager dbManager, int arodesIntNum, double area, int procent)
        {
            int volumeBeginning;
            int sum;
            string query = "SELECT VOLUME_BEGINING FROM F_STOREY_SPECIES WHERE F_STOREY_SPECIES.ARODES_INT_NUM = " + arodesIntNum.ToString()
                + " AND f_storey_species.storey_cd IN ('IP','IIP','DRZEW','PODR','PODRII') ";
            System.Data.IDataReader reader=dbManager.Connection.ExecuteReader(query);
            // A percent of 0 means no reduction and is handled as 100.
            if (procent == 0)
                procent = 100;
            sum = 0;
            while (reader.Read())
            {
                volumeBeginning = 0;
                if (reader.GetValue(0) != System.DBNull.Value)
                    volumeBeginning = (int)System.Convert.ToDouble(reader.GetValue(0));
                // Volume times area is rounded to the nearest multiple of 5, scaled by the percent
                // and rounded again. Math.Round rounds halves to even. Example: volume 230 with
                // area 1.37 gives 315.1; 63.02 rounds to 63, giving 315; at 60 percent the row
                // adds 189.
                sum = sum + (int)System.Math.Round((((double)System.Math.Round(volumeBeginning * area / 5, 0)) * 5 * (procent / 100.0)), 0);
            }
            reader.Close();
            return sum;
        }

        /// <summary>
        /// Reads only the first matching row, where MEASURE_NR is compared against two quoted
        /// literals. Returns true when a row exists; otherwise procent stays 0 and measureCd stays
        /// empty.
        /// </summary>
        public static bool GetProcMeasure(IDBMBaseManager dbManager, int arodesIntNum, out int procent, out string measureCd)

        {
            procent = 0;
            measureCd = "";
            bool proc = false;
            string query = "SELECT LARGE_TIMBER_PERC, F_AROD_CUE.MEASURE_CD FROM F_AROD_CUE INNER JOIN F_MEASURE ON F_AROD_CUE.MEASURE_CD = F_MEASURE.MEASURE_CD WHERE MEASURE_NR >= '3111'"
              + "   AND MEASURE_NR <= '3150'   AND ARODES_INT_NUM = " + arodesIntNum.ToString();
            System.Data.IDataReader reader = dbManager.Connection.ExecuteReader(query);
            if (reader.Read())
            {
                // A null LARGE_TIMBER_PERC is read as 100 percent.
                if (reader.GetValue(0) == System.DBNull.Value)
                    procent = 100;
                else
                    procent = System.Convert.ToInt32(reader.GetValue(0));
                if (reader.GetValue(1) != System.DBNull.Value)
                    measureCd = System.Convert.ToString(reader.GetValue(1));
                proc = true;
            }

            reader.Close();
            return proc;
        }

        /// <summary>
        /// Looks up cut settings in three tiers and stops at the first tier that returns a row:
        /// goal species plus moisture plus site type, then goal species plus site type, then site
        /// type alone. Returns false with outputs 0, 0 and "" when no tier matches.
        /// </summary>
        public static bool GetProcTab(IDBMBaseManager dbManager, int obrebArodesIntNum, int arodesIntNum, out int tabProcent, out int tabNw, out string measureCD)
        {
            bool procTabZnalezionoAtrybuty = false;
            tabProcent = 0;
            measureCD = "";
            tabNw = 0;
            string query;
            string queryJoin = "";
            string queryWhere = "";
            string querySpecies = "";
            string speciesCd;
            string siteTypeCd = "";
            string moistureCd = "";

            // Site type and moisture stay empty strings when there is no subarea row or the values
            // are null; the later queries then compare against empty literals.
            query = "SELECT SITE_TYPE_CD, MOISTURY_CD FROM F_SUBAREA WHERE ARODES_INT_NUM = " + arodesIntNum;
            System.Data.IDataReader reader = dbManager.Connection.ExecuteReader(query);
            if (reader.Read())
            {
                if (reader.GetValue(0) != System.DBNull.Value)
                    siteTypeCd = reader.GetString(0);
                if (reader.GetValue(1) != System.DBNull.Value)
                    moistureCd = reader.GetString(1);
            }
            reader.Close();

            query = "SELECT SPECIES_CD FROM F_AROD_GOAL WHERE GOAL_TYPE_FL = 'D' AND ARODES_INT_NUM = "+arodesIntNum.ToString()+" ORDER BY GOAL_RANK_ORDER ";

            System.Data.IDataReader reader2 = dbManager.Connection.ExecuteReader(query);
            int countEnum = 0;

            while (reader2.Read())
            {
                speciesCd = reader2.GetString(0);
                // Each goal species adds its own alias, in rank order. For example, species X then
                // Y give GTD0 with rank 1 and X, and GTD1 with rank 2 and Y, so a match must
                // follow the same ranking. With no goal species all three fragments stay empty.
                queryJoin = queryJoin + ", F_CUT_ASSIGN_GTD GTD" + countEnum.ToString();
                queryWhere = queryWhere + " AND F_CUT_ASSIGN.GTD_INT_NUM = GTD" + countEnum.ToString() + ".GTD_INT_NUM ";
                querySpecies = querySpecies + " AND GTD" + countEnum.ToString() + ".RANK_ORDER = " + (countEnum + 1).ToString();
                querySpecies = querySpecies + " AND GTD" + countEnum.ToString() + ".SPECIES_CD = '" + QuoteValue(speciesCd) + "'";
                countEnum++;
            }
            reader2.Close();
            query = "SELECT CUT_INTENSIV, RECUT_PERIOD_G, RECUT_PERIOD_O, MEASURE_CD_FIRST FROM F_CUT_ASSIGN  " + queryJoin +
                " WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + arodesIntNum.ToString() + " " + queryWhere + " " + querySpecies + " AND MOISTURY_CD = '" + QuoteValue(moistureCd) + "'"+
                "AND SITE_TYPE_CD = '"+QuoteValue(siteTypeCd)+"'";
            reader = dbManager.Connection.ExecuteReader(query);
            if (reader.Read())
            {
                if (reader.GetValue(0) != System.DBNull.Value)
                    tabProcent = System.Convert.ToInt32(reader.GetValue(0));
                if (reader.GetValue(1) != System.DBNull.Value)
                    tabNw = System.Convert.ToInt32(reader.GetValue(1));
                if (reader.GetValue(3) != System.DBNull.Value)
                    measureCD = System.Convert.ToString(reader.GetValue(3));
                procTabZnalezionoAtrybuty = true;
            }
            // The second tier keeps the species and site conditions but drops moisture.
            if (!procTabZnalezionoAtrybuty)
            {
                reader.Close();
                query = "SELECT CUT_INTENSIV, RECUT_PERIOD_G, RECUT_PERIOD_O, MEASURE_CD_FIRST FROM F_CUT_ASSIGN  " + queryJoin +
                    " WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + arodesIntNum.ToString() + " " + queryWhere + " " + querySpecies +
                    " AND SITE_TYPE_CD = '" + QuoteValue(siteTypeCd) + "'";
                reader = dbManager.Connection.ExecuteReader(query);
                if (reader.Read())
                    procTabZnalezionoAtrybuty = true;
            }
            // The last tier keeps only the stand and site type, dropping the species joins.
            if (!procTabZnalezionoAtrybuty)
            { //jeśłi nie znaleziono wyników ani przy siedlisku ani przy gatunku
                reader.Close();
                query = "SELECT CUT_INTENSIV, RECUT_PERIOD_G, RECUT_PERIOD_O, MEASURE_CD_FIRST FROM F_CUT_ASSIGN  "+
                    " WHERE F_CUT_ASSIGN.ARODES_INT_NUM = " + arodesIntNum.ToString()+" AND SITE_TYPE_CD = '"+QuoteValue(siteTypeCd)+"'";
                reader = dbManager.Connection.ExecuteReader(query);
                if (reader.Read())                
                    procTabZnalezionoAtrybuty = true;                    
            }
                
            // Re-reads the outputs from whichever tier matched, which repeats the first tier's
            // values. CUT_INTENSIV fills tabProcent, RECUT_PERIOD_G fills tabNw and
            // MEASURE_CD_FIRST fills measureCD.
            if (procTabZnalezionoAtrybuty)
            {
                if (reader.GetValue(0) != System.DBNull.Value)
                    tabProcent = System.Convert.ToInt32(reader.GetValue(0));
                if (reader.GetValue(1) != System.DBNull.Value)
                    tabNw = System.Convert.ToInt32(reader.GetValue(1));
                if (reader.GetValue(3) != System.DBNull.Value)
                    measureCD = System.Convert.ToString(reader.GetValue(3));
            }

            reader.Close();
            if (procTabZnalezionoAtrybuty)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Returns the age of the first-ranked species in the first-ranked storey, or 0 when there
        /// is no row or the value is null.
        /// </summary>
        public static int GetWiekGatPan(IDBMBaseManager dbManager, int arodesIntNum)
        {
            int age =0;
            string query = "SELECT SPECIES_AGE FROM F_AROD_STOREY INNER JOIN F_STOREY_SPECIES " 
              +"  ON F_AROD_STOREY.ARODES_INT_NUM = F_STOREY_SPECIES.ARODES_INT_NUM "
              +"    AND F_AROD_STOREY.STOREY_CD = F_STOREY_SPECIES.STOREY_CD "
              +"WHERE F_AROD_STOREY.STOREY_RANK_ORDER = 1 "  
              +"  AND F_STOREY_SPECIES.SPECIES_RANK_ORDER = 1 "
              +"  AND F_AROD_STOREY.ARODES_INT_NUM = "+arodesIntNum;
            System.Data.IDataReader reader = dbManager.Connection.ExecuteReader(query);
            if (reader.Read() && (reader.GetValue(0) != System.DBNull.Value))
                age = System.Convert.ToInt32(reader.GetValue(0));
            reader.Close();
            return age;
        }

        /// <summary>
        /// Reads the stand number from id_adres, the area from pow and the percent from proc of one
        /// record, and stores the computed volume in zapas.
        /// </summary>
        public static int WriteTotalVSubarea(IDBMBaseManager dbManager, TMLVectorLayerShapefile layer, int recordIndex)
        {
            //layer musi być w trybie edycji
            int idAdresIndex = layer.FindFieldIndex("id_adres");
            int powIndex = layer.FindFieldIndex("pow");
            int zapasIndex = layer.FindFieldIndex("zapas");
            int procIndex = layer.FindFieldIndex("proc");
            int totalVSubarea=0;
            int procent;            
            // If any of the four fields is missing, nothing is read or written and the method
            // returns 0.
            if ((idAdresIndex >= 0) && (powIndex >= 0) && (zapasIndex >= 0) && (procIndex >= 0))
            {
                procent = layer.ReadIntegerAttribute(recordIndex, procIndex);
                if (procent == 0)
                    procent = 100;
                totalVSubarea = GetTotalVSubarea(dbManager, layer.ReadIntegerAttribute(recordIndex, idAdresIndex),
                    layer.ReadDoubleAttribute(recordIndex, powIndex), procent);
                layer.WriteIntegerAttribute(recordIndex, zapasIndex, totalVSubarea);               
            }
            return totalVSubarea;
        }
    }
}
