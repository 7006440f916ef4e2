/*
 * Defines the designer node for a single web panel action. It holds the action's editable
 * properties and works out their defaults, visibility and validity from where the node sits in the
 * tree. It also emits the action's web form markup and the event-code lines for grid columns.
 * Behaviour depends on the parent: a GridColumnsNode parent makes the action a grid column, an
 * ActionGroupNode parent puts it inside a group, and an ActionsNode parent supplies layout-defined
 * defaults. Most properties are stored in the base property bag under string keys, so those keys
 * must match the names used in the switch statements below. Type (Text, Image or Button) selects
 * the markup that is built, and Button is refused inside grid columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Common.Diagnostics;
using Artech.Common.Properties;

using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;

using Artech.Genexus.Common.Parts;
using Artech.Architecture.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// NodeDefinition registers the node under "Action" with its icon and builds its caption from
	/// InternalName. ControlDef declares a container table whose name pattern embeds InternalName.
	/// GetTableContainerControlName later resolves that table through the same "ContainerTable" id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.TableForAction,
		"ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction,
        IWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn
    {
        #region Constructor

        /// <summary>
        /// Passes the parent node and the designer part to the base class and does nothing else, so
        /// all state lives in the base property storage.
        /// </summary>
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart) { }

        #endregion

        /// <summary>
        /// The resolver attributes tie Type to this node's GetDefaultValue, IsVisibleProperty and
        /// IsValid overrides, and each of those has a "Type" case.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            // The "Type" key must match the case labels in GetDefaultValue, IsVisibleProperty and
            // IsValid, or their rules silently stop applying.
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Unlike the other properties, this one is read and written through the shared
        /// ElementRelativePositionProperty definition over this node's Attributes.
        /// InternalValidateData uses the same definition to emit its warning.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition 
        {
            // Delegates to the singleton definition, so this node's Attributes hold the stored
            // value and the definition supplies the reading rules.
            get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
        }

        #region Responsive Design

        /// <summary>
        /// Defaults to the designer-wide ShowActionsOnlyIfAvailable setting. It is visible only for
        /// actions in a grid's ActionsNode, or in a group directly under such a node.
        /// HasConditionalVisibility reads it as its last test.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }
        #endregion

        #region Layout

        /// <summary>
        /// Shown only when the parent is an ActionsNode that is not under a grid, which is exactly
        /// where Position is hidden. For any ActionsNode parent, one of the two is visible.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The choices come from GetValues, which reads the available action regions of the layout
        /// object for the current generator. The value "Downloads Section" makes
        /// GetThemeDefaultValue use the export action's button class.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Defaults to "Never", and its choices come from
        /// CommonGenerationHelpers.MoveToOverflowMenuValues. For actions in grid columns, any value
        /// other than "Never" hides the four ShowIn flags, and GetColumnClassListForAction passes
        /// it on to the responsive column classes.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Layout")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        public string MoveToOverflowMenu
        {
            get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
            set { SetPropertyValue("MoveToOverflowMenu", value); }
        }
        #endregion

        #region Responsive Design

        /// <summary>
        /// The four ShowIn flags form a default chain: ShowInLarge defaults to true, and each
        /// smaller size defaults to whatever the bag returns for the next larger size. If the bag
        /// resolves unset values through these defaults, setting only ShowInLarge to false turns
        /// all four off.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }
        #endregion

        #region Prompt 

        /// <summary>
        /// Passed as the ReturnOnClick parameter of the grid variable for both Image and Text
        /// actions in grids. It is hidden for actions inside a group.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }
		#endregion 

		#region Appearance

		/// <summary>
		/// The getter uses GetClassType rather than the generic accessor, so the value comes back
		/// as a ClassType. The default comes from GetThemeDefaultValue and depends on Type. IsValid
		/// accepts any value here.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set	{ SetPropertyValue("Theme", value); }
		}

        /// <summary>
        /// Defaults to the designer setting ImageActionColumnWidth, and it is visible only for
        /// Image actions directly in grid columns. A value of 0 leaves the column auto-resizing,
        /// while a positive value turns auto-resize off and sets ColWidth.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        [BaseDesignerNodeVisibleResolver("Type")]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }
		#endregion

		/// <summary>
		/// Hides the base GetValues through 'new'. It supplies drop-down choices only for Position
		/// and MoveToOverflowMenu.
		/// </summary>
		public new IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    IEnumerable<string> regions = null;
                    WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                    // The GXUI_Class generator reads regions from LayoutObject, and every other
                    // generator reads them from ResponsiveLayoutObject. Both are fetched through
                    // LayoutObjectCache using the model.
                    if (webForm.WebFormGenerator == WebFormGenerators_Enum.GXUI_Class)
                        regions = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model).AvailableActionsRegions;
                    else
                        regions = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model).AvailableActionsRegions;

                    // Each region string serves as both the stored value and the displayed text.
                    return regions.Select(s => new ValuesItem(s, s));
                case "MoveToOverflowMenu":
					IEnumerable<string> values = CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues;
					return values.Select(s => new ValuesItem(s, s));
            }
            // Other property names get an empty list rather than null.
            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Returns true with a value for each name it handles. For Theme it returns false when no
        /// class could be found. Any other name is passed to the base implementation.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                // In a grid column the default is Text, because IsValid refuses Button there.
                // Under an ActionsNode the parent's default action type is used. Button is the
                // fallback when neither case produced a value.
                case "Type":
					value = null;
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (this.Parent is ActionsNode)
					{
						value = ((ActionsNode)this.Parent).GetDefaultActionType();
					}
					if (value != null)
						return true;
					value = ActionTypeEnum.Button;
					return true;

                case "Theme":
                    value = GetThemeDefaultValue();
                    // A null theme reports "no default" instead of storing null.
                    return value != null;

                case "Tooltip":
                    // Only Image actions get a generated tooltip, and every other type gets an
                    // empty string.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        // Inserts a space wherever a lowercase ASCII letter is directly followed
                        // by an uppercase one. For example, "DeleteRecord" becomes "Delete
                        // Record", while "ABC" stays unchanged because it contains no
                        // lowercase-to-uppercase boundary.
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    }
                    else
                    {
                        value = string.Empty;
                    }
                    return true;

                case "ImageColumnWidth":
                    // Reads the width from the designer settings each time a default is needed, so
                    // changing the setting affects every node that has not overridden it.
                    value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;
                    return true;

                case "ShowActionOnlyIfAvailable":
                    value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
                    return true;

                // ShowInSmall falls back to ShowInMedium. ShowInMedium falls back to ShowInLarge,
                // and ShowInExtraSmall falls back to ShowInSmall, which forms the chain described
                // on the properties.
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                // "Never" keeps the ShowIn flags visible for grid-column actions until the user
                // picks an overflow option.
                case "MoveToOverflowMenu":
                    value = "Never";
                    return true;

                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;

            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        #region Default values
        /// <summary>
        /// Works in two stages. First, when the parent is an ActionsNode, it asks that parent for
        /// the layout-defined class matching this.Type. If that gives null, or the parent is
        /// something else, it falls back to fixed classes chosen by GetEffectiveActionType. The
        /// result may be null when the effective type matches no case.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value = null;
            ActionsNode parent = this.Parent as ActionsNode;
            if (parent != null)
            {
                // This stage switches on this.Type, while the fallback stage switches on
                // GetEffectiveActionType, so the two stages can see different types.
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        value = parent.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = parent.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        value = parent.GetLayoutDefinedButtonClassValue();
                        break;
                }
            }

            if (value == null)
            {
                ActionTypeEnum actionType = this.GetEffectiveActionType();
                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        // Text actions default to an empty class name rather than to no class.
                        value = new ClassType(this.Model, "");
                        break;
                    case ActionTypeEnum.Image:
                        value = new ClassType(this.Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Button:
                        // The export button class applies only to an action in an ActionsNode
                        // directly under a grid whose Position is "Downloads Section".
                        if (parent != null && (this.Parent.Parent is BaseGridNode) && Position == "Downloads Section")
                        {
                            IStandardAction standardAction = GlobalSettings.ExportStandardAction as IStandardAction;
                            // If the global export action is not an IStandardAction, the ClassType
                            // is built with a null class name.
                            value = new ClassType(this.Model, standardAction != null ? standardAction.ButtonClass : null);
                        }
                        else
                        {
                            WebFormNode wf = this.FormDesignerPart.RootElement as WebFormNode;
                            // The non-grid button class depends on the web form generator:
                            // GXUI_Class uses "Button_Standard", and every other generator uses
                            // the other class.
                            if (wf.WebFormGenerator == WebFormGenerators_Enum.GXUI_Class)
                                value = new ClassType(this.Model, "Button_Standard");
                            else
                                value = new ClassType(this.Model, "LanviRaButton_MainAction");
                        }
                        break;
                }
            }

            return value;
        }
        #endregion Default values

        /// <summary>
        /// Decides which properties the designer shows. It returns only for the names listed here
        /// and passes all others to the base implementation.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    // Position is shown only for an action in an ActionsNode that belongs to a
                    // grid.
                    if (this.Parent is ActionsNode)
                        return this.Parent.Parent is BaseGridNode;
                    return false;

                case "Type":
                    // Actions inside a group hide Type, Theme and ReturnOnClick.
                    return !(this.Parent is ActionGroupNode);

                case "Theme":
                    return !(this.Parent is ActionGroupNode);

                case "ImageColumnWidth":
                    // Both conditions must hold: the Type from the bag must be Image, and the
                    // parent must be a grid column.
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        return false;
                    return this.Parent is GridColumnsNode;

                case "ShowActionOnlyIfAvailable":
                    // Accepts two shapes: grid → ActionsNode → action, and grid → ActionsNode →
                    // group → action.
                    if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
                        return true;
                    else if ((this.Parent is ActionGroupNode) &&
					    (this.Parent.Parent is ActionsNode) &&
					    (this.Parent.Parent.Parent is BaseGridNode))
                        return true;
                    else
                        return false;

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The GXUI_Class generator hides all four flags. Other generators show them
                    // everywhere except in grid columns, where they appear only when
                    // MoveToOverflowMenu is "Never". That check reads the node's stored property,
                    // not the propertyBag argument.
                    var webPanelGenerator = this.FormDesignerPart.RootElement as WebFormNode;
                    if (webPanelGenerator.WebFormGenerator == WebFormGenerators_Enum.GXUI_Class)
                        return false;

                    if (!(this.Parent is GridColumnsNode))
                        return true;

                    return MoveToOverflowMenu == "Never";

                case "MoveToOverflowMenu":
                    // The overflow choice applies only to actions that are grid columns.
                    return this.Parent is GridColumnsNode;

                case "ReturnOnClick":
                    return !(this.Parent is ActionGroupNode);

                case "Region":
                    // This is the complement of the Position rule under an ActionsNode. Both
                    // Region and Position are hidden for any other parent.
                    if (this.Parent is ActionsNode)
						return !(this.Parent.Parent is BaseGridNode);
                    else
                        return false;
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Only Type has a real rule. Button is refused in grid columns, which matches both
        /// generators throwing for a Button there.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                    {
                        if (this.Parent is GridColumnsNode)
                            return false;
                    }
                    return true;

                case "Theme":
                    // Any Theme value is accepted.
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }


        /// <summary>
        /// Emits the relative-position warning through the shared property definition and always
        /// returns true, so this node never blocks validation.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {            
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
        }

        #region INode Members

        /// <summary>
        /// Shows InternalName in the tree when it is set, and otherwise falls back to the base
        /// caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!string.IsNullOrEmpty(this.InternalName))
                    return this.InternalName;
                else
                    return base.InternalCaption;
            }
        }
        #endregion
        #region IWebFormAction Members

        /// <summary>
        /// The action's id for IWebFormAction is the node's Name.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Each ActionNode reports that it should be generated, whatever its parent.
        /// </summary>
        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        /// <summary>
        /// Builds markup with the Jalnora.Genexus.Common.Helpers.WebForm helpers. An action inside
        /// a group yields an empty string here, whereas GetAbstractWebForm throws for it. In a grid
        /// column, Text and Image become grid variables. Outside a grid, Image and Button become
        /// controls named from "ActionControl", and Text becomes a variable.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Parent is ActionGroupNode)
                return sb.ToString();

            if (this.Parent is GridColumnsNode)
            {
                Dictionary<string, object> aparameters = new Dictionary<string, object>();
                switch (this.Type)
                {
                    case ActionTypeEnum.Text:
                        // The click event is the node's own generated event name when EventType
                        // equals EventId, and "Enter" otherwise. Every branch below uses the same
                        // rule.
                        aparameters["eventGX"] = (EventType == EventId ? this.GetEventNameFromId("Event") : "Enter");
                        aparameters["ColReadOnly"] = true;
                        aparameters["ReturnOnClick"] = ReturnOnClick;

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, aparameters));
                        break;

                    case ActionTypeEnum.Image:
                        // A width of 0 leaves the column auto-sized. For example, a width of 40
                        // sets ColAutoResize to false and ColWidth to 40.
                        if (ImageColumnWidth > 0)
                        {
                            aparameters["ColAutoResize"] = false;
                            aparameters["ColWidth"] = ImageColumnWidth;
                        }
                        aparameters["eventGX"] = (EventType == EventId ? this.GetEventNameFromId("Event") : "Enter");
                        aparameters["ReturnOnClick"] = ReturnOnClick;
                        // The alt attribute is added only when AlternateText is non-null, and an
                        // empty string still counts as set.
                        if (AlternateText != null)
                        {
                            aparameters.Add("alt", AlternateText);
                        }

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, aparameters));
                        break;

                    case ActionTypeEnum.Button:
                        // Throws rather than emitting markup, so a Button that reaches a grid
                        // column stops generation with a designer error.
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
            }
            else
            {
                switch (this.Type)
                {
                    case ActionTypeEnum.Image:
                        string imageTheme = Theme.ToString();
                        Jalnora.Genexus.Common.Objects.Image image = null;
                        string imageName = string.Empty;
                        // The image name stays empty when no image is set or when the KB object
                        // does not resolve to an Image, and it is otherwise the object's key as a
                        // string.
                        if (Image != null)
                            image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                        if (image != null)
                            imageName = image.Key.ToString();

                        Dictionary<string, object> iparameters = new Dictionary<string, object>();
                        if (AlternateText != null)
                        {
                            iparameters.Add("alt", AlternateText);
                        }

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), imageTheme, imageName,
                            (EventType == EventId ? this.GetEventNameFromId("Event") : "Enter"), Tooltip, iparameters));
                        break;

                    case ActionTypeEnum.Text:
                        string textTheme;
                        // Text actions tolerate a null Theme by using an empty class.
                        if (Theme != null)
                            textTheme = Theme.ToString();
                        else
                            textTheme = string.Empty;

                        Dictionary<string, object> tparameters = new Dictionary<string, object>();
                        tparameters.Add("eventGX", (EventType == EventId ? this.GetEventNameFromId("Event") : "Enter"));
                        // The Text action is emitted as a read-only variable, with the tooltip as
                        // its title.
                        tparameters.Add("ReadOnly", true);
                        tparameters.Add("title", Tooltip);

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), textTheme, null, tparameters));
                        break;

                    case ActionTypeEnum.Button:
                        string buttonTheme = Theme.ToString();
                        Dictionary<string, object> bparameters = new Dictionary<string, object>();
                        bparameters.Add("title", Tooltip);

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), buttonTheme, Caption,
                            (EventType == EventId ? this.GetEventNameFromId("Event") : "Enter"), bparameters));
                        break;
                }
            }

            return sb.ToString();
        }

        #region Generation Helpers

        /// <summary>
        /// Builds the grid-column markup through WebLayoutHelper for GetAbstractWebForm. It uses
        /// GetEffectiveActionType, adds the responsive column classes as ColumnClass, and throws
        /// for Button.
        /// </summary>
        internal string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> aparameters = new Dictionary<string, object>();
            CssClasses columnClasses = this.GetColumnClassListForAction();
            ActionTypeEnum actionType = this.GetEffectiveActionType();

            string variableName = this.GetVariableNameFromId("Action");

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);

                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        aparameters["ColAutoResize"] = false;
                        aparameters["ColWidth"] = ImageColumnWidth;
                    }
                    aparameters["eventGX"] = (EventType == EventId ? GetEventNameFromId("Event") : "Enter");
                    aparameters["ReturnOnClick"] = ReturnOnClick;
                    // The column class string comes from GetColumnClassListForAction, so group
                    // members get the invisible-column classes.
                    aparameters["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                    if (AlternateText != null)
                    {
                        aparameters.Add("alt", AlternateText);
                    }

                    sb.Append(WebLayoutHelper.SimpleGridVariable(variableName, Theme.ToString(), "", null, aparameters));
                    break;

                case ActionTypeEnum.Text:
                    aparameters["eventGX"] = (EventType == EventId ? this.GetEventNameFromId("Event") : "Enter");
                    aparameters["ColReadOnly"] = true;
                    aparameters["ReturnOnClick"] = ReturnOnClick;
                    // Only Text columns pass the node's Visible value as ColVisible.
                    aparameters["ColVisible"] = Visible;
                    aparameters["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

                    string baseTheme;
                    if (Theme == null)
                    {
                        baseTheme = string.Empty;
                    }
                    else
                    {
                        baseTheme = Theme.ToString();
                    }

                    // Adds "K2BT_TextAction" to the theme through UniqueWordList before the markup
                    // is built. A null Theme starts from an empty string.
                    string finalTheme = UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(variableName, finalTheme, "", null, aparameters));
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Direct grid-column actions get responsive classes built from MoveToOverflowMenu and the
        /// four ShowIn flags. Group members always get K2BT_InvisibleColumn, ActionColumn and the
        /// group's column class. They also get ActionVisibleOnRowHover when the general setting
        /// GridActionsVisibility is OnRowHover.
        /// </summary>
        private CssClasses GetColumnClassListForAction()
        {
            if (!(this.Parent is ActionGroupNode))
            {
                return WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            var result = new CssClasses();
            result.AddClass("K2BT_InvisibleColumn");
            result.AddClass("ActionColumn");
            // The 'as' cast cannot give null here, because this branch is reached only when the
            // parent is an ActionGroupNode.
            result.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());

            var settings = SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model);
            if (settings.GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnRowHover)
            {
                result.AddClass("ActionVisibleOnRowHover");
            }
           
            return result;
        }

        /// <summary>
        /// Static, so it reads no node state and can be called with any values. For each type it
        /// appends that type's responsive class to baseTheme, separated by a space. For example,
        /// "Button_Standard" becomes "Button_Standard " followed by the responsive button class.
        /// Image ignores caption and variableName, Button ignores image and variableName, and Text
        /// ignores controlName, image and alternateText.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, 
                string variableName, string caption, string eventName, string tooltip, string alternateText, 
                bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            Dictionary<string, object> aparameters = new Dictionary<string, object>();
            Dictionary<string, object> iparameters = new Dictionary<string, object>();
            
            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    // Image controls get the responsive image class, with the tooltip as title and
                    // an optional alt.
                    baseTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    string imageName = string.Empty;
                    if (image != null)
                        imageName = image.Key.ToString();

                    iparameters.Add("eventGX", eventName);
                    iparameters.Add("title", tooltip);
                    if (alternateText != null)
                        iparameters.Add("alt", alternateText);

                    return WebLayoutHelper.Image(controlName, baseTheme, imageName, iparameters);

                case ActionTypeEnum.Text:
                    // Text actions use the responsive attribute class and are emitted read-only
                    // with the label suppressed ("labelPosition" None).
                    string finalTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    aparameters.Add("eventGX", eventName);
                    aparameters.Add("ReadOnly", true);
                    aparameters.Add("title", tooltip);
                    aparameters["labelPosition"] = "None";

                    return WebLayoutHelper.Variable(variableName, finalTheme, "", null, aparameters);

                case ActionTypeEnum.Button:
                    // Button controls get the responsive button class and the tooltip as title.
                    // The caption becomes the button text.
                    baseTheme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    aparameters.Add("title", tooltip);

                    return WebLayoutHelper.Button(controlName, baseTheme, caption, eventName, aparameters);
            }

            // Returns null when actionType matches none of the three cases.
            return null;
        }

        /// <summary>
        /// Collects the inputs for the static builder per type. Every type uses the Event name
        /// only when EventType is EventId; otherwise the click raises Enter.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            // Only the inputs the chosen type needs are filled in, and the rest stay null, which
            // the static builder ignores for that type.
            Jalnora.Genexus.Common.Objects.Image image = null;
            string theme = null;
            string variableName = null; 
            string controlName = null;
            string eventName = null;

            ActionTypeEnum actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    if (Image != null)
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                    eventName = (this.EventType == EventId ? this.GetEventNameFromId("Event") : "Enter");
                    theme = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    break;

                case ActionTypeEnum.Text:
                    string finalTheme;
                    if (Theme != null)
                        finalTheme = Theme.ToString();
                    else
                        finalTheme = string.Empty;

                    // As in the grid path, Text actions get "K2BT_TextAction" added to their
                    // theme.
                    theme = UniqueWordList.AddUniqueWord(finalTheme, "K2BT_TextAction");
                    variableName = this.GetVariableNameFromId("Action");
                    eventName = (this.EventType == EventId ? this.GetEventNameFromId("Event") : "Enter");
                    break;

                case ActionTypeEnum.Button:
                    theme = this.Theme.ToString();
                    controlName = this.GetControlNameFromId("ActionControl");
                    eventName = (this.EventType == EventId ? this.GetEventNameFromId("Event") : "Enter");
                    break;
            }

            // Passes this.Type rather than the effective type, together with Caption, Tooltip,
            // AlternateText and the four ShowIn flags read from the node.
            return GenerateActionOutsideGrid(this.Type, theme, image, controlName,
                variableName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }
        #endregion

        #endregion

        #region IWebFormGenerator Members

        /// <summary>
        /// Throws for an action inside a group, because such an action has no standalone markup.
        /// Grid-column actions go to GenerateActionInGrid, and all others go to the instance
        /// GenerateActionOutsideGrid.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ActionGroupNode)
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

            if (!(this.Parent is GridColumnsNode))
            {
                return GenerateActionOutsideGrid();
            }
            else
            {
                return GenerateActionInGrid();
            }
        }
        #endregion

        #region ISequentialMethodGenerator Members
        /// <summary>
        /// Appends a line of the form "&amp;&lt;variable&gt;.ColumnHeaderClass = &lt;classes&gt;".
        /// Under the GXUI_Class generator the class list stays empty, and otherwise it is the same
        /// list used for the column markup.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string varName = "&" + this.GetVariableNameFromId("Action");
            CssClasses columnClass = new CssClasses();
            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
            if (webForm.WebFormGenerator != WebFormGenerators_Enum.GXUI_Class)
            {
                columnClass = this.GetColumnClassListForAction();
            }

            string colHeaderClassText = ((string)columnClass.GetValueForEventCodeAssignment());

            sb.AppendLine(varName + ".ColumnHeaderClass = " + colHeaderClassText);
        }
        #endregion

        #region IStandardGridActionColumn

        /// <summary>
        /// Appends "&amp;&lt;variable&gt;.ColumnClass = &lt;classes&gt;" with the same class choice
        /// as the header. When rowClass is non-empty it is added to that list, so a row-specific
        /// class joins the column classes.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string objectName = "&" + this.GetVariableNameFromId("Action");

            CssClasses columnClass = new CssClasses();
            WebFormNode webForm = this.FormDesignerPart.RootElement as WebFormNode;
            if (webForm.WebFormGenerator != WebFormGenerators_Enum.GXUI_Class)
            {
                columnClass = GetColumnClassListForAction();
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClass.AddClass(rowClass);
            }

            sb.AppendLine(objectName + ".ColumnClass = " + columnClass.GetValueForEventCodeAssignment());
        }

        /// <summary>
        /// Builds the event-code test for whether the action is shown. Button and Image check their
        /// "ActionControl" control, and Text checks its "&amp;" variable. Any other Type throws
        /// NotImplementedException with the InternalName.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            var actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
            }
        }

        /// <summary>
        /// The order of the checks matters. A condition text or enabled security returns true
        /// before row selection is looked at. When the effective row selection is Row, the result
        /// is false even if ShowActionOnlyIfAvailable is set. Otherwise that property decides.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (!string.IsNullOrEmpty(this.GetConditionText()))
                return true;
            if (this.HasSecurityEnabled)
                return true;
            if (this.EffectiveRowSelection() == RowSelection_Enum.Row)
                return false;

            return this.ShowActionOnlyIfAvailable;
        }

        #endregion

        #region ISequentialVariableGenerator

        /// <summary>
        /// Uses the effective type. Image actions in grid columns are emitted as grid variables, so
        /// their name is "&amp;" plus the variable name instead of the control name.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                ActionTypeEnum actionType = this.GetEffectiveActionType();
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        return this.GetControlNameFromId("ActionControl");

                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                            return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                        return this.GetControlNameFromId("ActionControl");

                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                // Reaching this line means the effective type matched no case, and the message
                // reports this.Type.
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        /// <summary>
        /// "Action" is the same id string passed to GetVariableNameFromId throughout this node.
        /// </summary>
        internal override string VariableInternalId
        {
            get { return "Action"; }
        }
        #endregion

        #region Action Helpers

        /// <summary>
        /// An action counts as a combo action exactly when its parent is an ActionGroupNode.
        /// </summary>
        public override bool IsComboAction
        {
            get
            {
                return (this.Parent is ActionGroupNode);
            }
        }

		/// <summary>
		/// Return grid if it is in a grid, else null
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				// Actions directly in grid columns, or in a group that sits in grid columns,
				// return their nearest BaseGridNode ancestor. Otherwise the nearest
				// FreeStyleSection ancestor, if there is one, supplies the grid. Null is returned
				// when neither applies.
				if ((this.Parent is GridColumnsNode) || ((this.Parent is ActionGroupNode) && (this.Parent.Parent is GridColumnsNode)))
				{
					return this.GetParent<BaseGridNode>();
				}
				else
				{
					// Looks upward with the "ancestor::FreeStyleSection" selection and casts the
					// result directly, so a match must be a FreeStyleSectionNode.
					FreeStyleSectionNode freeSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
					if (freeSection != null)
					{
						return freeSection.GetParent<BaseGridNode>();
					}
				}
				return null;
			}
		}
		#endregion

        #region IContainerControl (Actions)
        /// <summary>
        /// Resolves the container table declared by the ControlDef attribute on this class through
        /// its "ContainerTable" id.
        /// </summary>
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }
		#endregion IContainerControl (Actions)

		#region IHelpAdaptable

		/// <summary>
		/// Returns a fixed help page id.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19952;
		}

		#endregion IHelpAdaptable

        #region INodeGetName

        /// <summary>
        /// The node's name for INodeGetName is its InternalName, which may be null or empty when
        /// none is set.
        /// </summary>
        public string GetName()
        {
            return this.InternalName;
        }
		#endregion
    }
}
