/*
 * Reads files embedded as manifest resources, as a stream or as one string. Each read can use
 * either the assembly that holds this class or a given assembly. The string overloads build on the
 * stream overloads and return an empty string when the resource is not found.
 */
using System.IO;
using System.Reflection;

using Xamarin.Forms;

using Quasarel.AppDonneur.Core.Services.Contracts;

namespace Quasarel.AppDonneur.Core.Services
{
    public class EmbeddedResourcesService : IEmbeddedResourcesService
    {
        public EmbeddedResourcesService()
        {
        }

        public string GetFileContent(string embeddedFilePath)
        {
            // Lookup uses the assembly that defines this class, so resources in other assemblies
            // need the overload taking an Assembly.
            var assembly = typeof(EmbeddedResourcesService).GetTypeInfo().Assembly;
            return GetFileContent(embeddedFilePath, assembly);
        }

        public string GetFileContent(string embeddedFilePath, Assembly assembly)
        {
            string fileContent = string.Empty;  // Default file content is empty
            Stream embeddedFileStream = GetFileStream(embeddedFilePath, assembly);  // Get the embedded file

            // If we got the embedded file, we continue
            if (embeddedFileStream == null)
                return fileContent;

            // Disposing the reader also closes the resource stream, so the stream cannot be read
            // again afterwards.
            using (StreamReader reader = new StreamReader(embeddedFileStream))
            {
                fileContent = reader.ReadToEnd();
            }

            return fileContent;
        }

        public Stream GetFileStream(string embeddedFilePath)
        {
            var assembly = typeof(EmbeddedResourcesService).GetTypeInfo().Assembly;
            return GetFileStream(embeddedFilePath, assembly);
        }

        public Stream GetFileStream(string embeddedFilePath, Assembly assembly)
        {

            // The name must be the full manifest resource name; an unknown name returns null. The
            // caller owns any stream returned and must dispose it.
            var embeddedFileStream = assembly.GetManifestResourceStream(embeddedFilePath);  // Get the embedded file

            return embeddedFileStream;
        }
    }
}
