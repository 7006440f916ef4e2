namespace Jalnora.SELDAZO.SDPanelBuilderGen {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        private static object resourceMan = null;
        private static object resourceCulture = null;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("Jalnora.SELDAZO.SDPanelBuilderGen.Resources", TypeFromHandle(typeof(Resources).TypeHandle).Assembly);
                }
                return ((global::System.Resources.ResourceManager)(resourceMan));
            }
        }
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return ((global::System.Globalization.CultureInfo)(resourceCulture));
            }
            set {
                resourceCulture = value;
            }
        }
        internal static global::System.Drawing.Bitmap AttributesPreview {
            get {
                object obj = GetResourceObject(GetResourceManager(), "AttributesPreview", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Drawing.Bitmap FreeStyleGridPreview {
            get {
                object obj = GetResourceObject(GetResourceManager(), "FreeStyleGridPreview", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string LayoutExtraction_SelectActions {
            get {
                return ((string)(GetResourceString(GetResourceManager(), "LayoutExtraction_SelectActions", resourceCulture)));
            }
        }
        
        internal static string LayoutExtraction_SelectActionss {
            get {
                return ((string)(GetResourceString(GetResourceManager(), "LayoutExtraction_SelectActionss", resourceCulture)));
            }
        }
        
        internal static string LayoutExtraction_SelectAttributes {
            get {
                return ((string)(GetResourceString(GetResourceManager(), "LayoutExtraction_SelectAttributes", resourceCulture)));
            }
        }
        
        internal static string LayoutExtraction_SelectTextblocks {
            get {
                return ((string)(GetResourceString(GetResourceManager(), "LayoutExtraction_SelectTextblocks", resourceCulture)));
            }
        }
        
        internal static string LayoutExtraction_SelectUCRoot {
            get {
                return ((string)(GetResourceString(GetResourceManager(), "LayoutExtraction_SelectUCRoot", resourceCulture)));
            }
        }
        
        internal static string LayoutExtraction_SelectVariables {
            get {
                return ((string)(GetResourceString(GetResourceManager(), "LayoutExtraction_SelectVariables", resourceCulture)));
            }
        }
        
        internal static global::System.Drawing.Bitmap SDPanelDesignerLogo {
            get {
                object obj = GetResourceObject(GetResourceManager(), "SDPanelDesignerLogo", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static global::System.Type TypeFromHandle(global::System.RuntimeTypeHandle handle) {
            return global::System.Type.GetTypeFromHandle(handle);
        }

        internal static object GetResourceManager() {
            return ResourceManager;
        }
        
        internal static object GetResourceObject(object manager, object name, object culture) {
            return ((global::System.Resources.ResourceManager)(manager)).GetObject(((string)(name)), ((global::System.Globalization.CultureInfo)(culture)));
        }
        
        internal static object GetResourceString(object manager, object name, object culture) {
            return ((global::System.Resources.ResourceManager)(manager)).GetString(((string)(name)), ((global::System.Globalization.CultureInfo)(culture)));
        }
    }
}
