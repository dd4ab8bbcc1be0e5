namespace ZALNEVIO.Labs.ProjektRepository.ImageProxyField.Resources {
    using System.Reflection;

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class ZALNEVIO_Labs_ProjektRepository_ImageProxyField {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ZALNEVIO_Labs_ProjektRepository_ImageProxyField() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ZALNEVIO.Labs.ProjektRepository.ImageProxyField.Resources.ZALNEVIO.Labs.ProjektRepository.ImageProxyFi" +
                            "eld", typeof(ZALNEVIO_Labs_ProjektRepository_ImageProxyField).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string DESCRIPTION {
            get {
                return ResourceManager.GetString("DESCRIPTION", resourceCulture);
            }
        }

        internal static string ERR_IMAGE_TEXT {
            get {
                return ResourceManager.GetString("ERR_IMAGE_TEXT", resourceCulture);
            }
        }

        internal static string PROP_LIST_IMAGE {
            get {
                return ResourceManager.GetString("PROP_LIST_IMAGE", resourceCulture);
            }
        }

        internal static string PROP_MAX_HEIGHT {
            get {
                return ResourceManager.GetString("PROP_MAX_HEIGHT", resourceCulture);
            }
        }

        internal static string PROP_MAX_WIDTH {
            get {
                return ResourceManager.GetString("PROP_MAX_WIDTH", resourceCulture);
            }
        }

        internal static string PROP_RESIZE_ON_SERVER {
            get {
                return ResourceManager.GetString("PROP_RESIZE_ON_SERVER", resourceCulture);
            }
        }

        internal static string TITLE {
            get {
                return ResourceManager.GetString("TITLE", resourceCulture);
            }
        }
    }
}
