// Stands in for the Android services that MainActivity.RegisterSpecific gives the app (calendar, browser tab,
// app info, local notifications, push, e-mail, HTML-to-PDF, media picker, image resizer), done on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using Autofac;
using Quasarel.AppDonneur.Core;
using Quasarel.AppDonneur.Core.Configuration;
using Quasarel.AppDonneur.Core.Models;
using Quasarel.AppDonneur.Core.Services.Contracts;
using SkiaSharp;

namespace Quasarel.TextDevice
{
    public static class DeviceServices
    {
        /// <summary>The folder of the app's files (PDF exports); QUASAREL_DATA when set.</summary>
        public static string FilesDir => Environment.GetEnvironmentVariable("QUASAREL_DATA") ?? Path.Combine(Path.GetTempPath(), "quasarel");

        /// <summary>Where a quasarel:// address the browser lands on goes back to the app.</summary>
        public static Action<Uri> ReturnToApp = OpenInApp;

        /// <summary>
        /// A quasarel:// address opened on the device, handed on as the SplashScreen does: a sign-in or sign-out return goes to
        /// App.AuthDeeplinkUrl and the app comes back in front (its main page and the pages it shows appear again); any other
        /// address is a deep link.
        /// </summary>
        public static void OpenInApp(Uri uri)
        {
            var text = uri.ToString();
            if (text.StartsWith(Config.AppConfig.ClassicUserAuthLoginReturnUrl) || text.StartsWith(Config.AppConfig.ClassicUserAuthLogoutReturnUrl))
            {
                App.AuthDeeplinkUrl = text;
                Xamarin.Forms.Application.Current.MainPage?.SendDisappearing();
                Xamarin.Forms.Application.Current.MainPage?.SendAppearing();
            }
            else
            {
                _ = App.RequestDeeplink(uri);
            }
        }

        /// <summary>What the user types in the fields of a form page the browser shows, as name=value&amp;... (the sign-in page:
        /// username=...&amp;password=...); QUASAREL_BROWSER_FORM when set. Null: the user leaves the page as it is.</summary>
        public static string BrowserForm = Environment.GetEnvironmentVariable("QUASAREL_BROWSER_FORM");

        /// <summary>The image file of QUASAREL_PHOTO: the picture the user chooses in the gallery and the scene the camera
        /// shows (unset: the user cancels the gallery, the camera shows nothing).</summary>
        public static string Photo => Environment.GetEnvironmentVariable("QUASAREL_PHOTO");

        /// <summary>Same registrations and lifetimes as MainActivity.RegisterSpecific.</summary>
        public static void RegisterSpecific(ContainerBuilder builder)
        {
            builder.RegisterInstance<ICalendarConnectorService>(new CalendarConnectorService());
            builder.RegisterInstance<IBrowserService>(new BrowserService());
            builder.RegisterType<AppInfoService>().InstancePerLifetimeScope().As<IAppInfoService>();
            builder.RegisterInstance<ILocalNotificationService>(new LocalNotificationService());
            builder.RegisterType<FirebaseNotificationService>().InstancePerLifetimeScope().As<IFirebaseNotificationService>();
            builder.RegisterInstance<IEmailService>(new EmailService());
            builder.RegisterType<PdfConverterService>().InstancePerLifetimeScope().As<IPdfConverterService>();
            builder.RegisterType<MediaPickerService>().InstancePerLifetimeScope().As<IMediaPickerService>();
            builder.RegisterType<ImageResizerService>().InstancePerLifetimeScope().As<IImageResizerService>();
        }
    }

    /// <summary>The device's calendar: keeps the events the app adds.</summary>
    public class CalendarConnectorService : ICalendarConnectorService
    {
        public static readonly List<string> Events = new List<string>();

        public void AddAppointment(DateTime startTime, DateTime endTime, string subject, string location, string details, bool isAllDay, AppointmentReminder reminder, AppointmentStatus status)
        {
            var entry = $"{subject} | {startTime:g} - {endTime:g} | {location} | {details}";
            lock (Events) Events.Add(entry);
            Platform.Hand("agenda: " + entry);
        }

        public Task<bool> RequestCalendarPermissionAsync() => Task.FromResult(true);
        public Task<bool> RequestCalendarPermissionIfNecessaryAsync() => Task.FromResult(true);
        public Task<bool> IsCalendarPermitted() => Task.FromResult(true);
    }

    /// <summary>The browser tab: follows the redirects of the page it opens; a quasarel:// address goes back to the app.</summary>
    public class BrowserService : IBrowserService
    {
        static readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false });

        public void Open(string url)
        {
            Platform.Hand("navigateur: " + url);
            Task.Run(async () =>
            {
                var uri = new Uri(url);
                HttpContent form = null;
                for (int i = 0; i < 10 && uri.Scheme.StartsWith("http"); i++)
                {
                    using (var response = form == null ? await http.GetAsync(uri) : await http.PostAsync(uri, form))
                    {
                        if (response.Headers.Location != null) { uri = new Uri(uri, response.Headers.Location); form = null; continue; }
                        // A page with a form: the user fills its fields once and sends it (its hidden fields go along).
                        string page = await response.Content.ReadAsStringAsync();
                        Match tag = Regex.Match(page, "<form[^>]*>");
                        if (!tag.Success || form != null || DeviceServices.BrowserForm == null) { Platform.Hand("navigateur: " + Regex.Replace(page, "<[^>]+>|\\s+", " ").Trim()); return; }
                        var fields = Regex.Matches(page, "<input[^>]*type=\"hidden\"[^>]*>").Cast<Match>()
                            .Select(m => new KeyValuePair<string, string>(Attribute(m.Value, "name"), Attribute(m.Value, "value")))
                            .Concat(DeviceServices.BrowserForm.Split('&').Select(f => f.Split(new[] { '=' }, 2))
                                .Select(f => new KeyValuePair<string, string>(Uri.UnescapeDataString(f[0]), Uri.UnescapeDataString(f[1]))));
                        form = new FormUrlEncodedContent(fields);
                        if (Attribute(tag.Value, "action") is string action) uri = new Uri(uri, action);
                    }
                }
                if (uri.Scheme == "quasarel") UiThread.Context.Post(_ => DeviceServices.ReturnToApp(uri), null);
            });
        }

        public void Close() { }

        static string Attribute(string tag, string name)
        {
            Match m = Regex.Match(tag, " " + name + "=\"([^\"]*)\"");
            return m.Success ? System.Net.WebUtility.HtmlDecode(m.Groups[1].Value) : null;
        }
    }

    public class AppInfoService : IAppInfoService
    {
        public string GetAppVersion() => Environment.GetEnvironmentVariable("QUASAREL_APP_VERSION") ?? "5.0.0";
        public string GetPackageId() => "com.quasarel.appdonneur";
    }

    /// <summary>Notifications: a due one is shown at once, a future one when its date comes; cancelled by id.</summary>
    public class LocalNotificationService : ILocalNotificationService
    {
        public static readonly List<LocalNotification> Shown = new List<LocalNotification>();
        readonly Dictionary<int, Timer> scheduled = new Dictionary<int, Timer>();

        public void Show(LocalNotification notification)
        {
            var due = notification.ShowDate - DateTime.Now;
            if (due <= TimeSpan.Zero) { ShowNow(notification); return; }
            lock (scheduled)
            {
                Cancel(notification.Id);
                scheduled[notification.Id] = new Timer(_ => { lock (scheduled) scheduled.Remove(notification.Id); ShowNow(notification); },
                    null, (long)Math.Min(due.TotalMilliseconds, int.MaxValue - 1), Timeout.Infinite);
            }
        }

        public void Show(LocalNotification[] notifications)
        {
            foreach (var n in notifications) Show(n);
        }

        public void Cancel(int id)
        {
            lock (scheduled)
                if (scheduled.TryGetValue(id, out var timer)) { timer.Dispose(); scheduled.Remove(id); }
        }

        public void Cancel(params int[] ids)
        {
            foreach (var id in ids) Cancel(id);
        }

        /// <summary>Ids of the notifications still to come.</summary>
        public IReadOnlyList<int> Pending { get { lock (scheduled) return scheduled.Keys.ToList(); } }

        static void ShowNow(LocalNotification n)
        {
            lock (Shown) Shown.Add(n);
            Platform.Hand($"notification: {n.Title} — {n.Content}" + (string.IsNullOrEmpty(n.DeepLink) ? "" : " → " + n.DeepLink));
        }
    }

    public class FirebaseNotificationService : IFirebaseNotificationService
    {
        public static string LastNotificationContent;
        static readonly string token = Guid.NewGuid().ToString("N");

        public void Init() { }
        public void OnRegistrationTokenRefresh() { }
        public Task<string> GetRegistrationToken() => Task.FromResult(token);
        public string GetLastNotificationContent() => LastNotificationContent;

        /// <summary>A push message arrives (as FirebaseCloudMessagingService.OnMessageReceived): kept as the last one, shown at once.</summary>
        public static void Receive(string title, string body, string deeplink)
        {
            LastNotificationContent = $"\nLast notification recieved : \nTitle : {title}\nBody : {body}\n'deeplink' : '{deeplink}'";
            Quasarel.AppDonneur.Core.App.Container.Resolve<ILocalNotificationService>().Show(new LocalNotification { Title = title, Content = body, DeepLink = deeplink });
        }
    }

    /// <summary>The mail app: receives the composed mail.</summary>
    public class EmailService : IEmailService
    {
        public void CreateEmail(string[] emailAddresses, string[] ccs, string subject, string body, string htmlBody)
            => Platform.Hand($"mail: à {string.Join(",", emailAddresses ?? new string[0])} cc {string.Join(",", ccs ?? new string[0])} | {subject} | {body ?? htmlBody}");
    }

    /// <summary>Turns the HTML into a one-page PDF of its text (no renderer here) under the app's files folder.</summary>
    public class PdfConverterService : IPdfConverterService
    {
        public Task<string> ConvertAsync(string html, string fileName)
        {
            Directory.CreateDirectory(DeviceServices.FilesDir);
            var file = Path.Combine(DeviceServices.FilesDir, fileName + ".pdf");
            var text = System.Net.WebUtility.HtmlDecode(Regex.Replace(Regex.Replace(html ?? "", "<(style|script)[^>]*>.*?</\\1>", "", RegexOptions.Singleline), "<[^>]+>", "\n"));
            var lines = text.Split('\n').Select(l => l.Trim()).Where(l => l.Length > 0).Take(60)
                .Select(l => "(" + l.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ") Tj T*");
            var content = "BT /F1 11 Tf 14 TL 40 800 Td " + string.Join(" ", lines) + " ET";
            var objects = new[]
            {
                "<< /Type /Catalog /Pages 2 0 R >>",
                "<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
                "<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
                $"<< /Length {Encoding.Latin1.GetByteCount(content)} >>\nstream\n{content}\nendstream",
                "<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>",
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var offsets = new List<int>();
            for (int i = 0; i < objects.Length; i++)
            {
                offsets.Add(Encoding.Latin1.GetByteCount(pdf.ToString()));
                pdf.Append($"{i + 1} 0 obj\n{objects[i]}\nendobj\n");
            }
            int xref = Encoding.Latin1.GetByteCount(pdf.ToString());
            pdf.Append($"xref\n0 {objects.Length + 1}\n0000000000 65535 f \n");
            foreach (var o in offsets) pdf.Append($"{o:D10} 00000 n \n");
            pdf.Append($"trailer\n<< /Size {objects.Length + 1} /Root 1 0 R >>\nstartxref\n{xref}\n%%EOF\n");
            File.WriteAllBytes(file, Encoding.Latin1.GetBytes(pdf.ToString()));
            return Task.FromResult(file);
        }
    }

    /// <summary>The gallery: hands the image file DeviceServices.Photo as JPEG bytes.</summary>
    public class MediaPickerService : IMediaPickerService
    {
        public Task<byte[]> PickPhotoAsync()
        {
            if (DeviceServices.Photo == null) return Task.FromResult<byte[]>(null);
            using (var codec = SKCodec.Create(DeviceServices.Photo))
            using (var bitmap = SKBitmap.Decode(codec))
            using (var image = SKImage.FromBitmap(bitmap))
            using (var data = image.Encode(SKEncodedImageFormat.Jpeg, 100))
                return Task.FromResult(data.ToArray());
        }
    }

    public class ImageResizerService : IImageResizerService
    {
        public CacheImage ResizeImage(byte[] imageData, float height, float width, bool keepAspectRatio)
        {
            using (var source = SKBitmap.Decode(imageData))
            {
                if (keepAspectRatio)
                {
                    float ratio = Math.Min(height / source.Height, width / source.Width);
                    height = source.Height * ratio;
                    width = source.Width * ratio;
                }
                using (var scaled = source.Resize(new SKImageInfo((int)width, (int)height), new SKSamplingOptions(SKFilterMode.Linear)))
                using (var image = SKImage.FromBitmap(scaled))
                using (var data = image.Encode(SKEncodedImageFormat.Png, 100))
                    return new CacheImage { ImageBytes = data.ToArray(), Height = height, Width = width };
            }
        }

        public CacheImage GetOriginalImage(byte[] imageData)
        {
            using (var source = SKBitmap.Decode(imageData))
                return new CacheImage { ImageBytes = imageData, Height = source.Height, Width = source.Width };
        }
    }
}
