using TalvaVo.Configuration.IO;

namespace TalvaVo.Configuration
{
    /// <summary>
    /// Konfiguracja aplikacji zapisywana przez podany obiekt wejścia/wyjścia.
    /// </summary>
    public static class ApplicationConfiguration
    {
        public static ConfigurationBase InitConfig(XMLConfigurationIO io)
        {
            return new ConfigurationBase(io);
        }
    }
}
