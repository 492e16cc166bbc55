/*
 * SendTestimony is synchronous and returns nothing, while GetTestimonials loads Testimony items
 * asynchronously.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface ITestimonyService
    {
        void SendTestimony();

        /// <summary>
        /// Retrieve a list of testimonies
        /// </summary>
        Task<IEnumerable<Testimony>> GetTestimonials();

    }
}
