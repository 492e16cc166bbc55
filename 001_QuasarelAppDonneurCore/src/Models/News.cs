using System;
using Quasarel.AppDonneur.Core.Entities;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A news item as shown in the app: text, HTML and an image with an absolute address.
    /// </summary>
    public class News
    {
        public string Title { get; set; }

        public DateTime Date { get; set; }

        public string Chapo { get; set; }

        public ImageActu Image { get; set; }

        public string ImageUri => Image?.Uri;

        public string Text { get; set; }

        public string Html { get; set; }
    }
}
