/*
 * Loads FAQ content in two shapes, a FAQ model and a list of EZFAQSection. It also gives
 * autocomplete suggestions for a search value and fetches one question by id.
 */
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IFAQService
    {
        Task<FAQ> GetFAQ();

        Task<IList<EZFAQSection>> GetNewFAQ();

        Task<IList<FaqAutocompleteSuggestion>> GetFaqAutocompleteSuggestions(string searchValue);

        Task<EZFAQQuestion> GetQuestionById(string questionId);
    }
}
