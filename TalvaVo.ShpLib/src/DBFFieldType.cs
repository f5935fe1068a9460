namespace TalvaVo.ShpLib
{
    /// <summary>
    /// Typ pola tabeli DBF (wartości jak w shapelib); DBF* i INTEGERFIELD to inne nazwy tych samych typów.
    /// </summary>
    public enum DBFFieldType
    {
        FTString = 0,
        FTInteger = 1,
        FTDouble = 2,
        FTInvalid = 4,
        DBFString = FTString,
        DBFInteger = FTInteger,
        DBFDouble = FTDouble,
        INTEGERFIELD = FTInteger
    }
}
