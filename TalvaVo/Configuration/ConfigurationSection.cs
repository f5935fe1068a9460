/*
 * Holds one named configuration section as a dictionary from property name to either a string or a
 * string array. The Init methods set a default only when the name is absent, so calling them after
 * a read keeps the loaded values; the Set methods always overwrite. XMLConfigurationIO reads Name,
 * Description and Properties directly when it writes the section.
 */
using System.Collections.Generic;

namespace TalvaVo.Configuration
{
    /// <summary>
    /// Sekcja konfiguracji: właściwości tekstowe i tablice tekstów.
    /// </summary>
    public class ConfigurationSection
    {
        private readonly ConfigurationBase configuration;
        /// <summary>
        /// Values are string or string[]. The getters cast without checks, so a missing name throws
        /// KeyNotFoundException and a value of the other kind throws InvalidCastException.
        /// </summary>
        internal readonly Dictionary<string, object> Properties = new Dictionary<string, object>();

        internal ConfigurationSection(ConfigurationBase configuration, string name, string description)
        {
            this.configuration = configuration;
            Name = name;
            Description = description;
        }

        internal string Name { get; private set; }

        internal string Description { get; private set; }

        /// <summary>
        /// Konfiguracja, do której należy sekcja.
        /// </summary>
        public ConfigurationBase Configuration
        {
            get { return configuration; }
        }

        public bool ContainsProperty(string name)
        {
            return Properties.ContainsKey(name);
        }

        /// <summary>
        /// Tworzy właściwość z wartością domyślną, jeśli jej brak.
        /// </summary>
        public void InitString(string name, string value)
        {
            if (!Properties.ContainsKey(name))
                Properties[name] = value;
        }

        public string GetString(string name)
        {
            return (string)Properties[name];
        }

        public void SetString(string name, string value)
        {
            Properties[name] = value;
        }

        /// <summary>
        /// Tworzy właściwość z wartością domyślną, jeśli jej brak.
        /// </summary>
        public void InitStringArray(string name, string[] value)
        {
            // The array is stored by reference, so later changes to the caller's array show up in
            // the section and in the next write.
            if (!Properties.ContainsKey(name))
                Properties[name] = value;
        }

        public string[] GetStringArray(string name)
        {
            return (string[])Properties[name];
        }

        public void SetStringArray(string name, string[] value)
        {
            Properties[name] = value;
        }
    }
}
