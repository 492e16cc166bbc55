using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    /// <summary>
    /// FAQ section (one per kind of donation); categories are keyed by the platform's own keys.
    /// </summary>
    public class EZFAQSection
    {
        public string Titre { get; set; }

        public bool Visible { get; set; }

        public Dictionary<string, EZFAQCategory> Category_list { get; set; }
    }

    /// <summary>
    /// FAQ category of a section, shown as a tab.
    /// </summary>
    public class EZFAQCategory
    {
        public string Titre { get; set; }

        public Dictionary<string, EZFAQQuestion> Question_list { get; set; }
    }

    /// <summary>
    /// FAQ question with its answer and its search keywords.
    /// </summary>
    public class EZFAQQuestion
    {
        public string Id_question { get; set; }

        public string Question { get; set; }

        public string Reponse { get; set; }

        public Dictionary<string, EZFAQKeyword> Mots_cles { get; set; }
    }

    /// <summary>
    /// One search keyword of a FAQ question.
    /// </summary>
    public class EZFAQKeyword
    {
        public string Value { get; set; }
    }
}
