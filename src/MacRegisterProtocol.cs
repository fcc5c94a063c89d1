/*
 * Looks up, in a Jet database file named MacRegister.emsdb in the entry program's folder, which
 * data line fields apply to a device and which commands exist. The constructor builds one
 * connection string that both query methods reuse. GetProtocol parses a version string such as
 * 'GHA-1.05' into a prefix and a number. It then selects the DataLine rows for the gas type whose
 * version range covers that number, while GetCommandos returns the whole command table.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.IO;
using System.Reflection;

namespace MacRegister
{
    public class MacRegisterProtocol
    {
        /// <summary>
        /// Set once by the constructor and read by both queries.
        /// </summary>
        private string connstr;
        public MacRegisterProtocol()
        {
            //Build the connection string to the database
            string path = Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
            // Resolved against the entry assembly's folder, not the current working directory.
            path = Path.Combine(path, "MacRegister.emsdb");
            connstr = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + path;        
        }

        /// <summary>
        /// Return the protocol on the basis of gastype and version
        /// </summary>
        /// <param name="gastype"></param>
        /// <param name="version"></param>
        /// <returns></returns>
        public DataTable GetProtocol(int gastype, string version)
        {
            //Test if version is empty
            if (string.IsNullOrEmpty(version))
            {
                // An empty version gives a table with no columns or rows, without touching the
                // database.
                return new DataTable();
            }

            //We need the version prefix
            string[] splitted = version.Split('-');
            string versionprefix = string.Empty;
            int intversion = 0;
            string versionnumber = string.Empty;
            try
            {
                // Example: 'GHA-1.05' gives prefix 'GHA' and number '1.05'; a string without '-'
                // throws on the next line.
                versionprefix = splitted[0];
                versionnumber = splitted[1];

                // IOBOX devices are matched against the GHA rows, so their prefix is swapped
                // before the query.
                if(versionprefix == "IOBOX")
                {
                    versionprefix = "GHA";
                }

                if(versionnumber.Length > 0)
                {
                    // With a dot, the two characters after it become the version, so '1.05' gives
                    // 5 and '2.10' gives 10; without a dot the whole text is parsed, so '12' gives
                    // 12.
                    int index = versionnumber.IndexOf(".");
                    if(index > 0)
                    {
                        intversion = int.Parse(versionnumber.Substring(index + 1, 2));
                    }
                    else
                    {
                        intversion = int.Parse(versionnumber);
                    }
                }
            }
            catch
            {
                // A version that can't be read, such as 'GHA' or 'GHA-1.5', gives the same empty
                // table as an empty version, not the rows of version 0.
                return new DataTable();
            }

            //Connect
            OleDbConnection cnn = new OleDbConnection(connstr);
            //Define the select query for the database table
            OleDbCommand cmd = new OleDbCommand(@"SELECT DataLine.ValuePositionDataLine,  " +
                                                "       DataLine.ValuePositionDataLogLine,  " +
                                                "       DataLine.ValueCode, " +
                                                "       DataType.Type AS DataType,  " +
                                                "       DataType.MsAccessType AS MsAccessType, " +
                                                "       DataLine.GasType, " +
                                                "       DataLine.MinVersion, " +
                                                "       DataLine.MaxVersion,  " +
                                                "       DataLine.SaveToDatabase, " +
                                                "       DataLine.ShowInGUI, " +
                                                "       DataLine.ValueDescription, " +
                                                "       DataLine.VersionPrefix, " +
                                                "       DataLine.Volgorde " +
                                                "FROM DataType RIGHT JOIN DataLine ON DataType.TypeId = DataLine.ValueType " +
                                                "WHERE DataLine.GasType = " + gastype +
                                                " AND VersionPrefix = ?" +
                                                " AND DataLine.MinVersion <= " + intversion +
                                                " AND DataLine.MaxVersion >= " + intversion +
                                                " ORDER BY DataLine.Volgorde;", cnn);
            // OleDb binds '?' placeholders by position, so the parameter name is not used; only
            // the prefix is passed this way.
            cmd.Parameters.AddWithValue("@VersionPrefix", versionprefix);
            DataSet ds = new DataSet();
            // Fill opens the closed connection itself and closes it again afterwards.
            OleDbDataAdapter adp = new OleDbDataAdapter(cmd);
            adp.Fill(ds);
            // The right join keeps DataLine rows whose ValueType has no DataType match, leaving
            // DataType and MsAccessType null; rows come ordered by Volgorde.
            return ds.Tables[0];
        }

        /// <summary>
        /// Get all the possible commandos
        /// </summary>
        /// <returns></returns>
        public DataTable GetCommandos()
        {
            //Connect
            OleDbConnection cnn = new OleDbConnection(connstr);
            //Define the select query for the database table
            OleDbCommand cmd = new OleDbCommand(@"SELECT Commando.Command,  " +
                                                "       Commando.CommandName, " +
                                                "       Commando.AdditionalValueRequired, " +
                                                "       Commando.RequiresEnter, " +
                                                "       Commando.ReturnString,  " +
                                                "       Commando.VersionPrefix, " +
                                                "       Commando.MinVersion, " +
                                                "       Commando.MaxVersion,  " +
                                                "       Commando.GasType  " +
                                                "FROM Commando;", cnn);
            // Every command row is returned unfiltered; the VersionPrefix, MinVersion, MaxVersion
            // and GasType columns let a caller pick the commands that match a device.
            DataSet ds = new DataSet();
            OleDbDataAdapter adp = new OleDbDataAdapter(cmd);
            adp.Fill(ds);
            return ds.Tables[0];
        }
    }
}
