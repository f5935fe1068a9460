/*
 * Describes one DBF table column by its type, name, width and decimal count, all set together by
 * the constructor.
 */
using TalvaVo.Events;
using TalvaVo.ShpLib;
using TalvaVo.DBManager;
using TalvaVo.Logging;

namespace TalvaVo.LayerGenerator
{
    /// <summary>
    /// As a struct, a default instance has a null name and zero width and decimals.
    /// </summary>
    struct DBFDescriptor
    {
        public DBFFieldType fieldType;
        public string fieldName;
        public int fieldLength;
        public int fieldDecimals;

        public DBFDescriptor(DBFFieldType _fieldType, string _fieldName, int _fieldLength, int _fieldDecimals)
        {
            fieldType = _fieldType;
            fieldName = _fieldName;
            fieldLength = _fieldLength;
            fieldDecimals = _fieldDecimals;
        }
    }
}
