/*
 * Converts DocBook-style XML into an HTML fragment. EzXmlToHtml loads the document, turns title
 * elements into h-plus-level headings, strips every attribute except xlink:href, then renames tags
 * and drops namespace declarations by plain string replacement on the serialized XML. Any
 * exception along the way yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
	public abstract class EzXmlBase
	{
		public string EzXmlToHtml(string ezXml)
		{
			try
			{

				if (ezXml != null)
				{
					var doc = new XmlDocument();
					doc.XmlResolver = null;
					doc.LoadXml(ezXml);

					//rename header titles according to their level
					RenameTitles(doc);

					// Matching is on the qualified attribute name, so only attributes written
					// exactly as xlink:href survive.
					RemoveAllAttributes(doc, "xlink:href");

					string xml = doc.InnerXml;

					// remove or rename tags
					xml = xml.Replace(" xmlns=\"http://docbook.org/ns/docbook\"", string.Empty);
					// This drops empty namespace declarations, which the serializer adds to the h
					// elements created without a namespace.
					xml = xml.Replace(" xmlns=\"\"", string.Empty);
					xml = xml.Replace(" xmlns:xlink=\"http://www.w3.org/1999/xlink\"", string.Empty);

					// Only the tag prefix is renamed, so a kept xlink:href stays in place and
					// becomes href below.
					xml = xml.Replace("<link", "<a");
					xml = xml.Replace("xlink:href=", "href=");
					xml = xml.Replace("</link>", "</a>");

					xml = xml.Replace("<para", "<p");
					xml = xml.Replace("</para>", "</p>");

					xml = xml.Replace("<literallayout>", string.Empty);
					xml = xml.Replace("</literallayout>", string.Empty);

					xml = xml.Replace("<emphasis", "<b");
					xml = xml.Replace("</emphasis>", "</b>");

					xml = xml.Replace("<section>", string.Empty);
					xml = xml.Replace("</section>", string.Empty);

					xml = xml.Replace("<?xml version=\"1.0\" encoding=\"UTF-8\"?>", string.Empty);

					// Escaped markup inside text turns into real tags, so "&lt;br/&gt;" becomes
					// "<br/>".
					xml = xml.Replace("&lt;", "<");
					xml = xml.Replace("&gt;", ">");

					return xml;
				}

				return ezXml;
			}
			catch (Exception)
			{
				// Parse errors, and titles missing ezxhtml:level, end here as null.
				return null;
			}
		}

		private void RemoveAllAttributes(XmlNode node, params string[] exceptions)
		{
			// remove all attributes except exceptions
			if (node.Attributes != null && node.Attributes.Count > 0)
			{
				// The loop walks backwards so that removing index j does not shift attributes
				// still to be visited.
				for (int j = node.Attributes.Count - 1; j >= 0; j--)
				{
					if (!exceptions.Contains(node.Attributes[j].Name))
					{
						node.Attributes.Remove(node.Attributes[j]);
					}
				}
			}

			// recursive call on children
			if (node?.ChildNodes != null && node.ChildNodes.Count > 0)
			{
				foreach (XmlNode childnode in node.ChildNodes)
				{
					RemoveAllAttributes(childnode, exceptions);
				}
			}
		}

		private void RenameTitles(XmlNode parentnode)
		{
			// Replacements are applied after the loop, because changing ChildNodes while
			// enumerating it breaks the enumeration.
			var nodes = new Dictionary<XmlNode, XmlNode>();

			foreach (XmlNode childnode in parentnode.ChildNodes)
			{
				RenameTitles(childnode);

				if (childnode?.Name == "title")
				{
					// For example, ezxhtml:level="2" yields an h2 element. A title without this
					// attribute throws, and EzXmlToHtml catches the exception.
					var level = childnode.Attributes["ezxhtml:level"].Value;

					var node = parentnode.OwnerDocument.CreateNode(XmlNodeType.Element, "h" + level, null);

					// AppendChild moves FirstChild out of the title, so the loop ends once the
					// title is empty.
					while (childnode.FirstChild != null)
					{
						node.AppendChild(childnode.FirstChild);
					}

					nodes.Add(childnode, node);
				}
			}

			foreach (KeyValuePair<XmlNode, XmlNode> node in nodes)
			{
				parentnode.ReplaceChild(node.Value, node.Key);
			}
		}
	}
}
