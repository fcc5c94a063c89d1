/*
 * Tests MacRegisterProtocol against a SQLite database file, MacRegister.emsdb, found beside the
 * entry assembly. The constructor empties DataType, DataLine and Commando and writes a fixed set
 * of rows before each test, so every test reads the same data regardless of order. The facts and
 * the theory then call GetProtocol or GetCommandos and compare the returned DataTable with the
 * rows they expect.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using MacRegister;
using Microsoft.Data.Sqlite;
using Xunit;

namespace MacRegister.Tests
{
    public class MacRegisterProtocolTests
    {
        // Each test starts from these rows in the MacRegister.emsdb beside the entry program (the test host).
        public MacRegisterProtocolTests()
        {
            // The entry assembly here is the test host, so the file must be copied next to it.
            string path = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "MacRegister.emsdb");
            using (SqliteConnection cnn = new SqliteConnection("Data Source=" + path))
            {
                cnn.Open();
                // Clearing all three tables first keeps rows from earlier runs out of the results.
                new SqliteCommand("DELETE FROM DataType; DELETE FROM DataLine; DELETE FROM Commando;", cnn).ExecuteNonQuery();
                new SqliteCommand("INSERT INTO DataType (TypeId, Type, MsAccessType) VALUES (1, 'Int', 'Long');", cnn).ExecuteNonQuery();
                // ValueCode, ValueType, GasType, VersionPrefix, MinVersion, MaxVersion, Volgorde
                object[][] lines =
                {
                    new object[] { "A", 1, 1, "GHA", 0, 5, 2 },
                    new object[] { "B", 99, 1, "GHA", 5, 9, 1 },
                    new object[] { "OtherGas", 1, 2, "GHA", 0, 99, 3 },
                    new object[] { "Iobox", 1, 1, "IOBOX", 0, 99, 4 },
                    new object[] { "E", 1, 1, "GHA", 10, 12, 5 },
                };
                // These parameter names line up by index with the columns of each row in lines.
                string[] names = { "$code", "$type", "$gas", "$prefix", "$min", "$max", "$order" };
                foreach (object[] line in lines)
                {
                    SqliteCommand insert = new SqliteCommand("INSERT INTO DataLine (ValueCode, ValueType, GasType, VersionPrefix, MinVersion, MaxVersion, Volgorde) " +
                                                             "VALUES ($code, $type, $gas, $prefix, $min, $max, $order);", cnn);
                    for (int i = 0; i < names.Length; i++)
                    {
                        insert.Parameters.AddWithValue(names[i], line[i]);
                    }
                    insert.ExecuteNonQuery();
                }
                foreach (string command in new[] { "RV", "SP" })
                {
                    SqliteCommand insert = new SqliteCommand("INSERT INTO Commando (Command, GasType) VALUES ($command, 1);", cnn);
                    insert.Parameters.AddWithValue("$command", command);
                    insert.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Reads ValueCode from every row in table order; the cast throws if a value is not a
        /// string, such as DBNull.
        /// </summary>
        private static string[] ValueCodes(DataTable table)
        {
            return table.Rows.Cast<DataRow>().Select(row => (string)row["ValueCode"]).ToArray();
        }

        [Fact]
        public void GetProtocolReturnsTheMatchingLinesInOrderWithTheirDataType()
        {
            // Expects B before A, matching their Volgorde values 1 and 2. OtherGas differs in gas
            // type, Iobox in prefix, and E's range starts at 10.
            DataTable table = new MacRegisterProtocol().GetProtocol(1, "GHA-1.05");

            Assert.Equal(new[] { "B", "A" }, ValueCodes(table));
            // B's ValueType 99 has no DataType row, yet B is still expected, with DataType and
            // MsAccessType as DBNull.
            Assert.Equal(DBNull.Value, table.Rows[0]["DataType"]);
            Assert.Equal(DBNull.Value, table.Rows[0]["MsAccessType"]);
            Assert.Equal("Int", table.Rows[1]["DataType"]);
            Assert.Equal("Long", table.Rows[1]["MsAccessType"]);
        }

        [Fact]
        public void GetCommandosReturnsEveryCommand()
        {
            DataTable table = new MacRegisterProtocol().GetCommandos();

            // The commands are sorted before comparing, so the test does not depend on the order
            // of the returned rows.
            Assert.Equal(new[] { "RV", "SP" }, table.Rows.Cast<DataRow>().Select(row => (string)row["Command"]).OrderBy(c => c));
        }

        [Fact]
        public void GetProtocolWithAnEmptyVersionGivesATableWithoutColumns()
        {
            // An empty version string is expected to give a table with no columns.
            Assert.Empty(new MacRegisterProtocol().GetProtocol(1, "").Columns);
        }

        [Theory]
        [InlineData("IOBOX-2.10", "E")]
        [InlineData("GHA-12", "E")]
        public void GetProtocolReadsPrefixAndVersion(string version, string valueCode)
        {
            Assert.Equal(new[] { valueCode }, ValueCodes(new MacRegisterProtocol().GetProtocol(1, version)));
        }
    }
}
