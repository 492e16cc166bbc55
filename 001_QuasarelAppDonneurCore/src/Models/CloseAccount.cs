/*
 * Carries the donor's Guid as input for closing an account.
 */
using System;

namespace Quasarel.AppDonneur.Core.Models
{
    public class CloseAccount
    {
        public Guid GuidDonneur { get; set; }
    }
}
