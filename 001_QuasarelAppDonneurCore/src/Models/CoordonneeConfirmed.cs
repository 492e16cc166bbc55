/*
 * Holds boolean flags about a donor's email, phone and linked-account confirmation state. Every
 * member is a bool, including PhoneNumber and Email.
 */
namespace Quasarel.AppDonneur.Core.Models
{
    public class CoordonneeConfirmed
    {
        public bool EmailConfirmed { get; set; }
        public bool PhoneConfirmed { get; set; }
        public bool LinkedAccount { get; set; }
        public bool LinkAccountCode { get; set; }
        public bool PhoneNumber { get; set; }
        public bool Email { get; set; }
    }
}
