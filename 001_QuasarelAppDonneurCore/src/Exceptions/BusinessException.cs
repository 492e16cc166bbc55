using System;

namespace Quasarel.AppDonneur.Core.Exceptions
{
    /// <summary>
    /// A failure of the app's own rules, not of a call.
    /// </summary>
    public class BusinessException : Exception
    {
        public BusinessException(string message) : base(message)
        {
        }
    }
}
