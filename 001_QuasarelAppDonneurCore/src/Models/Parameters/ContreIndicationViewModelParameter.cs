namespace Quasarel.AppDonneur.Core.Models.Parameters
{
    public class ContreIndicationViewModelParameter
    {
        public string CountryCode { get; set; }
    }
}
