// Stand-in for the lightweight XMLParser library's XMLNodeList (the same-named child elements of a node).
using System.Collections;

public class XMLNodeList : ArrayList
{
}
