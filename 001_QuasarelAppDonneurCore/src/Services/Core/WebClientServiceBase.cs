/*
 * Gives derived web services protected helpers that build an HTTP request, add a user agent and an
 * optional bearer token, send it through one lazily created HttpClient, reject non-success
 * statuses and deserialize the body. Each verb helper builds its message with
 * CreateHttpRequestMessage and serializes any payload as JSON. It then hands off to CallCore,
 * which runs SetHttpSecurity, SendRequestAsync, CheckIfResponsIsValid and ReadAsAsync in that
 * order. Tokens come from GetAccessTokenAsync, which logs the app in when no app token is held.
 * The subclass at the end prefers a user token and falls back to that path.
 */
using Autofac;
using IdentityModel.Client;
using static Quasarel.AppDonneur.Core.Configuration.Config;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Quasarel.AppDonneur.Core.Exceptions;
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Quasarel.AppDonneur.Core.Services.Core
{
  public abstract class WebClientServiceBase : IDisposable
  {
    /// <summary>
    /// Wrapped in Lazy so the client is built on first use of HttpClient, and so Dispose can tell
    /// whether a client exists to release.
    /// </summary>
    private Lazy<HttpClient> _httpClient;

    protected WebClientServiceBase(IAuthentificationService authentificationService)
    {
      // CreateHttpClient is virtual and runs only on first access, so an override does not run
      // inside the base constructor.
      _httpClient = new Lazy<HttpClient>(CreateHttpClient);
      AuthentificationService = authentificationService;
    }
    protected IAuthentificationService AuthentificationService { get; private set; }

    private bool disposedValue = false;

    /// <summary>
    /// With this default, any call that gets no response within 30 seconds fails with an exception
    /// instead of waiting.
    /// </summary>
    protected virtual HttpClient CreateHttpClient()
    {
      return new HttpClient
      {
        Timeout = TimeSpan.FromSeconds(30)
      };
    }

    protected HttpClient HttpClient => _httpClient.Value;

    /// <summary>
    /// Logs in as the app only when the cached token is null or empty; otherwise the cached token
    /// is returned with no network call.
    /// </summary>
    protected virtual async Task<string> GetAccessTokenAsync()
    {
      if (string.IsNullOrEmpty(AuthentificationService.CurrentAppAccessToken))
      {
        await AuthentificationService.LoginAsAppAsync();
      }
      return AuthentificationService.CurrentAppAccessToken;
    }

    /// <summary>
    /// Any exception from callAction becomes default(TResponse), null for reference types or 0 for
    /// an int. This includes the ApiHttpStatusCodeException thrown for a non-success status, so
    /// callers cannot tell a failure from an empty result.
    /// </summary>
    protected async Task<TResponse> TryAction<TResponse>(Func<Task<TResponse>> callAction)
    {
      try
      {
        return await callAction();
      }
      catch (Exception)
      {
        return default(TResponse);
      }

    }

    protected Task<TResponse> Get<TResponse>(string url, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Get, url);
      return CallCore<TResponse>(message, IsSecure);
    }

    protected Task<string> GetRawString(string url, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Get, url);
      return CallCore<string>(message, IsSecure);
    }

    protected Task<TResponse> Post<TResponse, TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Post, url);
      message.Content = data.AsJsonContent();
      return CallCore<TResponse>(message, IsSecure);
    }

    protected Task<string> PostRawString<TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Post, url);
      message.Content = data.AsJsonContent();
      return CallCore<string>(message, IsSecure);
    }

    protected Task<TResponse> Put<TResponse, TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Put, url);
      message.Content = data.AsJsonContent();
      return CallCore<TResponse>(message, IsSecure);
    }

    /// <summary>
    /// The body is read as a string, but the Task&lt;string&gt; is returned as a plain Task, so
    /// callers only await completion.
    /// </summary>
    protected Task Put<TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Put, url);
      message.Content = data.AsJsonContent();
      return CallCore<string>(message, IsSecure);
    }

    protected Task<string> PutRawString<TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Put, url);
      message.Content = data.AsJsonContent();
      return CallCore<string>(message, IsSecure);
    }

    protected Task<string> Put(string url, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Put, url);
      return CallCore<string>(message, IsSecure);
    }
    /// <summary>
    /// The body is deserialized as TResponse, but the returned plain Task hides that value from
    /// callers.
    /// </summary>
    protected Task Patch<TResponse, TData>(string url, TData data, bool IsSecure = false)
    {
      var method = new HttpMethod("PATCH");
      var message = CreateHttpRequestMessage(method, url);
      message.Content = data.AsJsonContent();
      return CallCore<TResponse>(message, IsSecure);
    }

    protected Task<TResponse> Delete<TResponse, TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Delete, url);
      message.Content = data.AsJsonContent();
      return CallCore<TResponse>(message, IsSecure);
    }

    protected Task<string> DeleteRawString<TData>(string url, TData data, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Delete, url);
      message.Content = data.AsJsonContent();
      return CallCore<string>(message, IsSecure);
    }

    protected Task<TResponse> Delete<TResponse>(string url, bool IsSecure = false)
    {
      var message = CreateHttpRequestMessage(HttpMethod.Delete, url);
      return CallCore<TResponse>(message, IsSecure);
    }

    /// <summary>
    /// The bearer token is put on the message, not on the shared client, so no token is left
    /// behind on the client between calls.
    /// </summary>
    protected virtual async Task<TResponse> CallCore<TResponse>(HttpRequestMessage message, bool isSecure)
    {
      // Runs before sending because the token goes into this message's Authorization header.
      await SetHttpSecurity(message, isSecure);
      var client = HttpClient;
      // The using block disposes the response and its content once the result has been read into
      // responseContent.
      using (var response = await SendRequestAsync(client, message))
      {
        await CheckIfResponsIsValid(response);
        // Runs only after the status check, so error bodies never reach deserialization.
        var responseContent = await response.Content.ReadAsAsync<TResponse>(response.RequestMessage.RequestUri.ToString());
        return responseContent;
      }
    }

    /// <summary>
    /// Unlike the message overload, this one writes the token to the shared client's default
    /// headers. It then stays on every later request through that client until a call with false
    /// clears it.
    /// </summary>
    protected virtual async Task SetHttpSecurity(bool IsSecure)
    {
      if (IsSecure)
      {
        HttpClient.SetBearerToken(await GetAccessTokenAsync());
      }
      else
      {
        HttpClient.SetBearerToken(null);
      }
    }

    /// <summary>
    /// When isSecure is false, nothing is added to the message, and the shared client's headers are
    /// left untouched.
    /// </summary>
    protected virtual async Task SetHttpSecurity(HttpRequestMessage message, bool isSecure)
    {
      if (isSecure)
      {
        message.SetBearerToken(await GetAccessTokenAsync());
      }
    }

    protected HttpRequestMessage CreateHttpRequestMessage(HttpMethod method, string url)
    {
      HttpRequestMessage httpRequest = new HttpRequestMessage(method, url);
      // The user agent is added first, then SetRequestHeaders lets subclasses add headers. Both
      // return the message, so an override may return a different instance.
      httpRequest = SetUserAgent(httpRequest);
      httpRequest = SetRequestHeaders(httpRequest);
      return httpRequest;
    }

    protected virtual HttpRequestMessage SetUserAgent(HttpRequestMessage httpRequest)
    {
      // For example, version 1.2.3 on Android gives "Quasarel.AppDonneur/1.2.3 (Android)".
      httpRequest.Headers.Add("User-Agent", "Quasarel.AppDonneur/" + App.Container.Resolve<IAppInfoService>().GetAppVersion() + " (" + Device.RuntimePlatform + ")");
      return httpRequest;
    }

    protected virtual HttpRequestMessage SetRequestHeaders(HttpRequestMessage httpRequest)
    {
      return httpRequest;
    }

    /// <summary>
    /// CallCore is the only caller shown, so overriding this changes how every verb helper sends.
    /// </summary>
    protected virtual async Task<HttpResponseMessage> SendRequestAsync(HttpClient client, HttpRequestMessage httpRequest)
    {
      return await client.SendAsync(httpRequest);
    }

    protected async Task CheckIfResponsIsValid(HttpResponseMessage response)
    {
      if (!response.IsSuccessStatusCode)
      {
        // The exception factory gets the current app token along with the request and response.
        throw await ApiHttpStatusCodeException.Create(response.RequestMessage, response, AuthentificationService.CurrentAppAccessToken);
      }
    }
    /// <summary>
    /// disposedValue makes repeated calls no-ops. The client is disposed only if the Lazy was
    /// evaluated, so disposing never creates a client just to release it.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      if (!disposedValue)
      {
        if (disposing)
        {
          if (_httpClient.IsValueCreated)
          {
            _httpClient.Value.Dispose();
          }
        }

        disposedValue = true;
      }
    }

    public void Dispose()
    {
      Dispose(true);
      GC.SuppressFinalize(this);
    }
  }

  public abstract class WebDonneurClientServiceBase : WebClientServiceBase
  {
    private readonly IUserAuthentificationService _userAuthentificationService;

    public WebDonneurClientServiceBase(IUserAuthentificationService userAuthentificationService, IAuthentificationService authentificationService) : base(authentificationService)
    {
      _userAuthentificationService = userAuthentificationService;
    }

    /// <summary>
    /// ?? treats only null as missing, so an empty user token is returned as is. For example, with
    /// IsClassicUserAuth true and CurrentUserAccessToken null, the app token is returned, logging
    /// in first if none is cached.
    /// </summary>
    protected override async Task<string> GetAccessTokenAsync()
    {
      // Comme on à un service d'authentification en fonction de la configuration du user on utilise on ou l'autre.
      if (AppConfig.IsClassicUserAuth)
      {
        return AuthentificationService.CurrentUserAccessToken ?? await base.GetAccessTokenAsync();
      }
      else
      {
        return _userAuthentificationService.CurrentUserAccessToken ?? await base.GetAccessTokenAsync();
      }
    }
  }

}
