/*
 * Defines the designer node for one action (text, image or button) in a web panel form: its
 * editable properties and the form markup and event code it emits. GetDefaultValue,
 * IsVisibleProperty and IsValid compute property defaults, visibility and validity from the
 * property name and from where the node sits: directly under a grid's columns, inside an action
 * group, or under an actions node that may or may not belong to a grid. Generation follows the
 * same placement split. GetAbstractWebForm routes grid-column actions to GenerateActionInGrid and
 * other actions to the instance GenerateActionOutsideGrid, which gathers theme, names and event
 * and hands them to the static overload; action-group members are refused there.
 * GetColumnClassListForAction builds the grid column class lists, which feed both the markup and
 * the emitted ColumnHeaderClass and ColumnClass assignments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using Artech.Common.Properties;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.Helpers;
using LanviRa.Utils;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Diagnostics;
using Artech.Udm.Framework;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node as "Action" and declares a visible container table control named from the
    /// pattern ActionContainerTable_{InternalName}; GetTableContainerControlName resolves that
    /// control through the same "ContainerTable" id.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(global::LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.TABLE, ControlVisibilityType_Enum.VISIBLE, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator,
                              IAbstractWebFormGenerator, IMethodsGenerator,
                              INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues,
                              IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// The default and allowed values of Type come from the "Type" cases of GetDefaultValue and
        /// IsValid below: Button is rejected under GridColumnsNode, and Text is the default there.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Stored through ElementRelativePositionProperty rather than the node's GetPropertyValue
        /// and SetPropertyValue accessors; InternalValidateData reports its warning through the
        /// same property class.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }

        /// <summary>
        /// When no value is set, GetDefaultValue supplies one from GetThemeDefaultValue, which
        /// depends on Type; IsVisibleProperty hides it for members of an action group.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Category("Appearance")]
        [Description("Class")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ClassType Theme
        {
            get { return GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Width of the grid column of an image action. Zero leaves the column auto-sizing, because
        /// generation only sets ColAutoResize and ColWidth when the width is greater than zero. The
        /// default comes from the designer settings' ImageActionColumnWidth.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

		/// <summary>
		/// Shown only for actions under an ActionsNode that is not inside a grid; Position plays
		/// the same role for actions of a grid's actions node.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [Description("Position")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

		/// <summary>
		/// Choices come from GetValues, which lists the action regions of the active layout object.
		/// The value "Downloads Section" also switches the button theme default to the export
		/// action's class.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Choices come from CommonGenerationHelpers.MoveToOverflowMenuValues and the default is
		/// "Never". It is visible only for grid-column actions, where any value other than "Never"
		/// hides the four ShowIn breakpoint flags.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Layout")]
		public string MoveToOverflowMenu
		{
			get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
			set { SetPropertyValue("MoveToOverflowMenu", value); }
		}

		/// <summary>
		/// Passed as the ReturnOnClick parameter of the grid variables this node generates; hidden
		/// for action-group members.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}
		  
/// <summary>
/// The four ShowIn flags form a default chain: ShowInExtraSmall defaults to the value of
/// ShowInSmall, which defaults to ShowInMedium, which defaults to ShowInLarge, whose default is
/// true. So setting only ShowInLarge to false makes all four read false, unless a smaller one is
/// set explicitly.
/// </summary>
[NodePropertyDefinition] 
[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")] 
[BaseDesignerNodeDefaultValueResolver("ShowInSmall")] 
[Category("Responsive Design")] 
public bool ShowInExtraSmall 
{ 
get { return GetPropertyValue<bool>("ShowInExtraSmall"); } 
set { SetPropertyValue("ShowInExtraSmall", value); } 
} 
 
[NodePropertyDefinition] 
[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")] 
[BaseDesignerNodeDefaultValueResolver("ShowInMedium")] 
[Category("Responsive Design")] 
public bool ShowInSmall 
{ 
get { return GetPropertyValue<bool>("ShowInSmall"); } 
set { SetPropertyValue("ShowInSmall", value); } 
} 
 
[NodePropertyDefinition] 
[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")] 
[BaseDesignerNodeDefaultValueResolver("ShowInLarge")] 
[Category("Responsive Design")] 
public bool ShowInMedium 
{ 
get { return GetPropertyValue<bool>("ShowInMedium"); } 
set { SetPropertyValue("ShowInMedium", value); } 
} 
 
/// <summary>
/// Root of the breakpoint default chain. Like the other three flags, it is visible only when the
/// root form's generator is the GeneXus value of WebFormGenerators_Enum.
/// </summary>
[NodePropertyDefinition] 
[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")] 
[DefaultValue(true)] 
[Category("Responsive Design")] 
public bool ShowInLarge 
{ 
get { return GetPropertyValue<bool>("ShowInLarge"); } 
set { SetPropertyValue("ShowInLarge", value); } 
} 

		/// <summary>
		/// Only shown for actions of a grid. HasConditionalVisibility returns this flag when row
		/// selection is in effect, and the default comes from the designer settings'
		/// ShowActionsOnlyIfAvailable.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

        /// <summary>
        /// Supplies the option lists for the two properties marked with
        /// BaseDesignerNodeValuesResolver; any other name yields an empty sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    {
                        LayoutObject layoutObject = null;

                        WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                        // The layout object depends on the root form's generator: the responsive
                        // layout object for the GeneXus generator, the classic layout object
                        // otherwise. Both are looked up through LayoutObjectCache with the part's
                        // model.
                        if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.GeneXus)
                            layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                        else
                            layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);

                        // Each region name serves as both the stored value and the displayed text.
                        return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
                    }
                case "MoveToOverflowMenu":
                    {
                        return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
                    }
            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Returns true when it produced a value. The switch covers the properties whose defaults
        /// depend on this node's placement, on designer settings or on other properties in the bag;
        /// every other name goes to the base class.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    value = GetThemeDefaultValue();
                    // GetThemeDefaultValue can yield null, and then the caller is told that no
                    // default exists.
                    return value != null;

                case "MoveToOverflowMenu":
                    value = "Never";
                    return true;
						
				// Each breakpoint reads the next larger one from the same bag, which builds the
				// ExtraSmall-to-Large chain described on the properties.
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
						
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
						
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

                case "Type":
                    value = null;
                    // Grid-column actions default to Text because IsValid rejects Button there.
                    // Under an ActionsNode the parent's preferred type is used, and Button is the
                    // fallback when that is null or when the parent is of any other kind.
                    if (this.Parent is GridColumnsNode)
                        value = ActionTypeEnum.Text;
                    else
                    {
                        if (this.Parent is ActionsNode)
                            value = (this.Parent as ActionsNode).GetDefaultActionType();
                        if (value == null)
                            value = ActionTypeEnum.Button;
                    }
                    return true;

                case "Tooltip":
                    // Only image actions derive a tooltip, built from InternalName by inserting a
                    // space at each lowercase-to-uppercase boundary. For example, "DeleteCustomer"
                    // becomes "Delete Customer", while "XMLExport" stays unchanged because no
                    // lowercase letter precedes an uppercase one. Other types default to an empty
                    // tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;

                case "ImageColumnWidth":
                    // Both settings-based defaults are read from the part's
                    // WebPanelDesignerSettings through GetSettingsProperties.
                    value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;

				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable; 
					return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Resolves a theme in two stages. The first stage asks the parent actions node for the
        /// class its layout defines for the declared Type. If that gives nothing, the second stage
        /// picks a fixed class chosen by the effective action type.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object defaultValue = null;

            if (this.Parent is ActionsNode)
            {
                ActionsNode actionsNode = this.Parent as ActionsNode;
                ActionTypeEnum type = this.Type;
                switch (type)
                {
                    case ActionTypeEnum.Button:
                        defaultValue = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;

                    case ActionTypeEnum.Image:
                        defaultValue = actionsNode.GetLayoutDefinedImageClassValue();
                        break;

                    case ActionTypeEnum.Text:
                        defaultValue = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            if (defaultValue != null)
                return defaultValue;

            // The fallback stage switches on GetEffectiveActionType, not on the declared Type used
            // by the first stage.
            ActionTypeEnum effectiveType = this.GetEffectiveActionType();
            switch (effectiveType)
            {
                case ActionTypeEnum.Image:
                    defaultValue = new ClassType(this.Model, "Image_Action");
                    break;

                case ActionTypeEnum.Button:
                    // A button in a grid's actions placed in "Downloads Section" takes the
                    // ButtonClass of the export standard action from GlobalSettings; if there is
                    // no such action, ClassType receives a null name. Outside that case the class
                    // depends on the generator: "Button_Standard" for non-GeneXus forms and
                    // "LanviRaButton_MainAction" for GeneXus ones.
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && this.Position == "Downloads Section")
                    {
                        IStandardAction exportAction = GlobalSettings.GetExportStandardAction(this.Model);
                        defaultValue = new ClassType(this.Model, exportAction?.ButtonClass);
                    }
                    else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus)
                        defaultValue = new ClassType(this.Model, "Button_Standard");
                    else
                        defaultValue = new ClassType(this.Model, "LanviRaButton_MainAction");
                    break;

                case ActionTypeEnum.Text:
                    // Text actions get a ClassType with an empty name rather than null, so
                    // GetDefaultValue still reports that a default exists.
                    defaultValue = new ClassType(this.Model, string.Empty);
                    break;
            }

            return defaultValue;
        }

        /// <summary>
        /// Visibility depends mostly on the parent chain. Position and Region never show together:
        /// both require an ActionsNode parent, but they differ on whether that node's parent is a
        /// BaseGridNode.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Theme":
                case "Type":
                case "ReturnOnClick":
                    // These three are hidden for members of an ActionGroupNode; GetWebForm also
                    // produces nothing for such members.
                    return !(Parent is ActionGroupNode);

                case "MoveToOverflowMenu":
                    return Parent is GridColumnsNode;

                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    // The breakpoint flags only show for the GeneXus generator. Under grid columns
                    // they also disappear once MoveToOverflowMenu holds anything but "Never".
                    if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.GeneXus)
                        return false;
                    if (Parent is GridColumnsNode)
                        return MoveToOverflowMenu == "Never";
                    return true;

                case "ImageColumnWidth":
                    // Reads Type from the supplied property bag, not from this node's own Type
                    // property.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
                          Parent is GridColumnsNode;
					case "Position":
						return Parent is ActionsNode && Parent.Parent is BaseGridNode;
					case "Region":
						return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);

					case "ShowActionOnlyIfAvailable":
					{	
						// True for an action directly under a grid's actions node. Also true for
						// an action inside a group that itself sits in a grid's actions node,
						// which means walking three parent levels.
						return (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
								|| (this.Parent is ActionGroupNode
									&& this.Parent.Parent is ActionsNode
									&& this.Parent.Parent.Parent is BaseGridNode);
					}
					
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        /// <summary>
        /// Type Button is rejected under grid columns, matching the exceptions that GetWebForm and
        /// GenerateActionInGrid throw for that pairing. Any Theme value is accepted.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
                        return false;
                    return true;
                case "Theme":
                    return true;
            }

            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Only emits the ElementRelativePosition warning; returning true means this override never
        /// fails validation.
        /// </summary>
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
            return true;
        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption
        {
			get {
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        /// <summary>
        /// The IWebFormAction id is Name, while GetName and InternalCaption use InternalName.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return this.Name; }
        }

        /// <summary>
        /// Every action node reports itself as needing generation.
        /// </summary>
        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        /// <summary>
        /// Builds classic form markup, chosen by placement. Action-group members produce an empty
        /// string. Grid-column actions become grid variables, and a Button there throws. Other
        /// actions become a variable, an image or a button control.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            if (this.Parent is ActionGroupNode)
                return sb.ToString();

            ActionTypeEnum type = this.Type;
            string theme = null;
            Dictionary<string, object> parms = null;
            // Compares the underlying integer values of the two enums. A Click event uses the name
            // derived from the "Event" id; any other event type falls back to "Enter".
            string externalEvent = ((int)this.EventType == (int)EventType_Enum.Click) ? this.GetEventNameFromId("Event") : "Enter";
            if (this.Parent is GridColumnsNode)
            {
                parms = new Dictionary<string, object>();
                switch (type)
                {
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                    case ActionTypeEnum.Image:
                        // With ImageColumnWidth 40, this adds ColAutoResize false and ColWidth 40.
                        // With 0, neither parameter is set and the column keeps automatic sizing.
                        if (this.ImageColumnWidth > 0)
                        {
                            parms["ColAutoResize"] = false;
                            parms["ColWidth"] = this.ImageColumnWidth;
                        }
                        parms["eventGX"] = externalEvent;
                        parms["ReturnOnClick"] = this.ReturnOnClick;
                        // When AlternateText is null, the alt parameter is left out entirely
                        // rather than sent empty.
                        if (AlternateText != null)
                            parms.Add("alt", AlternateText);
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, parms));
                        break;
                    case ActionTypeEnum.Text:
                        parms["eventGX"] = externalEvent;
                        parms["ColReadOnly"] = true;
                        parms["ReturnOnClick"] = this.ReturnOnClick;
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, parms));
                        break;
                }
            }
            else
            {
                switch (type)
                {
                    case ActionTypeEnum.Text:
                        // A null Theme becomes an empty class string for text actions.
                        if (Theme != null)
                            theme = Theme.ToString();
                        else
                            theme = string.Empty;
                        parms = new Dictionary<string, object>();
                        parms.Add("eventGX", externalEvent);
                        parms.Add("ReadOnly", true);
                        parms.Add("title", Tooltip);
                        sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, parms));
                        break;

                    case ActionTypeEnum.Image:
                        theme = Theme.ToString();
                        KBObjectReference imageReference = Image;
                        Jalnora.Genexus.Common.Objects.Image image = null;
                        string imageString = string.Empty;
                        // The image key is filled only when the reference resolves to an Image
                        // object in the part's model; otherwise an empty string is passed as the
                        // image.
                        if (imageReference != null)
                            image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                        if (image != null)
                            imageString = image.Key.ToString();
                        parms = new Dictionary<string, object>();
                        if (AlternateText != null)
                            parms.Add("alt", AlternateText);
                        sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, imageString,
                                                               externalEvent, Tooltip, parms));
                        break;

                    case ActionTypeEnum.Button:
                        theme = Theme.ToString();
                        parms = new Dictionary<string, object>();
                        parms.Add("title", Tooltip);
                        sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), theme,
                                                                       Caption, externalEvent, parms));
                        break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Layout-based variant for grid columns. Unlike GetWebForm, it switches on the effective
        /// action type and also sets ColVisible and ColumnClass, the latter from
        /// GetColumnClassListForAction.
        /// </summary>
        internal string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> parms = new Dictionary<string, object>();
            Strings.CssClasses classList = this.GetColumnClassListForAction();
            ActionTypeEnum actionType = GetEffectiveActionType();
            string externalEvent = ((int)this.EventType == (int)EventType_Enum.Click) ? this.GetEventNameFromId("Event") : "Enter";
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    parms["eventGX"] = externalEvent;
                    parms["ColReadOnly"] = true;
                    parms["ReturnOnClick"] = this.ReturnOnClick;
                    parms["ColVisible"] = this.Visible;
                    parms["ColumnClass"] = classList.GetValueForWebFormProperty();

                    string background;
                    if (this.Theme != null)
                        background = this.Theme.ToString();
                    else
                        background = string.Empty;
                    // The text action class is the theme combined with K2BT_TextAction through
                    // Strings.UniqueWordList.AddUniqueWord.
                    string class_ = Strings.UniqueWordList.AddUniqueWord(background, "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), class_, "", null,
                      parms));
                    break;
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        parms["ColAutoResize"] = false;
                        parms["ColWidth"] = this.ImageColumnWidth;
                    }

                    parms["eventGX"] = externalEvent;
                    parms["ReturnOnClick"] = this.ReturnOnClick;
                    parms["ColumnClass"] = classList.GetValueForWebFormProperty();
                    if (AlternateText != null)
                        parms.Add("alt", AlternateText);
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null,
                        parms));
                    break;
                case ActionTypeEnum.Button:
                    // Buttons cannot be grid columns; IsValid already rejects this pairing when
                    // the property is edited.
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Action-group members get a fixed set of column classes plus the group's own column
        /// class, with ActionVisibleOnRowHover added when the general settings'
        /// GridActionsVisibility is OnRowHover. Standalone grid actions get responsive classes
        /// built from MoveToOverflowMenu and the four breakpoint flags.
        /// </summary>
        private Strings.CssClasses GetColumnClassListForAction()
        {
            Strings.CssClasses classList;
            if (this.Parent is ActionGroupNode)
            {
                classList = new Strings.CssClasses();
                classList.AddClass("K2BT_InvisibleColumn");
                classList.AddClass("ActionColumn");
                classList.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());
                if (K2BGeneralSettings.GetK2BGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnRowHover)
                {
                    classList.AddClass("ActionVisibleOnRowHover");
                }
            }
            else
            {
                classList = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            return classList;
        }

        #region Static members
        /// <param name="actionType">Indica si la acción es Texto, Imagen o Botón</param>
        /// <param name="baseTheme">Indica la clase del evento heredado del grupo de acciones o Nulo</param>
        /// <param name="image">Imagen a incluir en la acción si es del tipo Imagen en caso contrario es Null</param>
        /// <param name="controlName">Indica el nombre del control basado en el tipo Acción</param>
        /// <param name="variableName">Indica la variable que representa el control del evento (Label, Link, Etc)</param>
        /// <param name="caption">Indica el caption heredado del evento, en caso de ser Imagen Nulo</param>
        /// <param name="eventName">Indica el evento asociado si existiera</param>
        /// <param name="tooltip">Indica el tooltip heredado del evento</param>
        /// <returns>String que indica la cadena en el WebForm</returns>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme,
                                                       Jalnora.Genexus.Common.Objects.Image image,
                                                       string controlName, string variableName, string caption,
                                                       string eventName, string tooltip, string alternateText,
													   bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            // The class is baseTheme, then a space, then the responsive class for the action type.
            // For example, "Button_Standard" plus a responsive class R gives "Button_Standard R".
            // In C# a null baseTheme concatenates as empty, which leaves a leading space.
            string class_=null;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    class_ = baseTheme;
					class_ += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
                case ActionTypeEnum.Image:
                    class_ = baseTheme;
					class_ += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
                case ActionTypeEnum.Text:
                    class_ = baseTheme;
					class_ += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    break;
            }
            Dictionary<string, object> parms = null;
            // Button passes the event as a direct argument, while image and text pass it as the
            // eventGX parameter; text also suppresses its label with labelPosition "None". An
            // action type outside the three cases returns null.
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    parms = new Dictionary<string, object>();
                    parms.Add("title", tooltip);
                    return WebLayoutHelper.Button(controlName, class_, caption, eventName, parms);
                case ActionTypeEnum.Image:
                    string imageString = string.Empty;
                    if (image != null)
                        imageString = image.Key.ToString();
                    parms = new Dictionary<string, object>();
                    parms.Add("eventGX", eventName);
                    parms.Add("title", tooltip);
                    if (alternateText != null)
                        parms.Add("alt", alternateText);
                    return WebLayoutHelper.Image(controlName, class_, imageString, parms);
                case ActionTypeEnum.Text:
                    parms = new Dictionary<string, object>();
                    parms.Add("eventGX", eventName);
                    parms.Add("ReadOnly", true);
                    parms.Add("title", tooltip);
                    parms["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName, class_, "", null,
                                                              parms);
            }
            return null;
        }

        /// <summary>
        /// Collects the inputs for the static overload from this node. Text actions supply a
        /// variable name, while buttons and images supply a control name, so the unused name stays
        /// null.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Jalnora.Genexus.Common.Objects.Image image = null;
            string theme = null;
            string variableName = null;
            string actionId = null;
            string externalEvent = null;

            switch (this.Type)
            {
                case ActionTypeEnum.Text:
                    if (Theme != null)
                        theme = Theme.ToString();
                    else
                        theme = string.Empty;
                    // Same theme and K2BT_TextAction combination as the text branch of
                    // GenerateActionInGrid.
                    theme = Strings.UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
                    variableName = this.GetVariableNameFromId("Action");
                    if ((int)this.EventType == (int)EventType_Enum.Click)
                        externalEvent = this.GetEventNameFromId("Event");
                    else
                        externalEvent = "Enter";
                    break;
                case ActionTypeEnum.Button:
                    theme = Theme.ToString();
                    actionId = this.GetControlNameFromId("ActionControl");
                    if ((int)this.EventType == (int)EventType_Enum.Click)
                        externalEvent = this.GetEventNameFromId("Event");
                    else
                        externalEvent = "Enter";
                    break;
                case ActionTypeEnum.Image:
                    if (Image != null)
                        image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                    externalEvent = this.GetEventNameFromId("Event");
                    theme = Theme.ToString();
                    actionId = this.GetControlNameFromId("ActionControl");
                    break;
            }

			// The breakpoint flags let the static overload append the responsive class for the
			// chosen action type.
			var temp = GenerateActionOutsideGrid(this.Type, theme, image, actionId, variableName, Caption, externalEvent, Tooltip, AlternateText,
                                                     this.ShowInExtraSmall,
                                                     this.ShowInSmall,
                                                     this.ShowInMedium,
                                                     this.ShowInLarge);
			return temp;
        }

        #endregion

        /// <summary>
        /// Routes by parent: grid-column actions go to GenerateActionInGrid, any other non-group
        /// parent goes to GenerateActionOutsideGrid, and action-group members throw a
        /// WebPanelDesignerException.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (!(this.Parent is ActionGroupNode))
                if (!(this.Parent is GridColumnsNode))
                    return this.GenerateActionOutsideGrid();
                else
                    return GenerateActionInGrid();
            else
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
        }

        /// <summary>
        /// Appends one event-code line of the form "&amp;&lt;variable&gt;.ColumnHeaderClass =
        /// &lt;list&gt;". With a non-GeneXus generator the class list stays empty.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string variableId;
            string stringList;
            Strings.CssClasses classList;

			variableId = "&" + this.GetVariableNameFromId("Action");

			classList = new Strings.CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
				classList = this.GetColumnClassListForAction();

			stringList = classList.GetValueForEventCodeAssignment();

			sb.AppendLine(variableId + ".ColumnHeaderClass = " + stringList);
        }

        /// <summary>
        /// Same kind of assignment, but for ColumnClass. rowClass is added to the column classes
        /// when it is non-empty, so a non-GeneXus generator leaves only rowClass in the list.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {		
            string variableId = "&" + this.GetVariableNameFromId("Action");
            Strings.CssClasses classList = new Strings.CssClasses();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.GeneXus)
                classList = this.GetColumnClassListForAction();
            if (!string.IsNullOrEmpty(rowClass))
                classList.AddClass(rowClass);
            string stringList = classList.GetValueForEventCodeAssignment();
            sb.AppendLine(variableId + ".ColumnClass = " + stringList);
        }

        /// <summary>
        /// Produces condition text that tests whether the action is visible: buttons and images use
        /// the control name, text actions the &amp;-prefixed variable. Any other type throws
        /// NotImplementedException with InternalName in the message.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum actionType = this.Type;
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
        /// A non-empty condition text or enabled security is enough to return true. Otherwise, when
        /// EffectiveRowSelection is not NONE, the result is ShowActionOnlyIfAvailable; with no row
        /// selection the result is false.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (!string.IsNullOrEmpty(GetConditionText()))
                return true;
            if (HasSecurityEnabled)
                return true;
            if (EffectiveRowSelection() != RowSelectionValues.NONE)
                return ShowActionOnlyIfAvailable;
            return false;
        }

        /// <summary>
        /// Chosen by effective action type. Image actions under grid columns use the &amp;-prefixed
        /// variable, because they are generated as grid variables; elsewhere images and buttons use
        /// the control name. A type outside the three cases throws.
        /// </summary>
        internal override string ControlName
        {
            get {
                ActionTypeEnum type = GetEffectiveActionType();

                switch (type)
                {
                    case ActionTypeEnum.Button:
                        return this.GetControlNameFromId("ActionControl");

                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                            return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                        else
                            return this.GetControlNameFromId("ActionControl");

                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        internal override string VariableInternalId
        {
            // Matches the "Action" id that this class passes to GetVariableNameFromId.
            get { return "Action"; }
        }

        /// <summary>
        /// Combo actions are exactly the members of an ActionGroupNode, the case in which
        /// GetAbstractWebForm throws and GetWebForm returns an empty string.
        /// </summary>
        public override bool IsComboAction
        {
            get { return this.Parent is ActionGroupNode; }
        }

		/// <summary>
		/// Returns the grid whose rows hold this action. That covers an action directly in grid
		/// columns, an action in a group within grid columns, and an action with a FreeStyleSection
		/// ancestor, in which case that section's grid is returned. Otherwise the result is null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return this.GetParent<BaseGridNode>();
				if (this.Parent is ActionGroupNode)
				{
					if (this.Parent.Parent is GridColumnsNode)
						return this.GetParent<BaseGridNode>();
				}
				FreeStyleSectionNode _parentFsn = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (_parentFsn != null)
					return _parentFsn.GetParent<BaseGridNode>();
				return null;
			}
		}

        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }

        /// <summary>
        /// Returns InternalName, whereas IWebFormAction.Id returns Name.
        /// </summary>
        public string GetName()
        {
            return this.InternalName;
        }

	}
}
