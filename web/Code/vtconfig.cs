/*
 * Reads a setting from an XML file as the trimmed text of the first element with the given tag, or
 * "" if there is none.
 */
using System.Xml;

/// <summary>
/// 读取设置 XML
/// </summary>
public class vtconfig
{
    //元素的文本，没有该元素时为 ""
    public static string GetElement(string path, string name)
    {
        XmlDocument doc = new XmlDocument();
        doc.Load(path);
        XmlNodeList list = doc.GetElementsByTagName(name);
        return list.Count == 0 ? "" : list[0].InnerText.Trim();
    }
}
