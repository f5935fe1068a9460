using System.Collections.Generic;
using TalvaVo.Configuration.IO;

namespace TalvaVo.Configuration
{
    /// <summary>
    /// Konfiguracja: nazwane sekcje z właściwościami, odczytywana i zapisywana w pliku.
    /// </summary>
    public class ConfigurationBase
    {
        private readonly XMLConfigurationIO io;
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>();

        public ConfigurationBase(XMLConfigurationIO io)
        {
            this.io = io;
        }

        /// <summary>
        /// Zwraca sekcję o podanej nazwie, tworząc ją gdy jej brak.
        /// </summary>
        public ConfigurationSection InitSection(string name, string description)
        {
            ConfigurationSection section;
            if (!sections.TryGetValue(name, out section))
            {
                section = new ConfigurationSection(this, name, description);
                sections.Add(name, section);
            }
            return section;
        }

        /// <summary>
        /// Wczytuje sekcje z pliku (brak pliku: konfiguracja pusta).
        /// </summary>
        public void Read()
        {
            io.Read(this);
        }

        /// <summary>
        /// Zapisuje wszystkie sekcje do pliku.
        /// </summary>
        public void Write()
        {
            io.Write(sections.Values);
        }
    }
}
