/*
 * Navigation options for the authentication page: a tab switch flag and a prefilled identifier.
 */
using Quasarel.AppDonneur.Core.Controls;

namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class AuthenticationViewModelParameter
    {
        public bool GoToAuthCustomTab { get; set; }
        public string PrefilledId { get; set; }
    }
}
