/*
 * Defines a SharePoint field type whose stored value is an image address, with four settings kept
 * as custom properties: a fixed list image, whether to resize on the server, and maximum width and
 * height. List rendering goes through GetFieldValueAsHtml, which finds the item holding a value
 * and builds two image proxy handler URLs for it, while forms use ImageProxyFieldControl. The
 * handler reads MaxWidth, MaxHeight and ResizeOnServer back from this field when it serves the
 * image.
 */
using System;
using System.Globalization;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Security;

namespace ZALNEVIO.Labs.ProjektRepository.ImageProxyField
{
    public class ImageProxyField : SPField
    {
        public ImageProxyField(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
        }

        public ImageProxyField(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
        }

        /// <summary>
        /// Reads as an empty string when unset or set to null, so callers only need to test for
        /// empty; a non-empty value replaces the first proxy URL in GetFieldValueAsHtml.
        /// </summary>
        public string ListImage
        {
            get
            {
                var currentValue = this.GetCustomProperty("ListImage");
                if (currentValue == null) return "";
                return currentValue.ToString();
            }
            set
            {
                if (value == null) value = "";
                this.SetCustomProperty("ListImage", value.ToString());
            }
        }

        public bool ResizeOnServer
        {
            get
            {
                object currentValue = this.GetCustomProperty("ResizeOnServer");
                if (currentValue == null) return false;
                // bool.Parse accepts only "True" or "False" in any letter case; other stored text
                // throws FormatException.
                return bool.Parse(currentValue.ToString());
            }
            set
            {       
                this.SetCustomProperty("ResizeOnServer", value.ToString());
            }
        }

        public int MaxWidth
        {
            get
            {
                object currentValue = this.GetCustomProperty("MaxWidth");
                // An unset limit reads as 32767, so the handler only scales an image down when it
                // is wider or taller than that.
                if (currentValue == null) return 32767;
                return Int32.Parse(currentValue.ToString());
            }
            set
            {
                this.SetCustomProperty("MaxWidth", value.ToString());
            }
        }

        public int MaxHeight
        {
            get
            {
                object currentValue = this.GetCustomProperty("MaxHeight");
                if (currentValue == null) return 32767;
                return Int32.Parse(currentValue.ToString());
            }
            set
            {
                this.SetCustomProperty("MaxHeight", value.ToString());
            }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(System.Security.Permissions.SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                return new ImageProxyFieldControl();
            }
        }

        public override object GetFieldValue(string value)
        {
            // Wraps the raw stored text; ImageProxyValueType.ToString hands it back unchanged.
            return new ImageProxyValueType { Text = value };
        }

        public override string GetFieldValueAsText(object value)
        {
            return base.GetFieldValueAsText(value);
        }

        public override string GetFieldValueAsHtml(object value)
        {
            var imageUrl = "";
            var resizedImageUrl = "";
            value = value ?? "";
            // Takes the first item whose value for this field has the same text as the given
            // value. Because null becomes "" above and items without a value are skipped, a null
            // value only matches items whose value text is empty. If no item matches, both URLs
            // stay empty.
            foreach (SPListItem item in ParentList.Items)
            {
                var itemValue = item[Id];
                if (itemValue != null && itemValue.ToString().Equals(value.ToString()))
                {
                    // The first URL is built with allowResize true (resize=True in the query), and
                    // the second with false.
                    imageUrl = ImageProxyService.ImageProxyServiceHandler.CreateProxyUrlForImage(this, item, true);
                    resizedImageUrl = ImageProxyService.ImageProxyServiceHandler.CreateProxyUrlForImage(this, item, false);
                    break;
                }
            }

            if (!string.IsNullOrEmpty(ListImage))
                imageUrl = ListImage;

            // Gives height;width;first URL;second URL, so MaxHeight 100 and MaxWidth 200 start the
            // text with "100px;200px;".
            return string.Format(CultureInfo.InvariantCulture, "{0}px;{1}px;{2};{3}", MaxHeight, MaxWidth, imageUrl, resizedImageUrl);
        }

        public override string GetFieldValueForEdit(object value)
        {
            return base.GetFieldValueAsText(value);
        }

        public class ImageProxyValueType
        {
            public string Text { get; set; }

            public override string ToString()
            {
                return this.Text;
            }
        }
    }
}
