/*
 * Serves a fixed set of five donation places for map and search screens without a backend. Each
 * implemented search overload ignores its area, location, text and limit, and delegates to one
 * private builder. That builder creates the five places anew on every call, wraps each in its own
 * group and returns them in the same order. Ping reports success on every call.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Quasarel.AppDonneur.Core.Entities;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Xamarin.Forms.Maps;

namespace Quasarel.AppDonneur.Core.Services.Mocks
{
    public class MockPlaceService : IPlaceService
    {
        /// <summary>
        /// Fills a list with capacity 5 with the five places, each wrapped through the PlacesGroup
        /// constructor that takes a single place. The groups are not sorted, so the Distance values
        /// come back as 4.6, 8.4, 7.9, 5.6 and 12.6, in the order they are declared.
        /// </summary>
        private async Task<IEnumerable<PlacesGroup>> GetPlaceOfDonation() 
            {
            // Awaiting an already completed task keeps the method asynchronous without doing any
            // real work.
            await Task.FromResult(0);
            List<PlacesGroup> placeList = new List<PlacesGroup>(5);
            // Each place sets the three donation-type flags on its own. Across all five places,
            // blood is offered at three, plasma at three and platelets at two.
            Place place0 = new Place
            {
                Name = "SALLE PAUL MORAND",
                FullAddress = "Rue Jean Marie Michel 69410 Champagne Au Mont D'Or",
                GiveBlood = true,
                GivePlasma = false,
                GivePlatelet = false,
                Longitude = 4.790766,
                Latitude = 45.794637,
                PhoneNumber = "00 00 00 00 00",
                RushHour = "Il est préférable de venir avant 18h",
                Distance = 4.6,
                Site = "Salle Paul Morand"
            };
            // Distance is a fixed value and is not computed from the user position passed to the
            // search methods.
            Place place1 = new Place
            {
                Name = "Lyon - Confluence",
                FullAddress = "3 Cours Charlemagne 69002 Lyon - Confluence",
                GiveBlood = true,
                GivePlasma = true,
                GivePlatelet = true,
                Longitude = 4.825154,
                Latitude = 45.747259,
                PhoneNumber = "00 00 00 00 00",
                RushHour = "Il est préférable de venir avant 11h30h",
                Distance = 8.4,
                Site = "A coté de l'accueil"
            };
            Place place2 = new Place
            {
                Name = "L' AQUEDUC - POLE CULTUREL",
                FullAddress = "59 Chemin de la Liasse 69570 Dardilly",
                GiveBlood = false,
                GivePlasma = true,
                GivePlatelet = false,
                Longitude = 4.755566,
                Latitude = 45.812318,
                PhoneNumber = "00 00 00 00 00",
                RushHour = "Il est préférable de venir avant 18h",
                Distance = 7.9,
                Site = ""
            };
            // place2 sets Site to an empty string, while this place and place4 leave it unset, so
            // for them Site takes whatever default Place gives it.
            Place place3 = new Place
            {
                Name = "SALLE DES FETES",
                FullAddress = "Place de la Mairie 69660 Collonges Au Mont D'Or",
                GiveBlood = true,
                GivePlasma = false,
                GivePlatelet = false,
                Longitude = 4.840030,
                Latitude = 45.823591,
                PhoneNumber = "00 00 00 00 00",
                RushHour = "Il est préférable de venir avant 18h",
                Distance = 5.6
            };
            // Has the same Name as place3 but a different address and coordinates, so Name alone
            // does not identify a place.
            Place place4 = new Place
            {
                Name = "SALLE DES FETES",
                FullAddress = "Place Fleury Lancelin 69280 Marcy L'Etoile",
                GiveBlood = false,
                GivePlasma = true,
                GivePlatelet = true,
                Longitude = 4.705430,
                Latitude = 45.781192,
                PhoneNumber = "00 00 00 00 00",
                RushHour = "Il est préférable de venir avant 18h",
                Distance = 12.6
            };
            // Each group holds exactly one place, so five groups are returned.
            placeList.Add(new PlacesGroup(place0));
            placeList.Add(new PlacesGroup(place1));
            placeList.Add(new PlacesGroup(place2));
            placeList.Add(new PlacesGroup(place3));
            placeList.Add(new PlacesGroup(place4));
            return placeList;
        }

        public async Task<bool> Ping()
        {
            await Task.FromResult(0);
            return true;
        }

        /// <summary>
        /// The area, the user position and the limit are ignored, so the five groups come back even
        /// when the limit is 0 or below 5.
        /// </summary>
        public Task<IEnumerable<PlacesGroup>> SearchInSquare(SearchArea searchArea, Point userPosition, int limit = 200)
        {
            return GetPlaceOfDonation();
        }
        /// <summary>
        /// Returns the same data as the area search; the search location plays no part.
        /// </summary>
        public Task<IEnumerable<PlacesGroup>> SearchNearPoint(SearchLocation searchLocation, Point userPosition, int limit = 200)
        {
            return GetPlaceOfDonation();
        }

        /// <summary>
        /// The city text is never read, so any value, including empty or null, yields the five
        /// fixed groups.
        /// </summary>
        public Task<IEnumerable<PlacesGroup>> SearchByCityName(string text, Point userPosition, int limit = 0)
        {
            return GetPlaceOfDonation();
        }

        /// <summary>
        /// The zip code is ignored in the same way as the city name, and the same five groups are
        /// returned.
        /// </summary>
        public Task<IEnumerable<PlacesGroup>> SearchByZipcode(string text, Point userPosition, int limit = 0)
        {
            return GetPlaceOfDonation();
        }

        public Task<IEnumerable<PlacesGroup>> SearchInSquare(Models.Filter filter, SearchArea searchLocation, Point userPosition, int limit = 0)
        {
            throw new System.NotImplementedException();
        }

        public Task<IEnumerable<PlacesGroup>> SearchByText(string text, Models.Filter filter, Point userPosition, int limit = 0)
        {
            throw new System.NotImplementedException();
        }
        public Task<IEnumerable<PlaceCollectDateTime>> GetCollectsByPlaceId(Models.Filter filter, Place place)
        {
            throw new System.NotImplementedException();
        }
        public Task<IEnumerable<DaySchedule>> GetWeeklyScheduleByPlaceId(Models.Filter filter, Place place)
        {
            throw new System.NotImplementedException();
        }
        public Task<IEnumerable<GeoCodingSuggestion>> SuggestAutoComplete(string textToSearch, Point userPosition)
        {
            throw new System.NotImplementedException();
        }

        public Task<Place> SearchByGroupLocationCode(string regioncode, string groupCode, string lpCode)
        {
            throw new System.NotImplementedException();
        }

        public Task<Place> GetPlaceById(Models.Filter filter, int placeId)
        {
            throw new System.NotImplementedException();
        }

        public Task<IEnumerable<PlacesGroup>> SearchInSquare(Models.Filter filter, SearchArea searchLocation, Point userPosition, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0)
        {
            throw new System.NotImplementedException();
        }

        public Task<IEnumerable<PlacesGroup>> SearchByText(string text, Models.Filter filter, Point userPosition, bool hidePrivateCollects = true, bool hideNonPubliableCollects = true, int limit = 0)
        {
            throw new System.NotImplementedException();
        }

        public Task<MapSpan> GetMapSquare(Position center, double mapHeight, double mapWidth, string city = null, string zipCode = null)
        {
            throw new System.NotImplementedException();
        }

        public Task<MapSpan> GetMapSquare(Position center, double mapHeight, double mapWidth, string city = null, string zipCode = null, bool GiveBlood = true, bool GivePlasma= true, bool GivePlatelets = true)
        {
            throw new System.NotImplementedException();
        }

        public Task<Place> GetByFavortePlaceAsync(Models.FavoritePlace place)
        {
            throw new System.NotImplementedException();
        }

       
    }
}
