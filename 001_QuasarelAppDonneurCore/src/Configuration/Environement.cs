/*
 * Four environment identifiers with explicit integers, Dev 0 through Prod 3.
 */
namespace Quasarel.AppDonneur.Core.Configuration
{
    public enum Environement
    {
        Dev = 0,
        Int = 1,
        PreProd = 2,
        Prod = 3,
    }
}
