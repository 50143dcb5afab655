using System;
using System.IO;
using System.Xml;

namespace me_tabbed64
{
// Settings kept in an XML file (<config><section><key>value</key></section></config>),
// and look-ups in the language pack.
public class cxmlini
{
    private const string ROOT = "config";

    // Gives the default when the file, the section or the key is missing.
    public void GetSettings(string str_file, string str_section, string str_key, string str_default, ref string str_value)
    {
        str_value = str_default;
        if (!File.Exists(str_file))
        {
            return;
        }
        XmlDocument objDoc = new XmlDocument();
        objDoc.Load(str_file);
        XmlNode objNode = objDoc.SelectSingleNode("/" + ROOT + "/" + str_section + "/" + str_key);
        if (objNode != null)
        {
            str_value = objNode.InnerText;
        }
    }

    // Writes the value, creating the file, its folder and the nodes when missing.
    public void SaveSettings(string str_file, string str_section, string str_key, string str_value)
    {
        XmlDocument objDoc = new XmlDocument();
        if (File.Exists(str_file))
        {
            objDoc.Load(str_file);
        }
        else
        {
            Directory.CreateDirectory(Path.GetDirectoryName(str_file));
        }
        XmlNode objNode = objDoc;
        foreach (string str_name in new string[] { ROOT, str_section, str_key })
        {
            XmlNode objChild = objNode.SelectSingleNode(str_name);
            if (objChild == null)
            {
                objChild = objNode.AppendChild(objDoc.CreateElement(str_name));
            }
            objNode = objChild;
        }
        objNode.InnerText = str_value;
        objDoc.Save(str_file);
    }

    // The language pack, or an empty document when there is none.
    public XmlDocument LoadDictionary(string str_path)
    {
        XmlDocument objDoc = new XmlDocument();
        if (File.Exists(str_path))
        {
            objDoc.Load(str_path);
        }
        return objDoc;
    }

    // The pack's text for section/key, or the default when the pack or the entry is absent.
    public string LoadDictionary(XmlDocument objDoc, string str_section, string str_key, string str_default)
    {
        if (objDoc == null || objDoc.DocumentElement == null)
        {
            return str_default;
        }
        XmlNode objNode = objDoc.DocumentElement.SelectSingleNode(str_section + "/" + str_key);
        if (objNode == null)
        {
            return str_default;
        }
        return objNode.InnerText;
    }
}

}
