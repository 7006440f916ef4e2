// The resource class Jalnora.SELDAZO.WebPanelBuilderGen.Resources; its callers are the web form, SDT variable and defaults/visibility nodes (Resources.NoPlaceholder, NodeNotFound, ...). Its strings are in src/Resources.resx.
namespace Jalnora.SELDAZO.WebPanelBuilderGen {
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Jalnora.SELDAZO.WebPanelBuilderGen.Resources", typeof(Resources).Assembly);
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
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot locate the field &apos;{0}&apos; in the SDT &apos;{1}&apos;..
        /// </summary>
        internal static string CannotLocateSDTField_ErrMsg {
            get {
                return ResourceManager.GetString("CannotLocateSDTField_ErrMsg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Node not found: {0}.
        /// </summary>
        internal static string NodeNotFound {
            get {
                return ResourceManager.GetString("NodeNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web panel cannot be generated: its responsive layout has not been populated (no layout object, or the layout has no abstract form)..
        /// </summary>
        internal static string PatternInstanceNotPopulated {
            get {
                return ResourceManager.GetString("PatternInstanceNotPopulated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The layout&apos;s web form is not an abstract (XML) form..
        /// </summary>
        internal static string XmlPopulationNotRight {
            get {
                return ResourceManager.GetString("XmlPopulationNotRight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The layout XML is incorrect: it does not contain the GlobalGridTable table..
        /// </summary>
        internal static string XMLIncorrect {
            get {
                return ResourceManager.GetString("XMLIncorrect", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The layout template does not contain the placeholder control required to place the generated content..
        /// </summary>
        internal static string NoPlaceholder {
            get {
                return ResourceManager.GetString("NoPlaceholder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Property &apos;{0}&apos; is not managed by {1}..
        /// </summary>
        internal static string PropertyIsNotManaged {
            get {
                return ResourceManager.GetString("PropertyIsNotManaged", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The runtime columns manager container was not found in the layout; the runtime column selection was not generated..
        /// </summary>
        internal static string RuntimeColumnsManagerContainerNotFound {
            get {
                return ResourceManager.GetString("RuntimeColumnsManagerContainerNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web panel is generated in compatibility mode: its design system is not SmoothUX..
        /// </summary>
        internal static string CompatibilityModeMessage {
            get {
                return ResourceManager.GetString("CompatibilityModeMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The layout object &apos;{0}&apos; is not a layout panel..
        /// </summary>
        internal static string LayoutIsNotAnAFPanel {
            get {
                return ResourceManager.GetString("LayoutIsNotAnAFPanel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web panel has more than one wizard main node..
        /// </summary>
        internal static string MoreThanWizardMainPanelError {
            get {
                return ResourceManager.GetString("MoreThanWizardMainPanelError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web panel &apos;{0}&apos; is shown inside a slot and cannot have a parm rule..
        /// </summary>
        internal static string NotAllowPramRuleInsideSlot {
            get {
                return ResourceManager.GetString("NotAllowPramRuleInsideSlot", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to More information.
        /// </summary>
        internal static string NotAllowPramRuleLinkWiki {
            get {
                return ResourceManager.GetString("NotAllowPramRuleLinkWiki", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web panel &apos;{0}&apos;, referenced by &apos;{1}&apos;, was not made with the web panel designer..
        /// </summary>
        internal static string NotWfdReferenceError {
            get {
                return ResourceManager.GetString("NotWfdReferenceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The web panel &apos;{0}&apos; is not a wizard main panel: its {1} property does not refer to itself (referenced by &apos;{2}&apos;)..
        /// </summary>
        internal static string NotWizardMainPanelReferenceError {
            get {
                return ResourceManager.GetString("NotWizardMainPanelReferenceError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to A responsive layout cannot be used with the AF web form generator..
        /// </summary>
        internal static string ResponsiveInUsingLogicError {
            get {
                return ResourceManager.GetString("ResponsiveInUsingLogicError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Smooth UI web form generator needs a responsive layout..
        /// </summary>
        internal static string ResponsiveNotInUsingLogicError {
            get {
                return ResourceManager.GetString("ResponsiveNotInUsingLogicError", resourceCulture);
            }
        }
    }
}
