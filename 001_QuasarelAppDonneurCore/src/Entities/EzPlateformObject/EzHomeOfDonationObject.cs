namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// One entry of the contact page: a title and its rich text.
    /// </summary>
    public class EzHomeOfDonationObject
    {
        public EzString Titre_contact_page { get; set; }

        public EzXml Texte_contact_page { get; set; }
    }
}
