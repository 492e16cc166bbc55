/*
 * Shortens a URL by sending an HTTP GET to a configured shortening endpoint. ShortenUri signs the
 * request with a hash of the current Unix time joined to a configured secret. It puts the
 * timestamp, the signature, the action, the format and the encoded target URL in the query string,
 * then reads the short URL from the JSON reply through the base class's Get.
 */
using System;
using System.Collections.Generic;
using System.Net.Http.Headers;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Services.Core;

namespace Quasarel.AppDonneur.Core.Services
{
    public class YourOwnUrlShortenerService : WebClientServiceBase, IYourOwnUrlShortenerService
    {
        private readonly Uri _baseUri = new Uri(Config.AppConfig.YourOwnUrlShortenerUrl);
        public YourOwnUrlShortenerService(IAuthentificationService authentificationService) : base(authentificationService)
        {

        }

        public async Task<Uri> ShortenUri(Uri uri)
        {
            var actionUri = _baseUri;
            // This one string is both sent as the timestamp parameter and hashed into the
            // signature, so the two always match.
            var timeStamp = DateTimeOffset.Now.ToUnixTimeSeconds().ToString();
            string signature;
            using (MD5 md5Hash = MD5.Create())
            {
                signature = GetMd5Hash(md5Hash, timeStamp + Config.AppConfig.YourOwnUrlShortenerSecret);
            }
            Dictionary<string, string> parameters = new Dictionary<string, string>
            {
                {"timestamp", timeStamp },
                {"signature", signature },
                {"action", "shorturl" },
                {"format", "json"}, 
                {"url", HttpUtility.UrlEncode(uri.ToString())},
            };
            var actionBuilder = new UriBuilder(actionUri).SetQuery(parameters);

            var result = await Get<YourlsShortUrl>(actionBuilder.Uri.ToString(), false);
            // The Uri constructor throws if the returned ShortUrl is null or is not an absolute
            // URI.
            return new Uri(result.ShortUrl);
        }

        string GetMd5Hash(MD5 md5Hash, string input)
        {

            // Convert the input string to a byte array and compute the hash.
            byte[] data = md5Hash.ComputeHash(Encoding.UTF8.GetBytes(input));

            // Create a new Stringbuilder to collect the bytes
            // and create a string.
            StringBuilder sBuilder = new StringBuilder();

            // Loop through each byte of the hashed data 
            // and format each one as a hexadecimal string.
            for (int i = 0; i < data.Length; i++)
            {
                // Writes two lowercase hex digits per byte, so the 16-byte MD5 digest becomes a
                // 32-character string.
                sBuilder.Append(data[i].ToString("x2"));
            }
            // Return the hexadecimal string.
            return sBuilder.ToString();
        }
    }
}
