/*
 * Describes one action in a web panel designer and turns it into web-form markup and grid event
 * code. Each property is read and written by name in the node's inherited property storage.
 * GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer, per property name, what
 * default, visibility, validity and choice list that property has. Those answers mostly depend on
 * the kind of parent node (grid columns, actions container or action group) and on whether the
 * root web form uses the native generator. GetWebForm and GetAbstractWebForm branch on the parent
 * into grid-column and outside-grid paths, and the Append methods write class assignments for grid
 * event code. The Theme class and the action type chosen for it feed every one of these paths.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
    /// <summary>
    /// The ControlDef attribute declares a design-time HTML container table under the id
    /// "ContainerTable", the same id GetTableContainerControlName passes to GetControlNameFromId.
    /// The class declares no fields of its own: every property below goes through inherited
    /// storage, either by name or through a property definition.
    /// </summary>
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContainerTable", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.HtmlControl, Jalnora.SELDAZO.ObjectDesigner.Generator.ControlVisibilityType_Enum.VisibleAtDesignTime, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IWebFormAction, Jalnora.SELDAZO.ObjectDesigner.Interop.IWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IAbstractWebFormGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.IMethodsGenerator, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeValidProperty, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetValues, Jalnora.SELDAZO.Common.IStandardGridActionColumn, Jalnora.SELDAZO.Common.IStandardGridColumn, Jalnora.SELDAZO.Common.IStandardGridActionGroupMember {
        /// <summary>
        /// Keeps no state of its own; the parent node and the designer part go straight to the base
        /// constructor.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : 
                base(parent, formDesignerPart) {
        }
        
        /// <summary>
        /// Kind of action: Button, Image or Text. GetDefaultValue makes it Text in a grid column,
        /// otherwise asks the actions container and falls back to Button. IsValid rejects Button in
        /// a grid column, matching the grid paths of GetWebForm and GenerateActionInGrid, which
        /// throw for that type.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("OnParentChange")]
        public override Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum Type {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // The key string must match the one in the setter and the "Type" cases of the
                // resolver methods below, since all of them look the property up by that exact
                // name.
                return GetPropertyValue<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum>("Type");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                // The enum is boxed to object because SetPropertyValue takes the value untyped;
                // the getter unboxes it through the generic read.
                this.SetPropertyValue("Type", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Unlike the other properties, both accessors go through the shared
        /// ElementRelativePositionProperty instance against this.Attributes rather than a name
        /// string. The storage key is therefore whatever that definition uses, and
        /// InternalValidateData asks the same definition class for its warning.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition(Definition=typeof(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty))]
        public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // The instance is cast to the typed Property wrapper so GetValue returns the enum
                // directly, without a by-name lookup.
                return ((LanviRa.Utils.Property<Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum>)(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance)).GetValue(((Jalnora.Common.Properties.IPropertyBag)(this.Attributes)));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                ((LanviRa.Utils.Property<Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum>)(Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance)).SetValue(((Jalnora.Common.Properties.IPropertyBag)(this.Attributes)), value);
            }
        }
        
        /// <summary>
        /// CSS class applied to the generated control. When nothing is stored, GetDefaultValue
        /// takes its value from GetThemeDefaultValue, and IsValid accepts any value. The property
        /// is hidden when the parent is an action group, where GetWebForm produces no markup.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValidResolver("Type")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("Type")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.Category("Appearance")]
        [System.ComponentModel.Description("Class")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                // Reads through BaseDesignerNode.GetClassType rather than GetPropertyValue. The
                // text branches further down substitute an empty class when this returns null.
                return ((Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetClassType(this, "Theme")));
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("Theme", value);
            }
        }
        
        /// <summary>
        /// Fixed width of an image action's grid column. The type is unsigned, so it never goes
        /// negative, and zero leaves the column auto-sized because the grid paths set ColWidth only
        /// when it is above zero. It is visible only for Image actions in a grid column, and its
        /// default is the designer setting ImageActionColumnWidth.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("Type")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver((string)null)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        public uint ImageColumnWidth {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<uint>("ImageColumnWidth");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ImageColumnWidth", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Defaults to Left. IsVisibleProperty shows it only when the parent is an actions
        /// container that is not directly under a grid node; Position takes over in the grid case.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue(Region_Enum.Left)]
        [System.ComponentModel.Category("Layout")]
        [System.ComponentModel.Description("Position")]
        public Region_Enum Region {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Region_Enum>("Region");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("Region", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Free string whose choices are the available action regions of the form's layout object,
        /// listed by GetValues. It is visible only for an actions container directly under a grid.
        /// GetThemeDefaultValue compares it with "Downloads Section" to pick the export button
        /// class.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.DefaultValue("Grid-Associated (Left)")]
        [System.ComponentModel.Category("Layout")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver()]
        public string Position {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<string>("Position");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("Position", value);
            }
        }
        
        /// <summary>
        /// Chosen from the fixed list in GetValues and defaulting to "Never". It is visible only in
        /// a grid column, and there any value other than "Never" hides the four ShowIn flags.
        /// GetColumnClassListForAction passes it, together with those flags, into the responsive
        /// column classes.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeValuesResolver()]
        [System.ComponentModel.Category("Layout")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string MoveToOverflowMenu {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<string>("MoveToOverflowMenu");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("MoveToOverflowMenu", value);
            }
        }
        
        /// <summary>
        /// Copied as ReturnOnClick into the grid column properties of image and text actions.
        /// IsVisibleProperty hides it inside an action group.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.Category("Prompt")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick {
            // The stored value comes back unboxed as bool.
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<bool>("ReturnOnClick");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ReturnOnClick", ((object)(value)));
            }
        }
        
        /// <summary>
        /// The four ShowIn flags form a default chain through the property bag. ExtraSmall defaults
        /// to Small, Small to Medium, Medium to Large, and Large to true. For example, when
        /// ShowInMedium is stored as false, GetDefaultValue reads false for ShowInSmall's default.
        /// All four are shown only under the native generator, and in a grid column only while
        /// MoveToOverflowMenu is "Never".
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [System.ComponentModel.Category("Responsive Design")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        public bool ShowInExtraSmall {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<bool>("ShowInExtraSmall");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ShowInExtraSmall", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Default is read from ShowInMedium, one step up the chain.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.Category("Responsive Design")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<bool>("ShowInSmall");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ShowInSmall", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Default is read from ShowInLarge, the top of the chain.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.Category("Responsive Design")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<bool>("ShowInMedium");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ShowInMedium", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Top of the chain, with a fixed default of true. The four flags feed both the responsive
        /// grid column classes and the responsive control classes in the static
        /// GenerateActionOutsideGrid.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [System.ComponentModel.DefaultValue(true)]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [System.ComponentModel.Category("Responsive Design")]
        public bool ShowInLarge {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<bool>("ShowInLarge");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ShowInLarge", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Default comes from the designer settings' ShowActionsOnlyIfAvailable. It is visible only
        /// for an action in an actions container under a grid, or in an action group inside such a
        /// container. HasConditionalVisibility returns it as its final answer.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition()]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeDefaultValueResolver("")]
        [Jalnora.SELDAZO.ObjectDesigner.Interop.BaseDesignerNodeVisibleResolver("OnParentChange")]
        [System.ComponentModel.Category("Grid")]
        public bool ShowActionOnlyIfAvailable {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
            }
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set {
                this.SetPropertyValue("ShowActionOnlyIfAvailable", ((object)(value)));
            }
        }
        
        /// <summary>
        /// Supplies the choice lists for the two string properties that have a values resolver.
        /// Each string becomes a ValuesItem whose value and display text are the same string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public System.Collections.Generic.IEnumerable<Jalnora.Common.Properties.ValuesItem> GetValues(string propertyName) {
            Jalnora.SELDAZO.Common.LayoutObject layoutObject;
            // Position lists the regions offered by the form's layout object, which is fetched
            // from LayoutObjectCache by entity key and model.
            if ((propertyName == "Position")) {
                layoutObject = null;
                // The root element is cast with "as", so the branch below relies on the designer
                // part's root being a WebFormNode.
                WebFormNode webFormNode = (this.FormDesignerPart.RootElement as WebFormNode);
                // The native generator reads the responsive layout object; any other generator
                // reads the classic LayoutObject. The two can offer different region names.
                if ((webFormNode.WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Native)) {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                return System.Linq.Enumerable.Select<string, Jalnora.Common.Properties.ValuesItem>(((System.Collections.Generic.IEnumerable<string>)(layoutObject.AvailableActionsRegions)), s => new Jalnora.Common.Properties.ValuesItem(((object)(s)), s));
            }
            else {
                if ((propertyName == "MoveToOverflowMenu")) {
                    // The overflow menu choices are a fixed list, independent of the layout.
                    return System.Linq.Enumerable.Select<string, Jalnora.Common.Properties.ValuesItem>(((System.Collections.Generic.IEnumerable<string>)(Jalnora.SELDAZO.Common.CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues)), s => new Jalnora.Common.Properties.ValuesItem(((object)(s)), s));
                }
            }
            // Any other property name gets an empty sequence rather than null, so callers can
            // enumerate the result without checking.
            return System.Linq.Enumerable.Empty<Jalnora.Common.Properties.ValuesItem>();
        }
        
        /// <summary>
        /// Returns true when it supplies a default in value. Names not handled here fall through to
        /// the base, which also sets the out value.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value) {
            switch (propertyName) {
                case "MoveToOverflowMenu":
                    // "Never" keeps the action out of the overflow menu. It is also the value that
                    // makes IsVisibleProperty show the ShowIn flags in a grid column.
                    value = "Never";
                    return true;
                case "Tooltip":
                    // A tooltip default exists only for Image actions; Button and Text actions get
                    // an empty string.
                    if ((properties.GetPropertyValue<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum>("Type") != Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Image)) {
                        value = string.Empty;
                    }
                    else {
                        // A space goes between each lowercase letter and the uppercase letter that
                        // follows it. "DeleteRecord" becomes "Delete Record", while
                        // "ExportCSVFile" becomes "Export CSVFile" because "CSVF" contains no
                        // lowercase-then-uppercase pair.
                        value = System.Text.RegularExpressions.Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    return true;
                case "Theme":
                    // Returning false when the helper finds nothing tells the caller that Theme
                    // has no default.
                    value = this.GetThemeDefaultValue();
                    return (value != null);
                case "ShowInMedium":
                    // Each responsive default reads the next-larger flag from the same property
                    // bag; see ShowInExtraSmall.
                    value = ((object)(properties.GetPropertyValue<bool>("ShowInLarge")));
                    return true;
                case "ShowActionOnlyIfAvailable":
                    // Global designer setting, so changing it changes the default of every action
                    // that has no stored value.
                    value = ((object)(this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable));
                    return true;
                case "ShowInExtraSmall":
                    value = ((object)(properties.GetPropertyValue<bool>("ShowInSmall")));
                    return true;
                case "ShowInSmall":
                    value = ((object)(properties.GetPropertyValue<bool>("ShowInMedium")));
                    return true;
                case "Type":
                    // Checked first: a grid column always defaults to Text, the only non-image
                    // type its grid paths accept.
                    if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnsNode)) {
                        value = ((object)(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Text));
                        return true;
                    }
                    // Starts from null so the fallback below fires both when the parent is neither
                    // kind of node and when the actions container supplies nothing.
                    value = null;
                    if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode)) {
                        value = ((object)(((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode)(this.Parent)).GetDefaultActionType()));
                    }
                    if ((value == null)) {
                        // Button is the final default, used outside grid columns.
                        value = ((object)(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Button));
                    }
                    return true;
                case "ImageColumnWidth":
                    // Designer setting read the same way as ShowActionOnlyIfAvailable.
                    value = ((object)(this.FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ImageActionColumnWidth));
                    return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }
        
        /// <summary>
        /// Builds the Theme default in two stages. First, an actions-container parent may supply a
        /// layout-defined class for the stored Type. Otherwise a fixed class is chosen from the
        /// effective action type. Returns null only when the effective type matches none of the
        /// three cases.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue() {
            object themeValue = null;
            if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode)) {
                Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode actionsNode = (this.Parent as Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode);
                // Switches on the stored Type, which for Theme's default is read through the
                // property getter above.
                switch (this.Type) {
                    case ActionTypeEnum.Button:
                        themeValue = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        themeValue = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        themeValue = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }
            // A class defined by the layout wins over every built-in fallback below.
            if ((themeValue != null)) {
                return themeValue;
            }
            // The fallback switches on GetEffectiveActionType, not the stored Type used above, so
            // the two stages can see different types.
            switch (this.GetEffectiveActionType()) {
                case ActionTypeEnum.Image:
                    return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "Image_Action");
                case ActionTypeEnum.Text:
                    // Text actions fall back to a ClassType with an empty name, not to null, so
                    // GetDefaultValue still reports a default.
                    return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "");
                case ActionTypeEnum.Button:
                    // Applies to a button in a grid's actions container placed in the "Downloads
                    // Section" region. It takes the class of the global export standard action,
                    // and the class name is null when no export action is configured.
                    if (((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionsNode) 
                                && ((this.Parent.Parent is BaseGridNode) 
                                && (this.Position == "Downloads Section")))) {
                        Jalnora.SELDAZO.Common.Entities.IStandardAction exportAction = Jalnora.SELDAZO.Common.Entities.GlobalSettings.GetExportStandardAction(this.Model);
                        string buttonClass;
                        if ((exportAction == null)) {
                            buttonClass = null;
                        }
                        else {
                            buttonClass = exportAction.ButtonClass;
                        }
                        return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, buttonClass);
                    }
                    // Outside that case, the native generator gets "LanviRaButton_MainAction" and
                    // any other generator gets "Button_Standard".
                    if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Native)) {
                        return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "LanviRaButton_MainAction");
                    }
                    return new Jalnora.SELDAZO.ObjectDesigner.Types.ClassType(this.Model, "Button_Standard");
            }
            return null;
        }
        
        /// <summary>
        /// Decides which properties the designer shows, mostly from the chain of parent node kinds.
        /// Names not listed fall through to the base.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag) {
            switch (propertyName) {
                case "MoveToOverflowMenu":
                    // The overflow choice makes sense only for an action that is itself a grid
                    // column.
                    return (this.Parent is GridColumnsNode);
                case "Region":
                    if (!(this.Parent is ActionsNode)) {
                        return false;
                    }
                    // Region is for actions containers outside grids; inside a grid, Position is
                    // shown instead (see the Position case below).
                    return !(this.Parent.Parent is BaseGridNode);
                case "Theme":
                case "ReturnOnClick":
                case "Type":
                    // Hidden for members of an action group, whose markup GetWebForm does not
                    // produce.
                    return !(this.Parent is ActionGroupNode);
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The responsive flags apply only to the native generator. In a grid column
                    // they also need MoveToOverflowMenu to be "Never"; everywhere else they are
                    // always shown.
                    if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Native)) {
                        return false;
                    }
                    if (!(this.Parent is GridColumnsNode)) {
                        return true;
                    }
                    return (this.MoveToOverflowMenu == "Never");
                case "ShowActionOnlyIfAvailable":
                    // Shown for a direct child of a grid's actions container, or for an action
                    // group member one level deeper, where the chain is group, then actions
                    // container, then grid.
                    if (((this.Parent is ActionsNode) 
                                && (this.Parent.Parent is BaseGridNode))) {
                        return true;
                    }
                    if (!(this.Parent is ActionGroupNode)) {
                        return false;
                    }
                    if (!(this.Parent.Parent is ActionsNode)) {
                        return false;
                    }
                    return (this.Parent.Parent.Parent is BaseGridNode);
                case "ImageColumnWidth":
                    // Reads Type from the bag being edited rather than the node, so the answer
                    // follows a Type value that is still being edited.
                    if ((propertyBag.GetPropertyValue<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum>("Type") != Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Image)) {
                        return false;
                    }
                    return (this.Parent is GridColumnsNode);
                case "Position":
                    // The counterpart of Region: shown only for an actions container directly
                    // under a grid.
                    if (!(this.Parent is ActionsNode)) {
                        return false;
                    }
                    return (this.Parent.Parent is BaseGridNode);
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }
        
        /// <summary>
        /// Only Type has a real rule; Theme accepts anything, and every other name defers to the
        /// base.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value) {
            if ((propertyName == "Type")) {
                // A Button is refused only when the parent is a grid column, since both grid
                // markup paths throw for buttons. The cast assumes value is an ActionTypeEnum.
                if (((((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum)(value)) == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Button) 
                            && (this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnsNode))) {
                    return false;
                }
                return true;
            }
            if ((propertyName == "Theme")) {
                return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }
        
        /// <summary>
        /// Adds a warning about element relative position through the property definition and never
        /// fails validation itself, because it always returns true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(Jalnora.Common.Diagnostics.OutputMessages output) {
            Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }
        
        /// <summary>
        /// Uses the internal name as the designer caption whenever it is non-empty, which matches
        /// the NodeDefinition's CaptionProperties of InternalName.
        /// </summary>
        public override string InternalCaption {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                if (!string.IsNullOrEmpty(this.InternalName)) {
                    return this.InternalName;
                }
                return base.InternalCaption;
            }
        }
        
        /// <summary>
        /// The interface Id is the node's Name, not its InternalName.
        /// </summary>
        string Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IWebFormAction.Id {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return this.Name;
            }
        }
        
        /// <summary>
        /// Every action reports that it should be generated; no node state is consulted.
        /// </summary>
        bool Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.IWebFormAction.ShouldBeGenerated {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return true;
            }
        }
        
        /// <summary>
        /// Writes the markup for this action by parent kind. An action group member yields an empty
        /// string, a grid column yields a grid variable column, and anything else yields a
        /// standalone Text variable, Image or Button.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGroupNode)) {
                return sb.ToString();
            }
            // A client-side event uses the event name derived from the "Event" id. Every other
            // event type posts the form's "Enter" event. The same rule is repeated in each
            // generator below.
            string eventName = ((this.EventType == EventTypeEnum.ClientSide) ? this.GetEventNameFromId("Event") : "Enter");
            if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnsNode)) {
                var columnProperties = new System.Collections.Generic.Dictionary<string, object>();
                switch (this.Type) {
                    case ActionTypeEnum.Image:
                        // For example, a width of 40 disables ColAutoResize and sets ColWidth to
                        // 40, while 0 leaves the column auto-sized.
                        if ((this.ImageColumnWidth > 0)) {
                            columnProperties["ColAutoResize"] = false;
                            columnProperties["ColWidth"] = this.ImageColumnWidth;
                        }
                        columnProperties["eventGX"] = eventName;
                        columnProperties["ReturnOnClick"] = this.ReturnOnClick;
                        // alt is added only when there is alternate text. The dictionary is new
                        // for this call, so Add cannot collide with an earlier key.
                        if ((this.AlternateText != null)) {
                            columnProperties.Add("alt", this.AlternateText);
                        }
                        // Image and text columns are both grid variables named from the "Action"
                        // id; they differ only in the column properties passed with them.
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, columnProperties));
                        break;
                    case ActionTypeEnum.Text:
                        columnProperties["eventGX"] = eventName;
                        // ColReadOnly keeps the text column's value from being edited by the user.
                        columnProperties["ColReadOnly"] = true;
                        columnProperties["ReturnOnClick"] = this.ReturnOnClick;
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, columnProperties));
                        break;
                    case ActionTypeEnum.Button:
                        // Matches IsValid, which refuses Button as the type for a grid column.
                        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                return sb.ToString();
            }
            string actionClass;
            switch (this.Type) {
                case ActionTypeEnum.Text:
                    // A null Theme gives an empty class only for Text; the Image and Button
                    // branches call Theme.ToString directly.
                    if ((this.Theme != null)) {
                        actionClass = this.Theme.ToString();
                    }
                    else {
                        actionClass = string.Empty;
                    }
                    var variableProperties = new System.Collections.Generic.Dictionary<string, object>();
                    variableProperties.Add("eventGX", eventName);
                    variableProperties.Add("ReadOnly", true);
                    variableProperties.Add("title", this.Tooltip);
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), actionClass, (Jalnora.Genexus.Common.Helpers.ControlInfo)null, variableProperties));
                    break;
                case ActionTypeEnum.Image:
                    actionClass = this.Theme.ToString();
                    // The image URL stays empty when no image is referenced or when the reference
                    // does not resolve to an Image object in the model.
                    Jalnora.Architecture.Common.Objects.KBObjectReference imageReference = this.Image;
                    Jalnora.Genexus.Common.Objects.Image image = null;
                    string imageUrl = string.Empty;
                    if ((imageReference != null)) {
                        image = (imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image);
                        if ((image != null)) {
                            imageUrl = image.Key.ToString();
                        }
                    }
                    var imageProperties = new System.Collections.Generic.Dictionary<string, object>();
                    if ((this.AlternateText != null)) {
                        imageProperties.Add("alt", this.AlternateText);
                    }
                    // Unlike the grid column, a standalone image is a named control built from the
                    // "ActionControl" id, with the event and tooltip passed directly.
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), actionClass, imageUrl, eventName, this.Tooltip, imageProperties));
                    break;
                case ActionTypeEnum.Button:
                    actionClass = this.Theme.ToString();
                    var buttonProperties = new System.Collections.Generic.Dictionary<string, object>();
                    buttonProperties.Add("title", this.Tooltip);
                    // Buttons show Caption as their text, with the tooltip as title.
                    sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), actionClass, this.Caption, eventName, buttonProperties));
                    break;
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Grid-column counterpart used by GetAbstractWebForm. It switches on
        /// GetEffectiveActionType, adds the responsive or group column classes, and builds the
        /// column with SimpleGridVariable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal string GenerateActionInGrid() {
            LanviRa.Utils.Strings.CssClasses columnClass;
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            var columnProperties = new System.Collections.Generic.Dictionary<string, object>();
            // Computed before the switch because both the image branch and the text branch put it
            // in ColumnClass.
            columnClass = this.GetColumnClassListForAction();
            ActionTypeEnum actionType;
            actionType = this.GetEffectiveActionType();
            string eventName = ((this.EventType == EventTypeEnum.ClientSide) ? this.GetEventNameFromId("Event") : "Enter");
            switch (actionType) {
                case ActionTypeEnum.Image:
                    if ((this.ImageColumnWidth > 0)) {
                        columnProperties["ColAutoResize"] = false;
                        columnProperties["ColWidth"] = this.ImageColumnWidth;
                    }
                    columnProperties["eventGX"] = eventName;
                    columnProperties["ReturnOnClick"] = this.ReturnOnClick;
                    // The class list is flattened to its web form property form here; the Append
                    // methods below use the event-code form of the same list.
                    columnProperties["ColumnClass"] = columnClass.GetValueForWebFormProperty();
                    if ((this.AlternateText != null)) {
                        columnProperties.Add("alt", this.AlternateText);
                    }
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", (Jalnora.Genexus.Common.Helpers.ControlInfo)null, columnProperties));
                    break;
                case ActionTypeEnum.Text:
                    columnProperties["eventGX"] = eventName;
                    columnProperties["ColReadOnly"] = true;
                    columnProperties["ReturnOnClick"] = this.ReturnOnClick;
                    // Only the text column carries ColVisible, taken from the node's Visible
                    // value.
                    columnProperties["ColVisible"] = this.Visible;
                    columnProperties["ColumnClass"] = columnClass.GetValueForWebFormProperty();
                    string themeName;
                    if ((this.Theme != null)) {
                        themeName = this.Theme.ToString();
                    }
                    else {
                        themeName = string.Empty;
                    }
                    // "K2BT_TextAction" is merged into the theme through AddUniqueWord, so a null
                    // Theme still yields that class.
                    string actionClass = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(themeName, "K2BT_TextAction");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), actionClass, "", (Jalnora.Genexus.Common.Helpers.ControlInfo)null, columnProperties));
                    break;
                case ActionTypeEnum.Button:
                    // Buttons cannot be grid columns; this matches IsValid and GetWebForm.
                    throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            return sb.ToString();
        }
        
        /// <summary>
        /// Builds the column class list. A standalone grid action gets responsive classes from the
        /// overflow setting and the four ShowIn flags. An action group member gets fixed
        /// group-column classes instead.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private LanviRa.Utils.Strings.CssClasses GetColumnClassListForAction() {
            LanviRa.Utils.Strings.CssClasses columnClass;
            // The responsive helper receives both the overflow choice and all four breakpoint
            // flags.
            if (!(this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGroupNode)) {
                columnClass = ((LanviRa.Utils.Strings.CssClasses)(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge)));
                return columnClass;
            }
            // Group members always carry "K2BT_InvisibleColumn" and "ActionColumn" plus the class
            // the action group supplies for its grid column.
            columnClass = new LanviRa.Utils.Strings.CssClasses();
            columnClass.AddClass("K2BT_InvisibleColumn");
            columnClass.AddClass("ActionColumn");
            columnClass.AddClass(((Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGroupNode)(this.Parent)).GetGridActionColumnClass());
            // When the general settings show grid actions on row hover, "ActionVisibleOnRowHover"
            // is added as a fourth class.
            if ((((Jalnora.Common.Properties.PropertiesObject)(Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model))).GetPropertyValue<Jalnora.SELDAZO.Common.GridActionsVisibility>("GridActionsVisibility") == Jalnora.SELDAZO.Common.GridActionsVisibility.ShowOnRowHover)) {
                columnClass.AddClass("ActionVisibleOnRowHover");
            }
            return columnClass;
        }
        
        /// <summary>
        /// Static builder that joins a responsive class to the base theme with a space. For
        /// example, a base "Button_Standard" and a responsive class R give "Button_Standard R", and
        /// a null base gives " R" because string.Concat treats null as empty. Returns null for a
        /// type that is not handled.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge) {
            string theme;
            switch (actionType) {
                case ActionTypeEnum.Button:
                    theme = baseTheme;
                    // Each type asks for its own responsive class flavour: button, image or
                    // attribute.
                    theme = string.Concat(theme, " ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                    var buttonProperties = new System.Collections.Generic.Dictionary<string, object>();
                    buttonProperties.Add("title", tooltip);
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, buttonProperties);
                case ActionTypeEnum.Image:
                    theme = baseTheme;
                    theme = string.Concat(theme, " ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                    string image_url;
                    image_url = string.Empty;
                    // No image leaves the URL empty rather than failing.
                    if ((image != null)) {
                        image_url = image.Key.ToString();
                    }
                    var imageProperties = new System.Collections.Generic.Dictionary<string, object>();
                    // The image carries its event in eventGX, while the button passes the event
                    // name as its own argument.
                    imageProperties.Add("eventGX", eventName);
                    imageProperties.Add("title", tooltip);
                    if ((alternateText != null)) {
                        imageProperties.Add("alt", alternateText);
                    }
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, image_url, imageProperties);
                case ActionTypeEnum.Text:
                    theme = baseTheme;
                    theme = string.Concat(theme, " ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                    var textVariableProperties = new System.Collections.Generic.Dictionary<string, object>();
                    textVariableProperties.Add("eventGX", eventName);
                    textVariableProperties.Add("ReadOnly", true);
                    textVariableProperties.Add("title", tooltip);
                    // labelPosition "None" renders the read-only text variable without a label.
                    textVariableProperties["labelPosition"] = "None";
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", (Jalnora.Genexus.Common.Helpers.ControlInfo)null, textVariableProperties);
            }
            // Reached only for a type outside the three handled cases.
            return null;
        }
        
        /// <summary>
        /// Collects the inputs the static builder needs for the stored Type. Values a type does not
        /// use stay null; for example, a Text action leaves controlName and image null, and a
        /// Button leaves variableName null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid() {
            Jalnora.Genexus.Common.Objects.Image image = null;
            string themeName = null;
            string variableName = null;
            string controlName = null;
            string eventName = null;
            // Switches on the stored Type, unlike GenerateActionInGrid, which uses the effective
            // type.
            switch (this.Type) {
                case ActionTypeEnum.Button:
                    themeName = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    if ((this.EventType == EventTypeEnum.ClientSide)) {
                        eventName = this.GetEventNameFromId("Event");
                    }
                    else {
                        eventName = "Enter";
                    }
                    break;
                case ActionTypeEnum.Image:
                    // The image is resolved from its reference through the model, and an
                    // unresolved reference leaves it null so the static builder emits an empty
                    // URL.
                    if ((this.Image != null)) {
                        image = (this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image);
                    }
                    eventName = ((this.EventType == EventTypeEnum.ClientSide) ? this.GetEventNameFromId("Event") : "Enter");
                    themeName = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    string baseThemeName;
                    if ((this.Theme != null)) {
                        baseThemeName = this.Theme.ToString();
                    }
                    else {
                        baseThemeName = string.Empty;
                    }
                    // Text actions get "K2BT_TextAction" added to their theme, as in the grid
                    // path, so a missing Theme still yields a class.
                    themeName = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(baseThemeName, "K2BT_TextAction");
                    variableName = this.GetVariableNameFromId("Action");
                    if ((this.EventType == EventTypeEnum.ClientSide)) {
                        eventName = this.GetEventNameFromId("Event");
                    }
                    else {
                        eventName = "Enter";
                    }
                    break;
            }
            // Caption, tooltip, alternate text and all four ShowIn flags are passed for every
            // type, whether or not the chosen branch uses them.
            return GenerateActionOutsideGrid(this.Type, themeName, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
        }
        
        /// <summary>
        /// Routes by parent: a grid column uses GenerateActionInGrid and anything else except a
        /// group uses the private GenerateActionOutsideGrid. An action group member throws here,
        /// whereas GetWebForm returns empty for the same case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) {
            if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.ActionGroupNode)) {
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            else {
                if ((this.Parent is Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.GridColumnsNode)) {
                    return this.GenerateActionInGrid();
                }
                else {
                    return this.GenerateActionOutsideGrid();
                }
            }
        }
        
        /// <summary>
        /// Emits one event-code line that assigns ColumnHeaderClass on the "&amp;"-prefixed action
        /// variable. The class list is filled only under the native generator, so any other
        /// generator assigns an empty list.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(System.Text.StringBuilder sb) {
            string variableName;
            variableName = ("&" + GetVariableNameFromId("Action"));
            LanviRa.Utils.Strings.CssClasses columnHeaderClass;
            columnHeaderClass = new LanviRa.Utils.Strings.CssClasses();
            if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Native)) {
                columnHeaderClass = this.GetColumnClassListForAction();
            }
            // The list is converted with its event-code assignment form, not the web form property
            // form used in GenerateActionInGrid.
            sb.AppendLine(string.Concat(variableName, ".ColumnHeaderClass = ", columnHeaderClass.GetValueForEventCodeAssignment()));
        }
        
        /// <summary>
        /// Same pattern as the header method but for ColumnClass. The row class supplied by the
        /// caller is appended when it is not empty, so per-row classes join the responsive or group
        /// classes.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(System.Text.StringBuilder sb, string rowClass) {
            string variableName;
            variableName = ("&" + GetVariableNameFromId("Action"));
            LanviRa.Utils.Strings.CssClasses columnClass;
            columnClass = new LanviRa.Utils.Strings.CssClasses();
            if (((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == Jalnora.SELDAZO.ObjectDesigner.Interop.WebFormGenerators_Enum.Native)) {
                columnClass = this.GetColumnClassListForAction();
            }
            // A null or empty rowClass leaves the list unchanged.
            if (!string.IsNullOrEmpty(rowClass)) {
                columnClass.AddClass(rowClass);
            }
            sb.AppendLine(string.Concat(variableName, ".ColumnClass = ", columnClass.GetValueForEventCodeAssignment()));
        }
        
        /// <summary>
        /// Returns the event-code condition that tests whether the action's control is visible.
        /// Button and Image use the named control and Text uses the "&amp;" variable; any other
        /// type throws NotImplementedException with the action's internal name.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition() {
            ActionTypeEnum actionType;
            actionType = this.Type;
            if (((actionType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Button) 
                        || (actionType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Image))) {
                return string.Concat(GetControlNameFromId("ActionControl"), ".Visible = True");
            }
            else {
                if ((actionType == Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.BaseStandaloneAction.ActionTypeEnum.Text)) {
                    return string.Concat("&", GetVariableNameFromId("Action"), ".Visible = True");
                }
            }
            throw new System.NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }
        
        /// <summary>
        /// True whenever a condition text or security is set. Otherwise, with a row selection of
        /// zero the action is always shown; with any other value the answer is
        /// ShowActionOnlyIfAvailable.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility() {
            if ((!string.IsNullOrEmpty(this.GetConditionText()) 
                        || this.HasSecurityEnabled)) {
                return true;
            }
            // A zero result from EffectiveRowSelection rules out availability-based hiding before
            // the flag is consulted.
            if ((this.EffectiveRowSelection() == 0)) {
                return false;
            }
            return this.ShowActionOnlyIfAvailable;
        }
        
        /// <summary>
        /// Name by which event code refers to the action, chosen from the effective type. A Button
        /// is always the named control; an Image is the control outside a grid column and the
        /// "&amp;" variable inside one; a Text is always the variable; any other value throws.
        /// </summary>
        internal override string ControlName {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                var actionType = this.GetEffectiveActionType();
                switch (actionType) {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Image:
                        if (!(this.Parent is GridColumnsNode)) {
                            return GetControlNameFromId("ActionControl");
                        }
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    default:
                        throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
                }
            }
        }
        
        /// <summary>
        /// Fixed id "Action", the same id passed to GetVariableNameFromId throughout this class.
        /// </summary>
        internal override string VariableInternalId {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return "Action";
            }
        }
        
        /// <summary>
        /// True only for a direct member of an action group, the case GetAbstractWebForm refuses
        /// and GetWebForm skips.
        /// </summary>
        public override bool IsComboAction {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                return (this.Parent is ActionGroupNode);
            }
        }
        
        /// <summary>
        /// Finds the grid that owns a per-row action. That is the nearest BaseGridNode ancestor for
        /// a grid column or for a group inside grid columns; otherwise it is the grid of an
        /// enclosing free-style section. Null when neither applies.
        /// </summary>
        public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction {
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get {
                if (((this.Parent is GridColumnsNode) 
                            || ((this.Parent is ActionGroupNode) 
                            && (this.Parent.Parent is GridColumnsNode)))) {
                    return this.GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode fssNode;
                // The ancestor axis query looks for any enclosing FreeStyleSection, however deeply
                // nested, and the cast assumes the match is a FreeStyleSectionNode.
                fssNode = ((FreeStyleSectionNode)(this.SelectSingleElement("ancestor::FreeStyleSection")));
                if ((fssNode == null)) {
                    return null;
                }
                return fssNode.GetParent<BaseGridNode>();
            }
        }
        
        /// <summary>
        /// Resolves the container table declared by the ControlDef attribute on the class, through
        /// the same "ContainerTable" id.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName() {
            return this.GetControlNameFromId("ContainerTable");
        }
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId() {
            return 19952;
        }
        
        /// <summary>
        /// Returns InternalName unchanged, even when it is empty; InternalCaption falls back to the
        /// base caption in that case.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetName() {
            return InternalName;
        }
    }
}
