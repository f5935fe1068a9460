/*
 * Holds a version number and a release id as plain ints and decodes them on each read into a
 * dotted version string, a release date and a release index.
 */
using System;

namespace TalvaVo.TML
{
    public class TMLVersionInfo
    {
        private int dllReleaseId;
        private int versionId;

        public TMLVersionInfo(int versionId, int dllReleaseId)
        {
            this.dllReleaseId = dllReleaseId;
            this.versionId = versionId;
        }

        public DateTime DllReleaseDate
        {
            get
            {
                // Dropping the last digit, which is the release index, leaves YYYYMMDD for the
                // date. Digits that form no valid date make DateTime throw
                // ArgumentOutOfRangeException.
                int dllReleaseDate = dllReleaseId / 10;
                return new DateTime(dllReleaseDate / 10000, dllReleaseDate / 100 % 100,
                    dllReleaseDate % 100);
            }
        }

        public int DllReleaseId
        {
            get
            {
                return dllReleaseId;
            }
        }

        public int DllReleaseIndex
        {
            get
            {
                return dllReleaseId % 10;
            }
        }

        public int VersionId
        {
            get
            {
                return versionId;
            }
        }

        public string Version
        {
            get
            {
                // The tens and units digits become the last two parts and everything above them
                // the first: 123 gives "1.2.3" and 1204 gives "12.0.4".
                return String.Format("{0}.{1}.{2}", versionId / 100, versionId / 10 % 10, versionId % 10);
            }
        }
    }
}
