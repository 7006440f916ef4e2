namespace Jalnora.SELDAZO.ObjectDesigner.UI {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Artech.K2B.ObjectDesigner.UI.Resources", typeof(Resources).Assembly);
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
        
        internal static string CollapseAllFormDesignerNodes {
            get {
                return ResourceManager.GetString("CollapseAllFormDesignerNodes", resourceCulture);
            }
        }
        
        internal static string CreateDesginerObject {
            get {
                return ResourceManager.GetString("CreateDesginerObject", resourceCulture);
            }
        }
        
        internal static string ExpandAllFormDesignerNodes {
            get {
                return ResourceManager.GetString("ExpandAllFormDesignerNodes", resourceCulture);
            }
        }
        
        internal static string ExtractLayout {
            get {
                return ResourceManager.GetString("ExtractLayout", resourceCulture);
            }
        }
        
        internal static string GetNodeHelp {
            get {
                return ResourceManager.GetString("GetNodeHelp", resourceCulture);
            }
        }
        
        internal static string LanviRaShowPreview {
            get {
                return ResourceManager.GetString("LanviRaShowPreview", resourceCulture);
            }
        }
        
        internal static string OpenGeneratedObject {
            get {
                return ResourceManager.GetString("OpenGeneratedObject", resourceCulture);
            }
        }
        
        internal static string ReleaseFormDesignerObject {
            get {
                return ResourceManager.GetString("ReleaseFormDesignerObject", resourceCulture);
            }
        }
        
        internal static string UpdatePanels {
            get {
                return ResourceManager.GetString("UpdatePanels", resourceCulture);
            }
        }
        
        internal static string UpdateRelatedPanels {
            get {
                return ResourceManager.GetString("UpdateRelatedPanels", resourceCulture);
            }
        }
    }
}
