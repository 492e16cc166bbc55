/*
 * Wraps a single text value, as used for the EzNews and EzTestimony titles.
 */
namespace Quasarel.AppDonneur.Core.Entities.EzPlateformObject
{
    public class EzString
    {
        public string Text { get; set; }
    }
}
