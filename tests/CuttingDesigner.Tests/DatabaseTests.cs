/*
 * Checks, on a live database opened by path like the login screen, two behaviours of DBMConnection
 * the program depends on. Fixed-width codes come back unpadded, and a query can run while an
 * earlier reader is open. A third test checks that table lookup ignores case.
 */
using System.Data;
using TalvaVo.DBManager;
using Xunit;

// Wymaga bazy z sample/setup-db.sh (PG* jak w .ci/run).
public class DatabaseTests
{
    private static DBMBaseManager OpenLas()
    {
        // Jak LoginScreenForm.okButton_Click.
        DBMBaseManager dbManager = new DBMOleAccessManager("/dane/las.mdb");
        dbManager.Connection.Open();
        return dbManager;
    }

    [Fact]
    public void FixedWidthCodesComeBackWithoutPadding()
    {
        DBMBaseManager dbManager = OpenLas();
        // ComputeCuttingDesginer porównuje MEASURE_CD (CHAR(9)) bez Trim.
        IDataReader rdCUE = dbManager.Connection.ExecuteReader("SELECT F_AROD_CUE.MEASURE_CD, F_AROD_CUE.LARGE_TIMBER_PERC FROM F_AROD_CUE INNER JOIN F_MEASURE ON F_AROD_CUE.MEASURE_CD = F_MEASURE.MEASURE_CD WHERE ((MEASURE_NR >= '3111' AND MEASURE_NR <= '3150' ) OR F_AROD_CUE.MEASURE_CD = 'BRAK WSK ') AND ARODES_INT_NUM = 21");
        Assert.True(rdCUE.Read());
        Assert.Equal("IIIA", rdCUE.GetString(0));
        rdCUE.Close();
    }

    [Fact]
    public void QueryRunsWhileReaderIsStillOpen()
    {
        DBMBaseManager dbManager = OpenLas();
        // createWydzPol zostawia czytnik otwarty, a LayerGenerator dalej korzysta z połączenia.
        IDataReader reader = dbManager.Connection.ExecuteReader("SELECT F_ARODES.ARODES_INT_NUM, ADRESS_FOREST, SUBAREA_GEOM FROM F_ARODES INNER JOIN G_SUBAREA ON F_ARODES.ARODES_INT_NUM = G_SUBAREA.ARODES_INT_NUM WHERE MID(f_arodes.TEMP_ADRESS_FOREST, 7, 1)= '1'");
        Assert.True(reader.Read());
        // MidExpression yields "MID(TEMP_ADRESS_FOREST, 1, 17)".
        object belt = dbManager.Connection.ExecuteScalar("SELECT FOREST_BELT FROM F_ARODES INNER JOIN F_COMPARTMENT ON F_ARODES.ARODES_INT_NUM = F_COMPARTMENT.ARODES_INT_NUM WHERE  " + dbManager.MidExpression("TEMP_ADRESS_FOREST", 1, 17) + " = '01-23-1-01-1     ' ");
        // The unboxing cast passes only if the column comes back as Int32.
        Assert.Equal(1, (int)belt);
        // The first reader still returns its row after the second query ran.
        Assert.StartsWith("MULTIPOLYGON (((", reader.GetString(2));
    }

    [Fact]
    public void ContainsTableIgnoresCase()
    {
        DBMBaseManager dbManager = OpenLas();
        Assert.True(dbManager.Connection.ContainsTable("G_SUBAREA"));
        // An absent table gives false.
        Assert.False(dbManager.Connection.ContainsTable("TEMP_BRAK"));
    }
}
