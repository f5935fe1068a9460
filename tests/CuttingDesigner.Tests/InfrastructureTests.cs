/*
 * Round-trips the configuration and the logger through real files. One test writes a section to an
 * XML file, then reads it with a second configuration object built on the same file. The other
 * creates the log with no write delay and reads its text back in the same encoding.
 */
using System;
using System.IO;
using System.Text;
using TalvaVo.Configuration;
using TalvaVo.Configuration.IO;
using TalvaVo.Logging;
using Xunit;

public class InfrastructureTests
{
    [Fact]
    public void ConfigurationSectionValuesSurviveWriteAndRead()
    {
        string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        ConfigurationIOUtils.CreateDirectoriesIfNeeded(dir);
        string file = Path.Combine(dir, "TAKSATOR.cfg.xml");

        // Jak LoginScreenForm (ścieżka bazy) i MainForm (lista warstw obrębu).
        ConfigurationBase config = ApplicationConfiguration.InitConfig(new XMLConfigurationIO(file));
        config.Read();
        ConfigurationSection section = config.InitSection("Baza", "");
        // A freshly created file has no such property.
        Assert.False(section.ContainsProperty("Baza"));
        section.InitString("Baza", @"C:\dane\las.mdb");
        // InitString sets a starting value and SetString replaces it, so the read-back expects
        // "/dane/las.mdb".
        section.SetString("Baza", "/dane/las.mdb");
        section.InitStringArray("A01-23-1", new[] { "/mapy/wydz_pol.shp", "/mapy/oddz_pol.shp" });
        section.Configuration.Write();

        // A separate object reads the file, so the values must have gone through it.
        ConfigurationBase again = ApplicationConfiguration.InitConfig(new XMLConfigurationIO(file));
        again.Read();
        ConfigurationSection read = again.InitSection("Baza", "");
        Assert.Equal("/dane/las.mdb", read.GetString("Baza"));
        Assert.Equal(new[] { "/mapy/wydz_pol.shp", "/mapy/oddz_pol.shp" }, read.GetStringArray("A01-23-1"));
    }

    [Fact]
    public void LoggerWritesErrorsToItsFile()
    {
        string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
        // With a period of 0, every Write flushes at once, so the file is complete right after
        // Error.
        Logger.MinimumLogWritePeriod = 0;
        Logger.Create(LoggerType.File, file, Encoding.GetEncoding("Windows-1250"));
        Logger.Error("Main()", new InvalidOperationException("zły stan"));
        // Reading with the same code page keeps the non-ASCII "ł" intact.
        string text = File.ReadAllText(file, Encoding.GetEncoding("Windows-1250"));
        // Error(message, ex) appends ex.ToString(), which carries the exception's own message.
        Assert.Contains("Main()", text);
        Assert.Contains("zły stan", text);
    }
}
