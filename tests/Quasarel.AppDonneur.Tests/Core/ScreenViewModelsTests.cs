using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Dorbetor.Prileno.Framework.Xamarin.Services.Contracts;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Models.Parameters;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.ViewModels;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Core
{
    /// <summary>
    /// Jobs of the place details and pledge screens, with their services faked.
    /// </summary>
    public class ScreenViewModelsTests
    {
        /// <summary>An interface whose members record their calls and answer from On (else the default).</summary>
        public class Fake<T> : DispatchProxy where T : class
        {
            public readonly Dictionary<string, Func<object[], object>> On = new Dictionary<string, Func<object[], object>>();
            public readonly List<(string Name, Type[] Types, object[] Args)> Calls = new List<(string, Type[], object[])>();
            public T Object => (T)(object)this;

            public static Fake<T> Create() => (Fake<T>)(object)DispatchProxy.Create<T, Fake<T>>();

            protected override object Invoke(MethodInfo method, object[] args)
            {
                Calls.Add((method.Name, method.GetGenericArguments(), args));
                var type = method.ReturnType;
                var result = On.TryGetValue(method.Name, out var answer) ? answer(args) : type.IsValueType && type != typeof(void) ? Activator.CreateInstance(type) : null;
                if (type == typeof(Task)) return result ?? Task.CompletedTask;
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Task<>))
                    return typeof(Task).GetMethod(nameof(Task.FromResult)).MakeGenericMethod(type.GetGenericArguments()[0]).Invoke(null, new[] { result });
                return result;
            }
        }

        static readonly Fake<ILogProvider> LogProvider = Fake<ILogProvider>.Create();
        static ScreenViewModelsTests() => LogProvider.On["GetLogFor"] = _ => Fake<ILog>.Create().Object;

        [Theory]
        [InlineData(1, true)]
        [InlineData(2, false)]
        public async Task PlaceDetailsCollectsAndAppointment(int collectCount, bool chosenAtOnce)
        {
            var places = Fake<IPlaceService>.Create();
            places.On["GetCollectsByPlaceId"] = a => Enumerable.Range(1, collectCount).Select(i => new PlaceCollectDateTime { Id = i * 100 }).ToList();
            places.On["GetWeeklyScheduleByPlaceId"] = a => new List<DaySchedule> { new DaySchedule { DayName = "lundi" } };
            var navigation = Fake<INavigationService>.Create();
            var vm = new PlacesViewModel(null, navigation.Object, Fake<IProfileService>.Create().Object, places.Object, null, null, Fake<IAnalyticsService>.Create().Object, null);
            var place = new Place { RegionCode = "IDF", GroupCode = "75SA", LpCode = "0001", IsFixed = true };

            vm.DetailPlaceGroup = new PlacesGroup(place);
            vm.MapFilter = Filter.Default;
            await vm.LoadDetailsPlace();
            Assert.Equal(collectCount, vm.PlaceCollectDateTimeList.Count);
            Assert.Equal(chosenAtOnce, vm.IsDetailPlaceSelected);
            Assert.Equal("lundi", vm.WeeklySchedule.Single().DayName);

            vm.AppointmentCommand.Execute(null);
            vm.AppointmentCommand.Execute(place);
            var sent = navigation.Calls.Where(c => c.Name == "NavigateToInsideParentAsync" && c.Types[0] == typeof(CalendarViewModel))
                .Select(c => (CalendarViewModelParameter)c.Args[0]).ToList();
            Assert.Equal(chosenAtOnce ? 100 : (int?)null, sent[0].IdCollecte);
            Assert.Equal(chosenAtOnce ? null : "75SA", sent[0].GroupCode);
            Assert.Equal(("IDF", "75SA", "0001", null), (sent[1].RegionCode, sent[1].GroupCode, sent[1].LpCode, sent[1].IdCollecte));
        }

        [Fact]
        public async Task PledgeSendsTheFormForThePlace()
        {
            var profile = Fake<IProfileService>.Create();
            profile.On["GetRefPays"] = a => new List<Ref_Pays> { new Ref_Pays { Key = "FR", Text = "France", GuidPays = Guid.NewGuid() } };
            var validator = Fake<IDataValidatorService>.Create();
            foreach (var rule in new[] { "IsText", "IsEmail", "IsZipCode", "IsPhoneNumber" }) validator.On[rule] = a => true;
            var vm = new PledgeViewModel(Fake<INavigationService>.Create().Object, validator.Object, profile.Object, Fake<IPopupService>.Create().Object, LogProvider.Object)
            {
                Parameter = new PledgeViewModelParameter { Place = new Place { GroupCode = "75SA", LpCode = "0001" }, Collect = new PlaceCollectDateTime { Id = 101 } }
            };

            await vm.InitializeAfterNavigationAsync();
            Assert.True(vm.IsDataAvailable);
            Assert.Equal(23, vm.Form.Fields.Count);
            Assert.IsType<FieldSwitch>(vm.Form.Fields[19]);
            Assert.False(vm.CanValidate);
            ((FieldPicker)vm.Form.Fields[0]).SelectedIndex = 1;
            foreach (var i in new[] { 1, 3, 5, 9, 10, 15 }) vm.Form.Fields[i].Value = "x" + i;
            ((FieldPicker)vm.Form.Fields[11]).SelectChoiceFromKey("FR");
            ((FieldSwitch)vm.Form.Fields[21]).IsToggled = true;
            Assert.True(vm.CanValidate);

            vm.OnValidationCommand.Execute(null);
            await Task.Delay(100);
            var sent = (Promesse)profile.Calls.Single(c => c.Name == "CreatePromesse").Args[0];
            Assert.Equal((100000001, "x1", "x15", "75SA", "0001", 101), (sent.Civilite, sent.Nom, sent.Email, sent.GroupCode, sent.LpCode, sent.IdCollecte));
            Assert.NotNull(sent.Pays);
            // The donation types count only once the donor chose to give them (field 19).
            Assert.False(sent.TypeDonPlasma);
        }
    }
}
