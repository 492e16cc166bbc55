/*
 * Converts an HTML string, given a file name, and returns a string asynchronously.
 */
using Quasarel.AppDonneur.Core.Models;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IPdfConverterService
    {
        Task<string> ConvertAsync(string html, string fileName);
    }
};
