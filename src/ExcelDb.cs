using System;
using System.Data.OleDb;

namespace me_tabbed64
{
// Reads a sheet of an Excel workbook, or a table of an Access database, through OLE DB.
public class ExcelDb
{
    public string SheetName = "";

    private OleDbConnection objConnection;
    private OleDbDataReader objReader;
    private bool b_access;

    public void ExcelConnect(string str_file)
    {
        string str_connect;
        string str_lower = str_file.ToLower();
        b_access = str_lower.EndsWith(".mdb");
        if (b_access)
        {
            str_connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + str_file + ";";
        }
        else if (str_lower.EndsWith(".xlsx"))
        {
            // HDR=NO: the first row comes through as data, as the first line of a text file does
            str_connect = "Provider=Microsoft.ACE.OLEDB.12.0;Data Source=" + str_file + ";Extended Properties=\"Excel 12.0 Xml;HDR=NO;IMEX=1\";";
        }
        else
        {
            str_connect = "Provider=Microsoft.Jet.OLEDB.4.0;Data Source=" + str_file + ";Extended Properties=\"Excel 8.0;HDR=NO;IMEX=1\";";
        }
        objConnection = new OleDbConnection(str_connect);
        objConnection.Open();
    }

    public OleDbDataReader ExcelRead()
    {
        // an Access table is named without the $ of a worksheet
        string str_table = b_access ? SheetName.TrimEnd('$') : SheetName;
        OleDbCommand objCommand = new OleDbCommand("SELECT * FROM [" + str_table + "]", objConnection);
        objReader = objCommand.ExecuteReader();
        return objReader;
    }

    public void ExcelClose()
    {
        if (objReader != null)
        {
            objReader.Close();
        }
        objConnection.Close();
    }
}

}
