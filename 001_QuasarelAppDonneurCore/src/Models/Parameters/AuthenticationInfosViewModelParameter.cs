/*
 * Navigation parameter for the additional infos page; it carries no data.
 */
namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class AuthenticationInfosViewModelParameter
    {
        public AuthenticationInfosViewModelParameter()
        {
        }
    }
}
