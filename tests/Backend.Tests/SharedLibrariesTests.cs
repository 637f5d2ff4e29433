/*
 * Tests for the shared helper libraries: reading nullable fields through data reader extensions,
 * substituting a table name into a parameterised query, saving and loading SlProperties text,
 * writing a log file with NLogger, and reading a workstation's skin from an INI file. Every test
 * builds its own input, either an in-memory DataTable, a mocked command or a fresh temp folder, so
 * no test depends on another test's output.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using Moq;
using Prilaria.Common;
using Prilaria.Common.Database;
using Prilaria.Logger;
using Prilaria.Logger.Enum;
using Prilaria.Style.Wpf.SkinOrganization;
using Xunit;

// One test class at a time: Mono's loader has crashed the test host when several classes loaded assemblies at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Backend.Tests
{
    public class SharedLibrariesTests
    {
        [Fact]
        public void DataReader_ReadsVfpFieldsAndEmptyValues()
        {
            // The table holds one filled row and one row of DBNull values, so each getter is
            // tested on a stored value and on an empty one.
            var tabelle = new DataTable();
            tabelle.Columns.Add("name", typeof(string));
            tabelle.Columns.Add("dat", typeof(DateTime));
            tabelle.Columns.Add("port", typeof(decimal));
            tabelle.Columns.Add("aktiv", typeof(bool));
            // The trailing blanks after the name matter: the GetFpString assertion expects them
            // trimmed.
            tabelle.Rows.Add("Muster   ", new DateTime(2024, 5, 1), 443m, true);
            tabelle.Rows.Add(DBNull.Value, DBNull.Value, DBNull.Value, DBNull.Value);
            using (IDataReader reader = tabelle.CreateDataReader())
            {
                Assert.True(reader.Read());
                Assert.Equal("Muster", reader.GetFpString("name"));
                Assert.Equal(new DateTime(2024, 5, 1), reader.GetFpDate("dat"));
                // The column holds the decimal 443m, so this checks that GetSafeValue converts the
                // value to int instead of failing on the cast.
                Assert.Equal(443, reader.GetSafeValue<int>("port"));
                Assert.True(reader.GetSafeValue<bool>("aktiv"));
                Assert.True(reader.Read());
                // On DBNull, the getters give "" for strings, DateTime.MinValue for dates and 0
                // for numbers.
                Assert.Equal("", reader.GetFpString("name"));
                Assert.Equal(DateTime.MinValue, reader.GetFpDate("dat"));
                Assert.Equal(0, reader.GetFpInt("port"));
            }
        }

        [Fact]
        public void DbUtils_PutsTableNameIntoFromAndBindsTheRest()
        {
            var befehl = new Mock<IDbCommand>();
            // SetupProperty lets the CommandText written by ExecuteQueryWithParameters be read
            // back. Parameters is a real SqlParameterCollection, so the bound parameters can be
            // counted.
            befehl.SetupProperty(x => x.CommandText);
            befehl.Setup(x => x.Parameters).Returns(new SqlCommand().Parameters);
            // The lambda form of Returns gives a new SqlParameter on each call, not one shared
            // instance.
            befehl.Setup(x => x.CreateParameter()).Returns(() => new SqlParameter());
            var verbindung = new Mock<IDbConnection>();
            verbindung.Setup(x => x.CreateCommand()).Returns(befehl.Object);

            // 002 DatenVerwaltung's query: the egk_<year> table stands in the FROM position.
            verbindung.Object.ExecuteQueryWithParameters("SELECT TOP 1 egk_pgeb FROM ?  WHERE egk_pvnr = ? ORDER BY egk_date desc", "egk_2023", "A123456789");
            // Only the first ? is replaced, by the table name. The second ? and the double space
            // after it stay as written.
            Assert.Equal("SELECT TOP 1 egk_pgeb FROM egk_2023  WHERE egk_pvnr = ? ORDER BY egk_date desc", befehl.Object.CommandText);
            // Assert.Single proves that the table name was not also bound as a parameter.
            Assert.Equal("A123456789", Assert.Single(befehl.Object.Parameters.Cast<SqlParameter>()).Value);

            // A table name that carries extra SQL text must give an ArgumentException rather than
            // be spliced into the FROM clause.
            Assert.Throws<ArgumentException>(() => verbindung.Object.ExecuteQueryWithParameters("SELECT * FROM ? WHERE te__pat = ?", "te_1 WHERE 1=1 --", "7"));
        }

        [Fact]
        public void SlProperties_StoreAndLoad_KeepValues()
        {
            var props = new SlProperties();
            props.SetProperty("Erfolgreich", "J");
            // The value holds both '=' and a CRLF, the two characters a key=value line format
            // could split on.
            props.SetProperty("Fehler", SlUtils.InsertElLinebreak("a=b\r\nzweite Zeile"));
            var gelesen = new SlProperties();
            // The appended line has no '=', and the count check below shows that Load skips it.
            gelesen.Load(props.Store() + Environment.NewLine + "ohne Gleichheitszeichen");
            Assert.Equal("J", gelesen.GetProperty("Erfolgreich"));
            Assert.Equal("a=b" + Environment.NewLine + "zweite Zeile", SlUtils.RemoveElLinebreak(gelesen.GetProperty("Fehler")));
            Assert.Equal(2, gelesen.GetDictionary().Count);
        }

        [Fact]
        public void NLogger_WritesDailyFileUnderElPfad()
        {
            // A fresh GUID folder keeps runs from reading each other's log files.
            string elPfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            new NLogger(elPfad, "PLATZ1", ProjektTyp.AMTS).Error(new InvalidOperationException("kaputt"), "Fehler beim Lesen");
            // Expected layout: <folder>\Logs\<type>\<type>_<yyyy-MM-dd>.log, with the date taken
            // from DateTime.Now.
            string datei = Path.Combine(elPfad, "Logs", "AMTS", "AMTS_" + DateTime.Now.ToString("yyyy-MM-dd") + ".log");
            // FileShare.ReadWrite keeps the open from failing if the logger still holds the file
            // open for writing.
            using (var stream = new FileStream(datei, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                string text = new StreamReader(stream).ReadToEnd();
                Assert.Contains("ERROR|PLATZ1|Fehler beim Lesen", text);
                Assert.Contains("kaputt", text);
            }
        }

        [Fact]
        public void SkinOrganizer_ReadsSkinOfTheWorkstation()
        {
            string elPfad = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(elPfad);
            // Sections are named "<workstation>-SysOptions". PLATZ2 gets a value that matches no
            // Skin member.
            File.WriteAllText(Path.Combine(elPfad, "ELWIN.INI"), "[PLATZ1-SysOptions]\r\nSkin=EAZY\r\n[PLATZ2-SysOptions]\r\nSkin=Unbekannt\r\n");
            // ReadSkinValueFromIni returns nothing; its result is read from the static ActiveSkin,
            // so this state carries from one call to the next.
            SkinOrganizer.ReadSkinValueFromIni(elPfad, "PLATZ1");
            Assert.Equal(Skin.EAZY, SkinOrganizer.ActiveSkin);
            SkinOrganizer.ReadSkinValueFromIni(elPfad, "PLATZ2");
            // The unknown value "Unbekannt" ends in Skin.EASY, a different member from EAZY.
            Assert.Equal(Skin.EASY, SkinOrganizer.ActiveSkin);
        }
    }
}
