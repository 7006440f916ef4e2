/*
 * Defines a designer node for one action, which renders as a button, an image or a read-only text
 * variable. How its properties behave depends mostly on the parent node kind (ActionsNode,
 * GridColumnsNode or ActionGroupNode) and on the root WebFormNode's generator. That logic lives in
 * the GetDefaultValue, IsVisibleProperty, IsValid and GetValues overrides, which the property
 * attributes point at. Markup comes from one of two paths: GetWebForm, or GetAbstractWebForm,
 * which picks GenerateActionInGrid or the outside-grid generator. Both paths build names from the
 * fixed ids "ActionControl", "Action" and "Event", so the form markup and the event-code lines
 * emitted for column classes and visibility checks refer to the same controls and variables.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Linq;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Reflection;
using LanviRa.Resources;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.Strings;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects.UIMetadata;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Udm.Framework.Dependencies;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using CssClasses = LanviRa.Utils.Strings.CssClasses;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a visible container table whose name is built from InternalName.
	/// GetTableContainerControlName looks up the same control through the matching "ContainerTable"
	/// id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription= "ActionName", CaptionProperties= "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Web, ControlVisibilityType_Enum.Visible, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Default, validity and visibility are re-resolved when the parent changes. The default
		/// comes from the "Type" case of GetDefaultValue. Theme and ImageColumnWidth name "Type" in
		/// their resolvers, so changing Type re-resolves them too.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Unlike the other properties, this value is read and written through the shared
		/// ElementRelativePositionProperty definition against Attributes. InternalValidateData uses
		/// the same definition to raise its warning.
		/// </summary>
		[NodePropertyDefinition( Definition = typeof( ElementRelativePositionProperty ) )]
		public override Jalnora.SELDAZO.Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue( Attributes ); }
			set { ElementRelativePositionProperty.Instance.SetValue( Attributes, value ); }
		}

		/// <summary>
		/// The getter goes through GetClassType instead of GetPropertyValue. The default is
		/// recomputed whenever Type changes, because the class names in GetThemeDefaultValue depend
		/// on the action type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Visible only for Image actions directly in grid columns, and its default comes from the
		/// designer settings. During generation only a value above zero fixes the column width, so
		/// 0 keeps auto-resize.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Region is shown only for actions in an ActionsNode that is not under a grid, which is
		/// exactly where Position is hidden.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The selectable values come from GetValues and are the layout object's action regions.
		/// The value "Downloads Section" changes the default button class in GetThemeDefaultValue.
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
		/// The default is "Never" and the property is shown only in grid columns. Any other value
		/// hides the four ShowIn flags there, because the overflow setting then drives the
		/// responsive column classes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public string MoveToOverflowMenu
		{
			get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
			set { SetPropertyValue("MoveToOverflowMenu", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The responsive flags cascade. Each smaller breakpoint defaults to the next larger one,
		/// ending at ShowInLarge, which defaults to true. Example: with ShowInLarge set to false
		/// and nothing else set, Medium, Small and ExtraSmall all resolve to false.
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
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the designer settings. HasConditionalVisibility consults this
		/// flag only when the action's effective row selection is not None.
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
		/// Supplies dropdown values for Position and MoveToOverflowMenu, using each string as both
		/// value and display text. Every other property name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			WebFormNode webFormNode;

			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
					// The WebPanels generator reads regions from the responsive layout object,
					// while any other generator uses the plain layout object. Both are fetched
					// through LayoutObjectCache for the current model.
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.WebPanels)
						layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					else
						layoutObject = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);

					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				case "MoveToOverflowMenu":
					return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// A true return means this node supplied the value. Any name not handled here falls
		/// through to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = properties.GetPropertyValue<string>("InternalName");
						// Image actions get a tooltip made from InternalName by inserting a space
						// wherever a lowercase letter is followed by an uppercase one.
						// "DeleteCustomer" becomes "Delete Customer", while "PDFExport" stays
						// unchanged because it has no lowercase-to-uppercase pair.
						value = Regex.Replace(value as string, "([a-z])([A-Z])", "$1 $2");
					}
					else
						value = string.Empty;
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Returns false when no default class could be determined, so the property
					// then has no default value.
					return value != null;
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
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
					// Grid columns default to Text because IsValid rejects Button there. Otherwise
					// the parent ActionsNode may supply a type, and Button is the fallback when it
					// returns null or the parent is some other node, such as an action group.
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
					}
					else
					{
						if (this.Parent is ActionsNode)
							value = ((ActionsNode)this.Parent).GetDefaultActionType();
						if (value == null)
							value = ActionTypeEnum.Button;
					}
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}
		/// <summary>
		/// Classes defined by the layout, taken from the parent ActionsNode, win first. Note that
		/// this first step switches on Type, while the fallback switches on GetEffectiveActionType.
		/// The fallback uses fixed class names, and Text gets an empty class.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object value = null;

			if (this.Parent is ActionsNode)
			{
				ActionsNode actionsNode = this.Parent as ActionsNode;
				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						value = actionsNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						value = actionsNode.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						value = actionsNode.GetLayoutDefinedTextClassValue();
						break;
				}
			}
			if (value != null)
				return value;

			ActionTypeEnum actionType = this.GetEffectiveActionType();
			switch (actionType)
			{
				case ActionTypeEnum.Image:
					value = new ClassType(Model, "Image_Action");
					break;
				case ActionTypeEnum.Text:
					value = new ClassType(Model, "");
					break;
				case ActionTypeEnum.Button:
					// A button in a grid's downloads section takes the export standard action's
					// ButtonClass. When no export action is configured, the ClassType is built
					// with a null name.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && Position == "Downloads Section")
					{
						IStandardAction exportAction = GlobalSettings.ExportStandardAction;
						value = new ClassType(Model, exportAction == null ? null : exportAction.ButtonClass);
					}
					else
					{
						// Otherwise the class depends on the generator: the WebPanels generator
						// uses the main-action button class, and other generators use the standard
						// button class.
						if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanels)
							value = new ClassType(Model, "LanviRaButton_MainAction");
						else
							value = new ClassType(Model, "Button_Standard");
					}
					break;
			}
			return value;
		}
		/// <summary>
		/// Visibility rules keyed by property name. Members of an ActionGroupNode hide Type,
		/// ReturnOnClick and Theme because the group renders them. Position and Region are mutually
		/// exclusive under an ActionsNode, split by whether the grandparent is a grid.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					if (this.Parent is ActionsNode)
						return this.Parent.Parent is BaseGridNode;
					else
						return false;
				case "Region":
					if (this.Parent is ActionsNode)
						return !(this.Parent.Parent is BaseGridNode);
					else
						return false;
				case "MoveToOverflowMenu":
					return this.Parent is GridColumnsNode;
				case "ReturnOnClick":
				case "Type":
					if (this.Parent is ActionGroupNode)
						return false;
					else
						return true;
				case "Theme":
					if (this.Parent is ActionGroupNode)
						return false;
					else
						return true;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The responsive flags exist only for the WebPanels generator. In grid columns
					// they also need MoveToOverflowMenu to be "Never"; note that this check reads
					// the node's stored value, not propertyBag.
					if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanels)
                    {
						if (this.Parent is GridColumnsNode)
						{
							return MoveToOverflowMenu == "Never";
						}
                        else
                        {
							return true;
						}
                    }
                    else
                    {
						return false;
					}
					
				case "ImageColumnWidth":
					// The width applies only to image actions placed directly in grid columns,
					// matching where GenerateActionInGrid and GetWebForm emit ColWidth.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return this.Parent is GridColumnsNode;
					else
						return false;
				case "ShowActionOnlyIfAvailable":
					// Shown for actions in a grid's ActionsNode, and for actions in a group inside
					// such an ActionsNode, which is checked three levels up.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
						return true;
					else if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
						return this.Parent.Parent.Parent is BaseGridNode;
					else
						return false;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Button is the only value refused, and only inside grid columns. This mirrors the
		/// exception both grid generators throw for buttons. Theme accepts any value.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button)
						if (this.Parent is GridColumnsNode)
							return false;
					return true;
				}
			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Never blocks validation: it can only add a warning about the relative position to
		/// output, and it returns true.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion( this, output );
			return true;
		}

		/// <summary>
		/// Shows InternalName when one is set, and falls back to the base caption when it is null
		/// or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		/// <summary>
		/// The web-form action id is Name, whereas GetName returns InternalName.
		/// </summary>
		string IWebFormAction.Id
		{
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// Actions inside an ActionGroupNode produce no markup here because the group renders them.
		/// Grid columns build a grid variable, and elsewhere Type selects a button, an image or a
		/// read-only variable.
		/// </summary>
		public override string GetWebForm( WebFormPart webFormPart )
		{
			StringBuilder output = new StringBuilder();
			if (this.Parent is ActionGroupNode)
			{
				return output.ToString();
			}

			ActionTypeEnum actionType = this.Type;
			Dictionary<string, object> properties;
			Dictionary<string, object> values;
			string theme;
			if (this.Parent is GridColumnsNode)
			{
				properties = new Dictionary<string, object>();
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						// Buttons cannot be grid columns. This throws at generation time as well
						// as being refused by IsValid.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:
						// Example: a width of 40 turns off ColAutoResize and sets ColWidth to 40,
						// while 0 leaves both unset.
						if (this.ImageColumnWidth > 0)
						{
							properties["ColAutoResize"] = false;
							properties["ColWidth"] = ImageColumnWidth;
						}
						// When EventType is Back, the column fires the generated event whose name
						// comes from the "Event" id; any other event type maps to "Enter".
						properties["eventGX"] = EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter";
						properties["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null)
							properties.Add("alt", AlternateText);
						break;
					case ActionTypeEnum.Text:
						properties["eventGX"] = EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter";
						properties["ColReadOnly"] = true;
						properties["ReturnOnClick"] = ReturnOnClick;
						break;
					default:
						// Any action type other than Button, Image or Text yields empty output
						// rather than a grid variable.
						return output.ToString();
				}
				output.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, properties));
			}
			else
			{
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						theme = Theme.ToString();
						values = new Dictionary<string, object>();
						values.Add("title", Tooltip);
						output.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption, EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter", values));
						break;
					case ActionTypeEnum.Image:
						theme = Theme.ToString();
						Jalnora.Genexus.Common.Objects.Image image = null;
						string alternateText = string.Empty;
						// The image's KB object key becomes the image's alternate text. The
						// separate AlternateText property is passed as the "alt" attribute only
						// when it is not null.
						if (Image != null)
						{
							image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (image != null)
								alternateText = image.Key.ToString();
						}
						values = new Dictionary<string, object>();
						if (AlternateText != null)
							values.Add("alt", AlternateText);
						output.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), theme, alternateText, EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter", this.Tooltip, values));
						break;
					case ActionTypeEnum.Text:
						// Text actions tolerate a null Theme by using an empty class. The Button
						// and Image branches call Theme.ToString() directly.
						if (this.Theme == null)
							theme = string.Empty;
						else
							theme = Theme.ToString();
						values = new Dictionary<string, object>();
						values.Add("eventGX", EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter");
						values.Add("ReadOnly", true);
						values.Add("title", Tooltip);
						output.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), theme, null, values));
						break;
				}
			}
			return output.ToString();
		}
		/// <summary>
		/// Builds the grid column for an action placed in a grid. It branches on the effective type
		/// rather than Type and attaches the column classes from GetColumnClassListForAction as the
		/// ColumnClass property.
		/// </summary>
		internal string GenerateActionInGrid()
        {
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			CssClasses colClass = GetColumnClassListForAction();

			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						properties["ColAutoResize"] = false;
						properties["ColWidth"] = ImageColumnWidth;
					}
					properties["eventGX"] = EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter";
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColumnClass"] = colClass.GetValueForWebFormProperty();
					if (AlternateText != null)
						properties.Add("alt", AlternateText);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, properties));
					break;
				case ActionTypeEnum.Text:
					properties["eventGX"] = EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter";
					properties["ColReadOnly"] = true;
					properties["ReturnOnClick"] = ReturnOnClick;
					// Only text columns carry ColVisible, taken from the node's Visible property.
					properties["ColVisible"] = Visible;
					properties["ColumnClass"] = colClass.GetValueForWebFormProperty();
					string themeForGridAction;
					if (this.Theme == null)
						themeForGridAction = string.Empty;
					else
						themeForGridAction = Theme.ToString();

					// The theme is combined with "K2BT_TextAction" through
					// UniqueWordList.AddUniqueWord, so an empty theme still yields a class string
					// for the column.
					string colType = UniqueWordList.AddUniqueWord(themeForGridAction, "K2BT_TextAction");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), colType, "", null, properties));
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Members of an action group get the invisible-column and ActionColumn classes plus the
		/// group's own column class. When the general settings set GridActionsVisibility to Hover,
		/// they also get a row-hover class. Other actions get responsive classes built from the
		/// overflow mode and the four ShowIn flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction()
        {
			CssClasses colClass;

			if (this.Parent is ActionGroupNode)
            {
				colClass = new CssClasses();
				colClass.AddClass("K2BT_InvisibleColumn");
				colClass.AddClass("ActionColumn");
				colClass.AddClass(((ActionGroupNode)Parent).GetGridActionColumnClass());

				PropertiesObject generalSettings = (PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(Model);
				if (generalSettings.GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.Hover)
				{
					colClass.AddClass("ActionVisibleOnRowHover");
				}
			}
            else
            {
				colClass = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
            
			return colClass;
		}

		/// <summary>
		/// Builds markup for an action outside a grid from explicit arguments only, so it reads no
		/// node state. For each type, a responsive class is appended to baseTheme after a space; an
		/// empty baseTheme therefore leaves a leading space. Unknown types return null.
		/// </summary>
		public static string GenerateActionOutsideGrid(
			ActionTypeEnum actionType,
			string baseTheme,
			Jalnora.Genexus.Common.Objects.Image image,
			string controlName,
			string variableName,
			string caption,
			string eventName,
			string tooltip,
			string alternateText,
			bool ShowInExtraSmall,
			bool ShowInSmall,
			bool ShowInMedium,
			bool ShowInLarge)
		{
			string theme;
			string alternateImageText;
			Dictionary<string, object> properties;

			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = baseTheme;
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					properties = new Dictionary<string, object>();
					properties.Add("title", tooltip);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, properties);
				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					alternateImageText = string.Empty;
					// The image's key text is the control's alternate text. The alternateText
					// argument, when not null, goes separately into the "alt" value.
					if (image != null)
						alternateImageText = image.Key.ToString();
					Dictionary<string, object> values = new Dictionary<string, object>();
					values.Add("eventGX", eventName);
					values.Add("title", tooltip);
					if (alternateText != null)
						values.Add("alt", alternateText);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, alternateImageText, values);
				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme = theme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("ReadOnly", true);
					properties.Add("title", tooltip);
					// Text actions are generated with no label, so only the variable's value
					// shows.
					properties["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", null, properties);
				default:
					return null;
			}
		}

		/// <summary>
		/// Collects the per-type arguments for the static overload. Values a type does not use stay
		/// null: the Button and Image branches leave variableName null, and the Text branch leaves
		/// controlName null. Unlike Button and Text, the Image branch takes the generated event
		/// name without checking EventType.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			string theme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					eventName = (EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter");
					break;
				case ActionTypeEnum.Image:
					if (Image != null)
					{
						image = Image.GetKBObject(this.FormDesignerPart.Model)
							as Jalnora.Genexus.Common.Objects.Image;
					}
					eventName = GetEventNameFromId("Event");
					theme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					string textTheme;
					if (Theme == null)
						textTheme = string.Empty;
					else
						textTheme = Theme.ToString();
					// Text actions always receive the text-action class in addition to any theme,
					// as in GenerateActionInGrid.
					theme = UniqueWordList.AddUniqueWord(textTheme, "K2BT_TextAction");
					variableName = GetVariableNameFromId("Action");
					eventName = (EventType == EventType_Enum.Back ? GetEventNameFromId("Event") : "Enter");
					break;
			}

			return GenerateActionOutsideGrid(
				this.Type,
				theme,
				image,
				controlName,
				variableName,
				Caption,
				eventName,
				Tooltip,
				AlternateText,
				ShowInExtraSmall,
				ShowInSmall,
				ShowInMedium,
				ShowInLarge);
		}

		/// <summary>
		/// Actions in an action group cannot be generated alone and throw here, which matches
		/// IsComboAction. Grid columns and everything else go to their own generators.
		/// </summary>
		public override string GetAbstractWebForm( WebFormPart webFormPart )
		{
			if ( this.Parent is ActionGroupNode )
			{
				throw new WebPanelDesignerException( Messages.PELRETECCannotGenerateWebFormForActionInCombo );
			}

			if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			else
			{
				return this.GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Writes one event-code line assigning ColumnHeaderClass on the action's variable, for
		/// example "&amp;&lt;name&gt;.ColumnHeaderClass = &lt;classes&gt;". Only the WebPanels
		/// generator computes classes; other generators assign the value of an empty class list.
		/// </summary>
		internal void AppendColumnHeaderInitialization( StringBuilder sb )
		{
			string rowVariableName = "&" + GetVariableNameFromId("Action");
			string columnClass;

			CssClasses colClass = new CssClasses();

			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanels)
			{
				colClass = GetColumnClassListForAction();
			}

			columnClass = colClass.GetValueForEventCodeAssignment();

			sb.AppendLine(rowVariableName + ".ColumnHeaderClass = " + columnClass);
		}

		/// <summary>
		/// Like the header line, but assigns ColumnClass, and appends rowClass when it is not null
		/// or empty. Under a non-WebPanels generator the result therefore holds only rowClass.
		/// </summary>
		public void AppendConditionalCellClassCode( StringBuilder sb, string rowClass )
		{
			string variableName;
			CssClasses controlClass;
			string code;

			variableName = "&" + GetVariableNameFromId( "Action" );

			controlClass = new CssClasses();

			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.WebPanels)
			{
				controlClass = GetColumnClassListForAction();
			}

			if (!string.IsNullOrEmpty(rowClass))
			{
				controlClass.AddClass(rowClass);
			}

			code = controlClass.GetValueForEventCodeAssignment();

			sb.AppendLine(variableName + ".ColumnClass = " + code);
		}

		/// <summary>
		/// Returns an event-code condition that tests the rendered element's Visible property.
		/// Image and Button test the control, and Text tests the "&amp;" variable. This switches on
		/// Type, and any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType;

			actionType = this.Type;

			switch (actionType)
			{
				case ActionTypeEnum.Image:
				case ActionTypeEnum.Button:
					return GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + GetVariableNameFromId("Action") + ".Visible = True";
			}
			throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// Conditional when a condition text or security is present. Otherwise it is conditional
		/// only if the action uses row selection and ShowActionOnlyIfAvailable is set; with no row
		/// selection the result is false.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			if (!String.IsNullOrEmpty(GetConditionText()))
				return true;

			if (this.HasSecurityEnabled)
				return true;

			if (this.EffectiveRowSelection() != RowSelection.None)
				return this.ShowActionOnlyIfAvailable;

			return false;
		}

		/// <summary>
		/// Resolves the name that event code uses for this action, based on the effective type. An
		/// image in a grid column is a variable, so it gets the "&amp;" variable name, while
		/// outside grids it is the control. The error message reports Type rather than the
		/// effective type.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				ActionTypeEnum actionType;

				actionType = GetEffectiveActionType();

				switch (actionType)
				{
					case ActionTypeEnum.Button:
						return GetControlNameFromId( "ActionControl" );
					case ActionTypeEnum.Image:
						if ( this.Parent is GridColumnsNode )
							return String.Format( "&{0}", GetVariableNameFromId( "Action" ) );
						else
							return GetControlNameFromId( "ActionControl" );
					case ActionTypeEnum.Text:
						return String.Format( "&{0}", GetVariableNameFromId( "Action" ) );
				}

				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException( String.Format( Messages.PELRETECErrorGettingControlNameForAction, this.Type ) );
			}
		}

		/// <summary>
		/// Matches the "Action" id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			get
			{
				return this.Parent is ActionGroupNode;
			}
		}

		/// <summary>
		/// Finds the grid an action belongs to when it sits in a grid row: directly in grid
		/// columns, in a group within grid columns, or inside a FreeStyleSection ancestor, whose
		/// nearest grid is used. Otherwise it returns null.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (this.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				else if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				else
				{
					FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement(@"ancestor::FreeStyleSection");
					if (freeStyleSectionNode != null)
					{
						return freeStyleSectionNode.GetParent<BaseGridNode>();
					}
				}
				return null;
			}
		}

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
        {
			return 19952;
        }

		/// <summary>
		/// Returns InternalName, unlike IWebFormAction.Id, which returns Name.
		/// </summary>
		public string GetName()
		{
			return this.InternalName;
		}
	}
}
