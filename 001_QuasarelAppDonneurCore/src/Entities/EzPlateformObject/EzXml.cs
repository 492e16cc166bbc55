/*
 * Rich-text field holding either raw Xml or plain Text, with two read-only views: the markup-free
 * text, and an HTML rendering built by EzXmlBase.EzXmlToHtml. Whenever Xml is non-null it takes
 * precedence over Text.
 */
using System;
using System.Xml;
using Xamarin.Essentials;

namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
	public class EzXml : EzXmlBase
	{
		public string Xml { get; set; }

		public string Text { get; set; }
		public string FormattedText
		{
			get
            {
				try
				{

					if (Xml != null)
					{
                        var doc = new XmlDocument();
                        // With no resolver, external references in the XML are not fetched while
                        // it loads.
                        doc.XmlResolver = null;
                        doc.LoadXml(Xml);

                        // InnerText joins all text nodes and drops every tag.
                        return doc.InnerText;
                    }
                    return Text;
                }
                catch
                {
					// Malformed Xml yields null here, not Text.
					return null;
                }
			}
		}

		public string XmlToHtml
		{
			get
			{
				try
				{

					if (Xml != null)
                    {
                        // EzXmlToHtml returns null itself on failure, so this catch is rarely
                        // reached.
                        return EzXmlToHtml(Xml);
                    }
                    
					return Text;
                }
                catch (Exception)
                {
					return null;
                }
			}
		}
	}
}
