/*
 * Quiz step with a title, text and a visibility flag, plus images and questions held in
 * string-keyed dictionaries.
 */
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    public class EzQuizStep
    {
        public string Titre { get; set; }

        public string Texte { get; set; }

        public bool Visible { get; set; }

        public Dictionary<string, EzImage> Image { get; set; }

        public Dictionary<string, EzQuestion> Question_list { get; set; }
    }
}
