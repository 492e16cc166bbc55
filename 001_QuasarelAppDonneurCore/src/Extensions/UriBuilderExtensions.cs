using System;
using System.Collections.Generic;
using System.Linq;

namespace Quasarel.AppDonneur.Core.Extensions
{
    public static class UriBuilderExtensions
    {
        /// <summary>
        /// Replaces the query with the URL-encoded pairs and returns the same builder.
        /// </summary>
        public static UriBuilder SetQuery(this UriBuilder builder, IDictionary<string, string> parameters)
        {
            return builder.SetQuery(parameters.Keys.ToList(), parameters.Values.ToList());
        }

        /// <summary>
        /// Pairs keys and values by index, so a key may repeat (k=a&amp;k=b).
        /// </summary>
        public static UriBuilder SetQuery(this UriBuilder builder, IList<string> keys, IList<string> values)
        {
            builder.Query = string.Join("&", keys.Select((key, i) =>
                Uri.EscapeDataString(key) + "=" + Uri.EscapeDataString(values[i] ?? string.Empty)));
            return builder;
        }
    }
}
