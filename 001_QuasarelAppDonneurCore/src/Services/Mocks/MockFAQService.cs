/*
 * Returns fixed FAQ content without any network access. The question, section and suggestion
 * lookups ignore their arguments and return new empty objects or lists. GetFAQ builds three lists
 * of question and answer pairs, with French questions and filler answer text.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
namespace Quasarel.AppDonneur.Core.Services.Mocks
{
    public class MockFAQService : IFAQService
    {
        /// <summary>
        /// Any id yields a fresh empty question, so callers get an object rather than null, but it
        /// carries no data.
        /// </summary>
        public async Task<EZFAQQuestion> GetQuestionById(string questionId)
        {
            return await Task.FromResult(new EZFAQQuestion());
        }

        public async Task<IList<EZFAQSection>> GetNewFAQ()
        {
            return await Task.FromResult(new List<EZFAQSection>());
        }
        public async Task<IList<FaqAutocompleteSuggestion>> GetFaqAutocompleteSuggestions(string searchValue)
        {
            return await Task.FromResult(new List<FaqAutocompleteSuggestion>());
        }

        public async Task<FAQ> GetFAQ()
        {
            await Task.FromResult(0);
            // The FAQ object and its three lists are created on each call, so nothing is shared
            // between calls or callers.
            FAQ ret = new FAQ();

            ret.MainCriterion = new List<QuestionAnswer>();
            // Adds two identical entries, so MainCriterion has a count of 2.
            for (int i = 0; i < 2; i++)
            {
                ret.MainCriterion.Add(
                    new QuestionAnswer()
                    {
                        Question = "Puis-je donner avant mes 18 ans ?",
                        TitleAnswer = "Lorem ipsum dolor sit amet.",
                        Answer = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. " +
                                 "Sed gravida facilisis molestie. Integer id nibh libero. " +
                                 "Sed non lorem id lectus mattis luctus. Ut nec accumsan sem, ac semper leo."
                    });
            }

            ret.StateOfHealth = new List<QuestionAnswer>();
            // Each phrase is placed between the fixed opening and the question mark of the
            // question template, so the six phrases give six StateOfHealth entries.
            var s = new string[]
            {
                "je viens d'être malade",
                "je suis diabétique",
                "je suis enceinte",
                "j'ai une allergie",
                "j'ai mes règles",
                "si je prends une pillule contraceptive"
            };
            for (int i = 0; i < s.Length; i++)
            {
                ret.StateOfHealth.Add(
                    new QuestionAnswer()
                    {
                        Question = $"Puis-je donner si {s[i]} ?",
                        TitleAnswer = "Lorem ipsum dolor sit amet.",
                        Answer = $"Lorem ipsum dolor sit amet, consectetur adipiscing elit. " +
                                 $"Sed gravida facilisis molestie. Integer id nibh libero. " +
                                 $"Sed non lorem id lectus mattis luctus. Ut nec accumsan sem, ac semper leo."
                    });
            }
            ret.WayOfLife = new List<QuestionAnswer>();
            // Adds three identical entries, so WayOfLife has a count of 3 and the three lists
            // together hold 2 + 6 + 3 = 11 entries.
            for (int i = 0; i < 3; i++)
            {
                ret.WayOfLife.Add(
                    new QuestionAnswer()
                    {
                        Question = "Puis-je donner si je suis homosexuel ou bisexuel ?",
                        TitleAnswer = "Lorem ipsum dolor sit amet.",
                        Answer = "Lorem ipsum dolor sit amet, consectetur adipiscing elit. " +
                                 "Sed gravida facilisis molestie. Integer id nibh libero. " +
                                 "Sed non lorem id lectus mattis luctus. Ut nec accumsan sem, ac semper leo."
                    });
            }

            return ret;
        }
    }
}
