/*
 * Passes an optional testimony index together with the list of testimonies.
 */
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class TestimonyDetailsViewModelParameter
    {
        public int? TestimonyIndex { get; set; }
        public IEnumerable<Testimony> TestimonialsList { get; set; }
    }
}
