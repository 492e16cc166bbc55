namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// One block of the FAQ page; its XML holds title/para pairs.
    /// </summary>
    public class EzFAQObject
    {
        public EzXml Texte_faq_page { get; set; }
    }
}
