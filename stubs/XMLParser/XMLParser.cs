// Stand-in for the lightweight XMLParser library (XML text to XMLNode tables), handing on to System.Xml.
using System.Collections.Generic;
using System.IO;
using System.Xml;

public static class XMLParser
{
	/// <summary>
	/// Returns a node holding the document element under its name (a one-item XMLNodeList). In each node,
	/// "@attr" keys hold attribute values, a child element name holds the XMLNodeList of those children in
	/// order, and "_text" holds the element's text, if any. Throws XmlException on text that is not XML.
	/// </summary>
	public static XMLNode Parse(string content)
	{
		XmlReaderSettings settings = new XmlReaderSettings();
		settings.DtdProcessing = DtdProcessing.Ignore;
		settings.XmlResolver = null;
		settings.IgnoreComments = true;
		settings.IgnoreProcessingInstructions = true;
		settings.IgnoreWhitespace = true;

		XMLNode root = new XMLNode();
		Stack<XMLNode> open = new Stack<XMLNode>();
		open.Push(root);
		using (XmlReader reader = XmlReader.Create(new StringReader(content.TrimStart('\uFEFF')), settings))
		{
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						XMLNode node = new XMLNode();
						XMLNode parent = open.Peek();
						XMLNodeList siblings = parent[reader.Name] as XMLNodeList;
						if (siblings == null)
						{
							siblings = new XMLNodeList();
							parent[reader.Name] = siblings;
						}
						siblings.Add(node);
						bool empty = reader.IsEmptyElement;
						while (reader.MoveToNextAttribute())
						{
							node["@" + reader.Name] = reader.Value;
						}
						if (!empty)
						{
							open.Push(node);
						}
						break;
					case XmlNodeType.EndElement:
						open.Pop();
						break;
					case XmlNodeType.Text:
					case XmlNodeType.CDATA:
						XMLNode current = open.Peek();
						current["_text"] = (string)current["_text"] + reader.Value;
						break;
				}
			}
		}
		return root;
	}
}
