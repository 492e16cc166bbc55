/*
 * Builds an email from address and cc arrays, a subject, and plain and HTML bodies.
 */
namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IEmailService
    {
        void CreateEmail(string[] emailAddresses, string[] ccs, string subject, string body, string htmlBody);
    }
};
