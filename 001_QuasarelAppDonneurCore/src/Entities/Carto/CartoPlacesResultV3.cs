/*
 * Carries three groups of places from a map query and merges them into one list, flagging the
 * places in SamplingLocationEntities_SF as fixed.
 */
using System.Collections.Generic;
using Quasarel.AppDonneur.Core.Models;

namespace Quasarel.AppDonneur.Core.Entities.Carto
{
    public class CartoPlacesResultV3
    {
        public IEnumerable<Place> SamplingLocationCollections { get; set; }

        public IEnumerable<Place> SamplingLocationEntities_SF { get; set; }

        public IEnumerable<Place> SamplingLocationEntities { get; set; }

        /// <summary>
        /// Builds a new list on each read, in the order _SF, Collections, Entities. Null groups are
        /// skipped and duplicates are kept.
        /// </summary>
        public IEnumerable<Place> ConcatenatedPlaces
        {
            get
            {
                var places = new List<Place>();

                if (SamplingLocationEntities_SF != null)
                {
                    // IsFixed is set on every read of this property, before the items are added.
                    foreach (var place in SamplingLocationEntities_SF)
                    {
                        place.IsFixed = true;
                    }

                    places.AddRange(SamplingLocationEntities_SF);
                }

                if (SamplingLocationCollections != null)
                {
                    places.AddRange(SamplingLocationCollections);
                }

                if (SamplingLocationEntities != null)
                {
                    places.AddRange(SamplingLocationEntities);
                }

                return places;
            }
        }
    }
}
