using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using static Quasarel.AppDonneur.Core.Models.Donation;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    /// <summary>
    /// Questions come with their theme order, so screens should keep the order they are given.
    /// </summary>
    public interface IQuestionService
    {
        /// <summary>
        /// Retrieve the question and the order of theme 
        /// </summary>
        Task<IEnumerable<Question>> GetAllQuestions();

        /// <summary>
        /// Retrieve the covid question
        /// </summary>
        Task<IEnumerable<Question>> GetCovid19Questions();
        
        /// <summary>
        /// A null donation type asks for the questions of no set type.
        /// </summary>
        Task<IEnumerable<EzQuizStep>> GetQuestionsDonation(EDonationType? donnationType);
    }
};
