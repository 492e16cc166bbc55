using Quasarel.AppDonneur.Core.Interfaces;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// A donation centre of the contact page: its title and its details, as HTML and as
    /// formatted lines.
    /// </summary>
    public class HomeOfDonation : IStringQueryableItem
    {
        public string Title { get; set; }

        public string Tag => Title;

        public string DetailsHtml { get; set; }

        public ObservableCollection<FormattedText> Details { get; set; }
    }

    /// <summary>
    /// One line of formatted content: its text, colour and label style; titles are flagged.
    /// </summary>
    public class FormattedText
    {
        public string Text { get; set; }

        public Color TextColor { get; set; }

        public Style StyleLabel { get; set; }

        public bool IsTitle { get; set; }
    }
}
