/*
 * Defines a form-designer node for a single action that keeps its settings in a named property bag
 * and turns them into web form markup and event code. Where the node sits decides most of its
 * behavior. Under a grid-columns node it becomes a column variable, and only the Text and Image
 * kinds are allowed there. Under an action group it produces no markup of its own. Anywhere else
 * it becomes a button, a text variable or an image control. GetDefaultValue, IsVisibleProperty,
 * IsValid and GetValues answer the designer's property queries by checking the parent and
 * grandparent node types and, for some properties, the root web form's generator. GetWebForm and
 * GetAbstractWebForm are two separate generation paths, and only the abstract one adds the
 * responsive size classes built from the ShowIn flags.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Designer;
using Artech.Common.Classes;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Objects;
using Artech.Common.Properties;
using Artech.Core.UI.Classes;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Udm.Framework;

using LanviRa.Resources;

using LanviRa.Utils;
using LanviRa.Utils.Strings;

using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System;
using System.CodeDom;
using System.ComponentModel;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The container table's name template embeds InternalName; GetTableContainerControlName asks
	/// for the control by the same "ContainerTable" id.
	/// </summary>
	[ControlDef("ContainerTable",
		ControlType_Enum.Panel,
		ControlVisibilityType_Enum.Editable,
		"ActionContainerTable_{InternalName}",
		true)]
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region properties

		/// <summary>
		/// Stored under the key "Type". Its default, visibility and validity come from the
		/// overrides below, which depend on the parent node: Button is rejected inside grid
		/// columns.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return this.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Reads and writes the node's Attributes through the shared
		/// ElementRelativePositionProperty instance instead of the generic property bag accessors.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return ElementRelativePositionProperty.Instance.GetValue(this.Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(this.Attributes, value); }
		}

		/// <summary>
		/// Read through BaseDesignerNode.GetClassType rather than GetPropertyValue. When unset, the
		/// default comes from GetThemeDefaultValue, which depends on the action type and on the
		/// parent.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeValidResolver("Type")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[Description("Class")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ClassType Theme
		{
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}
		
		/// <summary>
		/// Zero means automatic sizing: the generators set a fixed ColWidth and turn off
		/// ColAutoResize only when this is greater than zero. It is shown only for Image actions
		/// placed in grid columns.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public uint ImageColumnWidth
		{
			get { return this.GetPropertyValue<uint>("ImageColumnWidth"); }
			set { this.SetPropertyValue("ImageColumnWidth", value); }
		}

		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return this.GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Holds one of the region names listed by GetValues from the layout object. It is shown
		/// only for actions in an ActionsNode under a grid. The value "Downloads Section" switches
		/// the default Button theme to the export action's class.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return this.GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Defaults to "Never". Inside grid columns, any other value hides the four ShowIn flags,
		/// and the value also feeds the responsive column classes.
		/// </summary>
		[NodePropertyDefinition()]
		[Category("Layout")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string MoveToOverflowMenu
		{
			get { return this.GetPropertyValue<string>("MoveToOverflowMenu"); }
			set { this.SetPropertyValue("MoveToOverflowMenu", value); }
		}
        
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}

		#region Responsive

		/// <summary>
		/// The defaults form a chain from large to small: ExtraSmall defaults to Small, Small to
		/// Medium, Medium to Large, and Large defaults to true. These values feed the responsive
		/// classes in both the in-grid and outside-grid generators.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInExtraSmall
		{
			get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInSmall
		{
			get { return this.GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInMedium
		{
			get { return this.GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition()]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		public bool ShowInLarge
		{
			get { return this.GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); }
		}
        
		#endregion

		/// <summary>
		/// The default is taken from the designer's ShowActionsOnlyIfAvailable setting.
		/// HasConditionalVisibility uses this flag unless row selection is FromList.
		/// </summary>
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition()]
		public bool ShowActionOnlyIfAvailable
		{
			get { return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { this.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#endregion properties

		#region Values Resolvers

		/// <summary>
		/// Supplies the selectable values for list properties, using each string as both the value
		/// and the display text. Any property name other than the two handled here gets an empty
		/// list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObject = null;
					// The root element is expected to be a WebFormNode. Its generator decides
					// whether the responsive layout object or the plain layout object supplies the
					// regions.
					WebFormNode webForm = (WebFormNode)(FormDesignerPart.RootElement as WebFormNode);
					if (webForm.WebFormGenerator != WebFormGenerators_Enum.Webexplorer)
						layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
					else
						layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);

					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));

				case "MoveToOverflowMenu":
					return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));

				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		#endregion Values Resolvers

		#region Default Value

		/// <summary>
		/// Returns true only when a non-null default was produced; names not handled here go to the
		/// base class. For Type, grid columns default to Text. An ActionsNode parent is asked for
		/// its default, and Button is used when nothing else applies.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = null;
					if (this.Parent is GridColumnsNode)
						value = ActionTypeEnum.Text;
					else
					{
						if (this.Parent is ActionsNode)
							value = (this.Parent as ActionsNode).GetDefaultActionType();
						if (value == null)
							value = ActionTypeEnum.Button;
					}
					break;
				case "Tooltip":
					// Image actions get a tooltip made from InternalName with a space between each
					// lowercase letter and the uppercase letter after it. For example,
					// "exportToPDF" becomes "export To PDF", because "PD" has no lowercase letter
					// before the capital. Every other type gets an empty tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					break;
				case "ShowActionOnlyIfAvailable":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
					break;
				case "ImageColumnWidth":
					value = ((WebPanelDesignerSettings)this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;
					break;
				case "MoveToOverflowMenu":
					value = "Never";
					break;
				case "ShowInExtraSmall":
					// Each smaller size reads its default from the next larger one in the bag; see
					// the ShowInExtraSmall property.
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					break;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					break;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					break;
				case "Theme":
					value = this.GetThemeDefaultValue();
					break;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}

			// A null theme from GetThemeDefaultValue makes this return false, so the caller is
			// told there is no default.
			return (value != null);
		}
		/// <summary>
		/// An ActionsNode parent's layout-defined class for this.Type takes priority. Otherwise a
		/// fallback is chosen by the effective action type, and any type not listed leaves the
		/// result null.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object value = null;

			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				ActionTypeEnum type = this.Type;
				switch (type)
				{
					case ActionTypeEnum.Button:
						value = parent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Text:
						value = parent.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Image:
						value = parent.GetLayoutDefinedImageClassValue();
						break;
				}
			}

			if (value != null)
				return value;

			switch (this.GetEffectiveActionType())
			{
				case ActionTypeEnum.Image:
					value = new ClassType(this.Model, "Image_Action");
					break;
				case ActionTypeEnum.Button:
					// A button in the Downloads Section of a grid's actions uses the global export
					// action's button class. If there is no export action, the ClassType is built
					// with a null name.
					if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode) && (this.Position == "Downloads Section"))
					{
						var exportStandardAction = Jalnora.SELDAZO.Common.Entities.GlobalSettings.ExportStandardAction;
						value = new ClassType(this.Model, exportStandardAction?.ButtonClass);
					}
					else
					{
						WebFormNode webForm = (WebFormNode)(FormDesignerPart.RootElement as WebFormNode);
						if (webForm.WebFormGenerator == WebFormGenerators_Enum.Webexplorer)
							value = new ClassType(this.Model, "Button_Standard");
						else
							value = new ClassType(this.Model, "LanviRaButton_MainAction");
					}
					break;
				case ActionTypeEnum.Text:
					value = new ClassType(this.Model, "");
					break;
			}

			return value;
		}

		#endregion

		#region Visible and Valid Properties

		/// <summary>
		/// For an ActionsNode parent, Position and Region are mutually exclusive: Position is shown
		/// when the grandparent is a grid and Region otherwise. Other parents show neither. Type,
		/// Theme and ReturnOnClick are hidden inside action groups, where no markup of their own is
		/// generated.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					if (this.Parent is ActionsNode)
						return (this.Parent.Parent is BaseGridNode);
					return false;
				case "Region":
					if (this.Parent is ActionsNode)
						return !(this.Parent.Parent is BaseGridNode);
					return false;
				case "Type":
				case "Theme":
				case "ReturnOnClick":
					return !(this.Parent is ActionGroupNode);
				case "MoveToOverflowMenu":
					return (this.Parent is GridColumnsNode);
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// The responsive flags are hidden for the Webexplorer generator and always
					// shown outside grid columns. Inside grid columns they are shown only while
					// MoveToOverflowMenu is "Never".
					WebFormNode webForm = (WebFormNode)(FormDesignerPart.RootElement as WebFormNode);
					if (webForm.WebFormGenerator == WebFormGenerators_Enum.Webexplorer)
						return false;
					if (!(this.Parent is GridColumnsNode))
						return true;
					return this.MoveToOverflowMenu == "Never";
				case "ImageColumnWidth":
					return ((propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) && (this.Parent is GridColumnsNode));
				case "ShowActionOnlyIfAvailable":
					// The flag is shown for a grid's actions, and for an action group inside a
					// grid's ActionsNode, where the great-grandparent must be the grid.
					if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
						return true;
					if ((this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode))
						return (this.Parent.Parent.Parent is BaseGridNode);
					return false;
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Rejects Button inside grid columns, matching both grid generators, which throw for that
		/// type. Theme accepts any value.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					if (((ActionTypeEnum)value == ActionTypeEnum.Button) && (this.Parent is GridColumnsNode))
						return false;
					return true;
				case "Theme":
					return true;
			}

			return base.IsValid(propertyName, propertyBag, value);
		}

		#endregion

		#region Valid Data
		/// <summary>
		/// Only adds a possible warning about ElementRelativePosition defaults to the output;
		/// validation itself never fails here.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		#endregion

		#region IWebFormGenerator Members

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}
		string IWebFormAction.Id
		{
			get { return this.Name; }
		}
		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		/// <summary>
		/// Classic generation path. Action groups produce an empty string. Grid columns produce a
		/// grid variable for Text and Image and throw for Button. Any other parent produces a
		/// button, a read-only variable or an image control.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			ActionTypeEnum type;
			string controlName, theme;
			Dictionary<string, object> properties;

			if (this.Parent is ActionGroupNode)
				return sb.ToString();

			if (this.Parent is GridColumnsNode)
			{
				Dictionary<string, object> gridVariableProperties = new Dictionary<string, object>();
				type = this.Type;
				switch (type)
				{
					case ActionTypeEnum.Text:
						// Event types are compared by their integer values. OnEnterKey maps to the
						// event "Enter"; every other type uses the node's generated event name.
						// The same expression is repeated in each branch below.
						gridVariableProperties["eventGX"] = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
						gridVariableProperties["ColReadOnly"] = true;
						gridVariableProperties["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridVariableProperties));
						break;
					case ActionTypeEnum.Image:
						// Example: a width of 40 sets ColAutoResize to false and ColWidth to 40,
						// while 0 leaves both keys out so the column sizes itself.
						if (this.ImageColumnWidth > 0)
						{
							gridVariableProperties["ColAutoResize"] = false;
							gridVariableProperties["ColWidth"] = this.ImageColumnWidth;
						}

						gridVariableProperties["eventGX"] = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
						gridVariableProperties["ReturnOnClick"] = this.ReturnOnClick;

						// "alt" is added only for a non-null text, so an empty string is still
						// written.
						if (this.AlternateText != null)
							gridVariableProperties.Add("alt", this.AlternateText);

						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, gridVariableProperties));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					properties = new Dictionary<string, object>();
					properties.Add("title", this.Tooltip);

					sb.Append(WebForm.Button(controlName,
															 theme,
															 this.Caption,
															 ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter",
															 properties));
					break;
				case ActionTypeEnum.Text:
					// Only the Text branch tolerates a null Theme; the Button and Image branches
					// call ToString on it directly.
					theme = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
					properties = new Dictionary<string, object>();
					properties.Add("eventGX", ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter");
					properties.Add("ReadOnly", true);
					properties.Add("title", this.Tooltip);
					sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, properties));
					break;
				case ActionTypeEnum.Image:
					theme = this.Theme.ToString();
					// The image key stays empty when there is no reference or when the reference
					// does not resolve to an Image in the model.
					KBObjectReference imageReference = this.Image;
					Image image = null;
					string imageKey = string.Empty;
					if (imageReference != null)
					{
						image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Image;
						if (image != null)
							imageKey = image.Key.ToString();
					}

					properties = new Dictionary<string, object>();
					if (this.AlternateText != null)
						properties.Add("alt", this.AlternateText);

					controlName = this.GetControlNameFromId("ActionControl");
					sb.Append(WebForm.Image(controlName, theme, imageKey, ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, properties));
					break;
			}
			return sb.ToString();
		}

		#endregion IWebFormGenerator Members

		#region IStandardGridActionColumn Members

		/// <summary>
		/// Abstract-path column for a grid. It switches on the effective action type and adds the
		/// responsive or group column classes as ColumnClass. Text also carries ColVisible and the
		/// text-action class. Button throws, and any other type yields an empty string.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder sb;
			ActionTypeEnum actionType;
			string theme;

			sb = new StringBuilder();
			Dictionary<string, object> gridVariableProperties = new Dictionary<string, object>();

			CssClasses colClassList = this.GetColumnClassListForAction();

			actionType = this.GetEffectiveActionType();

			switch (actionType)
			{
				case ActionTypeEnum.Image:
					if (this.ImageColumnWidth > 0)
					{
						gridVariableProperties["ColAutoResize"] = false;
						gridVariableProperties["ColWidth"] = this.ImageColumnWidth;
					}

					gridVariableProperties["eventGX"] = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
					gridVariableProperties["ReturnOnClick"] = this.ReturnOnClick;
					gridVariableProperties["ColumnClass"] = colClassList.GetValueForWebFormProperty();

					if (this.AlternateText != null)
						gridVariableProperties.Add("alt", this.AlternateText);

					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, gridVariableProperties));
					break;

				case ActionTypeEnum.Text:
					gridVariableProperties["eventGX"] = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
					gridVariableProperties["ColReadOnly"] = true;
					gridVariableProperties["ReturnOnClick"] = this.ReturnOnClick;
					gridVariableProperties["ColVisible"] = this.Visible;
					gridVariableProperties["ColumnClass"] = colClassList.GetValueForWebFormProperty();

					theme = (this.Theme == null) ? string.Empty : this.Theme.ToString();
					// Appends the text-action class to the theme through
					// UniqueWordList.AddUniqueWord; the outside-grid Text path does the same.
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), theme, "", null, gridVariableProperties));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				default:
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Actions inside a group get fixed hidden-column and action-column classes, the group's
		/// own column class, and a hover class when the general grid-actions visibility setting is
		/// OnRowHover. Any other action gets responsive classes from MoveToOverflowMenu and the
		/// four ShowIn flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction()
		{
			CssClasses colClassList;
			if (this.Parent is ActionGroupNode)
			{
				colClassList = new CssClasses();
				colClassList.AddClass("K2BT_InvisibleColumn");
				colClassList.AddClass("ActionColumn");
				colClassList.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());
				if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnRowHover)
					colClassList.AddClass("ActionVisibleOnRowHover");
			}
			else
			{
				colClassList = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			return colClassList;
		}

		/// <summary>
		/// Static, so markup can be built from explicit values without a node. Each type appends
		/// its own kind of responsive class to baseTheme, joined by a space, so a null baseTheme
		/// gives a theme that starts with a space. Text is written as a read-only variable with no
		/// label. Button and Image use controlName, Text uses variableName, and any other type
		/// returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType,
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
			string theme, imageKey;
			Dictionary<string, object> properties;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = baseTheme;

					theme += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					properties = new Dictionary<string, object>();
					properties.Add("title", tooltip);

					return WebLayoutHelper.Button(controlName,
						 theme,
						 caption,
						 eventName,
						 properties);
				case ActionTypeEnum.Text:
					theme = baseTheme;

					theme += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("ReadOnly", true);
					properties.Add("title", tooltip);
					properties["labelPosition"] = "None";

					return WebLayoutHelper.Variable(variableName,
																	theme,
																	"",
																	null, properties);
				case ActionTypeEnum.Image:
					theme = baseTheme;

					theme += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					imageKey = string.Empty;
					if (image != null)
						imageKey = image.Key.ToString();

					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("title", tooltip);

					if (alternateText != null)
						properties.Add("alt", alternateText);

					return WebLayoutHelper.Image(controlName, theme, imageKey, properties);
				default:
					return null;
			}
		}

		/// <summary>
		/// Collects this node's values by Type and passes them to the static overload. The names
		/// not used by a type stay null: Text has no control name, and Button and Image have no
		/// variable name.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			string theme, variableName, controlName, eventName;
			Image image = null;
			theme = null;
			variableName = null;
			controlName = null;
			eventName = null;
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					eventName = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Text:
					theme = (this.Theme != null) ? this.Theme.ToString() : string.Empty;
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (this.Image != null)
						image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
					eventName = ((int)this.EventType != (int)EventType_Enum.OnEnterKey) ? this.GetEventNameFromId("Event") : "Enter";
					theme = this.Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					break;
			}

			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName, this.Caption, eventName, this.Tooltip, this.AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		#endregion IStandardGridActionColumn Members

		#region IAbstractWebFormGenerator Members

		/// <summary>
		/// Abstract generation path. Actions inside a group are rejected with an exception. Grid
		/// columns use the in-grid generator, and every other parent uses the outside-grid one.
		/// </summary>
		public override string GetAbstractWebForm(Genexus.Common.Parts.WebFormPart webFormPart)
		{
			if (this.Parent is ActionGroupNode)
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

			if (this.Parent is GridColumnsNode)
				return this.GenerateActionInGrid();
			else
				return this.GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Writes an event-code line "&amp;&lt;variable&gt;.ColumnHeaderClass = &lt;classes&gt;".
		/// Under the Webexplorer generator the class list stays empty, so only the assignment of an
		/// empty list is written.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string accessFormula;
			CssClasses colClassList;
			string colClass;
			accessFormula = this.GetVariableNameFromId("Action").Insert(0, "&");
			colClassList = new CssClasses();
			WebFormNode webForm = (WebFormNode)(FormDesignerPart.RootElement as WebFormNode);
			if (webForm.WebFormGenerator != WebFormGenerators_Enum.Webexplorer)
				colClassList = this.GetColumnClassListForAction();
			colClass = colClassList.GetValueForEventCodeAssignment();
			sb.AppendLine(accessFormula + ".ColumnHeaderClass = " + colClass);
		}

		/// <summary>
		/// Works like the header version but assigns ColumnClass and adds rowClass when it is not
		/// empty. For example, a rowClass of "Warn" is added after the action's own column classes.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string accessFormula;
			CssClasses colClassList;
			string colClass;
			accessFormula = this.GetVariableNameFromId("Action").Insert(0, "&");

			colClassList = new CssClasses();
			WebFormNode webForm = (WebFormNode)(FormDesignerPart.RootElement as WebFormNode);
			if (webForm.WebFormGenerator != WebFormGenerators_Enum.Webexplorer)
				colClassList = this.GetColumnClassListForAction();

			if (!String.IsNullOrEmpty(rowClass))
				colClassList.AddClass(rowClass);

			colClass = colClassList.GetValueForEventCodeAssignment();
			sb.AppendLine(accessFormula + ".ColumnClass = " + colClass);
		}

		/// <summary>
		/// Builds the condition text used to test whether the action is visible. Button and Image
		/// test the control, and Text tests the "&amp;"-prefixed variable. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type;

			type = this.Type;

			switch (type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return this.GetVariableNameFromId("Action").Insert(0, "&") + ".Visible = True";
				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		public bool HasConditionalVisibility()
		{
			// True when security is enabled, when a condition text exists, or when
			// ShowActionOnlyIfAvailable is set and the effective row selection is not FromList.
			return (this.HasSecurityEnabled || ((this.EffectiveRowSelection() != RowSelectionTypeEnum.FromList) && this.ShowActionOnlyIfAvailable) || !string.IsNullOrEmpty(this.GetConditionText()));
		}

		#endregion IAbstractWebFormGenerator Members

		/// <summary>
		/// Uses the effective action type. Text, and Image inside grid columns, are addressed as
		/// "&amp;"-prefixed variables; Button, and Image elsewhere, are addressed as controls. Any
		/// other type throws with the Type in the message.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
							return string.Format("&{0}", this.GetVariableNameFromId("Action"));
						return this.GetControlNameFromId("ActionControl");
				}
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			get { return (this.Parent is ActionGroupNode); }
		}

		/// <summary>
		/// Returns the grid when the action sits in grid columns, either directly or through an
		/// action group. Otherwise it looks for an enclosing FreeStyleSection and returns that
		/// section's grid, or null when there is no such section.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				FreeStyleSectionNode freeStyleSection = null;
				if (this.Parent is ActionGroupNode)
				{
					if (this.Parent.Parent is GridColumnsNode)
						return this.GetParent<BaseGridNode>();
					else
						freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				}
				else
					if (this.Parent is GridColumnsNode)
						return this.GetParent<BaseGridNode>();
					else
						freeStyleSection = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

				if (freeStyleSection != null)
					return freeStyleSection.GetParent<BaseGridNode>();
				else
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
		/// Returns InternalName, which GetValues also relies on indirectly through the Tooltip
		/// default and the control names.
		/// </summary>
		public string GetName()
		{
			return (string)this.InternalName;
		}
	}
}
