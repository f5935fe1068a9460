/*
 * Loads and saves configuration sections in one XML file. Read walks the section and property
 * elements and pushes their values in through InitSection and the Set methods, so file values
 * replace defaults already set. Write rebuilds the whole document from the sections and overwrites
 * the file. A property with type="array" maps to a string array of its item texts; any other
 * property maps to its inner text.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace TalvaVo.Configuration.IO
{
    /// <summary>
    /// Odczyt i zapis konfiguracji w pliku XML:
    /// &lt;configuration&gt;&lt;section name description&gt;&lt;property name&gt;tekst lub &lt;item&gt;...&lt;/property&gt;.
    /// </summary>
    public class XMLConfigurationIO
    {
        private readonly string configFilePath;

        public XMLConfigurationIO(string configFilePath)
        {
            this.configFilePath = configFilePath;
        }

        internal void Read(ConfigurationBase configuration)
        {
            // A missing file leaves the configuration as it is, holding only the defaults already
            // registered.
            if (!File.Exists(configFilePath))
                return;
            XmlDocument doc = new XmlDocument();
            doc.Load(configFilePath);
            // Only section elements that are direct children of the root are read; the root
            // element's name is not checked.
            foreach (XmlElement sectionElement in doc.DocumentElement.SelectNodes("section"))
            {
                // InitSection reuses a section already registered under that name, so the
                // description from the file is used only for a new section.
                ConfigurationSection section = configuration.InitSection(sectionElement.GetAttribute("name"), sectionElement.GetAttribute("description"));
                foreach (XmlElement property in sectionElement.SelectNodes("property"))
                {
                    string name = property.GetAttribute("name");
                    // Only the exact value "array" makes an array. A missing type attribute gives
                    // an empty string, so the property is read as a plain string.
                    if (property.GetAttribute("type") == "array")
                    {
                        List<string> items = new List<string>();
                        foreach (XmlElement item in property.SelectNodes("item"))
                            items.Add(item.InnerText);
                        // An array property with no item elements becomes an empty array, not
                        // null.
                        section.SetStringArray(name, items.ToArray());
                    }
                    else
                        section.SetString(name, property.InnerText);
                }
            }
        }

        internal void Write(IEnumerable<ConfigurationSection> sections)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("configuration");
            doc.AppendChild(root);
            foreach (ConfigurationSection section in sections)
            {
                XmlElement sectionElement = doc.CreateElement("section");
                sectionElement.SetAttribute("name", section.Name);
                sectionElement.SetAttribute("description", section.Description);
                root.AppendChild(sectionElement);
                foreach (KeyValuePair<string, object> pair in section.Properties)
                {
                    XmlElement property = doc.CreateElement("property");
                    property.SetAttribute("name", pair.Key);
                    // The type attribute is set only for string[] values, which matches the check
                    // in Read; all other values are written as the element's text.
                    string[] array = pair.Value as string[];
                    if (array != null)
                    {
                        property.SetAttribute("type", "array");
                        foreach (string value in array)
                            property.AppendChild(doc.CreateElement("item")).InnerText = value;
                    }
                    else
                        property.InnerText = (string)pair.Value;
                    sectionElement.AppendChild(property);
                }
            }
            // Save overwrites the file. The directory must already exist, for example after
            // ConfigurationIOUtils.CreateDirectoriesIfNeeded.
            doc.Save(configFilePath);
        }
    }
}
