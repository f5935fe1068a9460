/*
 * Loads the cutting switches, a rebuild area and four minimum subarea statuses for one forest
 * district number from F_CUTTING_CONF joined to F_ARODES. The constructor sets defaults and then
 * calls ReadConfiguration once, which overwrites them from the first matching row. After that the
 * public fields are plain values, and the wizard passes one instance per district to
 * ComputeSubarea. A district with no row keeps the defaults: GZ and GPZ on, GP, GO and GR off,
 * area 0 and every minimum status Rebny.
 */
using System;
using System.Data;
using System.Text;
using TalvaVo.DBManager;

namespace CuttingDesigner
{
    /// <summary>
    /// Parametry rębni określone w F_CUTTING_CONF
    /// </summary>
    public class CuttingConfigurator
    {
        //
        // Stan prawda (true) / fałsz (false)
        //

        public bool NaborGZ;
        public bool NaborGPZ;
        public bool NaborGP;
        public bool NaborGO;
        public bool NaborGR;

        /// <summary>
        /// Rębnia przedziału w przebudowie
        /// </summary>
        public double PowRebPrzeb;

        /// <summary>
        /// Lowest accepted SubareaCuttingStatus per group, taken from the codes P, S or B in the
        /// WYZN_STATUS_* columns; it stays Rebny when the column is null or holds another code.
        /// </summary>
        public SubareaCuttingStatus MinCuttingStatusGZ;
        public SubareaCuttingStatus MinCuttingStatusGPZ;
        public SubareaCuttingStatus MinCuttingStatusGP;
        public SubareaCuttingStatus MinCuttingStatusGO;

        /// <summary>
        /// Kept so that ReadConfiguration can build and run its query during construction.
        /// </summary>
        private DBMBaseManager dbManager;


        public CuttingConfigurator(DBMBaseManager dbManager, int iForestDistrictNr)
        {
            this.dbManager = dbManager;
           
            // GZ and GPZ start on and can only be switched off by 'N', while GP and GO start off
            // and can only be switched on by 'T'. NaborGR is not set here, so it stays false
            // unless the row has 'T'.
            NaborGZ = true;
            NaborGPZ = true;
            NaborGP = false;
            NaborGO = false;

            PowRebPrzeb = 0;

            // This call must come after the defaults above, because it only overwrites fields for
            // which the row holds a recognised value.
            ReadConfiguration(iForestDistrictNr);
        }

        /// <summary>
        /// Odczytuje parametry rebni przedzialu dla nadleśnictwa
        /// </summary>
        /// <param name="iForestDistrictNr"></param>
        private void ReadConfiguration(int iForestDistrictNr)
        {
            // The filter compares one character of TEMP_ADRESS_FOREST, taken by MidExpression with
            // 7 and 1, against the district number as text; for example, district 3 is compared
            // with '3'.
            string s1 = "SELECT NABOR_GZ, NABOR_GPZ, NABOR_GP, NABOR_O, NABOR_GR, POW_ZAST, PROC_POPR, AGRO, PIEL, CW, WYZN_STATUS_GZ," + 
                " WYZN_STATUS_GPZ, WYZN_STATUS_GP, WYZN_STATUS_GO " +
                " FROM F_CUTTING_CONF" +
                "   INNER JOIN F_ARODES ON F_CUTTING_CONF.ARODES_INT_NUM = F_ARODES.ARODES_INT_NUM" + 
                " WHERE " + 
                dbManager.MidExpression("TEMP_ADRESS_FOREST", 7, 1) +
                " = '" + iForestDistrictNr.ToString() + "'";

            IDataReader datareader = dbManager.Connection.ExecuteReader(s1);

            // These are set before Read, so a missing row or a null column leaves the minimum
            // status at Rebny.
            MinCuttingStatusGZ = SubareaCuttingStatus.Rebny;
            MinCuttingStatusGPZ = SubareaCuttingStatus.Rebny;
            MinCuttingStatusGP = SubareaCuttingStatus.Rebny;
            MinCuttingStatusGO = SubareaCuttingStatus.Rebny;

            // Only the first matching row is used.
            if (datareader.Read())
            {
                if ((datareader.GetValue(0) != System.DBNull.Value) && (datareader.GetString(0) == "N"))
                    NaborGZ = false;
                if ((datareader.GetValue(1) != System.DBNull.Value) && (datareader.GetString(1) == "N"))
                    NaborGPZ = false;
                if ((datareader.GetValue(2) != System.DBNull.Value) && (datareader.GetString(2) == "T"))
                    NaborGP = true;
                if ((datareader.GetValue(3) != System.DBNull.Value) && (datareader.GetString(3) == "T"))
                    NaborGO = true;
                if ((datareader.GetValue(4) != System.DBNull.Value) && (datareader.GetString(4) == "T"))
                    NaborGR = true;

                if (datareader.GetValue(5) != System.DBNull.Value)
                    PowRebPrzeb = Convert.ToDouble(datareader.GetValue(5));

                // The three tests exclude each other: 'P' gives Rebny, 'S' gives
                // BliskorebnyStarszaKlasaWieku and 'B' gives Bliskorebny, and any other code keeps
                // Rebny. The same mapping repeats for GPZ, GP and GO in columns 11 to 13.
                if (datareader.GetValue(10) != System.DBNull.Value)
                {
                    if (datareader.GetValue(10).ToString() == "P")
                        MinCuttingStatusGZ = SubareaCuttingStatus.Rebny;
                    if (datareader.GetValue(10).ToString() == "S")
                        MinCuttingStatusGZ = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                    if (datareader.GetValue(10).ToString() == "B")
                        MinCuttingStatusGZ = SubareaCuttingStatus.Bliskorebny;
                }

                if (datareader.GetValue(11) != System.DBNull.Value)
                {
                    if (datareader.GetValue(11).ToString() == "P")
                        MinCuttingStatusGPZ = SubareaCuttingStatus.Rebny;
                    if (datareader.GetValue(11).ToString() == "S")
                        MinCuttingStatusGPZ = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                    if (datareader.GetValue(11).ToString() == "B")
                        MinCuttingStatusGPZ = SubareaCuttingStatus.Bliskorebny;
                }

                if (datareader.GetValue(12) != System.DBNull.Value)
                {
                    if (datareader.GetValue(12).ToString() == "P")
                        MinCuttingStatusGP = SubareaCuttingStatus.Rebny;
                    if (datareader.GetValue(12).ToString() == "S")
                        MinCuttingStatusGP = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                    if (datareader.GetValue(12).ToString() == "B")
                        MinCuttingStatusGP = SubareaCuttingStatus.Bliskorebny;
                }

                if (datareader.GetValue(13) != System.DBNull.Value)
                {
                    if (datareader.GetValue(13).ToString() == "P")
                        MinCuttingStatusGO = SubareaCuttingStatus.Rebny;
                    if (datareader.GetValue(13).ToString() == "S")
                        MinCuttingStatusGO = SubareaCuttingStatus.BliskorebnyStarszaKlasaWieku;
                    if (datareader.GetValue(13).ToString() == "B")
                        MinCuttingStatusGO = SubareaCuttingStatus.Bliskorebny;
                }
            }
            // The reader is closed after the single Read; the wizard builds one configurator per
            // district, and each runs its own query.
            datareader.Close();
        }
    }
}
