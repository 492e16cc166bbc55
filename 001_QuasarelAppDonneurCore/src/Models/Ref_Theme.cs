/*
 * Reference theme entry with value, label, connection flag and email category.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class Ref_Theme
    {
        public int Id { get; set; }

        public string Value { get; set; }

        public string Text { get; set; }

        public bool IsConnected { get; set; }
        public EnumEmailRef_Theme Email { get; set; }

        public int? GRDON2_ID { get; set; }

    }
}
