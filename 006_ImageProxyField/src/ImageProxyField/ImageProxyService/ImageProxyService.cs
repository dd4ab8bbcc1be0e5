/*
 * Serves list item images through an HTTP handler. The query names a list, an item and a field by
 * GUID, plus a resize flag, and the handler fetches the address stored in that item's field and
 * streams it back. The image is scaled to the field's MaxWidth and MaxHeight only when both the
 * flag and ResizeOnServer are true. CreateProxyUrlForImage builds the URLs that ProcessRequest
 * parses. On failure the handler sends a rendered error PNG, or status 500 if image bytes were
 * already sent, which startedWritingToOutputStream records.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.Net;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Globalization;

namespace ZALNEVIO.Labs.ProjektRepository.ImageProxyField.ImageProxyService
{
    internal class ImageProxyServiceHandler : IHttpHandler
    {
        public const string RESOURCES_FILE = "ZALNEVIO.Labs.ProjektRepository.ImageProxyField";
        private static readonly Uri DEFAULT_IMAGE = new Uri(SPContext.Current.Site.Url + "/_layouts/images/CRIT_32.GIF");
        private const int BUFFER_SIZE = 2048;
        /// <summary>
        /// State for one request; because IsReusable returns false, each request gets its own
        /// handler instance.
        /// </summary>
        private bool startedWritingToOutputStream = false;

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public void ProcessRequest(HttpContext context)
        {
            this.startedWritingToOutputStream = false;

            try
            {
                var web = SPContext.Current.Web;
                // The GUIDs arrive in the braced form written by CreateProxyUrlForImage, which the
                // Guid constructor accepts; a missing or malformed parameter throws and ends in
                // the error path.
                Guid listGuid = new Guid(context.Request.Params["list"]);
                Guid itemGuid = new Guid(context.Request.Params["item"]);
                Guid fieldGuid = new Guid(context.Request.Params["field"]);

                SPList list = web.Lists[listGuid];
                var field = list.Fields[fieldGuid] as ImageProxyField;
                SPListItem item = list.Items[itemGuid];

                // The field value must be an absolute URI; an empty or relative value throws here.
                Uri imageUri = new Uri(item[fieldGuid].ToString());
                // Reads back the "True" or "False" written by CreateProxyUrlForImage.
                bool resize = bool.Parse(context.Request.Params["resize"]);
                int maxWidth = field.MaxWidth;
                int maxHeight = field.MaxHeight;

                if (resize && field.ResizeOnServer)
                {
                    this.WriteScaledImageFromUriToOutputStream(context, imageUri, maxWidth, maxHeight);
                }
                else
                {
                    this.WriteImageFomUriToOutputStream(context, imageUri);
                }
            }
            catch (Exception)
            {
                bool errorOccured = true;

                // Once bytes are on the response, an error image can no longer replace them, so
                // only the 500 status is left.
                if (!this.startedWritingToOutputStream)
                {
                    // We have an error, try and show the error icon, but just in case if even that fails, prevent
                    // an exception from being thrown and send a 500.
                    try
                    {
                        this.WriteErrorImageToOutputStream(context);
                        errorOccured = false;
                    }
                    catch (Exception)
                    {
                        errorOccured = true;
                    }
                }
                if (errorOccured)
                {
                    // At this point, the only way we can tell the user that something went wrong is to send this
                    // HTTP Code.
                    context.Response.Status = "Internal Server Error";
                    context.Response.StatusCode = 500;
                }
            }

            context.Response.OutputStream.Flush();
            this.startedWritingToOutputStream = false;
        }

        private void WriteErrorImageToOutputStream(HttpContext context)
        {
            string errorText = SPUtility.GetLocalizedString("$Resources:ERR_IMAGE_TEXT", RESOURCES_FILE,
                SPContext.Current.RegionalSettings.LocaleId);
            // A {0} in the localized text becomes a line break, which MeasureString and DrawString
            // lay out as a second line.
            errorText = string.Format(errorText, "\n");

            using (Font errorFont = new Font(SystemFonts.DefaultFont, FontStyle.Italic))
            {
                SizeF textSize;
                // Graphics needs an image to work on, so this 1x1 bitmap is only used to measure
                // the text.
                using (Bitmap temp = new Bitmap(1, 1))
                {
                    using (Graphics measure = Graphics.FromImage(temp))
                        textSize = measure.MeasureString(errorText, errorFont);
                }

                // The float size is truncated and one pixel is added, so text measuring 120.6 by
                // 14.2 gets a 121 by 15 bitmap.
                using (Bitmap bitmap = new Bitmap((int)textSize.Width + 1, (int)textSize.Height + 1))
                {
                    using (Graphics g = Graphics.FromImage(bitmap))
                    {
                        g.SmoothingMode = SmoothingMode.None;
                        g.TextRenderingHint = TextRenderingHint.AntiAlias;
                        g.DrawString(errorText, errorFont, Brushes.Red, 0, 0);
                    }

                    context.Response.ContentType = "image/png";
                    this.startedWritingToOutputStream = true;
                    bitmap.Save(context.Response.OutputStream, ImageFormat.Png);
                }
            }
        }

        private void WriteImageFomUriToOutputStream(HttpContext context, Uri imageUri)
        {
            using (WebClient webClient = CreateWebClient(imageUri))
            {
                using (var stream = webClient.OpenRead(imageUri))
                {
                    // A Content-Type that does not start with "image", in any letter case, is
                    // refused; a missing header throws as well, and both end in the error path.
                    if (!webClient.ResponseHeaders["Content-Type"].StartsWith("image", true, CultureInfo.InvariantCulture))
                        throw new WebException("Given resource is not an image.", WebExceptionStatus.RequestCanceled);
                    context.Response.ContentType = webClient.ResponseHeaders["Content-Type"];

                    byte[] buffer = new byte[BUFFER_SIZE];
                    int bytesReadFromWeb = BUFFER_SIZE;
                    // Starting at BUFFER_SIZE enters the loop; it ends when Read returns 0, and
                    // that last Write copies nothing.
                    while (bytesReadFromWeb != 0)
                    {
                        bytesReadFromWeb = stream.Read(buffer, 0, BUFFER_SIZE);
                        // Set before writing, so a write that fails midway already counts as
                        // started.
                        this.startedWritingToOutputStream = true;
                        context.Response.OutputStream.Write(buffer, 0, bytesReadFromWeb);
                    }
                }
            }
        }

        private void WriteScaledImageFromUriToOutputStream(HttpContext context, Uri imageUri, int maxWidth, int maxHeight)
        {
            using (WebClient webClient = CreateWebClient(imageUri))
            {
                using (var stream = webClient.OpenRead(imageUri))
                {
                    // Data that is not an image throws in the Bitmap constructor and takes the
                    // error path.
                    using (Bitmap image = new Bitmap(stream))
                    {
                        double scale = 1;
                        // Only shrinks: the smaller ratio keeps the aspect and fits both limits.
                        // For example, 800x600 with limits of 200 and 200 gives min(0.25, 0.333) =
                        // 0.25, which becomes 200x150 after the truncation below.
                        if (image.Width > maxWidth || image.Height > maxHeight)
                        {
                            scale = Math.Min((1.0 * maxWidth) / image.Width, (1.0 * maxHeight) / image.Height);
                        }

                        int newWidth = (int)(image.Width * scale);
                        int newHeight = (int)(image.Height * scale);

                        using (Bitmap resized = new Bitmap(image, newWidth, newHeight))
                        {
                            // Re-encoded as JPEG even when the scale stays 1.
                            context.Response.ContentType = "image/jpg";
                            this.startedWritingToOutputStream = true;
                            resized.Save(context.Response.OutputStream, ImageFormat.Jpeg);
                        }
                    }
                }
            }
        }

        private static WebClient CreateWebClient(Uri imageUri)
        {
            WebClient webClient = new CookieAwareWebClient();
            // credentials go only to the site's own scheme, host and port
            if (Uri.Compare(new Uri(SPContext.Current.Site.Url), imageUri, UriComponents.SchemeAndServer, UriFormat.Unescaped, StringComparison.OrdinalIgnoreCase) == 0)
            {
                webClient.Credentials = CredentialCache.DefaultCredentials;
            }
            return webClient;
        }

        /// <summary>
        /// Builds the address that ProcessRequest expects: {1:B} writes each GUID in braces, and
        /// allowResize is written as True or False for bool.Parse to read back.
        /// </summary>
        internal static string CreateProxyUrlForImage(SPField field, SPListItem item, bool allowResize)
        {
            return String.Format(CultureInfo.InvariantCulture,
                "{0}/_layouts/ZALNEVIO.Labs.ProjektRepository.ImageProxyField.ImageProxyService.ashx?list={1:B}&item={2:B}&field={3:B}&resize={4}",
                SPContext.Current.Web.Url, field.ParentList.ID, item.UniqueId, field.Id, allowResize);
        }
    }
}
