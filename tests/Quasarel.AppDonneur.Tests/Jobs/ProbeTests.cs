using System;
using System.Linq;
using Quasarel.TextDevice;
using Xunit;
using Xunit.Abstractions;
namespace Quasarel.AppDonneur.Tests.Jobs
{
    public class ProbeTests
    {
        readonly ITestOutputHelper o; public ProbeTests(ITestOutputHelper o) { this.o = o; }
        [Fact]
        public void Probe()
        {
            AppHost.Start(consent: false);
            AppHost.Do("tap Personnaliser");
            UiThread.Run(() => { foreach (var s in TextScreen.Spots()) o.WriteLine($"{s.Layer} {s.Element.GetType().Name} {s.Shown} | {s.Text} | {s.Touch != null} {(s.Element as Xamarin.Forms.VisualElement)?.IsEnabled}"); return 0; });
        }
    }
}
