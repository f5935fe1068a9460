/*
 * Holds the open stream and cached layout of a DBF table (record count and lengths, per-field
 * offset/size/decimals/type arrays, raw header bytes) together with a one-record buffer and its
 * dirty flags, so callers can pass one object between operations. Every property reads or writes
 * its backing field directly, with no validation or side effects. Callers must fill the values in,
 * and keep the three int arrays, the type array and nFields the same length, because nothing here
 * sizes or checks them.
 */
using System.IO;

namespace TalvaVo.ShpLib
{
    public class DBFHandle : IDBFHandle
    {
        private FileStream _fp;

        private int _nRecords;

        private int _nRecordLength;

        private int _nHeaderLength;

        private int _nFields;

        /// <summary>
        /// The array getters hand out the stored array itself, so changing an element through a
        /// property changes this handle's state.
        /// </summary>
        private int[] _panFieldOffset;

        private int[] _panFieldSize;

        private int[] _panFieldDecimals;

        private byte[] _pachFieldType;

        private byte[] _pszHeader;

        /// <summary>
        /// The record index, its buffer and the modified flag are separate fields, so a caller that
        /// loads another record must update all three together.
        /// </summary>
        private int _nCurrentRecord;

        private bool _bCurrentRecordModified;

        private byte[] _pszCurrentRecord;

        private bool _bNoHeader;
        // Has the dbf been updated?
        private bool _bUpdated;

        /// <summary>
        /// The setter only replaces the reference; a stream that was already assigned is neither
        /// flushed nor closed here.
        /// </summary>
        public FileStream fp
        {
            get { return _fp; }
            set { _fp = value; }
        }

        public int nRecords
        {
            get { return _nRecords; }
            set { _nRecords = value; }
        }

        public int nRecordLength
        {
            get { return _nRecordLength; }
            set { _nRecordLength = value; }
        }

        public int nHeaderLength
        {
            get { return _nHeaderLength; }
            set { _nHeaderLength = value; }
        }

        public int nFields
        {
            get { return _nFields; }
            set { _nFields = value; }
        }

        public int[] panFieldOffset
        {
            get { return _panFieldOffset; }
            set { _panFieldOffset = value; }
        }

        public int[] panFieldSize
        {
            get { return _panFieldSize; }
            set { _panFieldSize = value; }
        }

        public int[] panFieldDecimals
        {
            get { return _panFieldDecimals; }
            set { _panFieldDecimals = value; }
        }

        public byte[] pachFieldType
        {
            get { return _pachFieldType; }
            set { _pachFieldType = value; }
        }

        public byte[] pszHeader
        {
            get { return _pszHeader; }
            set { _pszHeader = value; }
        }

        public int nCurrentRecord
        {
            get { return _nCurrentRecord; }
            set { _nCurrentRecord = value; }
        }

        public bool bCurrentRecordModified
        {
            get { return _bCurrentRecordModified; }
            set { _bCurrentRecordModified = value; }
        }

        public byte[] pszCurrentRecord
        {
            get { return _pszCurrentRecord; }
            set { _pszCurrentRecord = value; }
        }

        public bool bNoHeader
        {
            get { return _bNoHeader; }
            set { _bNoHeader = value; }
        }

        public bool bUpdated
        {
            get { return _bUpdated; }
            set { _bUpdated = value; }
        }

        /// <summary>
        /// Leaves every field at its default: null stream and arrays, zero counts and lengths, and
        /// all flags false.
        /// </summary>
        public DBFHandle()
        {
            
        }
    }
}
