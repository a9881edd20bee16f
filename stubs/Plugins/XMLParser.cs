// Stand-in for the Unity-wiki style XML helper (XMLParser/XMLNode/XMLNodeList), built on System.Xml.
// Nodes hold their child elements as lists under the element name and their text under "_text";
// paths read "name>index>child>...>_text". A missing text reads as "".
using System.Collections;
using System.Xml;

public class XMLNode : Hashtable
{
	public XMLNode GetNode(string path) { return GetObject(path) as XMLNode; }

	public XMLNodeList GetNodeList(string path) { return GetObject(path) as XMLNodeList; }

	public string GetValue(string path) { return GetObject(path) as string ?? ""; }

	object GetObject(string path)
	{
		object current = this;
		foreach (string part in path.Split('>'))
		{
			XMLNodeList list = current as XMLNodeList;
			XMLNode node = current as XMLNode;
			int index;
			if (null != list && int.TryParse(part, out index) && index >= 0 && index < list.Count) current = list[index];
			else if (null != node) current = node[part];
			else return null;
		}
		return current;
	}
}

public class XMLNodeList : ArrayList
{
}

public class XMLParser
{
	/// <summary>The document as a root node holding the top element; null when it is not readable XML.</summary>
	public XMLNode Parse(string content)
	{
		XmlDocument doc = new XmlDocument();
		try
		{
			doc.LoadXml(content ?? "");
		}
		catch (XmlException)
		{
			return null;
		}
		XMLNode root = new XMLNode();
		Add(root, doc.DocumentElement);
		return root;
	}

	static void Add(XMLNode parent, XmlElement element)
	{
		XMLNode node = new XMLNode();
		string text = "";
		foreach (XmlNode child in element.ChildNodes)
		{
			if (child is XmlElement) Add(node, (XmlElement)child);
			else if (child is XmlText || child is XmlCDataSection) text += child.Value;
		}
		node["_text"] = text.Trim();
		XMLNodeList list = parent[element.Name] as XMLNodeList;
		if (null == list) parent[element.Name] = list = new XMLNodeList();
		list.Add(node);
	}
}
