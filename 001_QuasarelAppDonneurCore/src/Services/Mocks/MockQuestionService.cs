/*
 * Returns empty question sets so that screens can load without a backend. The quiz steps for any
 * donation type, null included, and the full question list both come back as empty sequences.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Entities.EzPlateformObject;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;

namespace Quasarel.AppDonneur.Core.Services.Mocks
{
    public class MockQuestionService : IQuestionService
    {
        public Task<IEnumerable<Question>> GetCovid19Questions()
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// The donation type is not read.
        /// </summary>
        public Task<IEnumerable<EzQuizStep>> GetQuestionsDonation(Models.Donation.EDonationType? donnationType) => Task.FromResult(new List<EzQuizStep>().AsEnumerable());

        public Task<IEnumerable<Question>> GetAllQuestions()
        {
            List<Question> liste = new List<Question>();
            return Task.FromResult(liste.AsEnumerable());
        }
    }
}
