namespace Quasarel.AppDonneur.Core.Models
{
    /// <summary>
    /// Reply of the donor information call: the donor wrapped in "Donneur".
    /// </summary>
    public class GetDonneurOutput
    {
        public Donneur Donneur { get; set; }
    }
}
