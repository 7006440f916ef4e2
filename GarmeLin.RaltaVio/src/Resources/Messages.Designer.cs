// The pattern's own resource class (GarmeLin.RaltaVio.Resources.Messages), which 011's editor
// commands read; its form is that of the other patterns' Messages classes (009, 010, 012), with the
// strings 011 reads (captions of the editor commands) in Messages.resx beside it.
namespace GarmeLin.RaltaVio.Resources {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal class Messages {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Messages() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("GarmeLin.RaltaVio.Resources.Messages", typeof(Messages).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add filter for attribute.
        /// </summary>
        internal static string CmdAddFilterForAttribute {
            get {
                return ResourceManager.GetString("CmdAddFilterForAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add filter variable.
        /// </summary>
        internal static string CmdAddFilterVariable {
            get {
                return ResourceManager.GetString("CmdAddFilterVariable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add order.
        /// </summary>
        internal static string CmdAddOrder {
            get {
                return ResourceManager.GetString("CmdAddOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add order for attribute.
        /// </summary>
        internal static string CmdAddOrderForAttribute {
            get {
                return ResourceManager.GetString("CmdAddOrderForAttribute", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Help.
        /// </summary>
        internal static string CmdGetNodeHelp {
            get {
                return ResourceManager.GetString("CmdGetNodeHelp", resourceCulture);
            }
        }
    }
}
