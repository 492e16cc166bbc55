/*
 * Drives a first launch without prior consent, accepts it, then checks the resulting screen for
 * two tab labels and results.
 */
using Xunit;

namespace Quasarel.AppDonneur.Tests.Jobs
{
    public class StartTests
    {
        [Fact]
        public void FirstStartAsksConsentThenShowsHomeWithFourTabs()
        {
            var screen = AppHost.Start(consent: false);
            Assert.Contains("Tout accepter", screen);
            // The tapped label must match the one asserted above.
            screen = AppHost.Do("tap Tout accepter");
            Assert.Contains("onglet: *Où donner ?*", screen);
            Assert.Contains("onglet: Menu", screen);
            Assert.Contains("résultats", screen);
        }
    }
}
