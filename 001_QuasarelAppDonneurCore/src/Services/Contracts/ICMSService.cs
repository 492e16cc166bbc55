/*
 * Loads HomeOfDonation items asynchronously from a content source.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface ICMSService
    {
        Task<IEnumerable<HomeOfDonation>> GetHomeDonation();
    }
};
