/*
 * Represents one action in the web panel designer tree. It stores its editable properties in the
 * node's property bag, and it supplies defaults, allowed values, visibility and validity rules
 * that mostly depend on the parent: grid columns, an actions container, or an action group. It
 * turns its settings into web form markup by two routes: GetWebForm builds the concrete form, and
 * GetAbstractWebForm builds the layout-helper form, splitting into grid-column and outside-grid
 * generators. The responsive Show* flags chain their defaults from larger to smaller screens. The
 * node also writes event-code lines for grid column classes and visibility checks.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Properties;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.Commands;
using Artech.Common.Framework.Context;
using Artech.Common.Framework.Editor;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.WebPanelBuilderGen.UIParts;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Containers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Common.Framework;
using Artech.Common.Framework.Commands.Execution;
using Artech.Common.Helpers.Reflection;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils.ObjectModel;
using LanviRa.Utils.ObjectModel.Resolvers;
using System.Text;
using LanviRa.Utils.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.Common.Entities;
using System.Text.RegularExpressions;
using LanviRa.Utils;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Xml;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ContainerTable control definition gives the id that GetTableContainerControlName
	/// resolves, so the container name follows each action's InternalName.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
		InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDefAttribute("ContainerTable", ControlType_Enum.DIV, ControlVisibilityType_Enum.Unknown, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator,
		INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// GetDefaultValue's "Type" case supplies the default, and IsValid rejects Button when the
		/// parent is a grid columns node.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get
			{
				// Read and written through the shared ElementRelativePositionProperty instance on
				// Attributes, not through the named property bag entry the other properties use.
				return ((ElementRelativePositionProperty)ElementRelativePositionProperty.Instance).GetValue(this.Attributes);
			}
			set
			{
				((ElementRelativePositionProperty)ElementRelativePositionProperty.Instance).SetValue(this.Attributes, value);
			}
		}
		[BaseDesignerNodeValidResolver("Type")]
		[Description("Class")]
		[Category("Appearance")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		public ClassType Theme
		{
			get
			{
				// The default class comes from GetThemeDefaultValue through GetDefaultValue's
				// "Theme" case. That case reports no default when no class can be derived.
				return (ClassType)GetClassType(this, "Theme");
			}
			set
			{
				SetPropertyValue("Theme", value);
			}
		}

		/// <summary>
		/// A value of 0 leaves the grid column auto-resizing; any positive value disables
		/// auto-resize and fixes the column width. The property is visible only for Image actions
		/// placed directly in grid columns.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			get
			{
				return GetPropertyValue<uint>("ImageColumnWidth");
			}
			set
			{
				SetPropertyValue("ImageColumnWidth", value);
			}
		}

		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}
		
		/// <summary>
		/// The offered values are the action regions of the current layout object (see GetValues).
		/// Choosing "Downloads Section" changes the default Button theme in GetThemeDefaultValue.
		/// </summary>
		[Jalnora.SELDAZO.ObjectDesigner.Interop.NodePropertyDefinition]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get
			{
				return GetPropertyValue<string>("Position");
			}
			set
			{
				SetPropertyValue("Position", value);
			}
		}

		/// <summary>
		/// Defaults to "Never" and is offered only in grid columns. Any value other than "Never"
		/// hides the four responsive Show* properties for that column.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		public string MoveToOverflowMenu
		{
			get
			{
				return GetPropertyValue<string>("MoveToOverflowMenu");
			}
			set
			{
				SetPropertyValue("MoveToOverflowMenu", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get
			{
				return GetPropertyValue<bool>("ReturnOnClick");
			}
			set
			{
				SetPropertyValue("ReturnOnClick", value);
			}
		}

		/// <summary>
		/// The responsive defaults chain downwards: ExtraSmall takes Small's value, Small takes
		/// Medium's, Medium takes Large's, and Large defaults to true. For example, if only
		/// ShowInMedium is set to false, Small and ExtraSmall default to false while Large stays
		/// true.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInExtraSmall");
			}
			set
			{
				SetPropertyValue("ShowInExtraSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get
			{
				return GetPropertyValue<bool>("ShowInSmall");
			}
			set
			{
				SetPropertyValue("ShowInSmall", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get
			{
				return GetPropertyValue<bool>("ShowInMedium");
			}
			set
			{
				SetPropertyValue("ShowInMedium", value);
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get
			{
				return GetPropertyValue<bool>("ShowInLarge");
			}
			set
			{
				SetPropertyValue("ShowInLarge", value);
			}
		}


		/// <summary>
		/// Property grid values.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			// Only "Position" and "MoveToOverflowMenu" have value lists. Each item uses the same
			// string as its value and its display text.
			switch (propertyName)
			{
				case "Position":
					LayoutObject layoutObj = null;
					WebFormNode rootNode = FormDesignerPart.RootElement as WebFormNode;

					// The responsive generator reads regions from ResponsiveLayoutObject; every
					// other generator reads them from LayoutObject. Both are resolved through the
					// layout cache for the current model.
					if (rootNode.WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
						layoutObj = LayoutObjectCache.GetLayoutObject(rootNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					else
						layoutObj = LayoutObjectCache.GetLayoutObject(rootNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);

					return from s in layoutObj.AvailableActionsRegions
						   select new ValuesItem(s, s);
				case "MoveToOverflowMenu":
					return from s in CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues
						   select new ValuesItem(s, s);
			}

			// Any other property has no fixed list, so the grid gets an empty sequence.
			return Enumerable.Empty<ValuesItem>();
		}

		#region BaseWebFormNode overrides
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				// Grid columns always get Text, because Button is invalid there. Under an actions
				// container the container's default type is used. Button is the fallback when no
				// type comes from the parent.
				case "Type":
					value = null;
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;

						return true;
					}

					if (Parent is ActionsNode)
						value = ((ActionsNode)Parent).GetDefaultActionType();

					if (value == null)
						value = ActionTypeEnum.Button;

					return true;
				case "Tooltip":
					// Only Image actions get a default tooltip. It is built from InternalName with
					// a space inserted at each lowercase-to-uppercase boundary, so "DeleteRecord"
					// becomes "Delete Record" and "ExportPDF" becomes "Export PDF".
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = String.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");

					return true;
				case "Theme":
					// Returning false when no class can be derived tells the caller that no
					// default exists, instead of handing it a null value.
					value = GetThemeDefaultValue();

					return value != null;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");

					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ImageColumnWidth":
					// The width and the ShowActionOnlyIfAvailable default are both read from the
					// designer settings of this form, not stored per action.
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;

					return true;
				case "ShowActionOnlyIfAvailable":
					value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
			}

			// Properties not handled here fall back to the base node's defaults.
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		#region GetDefaultValue Helpers
		/// <summary>
		/// First asks the parent actions container for a layout-defined class matching the stored
		/// Type. If that yields nothing, or the parent is not an actions container, it falls back
		/// to fixed classes chosen by the effective action type. Text gets an empty class and Image
		/// gets a fixed image class. Button gets the export standard action's button class when it
		/// sits in a grid's "Downloads Section" (null if no such action), otherwise a class that
		/// depends on whether the responsive generator is in use.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object result = null;
			if (Parent is ActionsNode)
			{
				var actionsNode = Parent as ActionsNode;
				switch (Type)
				{
					case ActionTypeEnum.Text:
						result = actionsNode.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Button:
						result = actionsNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						result = actionsNode.GetLayoutDefinedImageClassValue();
						break;
				}
			}

			if (result != null)
				return result;

			var model = Model;
			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Text:
					return new ClassType(model, "");
				case ActionTypeEnum.Image:
					return new ClassType(model, "Image_Action");
				case ActionTypeEnum.Button:
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
					{
						var actionName = GlobalSettings.GetExportStandardAction(model);
						string buttonClass = null;
						if (actionName != null)
							buttonClass = actionName.ButtonClass;

						return new ClassType(model, buttonClass);
					}

					var webFormNode = FormDesignerPart.RootElement as WebFormNode;
					if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
						return new ClassType(model, "LanviRaButton_MainAction");

					return new ClassType(model, "Button_Standard");
			}

			// Reached only for an effective type outside the three handled values; the null makes
			// GetDefaultValue report no default.
			return null;
		}
		#endregion
		/// <summary>
		/// Visible rules.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Type, Theme and ReturnOnClick are hidden inside an action group. Region applies to
			// actions containers outside grids and Position to those inside grids.
			// ShowActionOnlyIfAvailable applies to grid actions, directly or through a group in
			// the grid's actions. The Show* flags appear only with the responsive generator and,
			// in grid columns, only while this node's MoveToOverflowMenu is "Never".
			switch (propertyName)
			{
				case "Type":
				case "Theme":
				case "ReturnOnClick":
					return !(Parent is ActionGroupNode);
				case "MoveToOverflowMenu":
					return Parent is GridColumnsNode;
				case "Region":
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
				case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
				case "ImageColumnWidth":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode;
				case "ShowActionOnlyIfAvailable":
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
						return true;

					return Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.BootstrapResponsive)
						return false;

					if (Parent is GridColumnsNode)
						return MoveToOverflowMenu == "Never";

					return true;
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Valid values.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			// A Button type is invalid only under grid columns; every other type is accepted
			// anywhere. Any Theme value is accepted.
			switch (propertyName)
			{
				case "Type":
					if ((ActionTypeEnum)value != ActionTypeEnum.Button)
						return true;

					return !(Parent is GridColumnsNode);
				case "Theme":
					return true;
				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}
		#endregion


		protected override bool InternalValidateData(OutputMessages output)
		{
			// Only adds a possible warning about the element relative position to the output. It
			// always returns true, so this node never blocks validation.
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			return true;
		}

		#region public override string InternalCaption
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}
		#endregion

		#region IWebFormAction Members

		string IWebFormAction.Id
		{
			// The action id is Name, while GetName and the caption use InternalName.
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		#endregion

		#region Webform generation
		/// <summary>
		/// An action inside a group produces no markup here, so it contributes an empty string.
		/// Grid-column actions are rendered as grid variables, and a Button there throws. In every
		/// branch the event is the node's own event name for the old event type, and "Enter"
		/// otherwise. Text tolerates a null Theme; Button and Image call Theme.ToString directly.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			string theme;
			KBObjectReference imageReference;
			Jalnora.Genexus.Common.Objects.Image image;
			string imageName;
			Dictionary<string, object> properties, buttonImageOverridenProps;

			if (Parent is ActionGroupNode)
				return sb.ToString();

			if (Parent is GridColumnsNode)
			{
				properties = new Dictionary<string, object>();

				switch (Type)
				{
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:

						// Only a positive width fixes the column, so 0 keeps the column's
						// automatic sizing.
						if (ImageColumnWidth > 0)
						{
							properties["ColAutoResize"] = false;
							properties["ColWidth"] = ImageColumnWidth;
						}

						properties["eventGX"] = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
						properties["ReturnOnClick"] = ReturnOnClick;

						if (AlternateText != null)
							properties.Add("alt", AlternateText);

						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), String.Empty, true, null, properties));

						break;
					case ActionTypeEnum.Text:

						properties["eventGX"] = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
						properties["ColReadOnly"] = true;
						properties["ReturnOnClick"] = ReturnOnClick;

						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), String.Empty, true, null, properties));

						break;
				}

				return sb.ToString();
			}

			switch (Type)
			{
				case ActionTypeEnum.Button:

					theme = Theme.ToString();

					properties = new Dictionary<string, object>();
					properties.Add("title", Tooltip);

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption,
						(EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter"),
						properties));

					break;
				case ActionTypeEnum.Image:

					theme = Theme.ToString();
					imageReference = Image;
					image = null;
					imageName = String.Empty;

					// The image name stays empty when there is no reference or the reference does
					// not resolve to an image object in the model.
					if (imageReference != null)
					{
						image = imageReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
						if (image != null)
							imageName = image.Key.ToString();
					}

					buttonImageOverridenProps = new Dictionary<string, object>();
					if (AlternateText != null)
						buttonImageOverridenProps.Add("alt", AlternateText);

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), theme,
						imageName,
						(EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter"),
						Tooltip,
						buttonImageOverridenProps));

					break;
				case ActionTypeEnum.Text:

					theme = Theme == null ? String.Empty : Theme.ToString();

					properties = new Dictionary<string, object>();
					properties.Add("eventGX", EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter");
					properties.Add("ReadOnly", true);
					properties.Add("title", Tooltip);

					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), theme, null, properties));

					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Renders a grid-column action with the layout helper, switching on the effective type
		/// rather than the stored Type. Text columns also carry the Visible flag, and both handled
		/// types get the responsive or group column classes. A Button still throws, matching
		/// IsValid.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			var properties = new Dictionary<string, object>();

			CssClasses columnClassList = GetColumnClassListForAction();
			var type = GetEffectiveActionType();

			switch (type)
			{
				case ActionTypeEnum.Text:

					properties["eventGX"] = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
					properties["ColReadOnly"] = true;
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColVisible"] = Visible;
					properties["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

					// The Text theme is combined with the fixed text-action class through
					// AddUniqueWord, whether or not a Theme is set.
					string theme = UniqueWordList.AddUniqueWord(Theme == null ? string.Empty : Theme.ToString(), "K2BT_TextAction");

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, String.Empty, null, properties));

					break;
				case ActionTypeEnum.Image:

					if (ImageColumnWidth > 0)
					{
						properties["ColAutoResize"] = false;
						properties["ColWidth"] = ImageColumnWidth;
					}

					properties["eventGX"] = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

					if(AlternateText != null)
						properties.Add("alt", AlternateText);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, null, properties));
					break;
				case ActionTypeEnum.Button:

					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Action group members get an invisible action-column set plus the group's own column
		/// class, and a hover class when the general settings say grid actions show on row hover.
		/// Any other action gets responsive column classes derived from MoveToOverflowMenu and the
		/// four Show* flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction()
		{
			CssClasses columnClassList;
			if (Parent is ActionGroupNode)
			{
				columnClassList = new CssClasses();
				columnClassList.AddClass("K2BT_InvisibleColumn");
				columnClassList.AddClass("ActionColumn");
				columnClassList.AddClass(((ActionGroupNode)Parent).GetGridActionColumnClass());

				if (((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(Model)).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.RowHover)
					columnClassList.AddClass("ActionVisibleOnRowHover");
			}
			else
			{
				columnClassList = WebLayoutHelper.GetResponsiveColumnClassesForAction(
					FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall,
					this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			return columnClassList;
		}

        /// <summary>
        /// Appends a responsive class for the given type to baseTheme, separated by a space, so an
        /// empty base theme yields a leading space. Image sends its event through the override
        /// properties, and Text forces labelPosition to None. Any action type outside the three
        /// handled values returns null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption,
			string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string theme;
			string imageName;
			Dictionary<string, object> properties, buttonImageOverridenProps;

			switch (actionType)
			{
				case ActionTypeEnum.Image:
					theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					imageName = image != null ? image.Key.ToString() : string.Empty;

					buttonImageOverridenProps = new Dictionary<string, object>();
					buttonImageOverridenProps.Add("eventGX", eventName);
					buttonImageOverridenProps.Add("title", tooltip);
					if (alternateText != null)
						buttonImageOverridenProps.Add("alt", alternateText);

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, imageName, buttonImageOverridenProps);
				case ActionTypeEnum.Text:
					theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					properties = new Dictionary<string, object>();
					properties.Add("eventGX", eventName);
					properties.Add("ReadOnly", true);
					properties.Add("title", tooltip);
					properties["labelPosition"] = "None";

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, string.Empty, null, properties);
				case ActionTypeEnum.Button:
					theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					properties = new Dictionary<string, object>();
					properties.Add("title", tooltip);

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, properties);

			}

			return null;
		}

		/// <summary>
		/// Gathers per-type inputs for the static overload. Button and Image use the control name,
		/// Text uses the variable name, and values a type does not need stay null. An Image that
		/// does not resolve stays null, which becomes an empty image name.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			string baseTheme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			switch (Type)
			{
				case ActionTypeEnum.Button:
					baseTheme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					eventName = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (Image != null)
						image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					eventName = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
					baseTheme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					baseTheme = UniqueWordList.AddUniqueWord(Theme == null ? string.Empty : Theme.ToString(), "K2BT_TextAction");
					variableName = GetVariableNameFromId("Action");
					eventName = EventType == EventType_Enum.Old ? GetEventNameFromId("Event") : "Enter";
					break;
			}

			return GenerateActionOutsideGrid(
				actionType: Type,
				baseTheme: baseTheme,
				image: image,
				controlName: controlName,
				variableName: variableName,
				caption: Caption,
				eventName: eventName,
				tooltip: Tooltip,
				alternateText: AlternateText,
				ShowInExtraSmall: this.ShowInExtraSmall,
				ShowInSmall: this.ShowInSmall,
				ShowInMedium: this.ShowInMedium,
				ShowInLarge: this.ShowInLarge);
		}

		/// <summary>
		/// IAbstractWebFormGenerator members
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			// Unlike GetWebForm, a combo-group member throws here instead of returning an empty
			// string.
			if (Parent is ActionGroupNode)
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

			if (Parent is GridColumnsNode)
				return GenerateActionInGrid();

			return GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Writes an event-code assignment such as "&amp;&lt;variable&gt;.ColumnHeaderClass =
		/// &lt;classes&gt;". Outside the responsive generator the class list stays empty.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string colName = "&" + GetVariableNameFromId("Action");
			CssClasses headerClass = new CssClasses();
			var webFormNode = FormDesignerPart.RootElement as WebFormNode;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
			{
				headerClass = GetColumnClassListForAction();
			}
			string headerClasss = headerClass.GetValueForEventCodeAssignment();
			sb.AppendLine(colName + ".ColumnHeaderClass = " + headerClasss);
		}

		/// <summary>
		/// Builds the same column classes as the header and adds rowClass when it is non-empty. The
		/// result is assigned to the column's ColumnClass in event code.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string colName = "&" + GetVariableNameFromId("Action");

			CssClasses classes = new CssClasses();
			var webFormNode = FormDesignerPart.RootElement as WebFormNode;
			if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.BootstrapResponsive)
			{
				classes = GetColumnClassListForAction();
			}

			if (!String.IsNullOrEmpty(rowClass))
				classes.AddClass(rowClass);

			string classesString = classes.GetValueForEventCodeAssignment();
			sb.AppendLine(colName + ".ColumnClass = " + classesString);

		}

		/// <summary>
		/// Returns event-code text that tests visibility. Button and Image check the control, and
		/// Text checks the "&amp;" variable. Any unhandled type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum type = Type;

			switch (type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:

					return GetControlNameFromId("ActionControl") + ".Visible = " + "True";
				case ActionTypeEnum.Text:

					return "&" + GetVariableNameFromId("Action") + ".Visible = " + "True";
				default:
					throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
			}
		}

		/// <summary>
		/// The checks run in order: condition text or security each force true; with no row
		/// selection the action is never conditional; otherwise ShowActionOnlyIfAvailable decides.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			if (!String.IsNullOrEmpty(GetConditionText()))
				return true;

			if (HasSecurityEnabled)
				return true;

			if (EffectiveRowSelection() == GridRowSelection.None)
				return false;

			return ShowActionOnlyIfAvailable;
		}
		#endregion

		#region IBaseDesignerNode Members

		/// <summary>
		/// The default comes from the designer settings through GetDefaultValue. The property is
		/// shown only for actions belonging to a grid's actions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			get
			{
				return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
			}
			set
			{
				SetPropertyValue("ShowActionOnlyIfAvailable", value);
			}
		}

		/// <summary>
		/// An Image in grid columns is generated as a grid variable, so its name is the "&amp;"
		/// variable; outside grids it is the control. Any other effective type throws.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						return GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:

						if (Parent is GridColumnsNode)
							return String.Format("&{0}", GetVariableNameFromId("Action"));

						return GetControlNameFromId("ActionControl");
				}

				throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
			}
		}

		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		/// <summary>
		/// True if the Action is being generated Inside a Combobox.
		/// </summary>
		public override bool IsComboAction
		{
			// Membership in an action group is what marks an action as rendered inside a combo.
			get
			{
				return Parent is ActionGroupNode;
			}
		}

		/// <summary>
		/// Finds the owning grid for actions in grid columns, directly or through an action group.
		/// Otherwise it finds the grid that owns an enclosing free-style section, and returns null
		/// when neither applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction // If it's not inside the grid returns null
		{
			get
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();

				FreeStyleSectionNode fssn = (FreeStyleSectionNode)SelectSingleElement(@"ancestor::FreeStyleSection");

				if (fssn == null)
					return null;

				return fssn.GetParent<BaseGridNode>();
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
		/// Returns InternalName, not the Name used as the IWebFormAction id.
		/// </summary>
		public string GetName()
		{
			return InternalName;
		}
		#endregion
	}
}
