/*
 * Reads embedded resources as text or as a stream; each read has an overload taking an explicit
 * Assembly.
 */
using System.IO;
using System.Reflection;

namespace Quasarel.AppDonneur.Core.Services.Contracts
{
    public interface IEmbeddedResourcesService
    {
        string GetFileContent(string embeddedFilePath);

        string GetFileContent(string embeddedFilePath, Assembly assembly);

        Stream GetFileStream(string embeddedFilePath);

        Stream GetFileStream(string embeddedFilePath, Assembly assembly);

    }
}
