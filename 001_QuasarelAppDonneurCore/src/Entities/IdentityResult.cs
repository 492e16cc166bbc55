/*
 * Carries the outcome of an operation: a success flag and a list of errors, each holding a code
 * and a description.
 */
using System.Collections.Generic;

namespace Quasarel.AppDonneur.Core.Entities
{
    public class IdentityResult
    {
        public bool Succeeded { get; set; }

        public List<IdentityError> Errors { get; set; }
    }

    public class IdentityError
    {
        public string Code { get; set; }
        public string Description { get; set; }
    }
}
