/*
 * Question content with EzXml text and Texte_oui, an image and a Choix_femme_homme selection;
 * EzQuestionWithLink adds a block of links.
 */
namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    public class EzQuestionObject
    {
        public EzImage Image { get; set; }

        public EzXml Texte { get; set; }

        public EzXml Texte_oui { get; set; }

        public EzSelection<int> Choix_femme_homme { get; set; }
    }

    public class EzQuestionWithLink : EzQuestionObject
    {
        public EzBlocLiensList Block_lien { get; set; }
    }
}
