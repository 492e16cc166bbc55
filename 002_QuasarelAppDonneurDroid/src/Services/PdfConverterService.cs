/*
 * Turns an HTML string into a one-page PDF in the app's external files directory and returns the
 * file's path. ConvertAsync prepares the directory, removes any older file of the same name, lays
 * out a reused off-screen WebView at a fixed size and loads the HTML into it. The callback then
 * draws the finished page onto a PDF page and writes it out. The conversion's await is bound to
 * the callback's FileLoaded event, which is raised on success and on failure alike.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Graphics.Pdf;
using Android.Webkit;
using Quasarel.AppDonneur.Core.Extensions;
using Quasarel.AppDonneur.Core.Services.Contracts;
using Java.IO;
using IOStream = System.IO.Stream;
using AMemoryStream = System.IO.MemoryStream;
using SMemoryStream = System.IO.MemoryStream;

namespace Quasarel.AppDonneur.Droid.Services
{
    public class PdfConverterService : IPdfConverterService
    {
        /// <summary>
        /// Created on the first call and reused afterwards, so all conversions share one WebView.
        /// </summary>
        private Android.Webkit.WebView _webPage;

        public async Task<string> ConvertAsync(string html, string fileName)
        {
            File externDir = new File(Application.Context.GetExternalFilesDir(null).AbsolutePath);
            File file = new File($"{externDir}/{fileName}.pdf");

            if (!externDir.Exists())
            {
                externDir.Mkdirs();
            }

            if (file.Exists())
            {
                file.Delete();
            }

            if (_webPage == null)
            {
                _webPage = new Android.Webkit.WebView(Application.Context);
            }

            // A new callback per call carries the target path; it replaces any client set by an
            // earlier conversion.
            PdfWebViewCallBack webCallBack = new PdfWebViewCallBack(file.ToString());

            int width = 2102;
            int height = 2973;
            _webPage.Layout(0, 0, width, height);
            _webPage.SetWebViewClient(webCallBack);
            await webCallBack.EventAsync<System.EventArgs>(() =>
                {
                    _webPage.LoadDataWithBaseURL("", html, "text/html", "UTF-8", null);
                },
                nameof(webCallBack.FileLoaded));

            return file.ToString();
        }
    }

    internal class PdfWebViewCallBack : WebViewClient
    {
        private string _fileNameWithPath;

        public event System.EventHandler<System.EventArgs> FileLoaded;

        public bool IsFileLoaded { get; private set; }

        public PdfWebViewCallBack(string path)
        {
            _fileNameWithPath = path;
        }

        /// <summary>
        /// Runs as async void, so Android does not wait for it; completion is reported only through
        /// FileLoaded.
        /// </summary>
        public override async void OnPageFinished(Android.Webkit.WebView myWebview, string url)
        {
            PdfDocument document = new PdfDocument();
            PdfDocument.Page page = document.StartPage(new PdfDocument.PageInfo.Builder(2120, 3000, 1).Create());

            await Task.Delay(200);
            myWebview.Draw(page.Canvas);

            // Finish the page
            document.FinishPage(page);

            // The document is first written to memory, then copied to the file in one write of its
            // full length.
            IOStream filestream = new AMemoryStream();
            // Opened in overwrite mode (append false), so the whole PDF replaces any existing
            // content.
            FileOutputStream fos = new FileOutputStream(_fileNameWithPath, false);
            try
            {
                // Write the document content
                await document.WriteToAsync(filestream);
                await fos.WriteAsync(((SMemoryStream)filestream).ToArray(), 0, (int)filestream.Length);

                fos.Close();

                // A failure is handled below, where FileLoaded is still raised so the awaiting
                // caller completes.
                IsFileLoaded = true;
                FileLoaded?.Invoke(this, System.EventArgs.Empty);
            }
            catch
            {
                // IsFileLoaded stays false; any partial file is removed so no incomplete content remains.
                new File(_fileNameWithPath).Delete();
                FileLoaded?.Invoke(this, System.EventArgs.Empty);
            }
        }
    }
}
