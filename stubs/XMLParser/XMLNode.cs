// Stand-in for the lightweight XMLParser library's XMLNode (an element as a table with path look-ups).
using System.Collections;
using System.Globalization;

/// <summary>
/// Paths are steps joined by '>': a name step reads this table's key (a child list, an "@attr" or
/// "_text"), a number step picks from the list before it, e.g. "level>0>size>0>@x". A missing key or
/// index gives null.
/// </summary>
public class XMLNode : Hashtable
{
	public XMLNode GetNode(string path)
	{
		return GetObject(path) as XMLNode;
	}

	public XMLNodeList GetNodeList(string path)
	{
		return GetObject(path) as XMLNodeList;
	}

	public string GetValue(string path)
	{
		return GetObject(path) as string;
	}

	private object GetObject(string path)
	{
		object current = this;
		foreach (string step in path.Split('>'))
		{
			XMLNodeList list = current as XMLNodeList;
			XMLNode node = current as XMLNode;
			int index;
			if (list != null && int.TryParse(step, NumberStyles.None, CultureInfo.InvariantCulture, out index))
			{
				current = index < list.Count ? list[index] : null;
			}
			else if (node != null)
			{
				current = node[step];
			}
			else
			{
				return null;
			}
		}
		return current;
	}
}
