/*
 * Answer holds display data: a label, a title and message, and an optional link, each with a flag
 * for whether to show it. ParseXml fills the title and message from an XML document. The first
 * child of the root becomes the title, and the text of every later child is appended to the
 * message. The class itself sets no other property.
 */
using System;
using System.Xml;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Answer
    {
        public string Label { get; set; } = null;
        public bool DisplayMessage { get; set; } = true;
        public string Message { get; set; } = null;
        public string TitleMessage { get; set; } = null;
        public bool DisplayLink { get; set; }
        public string Link { get; set; }
        public string TitleLink { get; set; }

        /// <summary>
        /// Message is reset to empty first, so a document with no root leaves Message empty while
        /// TitleMessage keeps its previous value. Example: root children
        /// &lt;a&gt;Hi&lt;/a&gt;&lt;b&gt;x&lt;/b&gt;&lt;c&gt;y&lt;/c&gt; give TitleMessage "Hi" and
        /// Message "x" newline "y" newline. Every node in ChildNodes counts, whatever its kind, so
        /// a comment node placed first would become the title. A root with a single child leaves
        /// Message empty.
        /// </summary>
        public void ParseXml(XmlDocument document)
        {
            bool isTitle = true;
            this.Message = "";
            if(document.DocumentElement != null)
            {
                foreach (XmlNode child in document.DocumentElement.ChildNodes)
                {
                    if (isTitle)
                    {
                        isTitle = false;
                        this.TitleMessage = child.InnerText;
                    }
                    else
                    {
                        this.Message += child.InnerText + Environment.NewLine;
                    } 
                }
            }
        }
    }
}
