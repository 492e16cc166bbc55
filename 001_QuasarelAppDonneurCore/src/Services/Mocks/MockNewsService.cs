/*
 * Returns an empty sequence of news; the capacity of 10 only reserves space and adds no items.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services.Mocks
{
    public class MockNewsService : INewsService
    {
        public Task<IEnumerable<News>> GetNews()
        {
            List<News> liste = new List<News>(10);
            return Task.FromResult(liste.AsEnumerable());
        }
    }
}
