using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Quasarel.AppDonneur.Core.Extensions
{
    public static class HttpContentExtensions
    {
        /// <summary>
        /// Request body as UTF-8 JSON; a null value is sent as the JSON literal null.
        /// </summary>
        public static HttpContent AsJsonContent<T>(this T data)
        {
            return new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
        }

        /// <summary>
        /// Reads the reply as T. For T = string the raw text is returned as it came, not parsed as
        /// JSON.
        /// </summary>
        public static async Task<T> ReadAsAsync<T>(this HttpContent content, string requestUri)
        {
            string text = await content.ReadAsStringAsync();
            if (typeof(T) == typeof(string))
            {
                return (T)(object)text;
            }

            try
            {
                return JsonConvert.DeserializeObject<T>(text);
            }
            catch (JsonException ex)
            {
                throw new JsonSerializationException($"Réponse illisible en {typeof(T).Name} pour {requestUri}", ex);
            }
        }
    }
}
