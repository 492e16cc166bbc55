/*
 * Reference row for a country, with a Guid key, text label, ordering and ISO code.
 */
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class Ref_Pays
    {

        public int Id { get; set; }

        public Guid GuidPays { get; set; }

        public string Key { get; set; }

        public string Text { get; set; }

        public int OrderBy { get; set; }

        public string PaysIso { get; set; }

    }
}
