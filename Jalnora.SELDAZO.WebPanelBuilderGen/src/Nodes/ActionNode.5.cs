/*
 * Models one action element of a web panel designer and turns it into web form markup and grid
 * event code. Its settings live in the node's property bag. GetDefaultValue, IsVisibleProperty,
 * IsValid and GetValues tune each setting to where the node sits: under GridColumnsNode, under
 * ActionsNode (inside a grid or not) or under ActionGroupNode. They also depend on whether the
 * root WebFormNode uses the responsive generator. GetAbstractWebForm sends grid-column actions to
 * GenerateActionInGrid and all others to GenerateActionOutsideGrid, while GetWebForm builds the
 * classic form through WebForm helpers. The column-class helpers build one CSS class list that
 * feeds both the web form ColumnClass setting and the ColumnHeaderClass and ColumnClass lines
 * written into event code.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.RegularExpressions;
    using Jalnora.Architecture.Common.Objects;
    using Jalnora.Common.Diagnostics;
    using Jalnora.Common.Helpers;
    using Jalnora.Common.Properties;
    using Jalnora.Genexus.Common;
    using Jalnora.Genexus.Common.Helpers;
    using Jalnora.Genexus.Common.Objects;
    using Jalnora.Genexus.Common.Parts;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.Entities;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.PropertyDefinitions;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.Types;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
    using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
    using Jalnora.Udm.Framework;
    using LanviRa.Resources;
    using LanviRa.Utils.Strings;

    /// <summary>
    /// Node for Action element
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.Visible, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, IWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ActionNode"/> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="formDesignerPart">The form designer part.</param>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        #region Properties

        #region Common

        #region Appearance

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            // Read from the property bag. When unset, GetDefaultValue supplies Text under a
            // GridColumnsNode, the ActionsNode parent's default type under an ActionsNode, and
            // Button when neither gives a value. IsValid rejects Button under grid columns, which
            // matches the generators that throw for that combination.
            get { return this.GetPropertyValue<ActionTypeEnum>("Type"); }
            set { this.SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Gets or sets the element relative position.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            // Unlike the other settings, this one is read and written through the shared
            // ElementRelativePositionProperty instance on Attributes, so its storage rules live in
            // that definition. InternalValidateData checks it through the same class.
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        /// <summary>
        /// Gets or sets the theme.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Category("Appearance")]
        [Description("Class")]
        public ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue. When no theme was set, the
            // default comes from GetThemeDefaultValue, which first asks the layout and then falls
            // back to fixed class names by action type.
            get { return GetClassType(this, "Theme"); }
            set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Gets or sets the width of the image column.
        /// </summary>
        /// <value>The width of the image column.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        public uint ImageColumnWidth
        {
            // Zero means no fixed width: both grid generators set ColAutoResize and ColWidth only
            // when this is above zero. The default comes from the designer settings'
            // ImageActionColumnWidth, and the property is shown only for Image actions under grid
            // columns.
            get { return this.GetPropertyValue<uint>("ImageColumnWidth"); }
            set { this.SetPropertyValue("ImageColumnWidth", value); }
        }
        #endregion appearance
        #region Layout

        /// <summary>
        /// Gets or sets the visual position of the action
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [Description("Position")]
        public Region_Enum Region
        {
            // Shown only when the parent is an ActionsNode that is not inside a grid, which is
            // exactly the case where Position is hidden. GetDefaultValue has no case for it, so
            // the default comes from the base or the DefaultValue attribute.
            get { return this.GetPropertyValue<Region_Enum>("Region"); }
            set { this.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Gets or sets the position.
        /// </summary>
        /// <value>The position.</value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver()]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        public string Position
        {
            // The list offered in the designer comes from GetValues, which reads the available
            // action regions of the form's layout object. When this equals "Downloads Section" for
            // a Button in a grid's ActionsNode, the theme default becomes the export standard
            // action's button class.
            get { return this.GetPropertyValue<string>("Position"); }
            set { this.SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Gets or sets the move to overflow menu.
        /// </summary>
        /// <value>
        /// The move to overflow menu.
        /// </value>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        public string MoveToOverflowMenu
        {
            // GetDefaultValue sets this to "Never", and GetValues offers the shared overflow-menu
            // values. It is visible only under grid columns, and any value other than "Never"
            // hides the four ShowIn settings there. The value is also passed to the responsive
            // column class builder.
            get { return this.GetPropertyValue<string>("MoveToOverflowMenu"); }
            set { this.SetPropertyValue("MoveToOverflowMenu", value); }
        }
        #endregion
        #region Prompt

        /// <summary>
        /// Gets or sets the return code on click.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            // Copied into the ReturnOnClick grid control setting by both grid-column paths,
            // GetWebForm and GenerateActionInGrid. It is hidden when the action sits inside an
            // ActionGroupNode.
            get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
            set { this.SetPropertyValue("ReturnOnClick", value); }
        }
        #endregion
          #region Responsive

        /// <summary>
        /// Each size defaults to the next larger one: ExtraSmall from Small, Small from Medium,
        /// Medium from Large, and Large defaults to true. If only ShowInLarge is set to false, the
        /// unset Medium, Small and ExtraSmall all resolve to false through that chain.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }

        /// <summary>
        /// Defaults to ShowInMedium's current value. It feeds the same responsive class helpers as
        /// the other ShowIn settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return this.GetPropertyValue<bool>("ShowInSmall"); }
            set { this.SetPropertyValue("ShowInSmall", value); }
        }

        /// <summary>
        /// Defaults to ShowInLarge's current value, and ShowInSmall in turn defaults from this one.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return this.GetPropertyValue<bool>("ShowInMedium"); }
            set { this.SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// End of the default chain, with a fixed default of true. All four flags are shown only
        /// under the responsive generator.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return this.GetPropertyValue<bool>("ShowInLarge"); }
            set { this.SetPropertyValue("ShowInLarge", value); }
        }

        #endregion

        #endregion
        #region Grid

        /// <summary>
        /// The default comes from the designer settings' ShowActionsOnlyIfAvailable.
        /// HasConditionalVisibility uses it only together with a row selection mode other than
        /// None.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }
        #endregion

        #endregion

        #region Methods

        #region Public

        #region INodeGetValues

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            // Provides the value lists for Position and MoveToOverflowMenu. Each string becomes
            // both the value and the display text of its item.
            switch (propertyName)
            {
                case "Position":
                    // The layout object is chosen by the root form's generator: the responsive
                    // layout object for the responsive generator and the plain layout object
                    // otherwise. The root element is expected to be a WebFormNode.
                    LayoutObject layoutObject = null;
                    WebFormNode formNode = this.FormDesignerPart.RootElement as WebFormNode;
                    if (formNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(formNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                    }
                    else
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(formNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                    }

                    // The regions come from LayoutObjectCache for the chosen layout key, so the
                    // Position choices follow whatever regions that layout declares.
                    return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));

                case "MoveToOverflowMenu":
                    return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
            }

            // Any other property name gets an empty list rather than null, so callers can
            // enumerate the result directly.
            return Enumerable.Empty<ValuesItem>();
        }
        #endregion
        #region INodeGetDefaultValue

        /// <summary>
        /// Gets the default value of the supplied property.
        /// </summary>
        /// <param name="propertyName">Name of the property whose default value is to be returned.</param>
        /// <param name="properties">Reference to the property bag.</param>
        /// <param name="value">Default value of the supplied property.</param>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Returns true only when a non-null default was produced. Names not handled here go to
            // the base class, whose result is returned unchanged.
            switch (propertyName)
            {
                case "Type":
                    // Starts at null so that an ActionsNode parent returning null, or an unrelated
                    // parent, falls through to the Button default below.
                    value = null;
                    if (this.Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                    }
                    else if (this.Parent is ActionsNode)
                    {
                        value = ((ActionsNode)this.Parent).GetDefaultActionType();
                    }

                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }

                    break;

                case "Tooltip":
                    // Image actions get a tooltip built from InternalName by inserting a space
                    // wherever a lowercase letter is followed by an uppercase one. For example,
                    // "DeleteRecord" becomes "Delete Record", and "getXMLData" becomes "get
                    // XMLData" because only lowercase-to-uppercase boundaries split.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        // Other types get an empty string, which is non-null and therefore still
                        // reported as a valid default.
                        value = string.Empty;
                    }
                    break;

                case "Theme":
                    value = this.GetThemeDefaultValue();
                    break;

                case "ShowInExtraSmall":
                    // This and the next two cases read the neighbouring larger size from the bag,
                    // which creates the Large-to-ExtraSmall default chain.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    break;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    break;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    break;

                case "MoveToOverflowMenu":
                    value = "Never";
                    break;

                case "ImageColumnWidth":
                    // This and ShowActionOnlyIfAvailable below take their defaults from the
                    // designer's WebPanelDesignerSettings, not from the layout.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    break;

                case "ShowActionOnlyIfAvailable":
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    break;

                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }

            // Null can still come out of the Type or Theme branches before their fallbacks apply;
            // here a null value reports that no default exists.
            return (value != null);
        }

        /// <summary>
        /// Gets the default value of the theme, based on the layout definition and the action type.
        /// </summary>
        /// <returns>The default theme.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            // Works in two stages. First, an ActionsNode parent may supply a layout-defined class
            // for the declared Type. If that yields null, a fixed class is chosen by the effective
            // action type, which is not necessarily the same as Type.
            object themeValue = null;

            if (this.Parent is ActionsNode)
            {
                ActionsNode actionsNode = this.Parent as ActionsNode;
                switch (this.Type)
                {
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

            // Reached for parents other than ActionsNode, and whenever the layout gave no class
            // for the type.
            if (themeValue == null)
            {
                switch (this.GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        // This applies to a Button in a grid's ActionsNode placed in "Downloads
                        // Section". It takes the export standard action's ButtonClass, or a
                        // ClassType with a null name when no export action is configured.
                        if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && this.Position == "Downloads Section")
                        {
                            IStandardAction exportAction = GlobalSettings.GetExportStandardAction(this.Model);
                            themeValue = new ClassType(this.Model, exportAction == null ? null : exportAction.ButtonClass);
                        }
                        else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                        {
                            themeValue = new ClassType(this.Model, "Button_Standard");
                        }
                        else
                        {
                            themeValue = new ClassType(this.Model, "LanviRaButton_MainAction");
                        }

                        break;

                    case ActionTypeEnum.Image:
                        themeValue = new ClassType(this.Model, "Image_Action");
                        break;

                    case ActionTypeEnum.Text:
                        // Text actions default to a ClassType with an empty name.
                        themeValue = new ClassType(this.Model, "");
                        break;
                }
            }

            // Stays null if the effective type matches none of the three cases. In that case
            // GetDefaultValue reports that no Theme default exists.
            return themeValue;
        }
        #endregion
        #region INodeIsVisibleProperty

        /// <summary>
        /// Determines whether the supplied property should be visible in property window
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="propertyBag">Bag of Properties</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // Visibility rules are decided by the node's parent chain, the form generator and a
            // few sibling values. Names not listed here go to the base class.
            switch (propertyName)
            {
                case "MoveToOverflowMenu":
                    // The overflow menu choice applies only to actions placed as grid columns.
                    return this.Parent is GridColumnsNode;

                case "ImageColumnWidth":
                    // Image width is shown only for Image actions, and only when they are grid
                    // columns.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        return false;
                    }

                    return this.Parent is GridColumnsNode;
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    // These three are hidden for actions inside an action group.
                    return !(this.Parent is ActionGroupNode);
                case "ShowActionOnlyIfAvailable":
                    // Shown for an action directly in a grid's ActionsNode, or for one inside an
                    // ActionGroupNode that itself sits in such an ActionsNode.
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }

                    return this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":  
                case "ShowInMedium":
                case "ShowInLarge":
                    // The ShowIn flags only matter for the responsive generator, so they are
                    // hidden on other forms.
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Responsive)
                    {
                        return false;
                    }

                    if (this.Parent is GridColumnsNode)
                    {
                        // In a grid column they are shown only while MoveToOverflowMenu is
                        // "Never". Any other overflow choice hides them.
                        return this.MoveToOverflowMenu == "Never";
                    }

                    return true;
                case "Position":
                    // Position and Region are mutually exclusive for ActionsNode parents: Position
                    // applies inside a grid and Region outside one. For other parents, neither is
                    // shown.
                    return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
                case "Region":
                    return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
                    
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        #endregion
        #region INodeValidProperty

        /// <summary>
        /// Determines whether the supplied value is valid for the property
        /// </summary>
        /// <param name="propertyName">Property Name</param>
        /// <param name="propertyBag">Bag of Properties</param>
        /// <param name="value">Value to be checked</param>
        /// <returns>True or False</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            // Casts the value to ActionTypeEnum for Type, so the caller must pass that enum.
            // Button is refused under grid columns, and every Theme value is accepted.
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
                    {
                        return false;
                    }

                    return true;
                case "Theme":
                    return true;
            }

            return base.IsValid(propertyName, propertyBag, value);
        }

        #endregion
        #region IInitialize

        /// <summary>
        /// Internal method to validate all properties in a Action designer node.
        /// </summary>
        /// <param name="output">
        /// Error list
        /// </param>
        /// <returns>
        ///   <c>true</c> if validation is OK, <c>false</c> if validation has errors
        /// </returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            // The only check is the element-relative-position warning. The method returns true in
            // every case, so any warning it writes to the output does not fail validation.
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

            return true;
        }

        /// <summary>
        /// Gets the name of the internal node caption.
        /// </summary>
        /// <value>
        /// The name of the internal node caption.
        /// </value>
        public override string InternalCaption
        {
            // Falls back to the base caption when InternalName is null or empty.
            get { return String.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
        }
        #endregion

        #region IWebForm methods and properties

        /// <summary>
        /// Gets a identification of the element in HTML
        /// </summary>
        string IWebFormAction.Id
        {
            // The HTML id of the action is the node's Name.
            get { return this.Name; }
        }

        /// <summary>
        /// Gets a value indicating whether should be generate.
        /// </summary>
        /// <value><c>true</c> if should be generate; otherwise, <c>false</c>.</value>
        bool IWebFormAction.ShouldBeGenerated
        {
            // Every action reports that it should be generated, whatever its parent.
            get { return true; }
        }

        /// <summary>
        /// Gets the web form.
        /// </summary>
        /// <returns>The web form.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            // Builds the classic web form. Actions inside an ActionGroupNode return an empty
            // string here, whereas GetAbstractWebForm throws for them.
            StringBuilder sb = new StringBuilder();

            string baseTheme;

            KBObjectReference imageReference;

            Image imageObject;

            string actionAsString;

            if (this.Parent is ActionGroupNode)
            {
                return sb.ToString();
            }

            // Grid-column actions become grid variables that share one settings dictionary. A
            // Button type throws, matching IsValid.
            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridControlSettingsAsDictionary = new Dictionary<string, object>();

                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);

                    case ActionTypeEnum.Image:
                        // A width of zero leaves the column auto-sized.
                        if (this.ImageColumnWidth > 0)
                        {
                            gridControlSettingsAsDictionary["ColAutoResize"] = false;
                            gridControlSettingsAsDictionary["ColWidth"] = this.ImageColumnWidth;
                        }

                        // Regular events bind to the named event from GetEventNameFromId("Event");
                        // every other event type binds to "Enter". The same rule is repeated in
                        // each generator below.
                        gridControlSettingsAsDictionary["eventGX"] = (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter";
                        gridControlSettingsAsDictionary["ReturnOnClick"] = this.ReturnOnClick;

                        // The alt setting is written only when AlternateText is non-null. An empty
                        // string still counts as a value and is written.
                        if (this.AlternateText != null)
                        {
                            gridControlSettingsAsDictionary.Add("alt", this.AlternateText);
                        }

                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridControlSettingsAsDictionary));

                        break;

                    case ActionTypeEnum.Text:
                        gridControlSettingsAsDictionary["eventGX"] = (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter";
                        // Text columns are marked read-only, so the column shows the value and
                        // reacts through the bound event.
                        gridControlSettingsAsDictionary["ColReadOnly"] = true;
                        gridControlSettingsAsDictionary["ReturnOnClick"] = this.ReturnOnClick;

                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridControlSettingsAsDictionary));

                        break;
                }

                return sb.ToString();
            }

            // Actions outside a grid become a button, an image or a read-only variable, depending
            // on the declared Type.
            Dictionary<string, object> buttonControlSettingsAsDictionary = new Dictionary<string, object>();

            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    baseTheme = this.Theme.ToString();

                    buttonControlSettingsAsDictionary.Add("title", this.Tooltip);

                    sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), baseTheme, this.Caption, (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter", buttonControlSettingsAsDictionary));

                    break;

                case ActionTypeEnum.Image:
                    baseTheme = this.Theme.ToString();

                    // The image key comes from the referenced KB object. It stays empty when there
                    // is no reference or when the reference does not resolve to an Image.
                    imageReference = this.Image;
                    imageObject = null;
                    actionAsString = string.Empty;

                    if (imageReference != null)
                    {
                        imageObject = imageReference.GetKBObject(this.FormDesignerPart.Model) as Image;
                        if (imageObject != null)
                        {
                            actionAsString = imageObject.Key.ToString();
                        }
                    }

                    if (this.AlternateText != null)
                    {
                        buttonControlSettingsAsDictionary.Add("alt", this.AlternateText);
                    }

                    sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), baseTheme, actionAsString, (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, buttonControlSettingsAsDictionary));

                    break;

                case ActionTypeEnum.Text:

                    // Only the Text branch allows for a null Theme, substituting an empty class.
                    if (this.Theme != null)
                    {
                        baseTheme = this.Theme.ToString();
                    }
                    else
                    {
                        baseTheme = string.Empty;
                    }

                    // Text actions use their own settings dictionary. The event, ReadOnly and
                    // title go into it instead of into the button dictionary.
                    Dictionary<string, object> variableControlSettingsAsDictionary = new Dictionary<string, object>();

                    variableControlSettingsAsDictionary.Add("eventGX", (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter");
                    variableControlSettingsAsDictionary.Add("ReadOnly", true);
                    variableControlSettingsAsDictionary.Add("title", this.Tooltip);
                    sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), baseTheme, null, variableControlSettingsAsDictionary));

                    break;
            }

            // Empty if the Type matches none of the cases.
            return sb.ToString();
        }

        #region Helper methods

        /// <summary>
        /// Generates the web form action inside a grid column region.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateActionInGrid()
        {
            // The in-grid path for GetAbstractWebForm. Unlike GetWebForm, it uses the effective
            // action type and the WebLayoutHelper grid variable, and it adds the column class
            // computed before the switch.
            StringBuilder sb = new StringBuilder();

            string baseTheme;

            Dictionary<string, object> controlSettingsAsDictionary = new Dictionary<string, object>();

            CssClasses columnClasses = this.GetColumnClassListForAction();

            // Determine the action type
            switch (this.GetEffectiveActionType())
            {
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                case ActionTypeEnum.Text:
                    controlSettingsAsDictionary["eventGX"] = (EventType == EventType.Regular) ? GetEventNameFromId("Event") : "Enter";
                    controlSettingsAsDictionary["ColReadOnly"] = true;
                    controlSettingsAsDictionary["ReturnOnClick"] = ReturnOnClick;
                    // The column's visibility comes from the node's Visible value.
                    controlSettingsAsDictionary["ColVisible"] = Visible;
                    controlSettingsAsDictionary["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

                    // Adds the fixed text-action class to the theme words, using an empty theme
                    // when Theme is null.
                    baseTheme = UniqueWordList.AddUniqueWord((Theme != null) ? Theme.ToString() : string.Empty, "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), baseTheme, "", null, controlSettingsAsDictionary));
                    break;
                case ActionTypeEnum.Image:
                    // Same width rule as GetWebForm: an explicit width turns off auto-resize.
                    if (ImageColumnWidth > 0)
                    {
                        controlSettingsAsDictionary["ColAutoResize"] = false;
                        controlSettingsAsDictionary["ColWidth"] = ImageColumnWidth;
                    }

                    controlSettingsAsDictionary["eventGX"] = (EventType == EventType.Regular) ? GetEventNameFromId("Event") : "Enter";
                    controlSettingsAsDictionary["ReturnOnClick"] = ReturnOnClick;
                    controlSettingsAsDictionary["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

                    if (AlternateText != null)
                    {
                        controlSettingsAsDictionary.Add("alt", AlternateText);
                    }

                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, controlSettingsAsDictionary));
                    break;
            }

            // Empty when the effective type matches none of the handled cases; Button has already
            // thrown.
            return sb.ToString();
        }

        /// <summary>
        /// Gets the column class list for action.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CssClasses GetColumnClassListForAction()
        {
            // Actions inside a group get a fixed list: invisible-column and ActionColumn classes
            // plus the group's own column class. They also get a hover class when the general
            // settings set GridActionsVisibility to OnRowHover. All other actions take responsive
            // classes built from MoveToOverflowMenu and the four ShowIn flags.
            CssClasses columnClasses;
            if (this.Parent is ActionGroupNode)
            {
                columnClasses = new CssClasses();
                columnClasses.AddClass("K2BT_InvisibleColumn");
                columnClasses.AddClass("ActionColumn");
                columnClasses.AddClass(((ActionGroupNode)this.Parent).GetGridActionColumnClass());
                if (((PropertiesObject)SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model)).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnRowHover)
                {
                    columnClasses.AddClass("ActionVisibleOnRowHover");
                }
            }
            else
            {
                // The helper's result is cast to CssClasses, so it must return that type.
                columnClasses = (CssClasses)WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            return columnClasses;
        }

        /// <summary>
        /// Generates the web form action outside a grid column region.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image,
            string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText,
                bool ShowInExtraSmall,
                bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            // Builds outside-grid markup from plain values, so it can be called without a node.
            // Each type appends its own responsive class to the theme, separated by a space. For
            // example, theme "A" and helper class "B" give "A B"; a null theme gives " B", because
            // null interpolates as an empty string.
            Dictionary<string, object> controlSettingsAsDictionary;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    // Button passes the event name as an argument to WebLayoutHelper.Button; its
                    // dictionary carries only the title.
                    baseTheme = $"{baseTheme} {WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)}";

                    controlSettingsAsDictionary = new Dictionary<string, object>();
                    controlSettingsAsDictionary.Add("title", tooltip);

                    return WebLayoutHelper.Button(controlName, baseTheme, caption, eventName, controlSettingsAsDictionary);

                case ActionTypeEnum.Image:
                    baseTheme = $"{baseTheme} {WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)}";

                    // An empty key is used when no image was resolved.
                    string key = image != null ? image.Key.ToString() : string.Empty;
                    controlSettingsAsDictionary = new Dictionary<string, object>();
                    controlSettingsAsDictionary.Add("eventGX", eventName);
                    controlSettingsAsDictionary.Add("title", tooltip);

                    if (alternateText != null)
                    {
                        controlSettingsAsDictionary.Add("alt", alternateText);
                    }

                    return WebLayoutHelper.Image(controlName, baseTheme, key, controlSettingsAsDictionary);

                case ActionTypeEnum.Text:
                    baseTheme = $"{baseTheme} {WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)}";

                    controlSettingsAsDictionary = new Dictionary<string, object>();
                    controlSettingsAsDictionary.Add("eventGX", eventName);
                    controlSettingsAsDictionary.Add("ReadOnly", true);
                    controlSettingsAsDictionary.Add("title", tooltip);
                    // Text variables are generated without a label.
                    controlSettingsAsDictionary["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName, baseTheme, "", null, controlSettingsAsDictionary);
            }
            // Reached only for types outside the three handled cases.
            return null;
        }

        /// <summary>
        /// Generates the web form action outside a grid column region.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            // Collects the per-type names and theme, then hands them to the static overload. Only
            // the name that the type uses is filled in: controlName for Button and Image,
            // variableName for Text. The others stay null.
            string baseTheme = null;
            Image image = null;
            string controlName = null, variableName = null, eventName = null;

            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    baseTheme = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    eventName = (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    // image stays null when there is no reference or it does not resolve to an
                    // Image, and the static overload then uses an empty key.
                    if (this.Image != null)
                    {
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
                    }

                    // Non-regular event types are bound to the "Enter" event instead of a named
                    // event, as in the button and text branches.
                    eventName = (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter";
                    baseTheme = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    // Text uses the same theme-plus-text-action class as the in-grid path, with an
                    // empty theme when Theme is null.
                    baseTheme = UniqueWordList.AddUniqueWord((this.Theme != null) ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");
                    variableName = this.GetVariableNameFromId("Action");
                    eventName = (this.EventType == EventType.Regular) ? this.GetEventNameFromId("Event") : "Enter";
                    break;
            }

            // Passes the declared Type, not the effective type, together with Caption, Tooltip,
            // AlternateText and the ShowIn flags.
            return GenerateActionOutsideGrid(Type, baseTheme, image, controlName, variableName, Caption, eventName,
                Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }
        #endregion

        /// <summary>
        /// Gets the abstract web form.
        /// </summary>
        /// <returns>The abstract web form.</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // An action inside an action group has no standalone web form and throws here.
            // Grid-column actions go to the in-grid generator, and all others go to the
            // outside-grid one.
            if (this.Parent is ActionGroupNode)
            {
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }

            if (this.Parent is GridColumnsNode)
            {
                return this.GenerateActionInGrid();
            }
            else
            {
                return this.GenerateActionOutsideGrid();
            }
        }

        /// <summary>
        /// Appends the column header initialization.
        /// </summary>
        /// <param name="sb">The sb.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Writes one event-code line that assigns ColumnHeaderClass on the action variable.
            // For example, a variable name V gives "&V.ColumnHeaderClass = " followed by the class
            // value.
            string actionAsString = "&" + this.GetVariableNameFromId("Action");
            CssClasses columnClasses = new CssClasses();
            // Non-responsive forms keep the empty class list, so the assignment gets the empty
            // list's value.
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                columnClasses = this.GetColumnClassListForAction();
            }

            string columnClass = columnClasses.GetValueForEventCodeAssignment();
            sb.AppendLine(actionAsString + ".ColumnHeaderClass = " + columnClass);
        }

        /// <summary>
        /// Appends the column code for conditional class assignment, in grid event processing routines.
        /// </summary>
        /// <param name="sb">The string builder to which to append the code.</param>
        /// <param name="rowClass">The updated row class to be applied to the cell class, in the move-to-overflow scenario.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // Like the header method, but it assigns ColumnClass and adds rowClass to the list. A
            // null or empty rowClass adds nothing.
            string actionAsString = "&" + this.GetVariableNameFromId("Action");
            CssClasses columnClasses = new CssClasses();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                columnClasses = GetColumnClassListForAction();
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClasses.AddClass(rowClass);
            }

            string columnClass = columnClasses.GetValueForEventCodeAssignment();
            sb.AppendLine(actionAsString + ".ColumnClass = " + columnClass);
        }

        /// <summary>
        /// Get the code required for the action to toggle the visibility.
        /// </summary>
        /// <returns>Returns the visibility check condition</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            // Button and Image refer to the control name, while Text refers to the variable with a
            // leading ampersand. Any other type throws NotImplementedException, and the message
            // names the action.
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return $"{this.GetControlNameFromId("ActionControl")}.Visible = True";
                case ActionTypeEnum.Text:
                    return $"&{this.GetVariableNameFromId("Action")}.Visible = True";
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
            }
        }

        /// <summary>
        /// Method determine if the Action is conditionally displayed generating code in the Grid_CheckToggleCondition
        /// </summary>
        /// <returns>True if must generate check condition code, false otherwise</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            // True when there is condition text, when security is enabled, or when row selection
            // is active and ShowActionOnlyIfAvailable is set. For example, with no condition and
            // no security, row selection Single with the flag off gives false, and turning the
            // flag on gives true.
            if (!String.IsNullOrEmpty(this.GetConditionText()) || this.HasSecurityEnabled || (this.EffectiveRowSelection() != Utils.RowSelectionMode.None && this.ShowActionOnlyIfAvailable))
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion

        #endregion

        #endregion

        #region IStandardGridActionColumn and IStandardGridColumn Members

        internal override string ControlName
        {
            get
            {
                // Decided by the effective action type. An Image in a grid column is addressed as
                // the ampersand variable, like Text, while elsewhere it uses the control name like
                // Button.
                switch (this.GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        return this.GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                        }
                        return this.GetControlNameFromId("ActionControl");

                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                    default:
                        // Unhandled types throw, and the message is formatted with the declared
                        // Type.
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
                }
            }
        }

        internal override string VariableInternalId
        {
            get
            {
                // Matches the "Action" id passed to GetVariableNameFromId throughout this class.
                return "Action";
            }
        }

        public override bool IsComboAction
        {
            // True exactly when the parent is an ActionGroupNode, which is also the case that
            // GetAbstractWebForm rejects.
            get { return this.Parent is ActionGroupNode; }
        }

        ///<summary>
        ///Returns the grid that contains this action, if it is a row grid action.
        ///</summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                // && binds tighter than ||, so this reads as: a grid-column parent, or a group
                // whose own parent is grid columns. Either case returns the nearest BaseGridNode
                // ancestor.
                if (this.Parent is GridColumnsNode || this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }
                else
                {
                    // Otherwise the node looks for an enclosing FreeStyleSection and returns that
                    // section's grid, or null when there is no such ancestor.
                    FreeStyleSectionNode element = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                    if (element != null)
                    {
                        return element.GetParent<BaseGridNode>();
                    }
                    else
                    {
                        return null;
                    }
                }
            }
        }

        /// <summary>
        /// Gets the name of the container table control for this action, if any
        /// </summary>
        /// <returns>Name of the control</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            // Uses the "ContainerTable" id declared in the ControlDef attribute on this class.
            return this.GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Gets the help page id.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19952;
        }

        /// <summary>
        /// Gets the object name.
        /// </summary>
        /// <returns>The object name.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = ".NET Don't like mixing properties and methods")]
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetName()
        {
            // Returns InternalName unchanged, even when it is empty, unlike InternalCaption, which
            // falls back to the base caption.
            return this.InternalName;
        }
        #endregion
    }
}
