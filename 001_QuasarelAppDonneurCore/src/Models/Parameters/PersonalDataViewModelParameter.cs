/*
 * Passes an async callback for the personal data page to run after validation.
 */
using System;
using System.Threading.Tasks;

namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class PersonalDataViewModelParameter
    {
        public Func<Task> PostValidationAction { get; set; }
    }
}
