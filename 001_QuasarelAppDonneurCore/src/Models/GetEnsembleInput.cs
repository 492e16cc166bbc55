namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Query of the ensemble search; sent as query parameters.
    /// </summary>
    public class GetEnsembleInput
    {
    }
}
