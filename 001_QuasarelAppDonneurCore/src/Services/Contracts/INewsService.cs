/*
 * Loads a list of News items asynchronously.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface INewsService
    {
        Task<IEnumerable<News>> GetNews();
    }
}
