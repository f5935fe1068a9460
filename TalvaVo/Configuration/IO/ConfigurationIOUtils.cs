/*
 * Builds the per-user application data directory path and creates directories on demand.
 */
using System;
using System.IO;

namespace TalvaVo.Configuration.IO
{
    /// <summary>
    /// Katalogi plików konfiguracyjnych.
    /// </summary>
    public static class ConfigurationIOUtils
    {
        /// <summary>
        /// Katalog danych aplikacji użytkownika: ApplicationData\firma\aplikacja[\wersja].
        /// </summary>
        public static string GetUserApplicationDataDirectory(string company, string application, string version)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), company, application);
            // A null version stops the path at the application level. For example, company A and
            // application B give ...\A\B, and version 1 adds \1.
            return version == null ? dir : Path.Combine(dir, version);
        }

        public static void CreateDirectoriesIfNeeded(string directory)
        {
            // Directory.CreateDirectory creates every missing parent and does nothing when the
            // directory already exists.
            Directory.CreateDirectory(directory);
        }
    }
}
