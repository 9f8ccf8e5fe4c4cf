/*
 * Exercises DBManager against an embedded database file under a temporary folder that is unique to
 * each test. Each test opens a manager on SETTINGS.FDB there and declares a table from a
 * comma-separated field list through CheckTableStructure. It then writes and reads rows with
 * positional '?' parameters. Dispose deletes the folder, so no test sees another test's database.
 * One test checks FieldDefinition's parsing of a single field line without opening any database.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DBManager;
using Xunit;

namespace Peldatro.Tests.DBManagerTests
{
    // Runs against Firebird embedded: needs libfbembed.so (a link to libfbclient.so.2) on LD_LIBRARY_PATH.
    public class DBManagerTests : IDisposable
    {
        /// <summary>
        /// The shape CheckTableStructure takes: comma-separated entries of name, type and optional
        /// constraints. A test appends one more entry to this string to model a schema change.
        /// </summary>
        private const string PresetFields =
            "PID INTEGER NOT NULL PRIMARY KEY," +
            "PresetNAME VARCHAR(250)," +
            "MACADDRESS VARCHAR(30), " +
            "CHANNEL INTEGER";

        /// <summary>
        /// xUnit builds a new class instance for every test, so each test gets its own Guid-named
        /// folder.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "dbm-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(dir))
                Directory.Delete(dir, true);
        }

        private global::DBManager.DBManager Open()
        {
            // Nothing in this class creates dir or its DB subfolder before the manager is opened
            // on this path.
            string db = Path.Combine(dir, "DB", "SETTINGS.FDB");
            var man = new global::DBManager.DBManager(db);
            // The path goes to both the constructor and Connect. The manager is returned still
            // open, and each test disposes it through using.
            man.Connect(db);
            return man;
        }

        [Fact]
        public void CreatesTableFromFieldListAndReadsBackAParameterRow()
        {
            using (var man = Open())
            {
                man.CheckTableStructure("Preset", PresetFields);
                // Values bind to the '?' placeholders by position, in array order.
                man.QuerryExecuteVoid("insert into Preset (PID, PresetNAME, MACADDRESS, CHANNEL) values (?, ?, ?, ?)",
                    new object[] { 1, "Gate", "00:11:22:33:44:55", 2 });

                DataSet ds = man.QuerryExecuteSellectWithConnect("select PresetNAME from Preset where (MACADDRESS=? and CHANNEL=?)",
                    new object[] { "00:11:22:33:44:55", 2 });

                // Single() also asserts that the filter matched exactly one row.
                Assert.Equal("Gate", ds.Tables[0].Rows.Cast<DataRow>().Single()[0]);
            }
        }

        [Fact]
        public void AddedFieldAltersTheTableAndKeepsItsRows()
        {
            using (var man = Open())
            {
                man.CheckTableStructure("Preset", PresetFields);
                man.QuerryExecuteVoid("insert into Preset (PID, CHANNEL) values (?, ?)", new object[] { 7, 3 });

                // The table already exists and the list now has one more field. The stored PID 7
                // row must survive the change, so the column has to be added to the existing
                // table.
                man.CheckTableStructure("Preset", PresetFields + ",WaitTime integer");

                // Field names come back upper-cased, so the field declared as WaitTime is looked
                // up as WAITTIME.
                Assert.Contains(man.GetTableStructure("Preset"), f => f.Name == "WAITTIME" && f.Type == FieldType.INTEGER);
                DataSet ds = man.QuerryExecuteSellectWithConnect("select CHANNEL, WaitTime from Preset where PID=?", new object[] { 7 });
                Assert.Equal(3, ds.Tables[0].Rows[0]["CHANNEL"]);
                // Rows that existed before the column was added hold DBNull in it.
                Assert.Equal(DBNull.Value, ds.Tables[0].Rows[0]["WAITTIME"]);
            }
        }

        [Fact]
        public void UnknownFieldTypeIsRefused()
        {
            using (var man = Open())
            {
                // One unknown type rejects the whole list, and the next assert shows that the
                // valid PID field did not produce a table either.
                Assert.Throws<FieldTypeDefinitionException>(() => man.CheckTableStructure("Preset", "PID INTEGER,Photo PICTURE"));
                Assert.False(man.ExistsTable("Preset"));
            }
        }

        [Fact]
        public void FieldLineGivesLengthScaleAndKey()
        {
            // Length and scale are written with a dot and the key with an underscore. The next
            // asserts show the dot becoming a comma in the column type.
            FieldDefinition fd = FieldDefinition.Create("Price DECIMAL(8.3) PRIMARY_KEY", DatabaseTypes.MySQL_Net);

            Assert.Equal(FieldType.DECIMAL, fd.Type);
            Assert.Equal("DECIMAL(8,3)", fd.ColumnIntegralType);
            Assert.Equal(FieldDefinition.PRIMARY_KEY_NAME, fd.Key);
        }
    }
}
