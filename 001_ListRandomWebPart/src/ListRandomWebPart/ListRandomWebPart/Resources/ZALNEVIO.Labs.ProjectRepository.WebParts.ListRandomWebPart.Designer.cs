namespace ListRandomWebPart.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class ZALNEVIO_Labs_ProjectRepository_WebParts_ListRandomWebPart {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ZALNEVIO_Labs_ProjectRepository_WebParts_ListRandomWebPart() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ListRandomWebPart.Resources.ZALNEVIO.Labs.ProjectRepository.WebParts.ListRandomWebPart", typeof(ZALNEVIO_Labs_ProjectRepository_WebParts_ListRandomWebPart).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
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
        
        internal static string ERROR {
            get {
                return ResourceManager.GetString("ERROR", resourceCulture);
            }
        }
        
        internal static string ERROR1 {
            get {
                return ResourceManager.GetString("ERROR1", resourceCulture);
            }
        }
        
        internal static string ERROR2 {
            get {
                return ResourceManager.GetString("ERROR2", resourceCulture);
            }
        }
        
        internal static string ERROR3 {
            get {
                return ResourceManager.GetString("ERROR3", resourceCulture);
            }
        }
        
        internal static string ERROR4 {
            get {
                return ResourceManager.GetString("ERROR4", resourceCulture);
            }
        }
        
        internal static string ITEM_COUNT {
            get {
                return ResourceManager.GetString("ITEM_COUNT", resourceCulture);
            }
        }
        
        internal static string ITEM_COUNT_TOOL_TIP {
            get {
                return ResourceManager.GetString("ITEM_COUNT_TOOL_TIP", resourceCulture);
            }
        }
        
        internal static string LIST {
            get {
                return ResourceManager.GetString("LIST", resourceCulture);
            }
        }
        
        internal static string MINUTES_COUNT {
            get {
                return ResourceManager.GetString("MINUTES_COUNT", resourceCulture);
            }
        }
        
        internal static string MINUTES_COUNT_TOOL_TIP {
            get {
                return ResourceManager.GetString("MINUTES_COUNT_TOOL_TIP", resourceCulture);
            }
        }
        
        internal static string RELOAD_FOR_NEW_ITEMS {
            get {
                return ResourceManager.GetString("RELOAD_FOR_NEW_ITEMS", resourceCulture);
            }
        }
        
        internal static string TIMER_NOT_ACTIVATED {
            get {
                return ResourceManager.GetString("TIMER_NOT_ACTIVATED", resourceCulture);
            }
        }
        
        internal static string TITLE {
            get {
                return ResourceManager.GetString("TITLE", resourceCulture);
            }
        }
    }
}
