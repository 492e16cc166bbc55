/*
 * Passes an async callback for the customize page to run after validation.
 */
using System;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class PersonalDataCustomizeViewModelParameter
    {
        public Func<Task> PostValidationAction { get; set; }
    }
}
