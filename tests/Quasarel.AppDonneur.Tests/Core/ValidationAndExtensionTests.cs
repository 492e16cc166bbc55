/*
 * Unit tests of core helpers, each independent and run without a server. They drive the data
 * validator's rules from a table of samples and check the UriBuilder query extension and month
 * enumeration. They also cover reading time slots from JSON and building an API exception from an
 * HTTP response.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Quasarel.AppDonneur.Core.Exceptions;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services;
using Xunit;

namespace Quasarel.AppDonneur.Tests.Core
{
    public class ValidationAndExtensionTests
    {
        /// <summary>
        /// Each row gives a rule name, a sample and the expected outcome. Dates must be dd/MM/yyyy
        /// and a real calendar day, so a leap day in a non-leap year is refused. Passwords need at
        /// least 8 characters, upper and lower case, and a digit or another symbol; 17 characters
        /// are refused. Zip codes are five digits, and 00100 is refused. The zipcity sample joins a
        /// zip code and a city name with a pipe.
        /// </summary>
        [Theory]
        [InlineData("text", "Jean-Pierre d'Arc", true)]
        [InlineData("text", "R2D2", false)]
        [InlineData("email", "marie.curie@exemple.fr", true)]
        [InlineData("email", "", false)]
        [InlineData("email", "marie@exemple", false)]
        [InlineData("phone", "06 12 34 56 78", true)]
        [InlineData("phone", "+33612345678", true)]
        [InlineData("phone", "0612", false)]
        [InlineData("date", "29/02/2024", true)]
        [InlineData("date", "29/02/2023", false)]
        [InlineData("date", "2024-02-01", false)]
        [InlineData("password", "Abcdefg1", true)]
        [InlineData("password", "Abcdefg!", true)]
        [InlineData("password", "abcdefg1", false)]
        [InlineData("password", "ABCDEFG1", false)]
        [InlineData("password", "Abcdefgh", false)]
        [InlineData("password", "Abc1", false)]
        [InlineData("password", "Abcdefgh12345678X", false)]
        [InlineData("zip", "75015", true)]
        [InlineData("zip", "7501", false)]
        [InlineData("zip", "00100", false)]
        [InlineData("zipcity", "75015|Paris 15", true)]
        [InlineData("zipcity", "7501|Paris", false)]
        public void DataValidatorRules(string rule, string value, bool expected)
        {
            var validator = new DataValidatorService();
            // Only the zipcity row uses the split; the other samples hold no pipe, so parts has a
            // single element for them.
            var parts = value.Split('|');
            bool actual = rule switch
            {
                "text" => validator.IsText(value),
                "email" => validator.IsEmail(value),
                "phone" => validator.IsPhoneNumber(value),
                "date" => validator.IsDate(value),
                "password" => validator.CertifiedPassword(value),
                "zip" => validator.IsZipCode(value),
                _ => validator.ZipCodeMatchCity(parts[0], parts[1]),
            };
            Assert.Equal(expected, actual);
        }

        [Fact]
        public void SetQueryEncodesValuesAndKeepsRepeatedKeys()
        {
            var fromDictionary = new UriBuilder("https://h/api?old=1")
                .SetQuery(new Dictionary<string, string> { { "match[fulltext]", "Saint-Étienne & co" }, { "Ville", null } });
            // The old query is dropped, and the brackets, the accented letter (as its UTF-8
            // bytes), the spaces and the ampersand are all percent-encoded. A null value is
            // written as an empty one after the equals sign.
            Assert.Equal("?match%5Bfulltext%5D=Saint-%C3%89tienne%20%26%20co&Ville=", fromDictionary.Uri.Query);

            var fromLists = new UriBuilder("https://h/api")
                .SetQuery(new List<string> { "GroupeCode", "GroupeCode" }, new List<string> { "A1", "B2" });
            // The list overload pairs keys and values by position, so a key given twice appears
            // twice, in order.
            Assert.Equal("?GroupeCode=A1&GroupeCode=B2", fromLists.Uri.Query);
        }

        [Fact]
        public void MonthsBetweenGivesEachMonthBothEndsIncluded()
        {
            // Each month comes back as its first day, and both ends are counted: one year from the
            // 20th of a month gives 12 months plus the starting one, 13 in all.
            var months = new DateTime(2024, 11, 20).MonthsBetween(new DateTime(2025, 11, 20)).ToList();
            Assert.Equal(13, months.Count);
            Assert.Equal(new DateTime(2024, 11, 1), months.First());
            Assert.Equal(new DateTime(2025, 11, 1), months.Last());
        }

        [Fact]
        public void TimeSlotDatesAreReadAsUtcAndShownLocal()
        {
            // The JSON property names are the French ones with accents, and the trailing Z marks
            // the start as UTC.
            var slot = JsonConvert.DeserializeObject<TimeSlots>("{\"dateHeureDébut\":\"2024-05-10T08:00:00Z\",\"dateHeureFin\":null,\"typeDon\":\"Plasma\"}");
            var start = new DateTime(2024, 5, 10, 8, 0, 0, DateTimeKind.Utc).ToLocalTime();
            Assert.Equal(start, slot.StartLocalDateTime);
            Assert.Null(slot.EndLocalDatetime);
            // The JSON has no end, so the default end is the local start plus 90 minutes.
            Assert.Equal(start.AddMinutes(90), slot.DefaultEndLocalDatetime);
        }

        [Fact]
        public async Task ApiErrorFromStatusKeepsStatusAndBody()
        {
            var request = new HttpRequestMessage(HttpMethod.Post, "https://h/api/Donneur");
            var response = new HttpResponseMessage(HttpStatusCode.Conflict) { RequestMessage = request, Content = new StringContent("Compte déjà créé") };
            // Create reads the response body, so the exception carries both the Conflict status
            // and the text the server sent.
            ApiException error = await ApiHttpStatusCodeException.Create(request, response, null);
            Assert.Equal(HttpStatusCode.Conflict, error.StatusCode);
            Assert.Equal("Compte déjà créé", error.Content);
        }
    }
}
