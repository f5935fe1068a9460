/*
 * Holds SQL text as static strings that callers pass to the database, using the functions MID and
 * LEFT and the Like wildcard '%'. Each _OBREB variant repeats its base query and adds a test on
 * the 7th character of TEMP_ADRESS_FOREST, with the district filled in through String.Format as
 * {0}. PolygonLayerByNum formats SELECT_SUBAREA_ACCESS_OBREB with its Obreb value and otherwise
 * uses SELECT_SUBAREA_ACCESS. The fields are plain static, not readonly, so an assignment anywhere
 * changes the text every later caller reads.
 */
namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// SQL text for the f_arodes tables; the _OBREB variants take a district value through
    /// String.Format as {0}.
    /// </summary>
    internal class Querys
    {
        /// <summary>
        /// Empty, because every member is static and is read without an instance.
        /// </summary>
        public Querys()
        { }

        #region Stałe

        /// <summary>
        /// Used when Obreb is -1. TEMP_ACT_ADRESS stands alone as a true/false condition. The type
        /// code is padded to nine characters to match stored values. The alias ADRESS_FOREST must
        /// stay, because ProcessTempLayer filters rows with "ADRESS_FOREST = '...'".
        /// </summary>
        public static string SELECT_SUBAREA_ACCESS =
            "SELECT f_arodes.arodes_int_num, f_arodes.TEMP_ADRESS_FOREST AS ADRESS_FOREST " +
            "FROM f_arodes " +
            "WHERE f_arodes.TEMP_ACT_ADRESS AND f_arodes.arodes_typ_cd='WYDZIEL  '";

        /// <summary>
        /// Same as SELECT_SUBAREA_ACCESS but keeps only addresses whose 7th character equals the
        /// district, e.g. district 3 keeps addresses with '3' at position 7. Column order must stay
        /// number, then address, because ProcessTempLayer reads them by position.
        /// </summary>
        public static string SELECT_SUBAREA_ACCESS_OBREB =
            "SELECT f_arodes.arodes_int_num, f_arodes.TEMP_ADRESS_FOREST AS ADRESS_FOREST " +
            "FROM f_arodes " +
            "WHERE f_arodes.TEMP_ACT_ADRESS AND f_arodes.arodes_typ_cd='WYDZIEL  ' AND MID(f_arodes.TEMP_ADRESS_FOREST, 7, 1)='{0}'";

        /// <summary>
        /// Aliases the address as ADRES rather than ADRESS_FOREST and has no type-code test, so
        /// rows of every type come back.
        /// </summary>
        public static string SELECT_COMPARTM_ACCESS =
            "SELECT f_arodes.arodes_int_num, f_arodes.TEMP_ADRESS_FOREST AS ADRES FROM f_arodes " +
            "WHERE f_arodes.TEMP_ACT_ADRESS";

        /// <summary>
        /// The district is formatted straight into the quotes and compared with a single character.
        /// A one-digit district such as 3 can match, but 12 becomes '12' and never equals a
        /// one-character MID result.
        /// </summary>
        public static string SELECT_COMPARTM_ACCESS_OBREB =
            "SELECT f_arodes.arodes_int_num, f_arodes.TEMP_ADRESS_FOREST AS ADRES FROM f_arodes " +
            "WHERE f_arodes.TEMP_ACT_ADRESS AND MID(f_arodes.TEMP_ADRESS_FOREST, 7, 1)='{0}'";

        /// <summary>
        /// The type codes are padded with spaces to nine characters, e.g. 'ODDZ     ', and must
        /// keep that padding to match.
        /// </summary>
        public static string SELECT_COMPARTM2_ACCESS =
            "SELECT F_ARODES.ARODES_INT_NUM, LEFT(TEMP_ADRESS_FOREST,18) AS ADRES, F_ARODES.ARODES_TYP_CD " +
            "FROM F_ARODES WHERE F_ARODES.ARODES_TYP_CD='ODDZ     '";

        /// <summary>
        /// Groups by the first 18 characters of the address and sums the sub-areas within each
        /// group.
        /// </summary>
        public static string SELECT_COMPARTM3_ACCESS =
            "SELECT LEFT(F_ARODES.TEMP_ADRESS_FOREST,18) AS ADRES, SUM(F_SUBAREA.SUB_AREA) AS POW " +
            "FROM F_ARODES, F_SUBAREA WHERE F_ARODES.ARODES_INT_NUM=F_SUBAREA.ARODES_INT_NUM " +
            "GROUP BY LEFT(F_ARODES.TEMP_ADRESS_FOREST,18)";

        /// <summary>
        /// The LEFT JOIN keeps compartments that have no F_COMPARTMENT row; for those FOREST_BELT
        /// comes back null.
        /// </summary>
        public static string SELECT_COMPARTM4_ACCESS =
            "SELECT F_ARODES.ARODES_INT_NUM, LEFT(F_ARODES.TEMP_ADRESS_FOREST,18) AS ADRES, F_COMPARTMENT.FOREST_BELT " +
            "FROM F_ARODES LEFT JOIN F_COMPARTMENT ON F_ARODES.ARODES_INT_NUM = F_COMPARTMENT.ARODES_INT_NUM " +
            "WHERE F_ARODES.ARODES_TYP_CD='ODDZ     '";

        /// <summary>
        /// Rows come in ascending record-number order, and the address is cut to its first 18
        /// characters as in the other compartment queries.
        /// </summary>
        public static string SELECT_COMP_DSC_ACCESS =
            "SELECT F_ARODES.ARODES_INT_NUM, LEFT(F_ARODES.TEMP_ADRESS_FOREST, 18) AS ADRES " +
            "FROM F_ARODES WHERE F_ARODES.ARODES_TYP_CD='ODDZ     ' AND f_arodes.TEMP_ACT_ADRESS " +
            "ORDER BY F_ARODES.ARODES_INT_NUM";

        /// <summary>
        /// The district test is placed before ORDER BY, because String.Format fills only {0} and
        /// the clause order must stay valid SQL.
        /// </summary>
        public static string SELECT_COMP_DSC_ACCESS_OBREB =
            "SELECT F_ARODES.ARODES_INT_NUM, LEFT(F_ARODES.TEMP_ADRESS_FOREST, 18) AS ADRES " +
            "FROM F_ARODES WHERE F_ARODES.ARODES_TYP_CD='ODDZ     ' AND f_arodes.TEMP_ACT_ADRESS " +
            "AND MID(f_arodes.TEMP_ADRESS_FOREST, 7, 1)='{0}' ORDER BY F_ARODES.ARODES_INT_NUM";

        /// <summary>
        /// Gives the same grouping as SELECT_COMPARTM3_ACCESS; the inner join drops addresses that
        /// have no F_SUBAREA row, so they are missing from the sums.
        /// </summary>
        public static string SELECT_COMP_DSC2_ACCESS =
            "SELECT left(f_arodes.TEMP_ADRESS_FOREST,18) AS ADRES, SUM(F_SUBAREA.sub_area) AS POW " +
            "FROM F_SUBAREA, F_ARODES " +
            "WHERE F_ARODES.arodes_int_num=F_SUBAREA.arodes_int_num " +
            "GROUP BY left(f_arodes.TEMP_ADRESS_FOREST,18)";

        /// <summary>
        /// Addresses containing '~' are left out.
        /// </summary>
        public static string SELECT_SUBC_DSC_ACCESS =
            "SELECT F_ARODES.ARODES_INT_NUM, F_ARODES.TEMP_ADRESS_FOREST AS ADRES, F_SUBAREA.site_type_cd AS TSL, " +
            "F_SUBAREA.area_type_cd AS rodz_pow, F_SUBAREA.sub_area AS pow_wydz, F_SUBAREA.stand_struct_cd AS bud_pion " +
            "FROM F_ARODES, F_SUBAREA WHERE F_ARODES.ARODES_TYP_CD='WYDZIEL  ' AND " +
            "f_arodes.TEMP_ACT_ADRESS AND F_ARODES.arodes_int_num=F_SUBAREA.arodes_int_num AND " +
            "f_arodes.TEMP_ADRESS_FOREST NOT Like '%~%' " +
            "ORDER BY F_ARODES.ARODES_INT_NUM";

        /// <summary>
        /// Same as SELECT_SUBC_DSC_ACCESS plus the district test on the 7th address character,
        /// which is placed ahead of ORDER BY.
        /// </summary>
        public static string SELECT_SUBC_DSC_ACCESS_OBREB =
            "SELECT F_ARODES.ARODES_INT_NUM, F_ARODES.TEMP_ADRESS_FOREST AS ADRES, F_SUBAREA.site_type_cd AS TSL, " +
            "F_SUBAREA.area_type_cd AS rodz_pow, F_SUBAREA.sub_area AS pow_wydz, F_SUBAREA.stand_struct_cd AS bud_pion " +
            "FROM F_ARODES, F_SUBAREA WHERE F_ARODES.ARODES_TYP_CD='WYDZIEL  ' AND " +
            "f_arodes.TEMP_ACT_ADRESS AND F_ARODES.arodes_int_num=F_SUBAREA.arodes_int_num AND " +
            "f_arodes.TEMP_ADRESS_FOREST NOT Like '%~%' " +
            "AND MID(f_arodes.TEMP_ADRESS_FOREST, 7, 1)='{0}' " +
            "ORDER BY F_ARODES.ARODES_INT_NUM";

        /// <summary>
        /// Keeps only the first storey and the first species within it for each record.
        /// </summary>
        public static string SELECT_SUBC_DSC2_ACCESS =
            "SELECT F_ARODES.arodes_int_num AS RELATE_F, F_ARODES.TEMP_ADRESS_FOREST AS adres_les, F_SUBAREA.stand_struct_cd " +
            "AS bud_pion, F_SUBAREA.rotation_age AS wiek_dojrz, F_AROD_STOREY.storey_cd AS warstwa, " +
            "F_AROD_STOREY.standdensity_index AS zadrz, F_STOREY_SPECIES.species_cd AS gat, F_STOREY_SPECIES.part_cd AS udz, " +
            "F_STOREY_SPECIES.species_age AS wiek FROM F_ARODES, F_SUBAREA, F_AROD_STOREY, F_STOREY_SPECIES " +
            "WHERE F_ARODES.arodes_int_num = F_SUBAREA.arodes_int_num AND " +
            "F_SUBAREA.arodes_int_num=F_AROD_STOREY.arodes_int_num AND " +
            "F_AROD_STOREY.arodes_int_num=F_STOREY_SPECIES.arodes_int_num AND " +
            "F_AROD_STOREY.storey_cd=F_STOREY_SPECIES.storey_cd AND " +
            "F_AROD_STOREY.storey_rank_order = 1 AND " +
            "F_STOREY_SPECIES.species_rank_order = 1 " +
            "ORDER BY F_ARODES.TEMP_ADRESS_FOREST";

        /// <summary>
        /// Only goals flagged 'D' are returned. Sorting by address and then rank keeps each
        /// record's goals together and in rank order.
        /// </summary>
        public static string SELECT_SUBC_DSC3_ACCESS =
            "SELECT F_ARODES.arodes_int_num AS RELATE_F, F_ARODES.TEMP_ADRESS_FOREST AS adres_les, F_AROD_GOAL.GOAL_RANK_ORDER, " +
            "F_AROD_GOAL.SPECIES_CD AS gtd FROM F_ARODES, F_AROD_GOAL WHERE F_ARODES.arodes_int_num=F_AROD_GOAL.arodes_int_num " +
            "And F_AROD_GOAL.GOAL_TYPE_FL='D' " +
            "ORDER BY F_ARODES.TEMP_ADRESS_FOREST, F_AROD_GOAL.GOAL_RANK_ORDER";

        /// <summary>
        /// Links records to parcels through f_arod_land_use, matching both parcel_int_num and
        /// shape_nr. A record with several land-use links returns one row per link, so its number
        /// can repeat.
        /// </summary>
        public static string SELECT_SUBC_DSC4_ACCESS =
            "SELECT f_arodes.arodes_int_num, f_parcel_land_use.soil_quality_cd " +
            "FROM f_arodes, f_parcel_land_use, f_arod_land_use " +
            "WHERE f_parcel_land_use.parcel_int_num=f_arod_land_use.parcel_int_num And " +
            "f_parcel_land_use.shape_nr=f_arod_land_use.shape_nr And " +
            "f_arodes.arodes_int_num=f_arod_land_use.arodes_int_num";

        #endregion
    }
}
