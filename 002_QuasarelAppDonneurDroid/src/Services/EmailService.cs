/*
 * Opens an email composer through a send intent built from recipients, copies, subject and plain
 * and HTML bodies, started from the activity given at construction.
 */
using Android.Content;
using Quasarel.AppDonneur.Core.Services.Contracts;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class EmailService : IEmailService
    {
        private readonly Android.App.Activity _context;
        public EmailService(Android.App.Activity context)
        {
            _context = context;
        }

        public void CreateEmail(string[] emailAddresses, string[] ccs, string subject, string body, string htmlBody)
        {
            var mailIntent = new Intent(Intent.ActionSend);
            // Recipient and copy lists are attached only when non-null and non-empty; subject and
            // both bodies are always put, even when null.
            if (emailAddresses != null && emailAddresses.Length != 0)
            {
                mailIntent.PutExtra(Intent.ExtraEmail, emailAddresses);
            }
            if (ccs != null && ccs.Length != 0)
            {
                mailIntent.PutExtra(Intent.ExtraCc, ccs);
            }
            mailIntent.PutExtra(Intent.ExtraSubject, subject);
            mailIntent.PutExtra(Intent.ExtraText, body);
            mailIntent.PutExtra(Intent.ExtraHtmlText, htmlBody);
            mailIntent.SetType("message/rfc822");
            _context.StartActivity(mailIntent);
        }
    }
}
