using System;
using System.Xml;

namespace me_tabbed64
{
// The program's shared objects, set by the frmMain constructor.
public static class cglobal
{
    public static frmMain gfrmMain;
    public static mglobal mglobal;
    public static cxmlini cxmlini;
    public static string Lang_Path = "";
    public static string gLanguage = "";
    public static XmlDocument objDoc;
}

}
