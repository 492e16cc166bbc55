/*
 * Holds a single integer ensemble identifier, passed as input data.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class AddEnsembleInput
    {
        public int IdEnsemble { get; set; }
    }
}
