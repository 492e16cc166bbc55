/*
 * Tests of the framework's deep link service. A table with one protocol and two hosts is
 * registered through Configure, and links are then turned into lists of stack items. Each item
 * names a view model type and, where one is declared, a parameter object filled from the link's
 * query string by key. The map host nests an inner item under its single stack item.
 */
using System;
using System.Linq;
using Dorbetor.Prileno.Framework.Xamarin.Core.DeepLinking;
using Dorbetor.Prileno.Framework.Xamarin.Services;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Framework
{
    /// <summary>
    /// Deep links resolved by the framework's DeepLinkService over a table built like the app's DeeplinkConfig.
    /// </summary>
    public class DeepLinkServiceTests
    {
        private class HomeVm { }
        private class FaqVm { }
        private class MapVm { }
        private class FaqParam { public string Id_Question { get; set; } }
        private class MapParam { public int? IdPlace { get; set; } public string Search { get; set; } }

        /// <summary>
        /// Each call builds a new service, so no test shares a configuration. The first HomeVm item
        /// carries a selected page index of 2, and the parameter names must match property names of
        /// the parameter types.
        /// </summary>
        private static DeepLinkService Service()
        {
            var service = new DeepLinkService();
            service.Configure(new DeepLinkProtocol("app://")
                .Add(new DeepLink("faq")
                    .Add(new DeepLinkStackItem(typeof(HomeVm), 2))
                    .Add(new DeepLinkStackItem(typeof(FaqVm), typeof(FaqParam)).Add(new DeepLinkStackItemParameter("Id_Question"))))
                .Add(new DeepLink("map")
                    .Add(new DeepLinkStackItem(typeof(HomeVm))
                        .AddInner(new DeepLinkStackItemInner(typeof(MapVm), typeof(MapParam))
                            .Add(new DeepLinkStackItemParameter("IdPlace"))
                            .Add(new DeepLinkStackItemParameter("Search"))))));
            return service;
        }

        [Fact]
        public void HostGivesItsStackBackStackFirstWithParameterFromQuery()
        {
            var stack = Service().GetStackItemsFromDeepLink(new Uri("app://faq?Id_Question=q7"));

            Assert.Equal(new[] { typeof(HomeVm), typeof(FaqVm) }, stack.Select(i => i.ViewModelType));
            Assert.Equal(2, stack[0].MultipageSelectedIndex);
            Assert.False(stack[0].HasParameter);
            // The query value for Id_Question lands in a FaqParam created for the second item,
            // while the first item has no parameter at all.
            Assert.Equal("q7", Assert.IsType<FaqParam>(stack[1].Parameter).Id_Question);
        }

        [Theory]
        [InlineData("app://map?IdPlace=12&Search=Lyon", 12, "Lyon")]
        [InlineData("app://map?Search=Lyon", null, "Lyon")]
        [InlineData("app://map?IdPlace=5", 5, null)]
        public void InnerItemParameterIsFilledByKeyWithIntConversion(string link, int? idPlace, string search)
        {
            var service = Service();
            // A first link with every key set is resolved on the same service. The asserts below
            // then show that a key missing from the next link leaves its property null rather than
            // the earlier value.
            service.GetStackItemsFromDeepLink(new Uri("app://map?IdPlace=99&Search=Paris"));

            var home = Assert.IsType<DeepLinkStackItem>(Assert.Single(service.GetStackItemsFromDeepLink(new Uri(link))));
            var inner = Assert.Single(home.StackItemInnerList);
            var parameter = Assert.IsType<MapParam>(inner.Parameter);

            Assert.True(inner.IsInner);
            Assert.Equal(typeof(MapVm), inner.ViewModelType);
            // The query text is converted to the int? property, so 12 becomes 12, and a missing
            // IdPlace stays null.
            Assert.Equal(idPlace, parameter.IdPlace);
            Assert.Equal(search, parameter.Search);
        }

        [Theory]
        [InlineData("other://map?IdPlace=12")]
        [InlineData("app://unknown")]
        public void LinkOfAnotherProtocolOrUnknownHostGivesNoStack(string link)
        {
            // A foreign scheme and an unregistered host both give null, not an empty list.
            Assert.Null(Service().GetStackItemsFromDeepLink(new Uri(link)));
        }
    }
}
