// Stand-in for System.Data.OleDb and its Windows providers (Jet 4.0, ACE 12.0):
// Mono does not implement OLE DB, so ExcelDb reaches these classes in its place.
// Only the members ExcelDb calls are here. The connection keeps the Data Source of
// its connection string; the command reads the table named in "SELECT * FROM [name]"
// by handing on: Excel workbooks (.xls, .xlsx) to ExcelDataReader, Access databases
// (.mdb) to mdbtools' mdb-export. Empty cells come back as DBNull, as they do from
// the real provider.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using ExcelDataReader;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        internal string str_DataSource = "";

        public OleDbConnection(string connectionString)
        {
            // Only Data Source is kept; Provider and Extended Properties such as HDR and IMEX are
            // ignored here, whereas the real connection hands them to the provider.
            Match objMatch = Regex.Match(connectionString, @"Data Source=([^;]*)", RegexOptions.IgnoreCase);
            if (objMatch.Success)
            {
                str_DataSource = objMatch.Groups[1].Value.Trim();
            }
        }

        public void Open()
        {
            // Only the file's existence is checked; the real Open connects through the provider
            // and reports a missing file as an OleDbException, not a FileNotFoundException.
            if (!File.Exists(str_DataSource))
            {
                throw new FileNotFoundException("Could not find file '" + str_DataSource + "'.", str_DataSource);
            }
        }

        /// <summary>
        /// Empty, unlike the real Close, which closes the connection.
        /// </summary>
        public void Close()
        {
        }
    }

    public class OleDbCommand
    {
        private string str_Command;
        private OleDbConnection objConnection;

        public OleDbCommand(string cmdText, OleDbConnection connection)
        {
            str_Command = cmdText;
            objConnection = connection;
        }

        public OleDbDataReader ExecuteReader()
        {
            Match objMatch = Regex.Match(str_Command, @"FROM\s+\[([^\]]+)\]", RegexOptions.IgnoreCase);
            if (!objMatch.Success)
            {
                // Errors come as InvalidOperationException in this stub; the real command throws
                // OleDbException.
                throw new InvalidOperationException("Syntax error in FROM clause: " + str_Command);
            }
            string str_table = objMatch.Groups[1].Value;
            string str_source = objConnection.str_DataSource;
            if (str_source.ToLower().EndsWith(".mdb"))
            {
                return ReadAccess(str_source, str_table);
            }
            // a worksheet is named with a trailing $, as Jet and ACE name it
            return ReadExcel(str_source, str_table.EndsWith("$") ? str_table.Substring(0, str_table.Length - 1) : str_table);
        }

        private OleDbDataReader ReadExcel(string str_file, string str_sheet)
        {
            using (FileStream objStream = File.Open(str_file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (IExcelDataReader objReader = ExcelReaderFactory.CreateReader(objStream))
            {
                do
                {
                    if (string.Equals(objReader.Name, str_sheet, StringComparison.OrdinalIgnoreCase))
                    {
                        List<object[]> arr_rows = new List<object[]>();
                        while (objReader.Read())
                        {
                            object[] arr_row = new object[objReader.FieldCount];
                            for (int i = 0; i < arr_row.Length; i++)
                            {
                                arr_row[i] = objReader.GetValue(i);
                            }
                            arr_rows.Add(arr_row);
                        }
                        return new OleDbDataReader(arr_rows, objReader.FieldCount);
                    }
                }
                while (objReader.NextResult());
            }
            throw new InvalidOperationException("Could not find the object '" + str_sheet + "$' in '" + str_file + "'.");
        }

        private OleDbDataReader ReadAccess(string str_file, string str_table)
        {
            const char COLUMN = (char)31;
            const char ROW = (char)30;
            ProcessStartInfo objInfo = new ProcessStartInfo("mdb-export");
            objInfo.Arguments = "-H -Q -d \"" + COLUMN + "\" -R \"" + ROW + "\" \"" + str_file + "\" \"" + str_table + "\"";
            objInfo.UseShellExecute = false;
            objInfo.RedirectStandardOutput = true;
            objInfo.RedirectStandardError = true;
            objInfo.StandardOutputEncoding = new UTF8Encoding(false);

            string str_output;
            string str_error;
            using (Process objProcess = Process.Start(objInfo))
            {
                str_error = "";
                objProcess.ErrorDataReceived += delegate(object sender, DataReceivedEventArgs e) { str_error += e.Data; };
                objProcess.BeginErrorReadLine();
                str_output = objProcess.StandardOutput.ReadToEnd();
                objProcess.WaitForExit();
                if (objProcess.ExitCode != 0)
                {
                    throw new InvalidOperationException("mdb-export could not read '" + str_table + "' from '" + str_file + "': " + str_error);
                }
            }

            List<object[]> arr_rows = new List<object[]>();
            int lng_fields = 0;
            foreach (string str_line in str_output.Split(new char[] { ROW }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] arr_values = str_line.Split(COLUMN);
                object[] arr_row = new object[arr_values.Length];
                for (int i = 0; i < arr_values.Length; i++)
                {
                    arr_row[i] = arr_values[i].Length == 0 ? (object)DBNull.Value : arr_values[i];
                }
                lng_fields = Math.Max(lng_fields, arr_row.Length);
                arr_rows.Add(arr_row);
            }
            return new OleDbDataReader(arr_rows, lng_fields);
        }
    }

    public class OleDbDataReader
    {
        private List<object[]> arr_rows;
        private int lng_fields;
        private int lng_current = -1;

        internal OleDbDataReader(List<object[]> rows, int fieldCount)
        {
            arr_rows = rows;
            lng_fields = fieldCount;
        }

        public int FieldCount
        {
            get { return lng_fields; }
        }

        public bool Read()
        {
            lng_current++;
            return lng_current < arr_rows.Count;
        }

        public object GetValue(int ordinal)
        {
            object[] arr_row = arr_rows[lng_current];
            // An ordinal past the row's end gives DBNull here, whereas the real reader throws
            // IndexOutOfRangeException.
            if (ordinal >= arr_row.Length || arr_row[ordinal] == null)
            {
                return DBNull.Value;
            }
            return arr_row[ordinal];
        }

        /// <summary>
        /// Empty; ExecuteReader has already read every row into memory, whereas the real reader
        /// streams rows and Close releases it.
        /// </summary>
        public void Close()
        {
        }
    }
}
