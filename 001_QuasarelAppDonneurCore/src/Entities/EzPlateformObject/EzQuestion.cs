/*
 * Quiz question with a title, text, image and information text, plus string-keyed maps of link
 * blocks and answers and a Choix_femme_homme selection.
 */
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    public class EzQuestion
    {
        public string Titre_question { get; set; }

        public string Texte_question { get; set; }

        public EzImage Image { get; set; }

        public string Texte_information { get; set; }

        public EzSelection<int> Choix_femme_homme { get; set; }

        public Dictionary<string, EzBlocLien> Block_lien_list { get; set; }

        public Dictionary<string, EzAnswer> Reponse_list { get; set; }
    }
}
