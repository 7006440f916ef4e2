/*
 * Defines a designer node for a single web panel action. Its settings (type, theme, position or
 * region, overflow menu, responsive visibility) are stored as named properties and resolved
 * through the default, visibility, validity and value-list hooks, most of which branch on the
 * parent node: a grid's columns node, an actions node or an action group. The same parent checks
 * then choose the markup: a grid column variable when the parent is a grid columns node, and a
 * button, image or read-only text variable elsewhere. Action-group members produce nothing in
 * GetWebForm and throw in GetAbstractWebForm. The CSS class list built for grid columns feeds both
 * the grid markup and the generated column header and cell class event code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Common.Types.PropertiesSource;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.WebForm;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers.Text;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// <cs.Node Caption="Actions">
	/// <summary>
	/// Node that defines a web panel action. 
	/// </summary>	
	/// </cs.Node>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]	
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.CheckBool, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
			
		#region Constructors
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{            
		}
		#endregion

		#region NodeProperties

		#region Type

		/// <summary>
		/// Defaults, visibility and validity come from the overrides below, which branch on Parent:
		/// under a grid columns node the default is Text and Button is rejected; under an actions
		/// node the parent supplies the default; the property is hidden under an action group.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]

		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		#endregion


		#region ElementRelativePosition

		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			// Stored through the shared ElementRelativePositionProperty definition on Attributes
			// instead of the generic property accessors, so its default and conversion rules live
			// in that definition.
			get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}
		#endregion
		#region Theme

		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Class")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
		{
			// The default depends on Type (see GetThemeDefaultValue), and IsValid accepts any
			// value for this property.
			get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}
		#endregion
		#region ImageColumnWidth

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth
		{
			// Zero means no fixed width: the grid generators set ColAutoResize to false and
			// ColWidth only when this is greater than zero. The default comes from the designer
			// settings, and the property is shown only for Image actions whose parent is a grid
			// columns node.
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}
		#endregion
		#region Region

		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			// Shown only for actions under an actions node that is not inside a grid; Position
			// takes its place inside a grid.
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}
		#endregion
		#region Position

		[NodePropertyDefinition]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			// The choices come from the layout object's action regions (see GetValues). The value
			// "Downloads Section" also changes the default Button theme in GetThemeDefaultValue.
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}
		#endregion
		
		#region MoveToOverflowMenu

		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public string MoveToOverflowMenu
		{
			// Visible only when the parent is a grid columns node. Any value other than "Never"
			// hides the four ShowIn properties there and is passed on to the responsive column
			// class helper.
			get { return GetPropertyValue<String>("MoveToOverflowMenu"); }
			set { SetPropertyValue("MoveToOverflowMenu", value); }
		}

		#endregion

		#region ReturnOnClick

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}
		#endregion

		#region ShowInExtraSmall

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			// Defaults cascade downward through GetDefaultValue. ShowInLarge defaults to true,
			// ShowInMedium follows ShowInLarge, ShowInSmall follows ShowInMedium, and
			// ShowInExtraSmall follows ShowInSmall. For example, if only ShowInLarge is set to
			// false, the unset smaller sizes each default to false in turn.
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}
		#endregion
		#region ShowInSmall

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}
		#endregion
		#region ShowInMedium

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}
		#endregion
		#region ShowInLarge

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}
		#endregion
		#region ShowActionOnlyIfAvailable
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Grid")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowActionOnlyIfAvailable
		{
			// Default comes from the designer settings. It only matters in
			// HasConditionalVisibility, when the action's row selection is not None.
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}
		#endregion

		#region GetValues
		/// <summary>
		/// Supplies the choice list for properties marked with BaseDesignerNodeValuesResolver; any
		/// other property name yields an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{		
			switch(propertyName)
			{
				case "Position":
					LayoutObject internalLayout = null;
					var webForm = this.FormDesignerPart.RootElement as WebFormNode;
					// The ThemeClassic generator reads the regions from the responsive layout
					// object, while other generators use the plain layout object. Each region name
					// serves as both value and display text.
					if (webForm.WebFormGenerator == WebFormGenerators_Enum.ThemeClassic)
						internalLayout = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					else
						internalLayout = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					return internalLayout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				case "MoveToOverflowMenu":
					return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		#endregion
		#region GetDefaultValue
			
		/// <summary>
		/// Returns true when it supplies a default in value and false when there is none; unknown
		/// names fall through to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{	
			switch (propertyName)
			{
				case "Tooltip":
					// For Image actions the tooltip is the internal name with a space inserted
					// wherever a lowercase letter is directly followed by an uppercase one. For
					// example, "DeleteRecord" becomes "Delete Record", while "XMLExport" stays
					// unchanged because no lowercase letter precedes a capital.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = String.Empty;
					return true;
				case "Type":
					value = null;
					if (this.Parent is GridColumnsNode)
						value = ActionTypeEnum.Text;
					else
					{
						// The actions node may return null, in which case Button is used; any
						// parent other than a grid columns node or an actions node also ends with
						// Button.
						if (this.Parent is ActionsNode)
							value = ((ActionsNode)this.Parent).GetDefaultActionType();
						if (value == null)
							value = ActionTypeEnum.Button;
					}
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Reports no default when GetThemeDefaultValue returns null, which happens
					// only if the effective action type is none of the three handled types.
					return value != null;
				case "ImageColumnWidth":
					value = ((WebPanelDesignerSettings)(FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>())).ImageActionColumnWidth;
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
				case "ShowActionOnlyIfAvailable":
					value = ((WebPanelDesignerSettings)(this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>())).ShowActionsOnlyIfAvailable;
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}
		/// <summary>
		/// First asks a parent actions node for the layout-defined class matching the declared
		/// Type. If that yields null, or the parent is not an actions node, it falls back to fixed
		/// class names chosen by GetEffectiveActionType, which is a separate lookup from Type.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			ClassType value = null;
			if (this.Parent is ActionsNode)
			{
				ActionsNode actionsNode = (ActionsNode)this.Parent;
				switch (Type)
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

			if (value == null)
			{
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						// A Button placed in a grid's "Downloads Section" takes the export
						// standard action's button class; the null-conditional passes null to
						// ClassType when no export action is configured.
						if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode && Position == "Downloads Section")
							value = new ClassType(Model, GlobalSettings.ExportStandardAction?.ButtonClass);
						else if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ThemeClassic)
							value = new ClassType(Model, "LanviRaButton_MainAction");
						else
							value = new ClassType(Model, "Button_Standard");
						break;
					case ActionTypeEnum.Text:
						// Text actions default to a class with an empty name rather than to null,
						// so GetDefaultValue still reports a default.
						value = new ClassType(Model, "");
						break;
					case ActionTypeEnum.Image:
						value = new ClassType(Model, "Image_Action");
						break;
				}
			}

			return value;
		}

		#endregion
		#region IsVisibleProperty
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Position and Region are mutually exclusive under an actions node, depending on
			// whether that node sits in a grid. Neither is shown anywhere else.
			switch (propertyName)
			{
				case "Position":
					if (this.Parent is ActionsNode)
						return this.Parent.Parent is BaseGridNode;
					return false;
				case "Region":
					if (this.Parent is ActionsNode)
						return !(this.Parent.Parent is BaseGridNode);
					return false;
				case "ReturnOnClick":
					return !(this.Parent is ActionGroupNode);
				case "Type":
					return !(this.Parent is ActionGroupNode);
				case "Theme":
					return !(this.Parent is ActionGroupNode);
				case "ImageColumnWidth":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return this.Parent is GridColumnsNode;
					return false;
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// Responsive flags are offered only under the ThemeClassic generator. Inside a
					// grid column they appear only while MoveToOverflowMenu is "Never", which is
					// also its default.
					if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.ThemeClassic)
					{
						return false;
					}
					else if (this.Parent is GridColumnsNode)
					{
						return this.MoveToOverflowMenu == "Never";
					}
					else
					{
						return true;
					}
				case "ShowActionOnlyIfAvailable":
					// Shown for grid-level actions, either placed directly in the grid's actions
					// node or nested one level inside an action group within it.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
						return true;
					if (this.Parent is ActionGroupNode && this.Parent.Parent is ActionsNode)
						return this.Parent.Parent.Parent is BaseGridNode;
					return false;
				case "MoveToOverflowMenu":
					return this.Parent is GridColumnsNode;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}
		#endregion
		#region IsValidProperty
		/// <summary>
		/// Rejects Button under a grid columns node, matching the exception the grid generators
		/// throw for that case. The cast assumes value is a boxed ActionTypeEnum.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			if (propertyName == "Type")
			{
				if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode)
					return false;
				return true;
			}
			if(propertyName=="Theme")
				return true;
			return base.IsValid(propertyName, propertyBag, value);
		}
		#endregion
		#region InternalValidateData
		protected override bool InternalValidateData(OutputMessages output)
		{
            // Only adds the element relative position warning to output. It always returns true,
            // so this node never fails data validation on its own.
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}
		#endregion
		#endregion
		#region Properties

		#region InternalCaption

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		string IWebFormAction.Id
		{
			get
			{
				// Uses Name, whereas GetName returns InternalName.
				return this.Name;
			}
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get
			{
				return true;
			}
		}

		#endregion
		#endregion
		#region Generate Web Form

		/// <summary>
		/// The two event type enums are compared by their underlying integer value. For Validate,
		/// the event name comes from the "Event" id; every other event type uses "Enter".
		/// </summary>
		private string GetActionEventName()
		{
			if ((int)this.EventType == (int)EventType_Enum.Validate)
				return (string)GetEventNameFromId("Event");
			else
				return "Enter";
		}

		/// <summary>
		/// Action-group members return an empty string here, while GetAbstractWebForm throws for
		/// them. Inside a grid, the action is emitted as a grid variable, and Button throws.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is ActionGroupNode)
				return sb.ToString();

			string controlTheme;
			string imageName;
			Jalnora.Genexus.Common.Objects.Image imageObject;
			Dictionary<string, object> propertiesControl;

			if (this.Parent is GridColumnsNode)
			{
				propertiesControl = new Dictionary<string, object>();
				switch (Type)
				{
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Text:
						propertiesControl["eventGX"] = GetActionEventName();
						propertiesControl["ColReadOnly"] = true;
						propertiesControl["ReturnOnClick"] = ReturnOnClick;
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), this.Theme.ToString(), String.Empty, true, null, propertiesControl));
						break;
					case ActionTypeEnum.Image:
						// Image columns get a fixed width only when ImageColumnWidth is positive;
						// otherwise the grid keeps its automatic sizing.
						if (ImageColumnWidth > 0)
						{
							propertiesControl["ColAutoResize"] = false;
							propertiesControl["ColWidth"] = ImageColumnWidth;
						}
						propertiesControl["eventGX"] = GetActionEventName();
						propertiesControl["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null)
							propertiesControl.Add("alt", AlternateText);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable((string)this.GetVariableNameFromId("Action"), this.Theme.ToString(), String.Empty, true, null, propertiesControl));
						break;
				}
			}
			else
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						controlTheme = this.Theme.ToString();
						propertiesControl = new Dictionary<string, object>();
						propertiesControl.Add("title", Tooltip);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button((string)GetControlNameFromId("ActionControl"), controlTheme, Caption, GetActionEventName(), propertiesControl));
						break;
					case ActionTypeEnum.Image:
						controlTheme = this.Theme.ToString();
						imageObject = null;
						imageName = String.Empty;
						// The image file reference is the KB object's key. It stays empty when no
						// Image is set or when the referenced object is not an Image.
						if (Image != null)
						{
							imageObject = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (imageObject != null)
								imageName = imageObject.Key.ToString();
						}
						propertiesControl = new Dictionary<string, object>();
						if (AlternateText != null)
							propertiesControl.Add("alt", AlternateText);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image((string)GetControlNameFromId("ActionControl"), controlTheme, imageName, GetActionEventName(), Tooltip, propertiesControl));
						break;
					case ActionTypeEnum.Text:
						// Only the Text branch tolerates a null Theme; the Button and Image
						// branches call ToString on it directly.
						if (this.Theme != null)
							controlTheme = this.Theme.ToString();
						else
							controlTheme = String.Empty;
						propertiesControl = new Dictionary<string, object>();
						propertiesControl.Add("eventGX", GetActionEventName());
						propertiesControl.Add("ReadOnly", true);
						propertiesControl.Add("title", Tooltip);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)this.GetVariableNameFromId("Action"), controlTheme, null, propertiesControl));
						break;
				}
			}

			return sb.ToString();
		}


		/// <summary>
		/// Unlike the grid branch of GetWebForm, this uses the effective action type, the layout
		/// helper, and the column class list. It also emits ColVisible for Text actions and adds
		/// K2BT_TextAction to their theme.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();

			Dictionary<string, object> propertiesControl = new Dictionary<string, object>();

			string controlTheme;

			LanviRa.Utils.Strings.CssClasses columnClassList = GetColumnClassListForAction();

			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Text:
					propertiesControl["eventGX"] = GetActionEventName();
					propertiesControl["ColReadOnly"] = true;
					propertiesControl["ReturnOnClick"] = ReturnOnClick;
					propertiesControl["ColVisible"] = Visible;
					propertiesControl["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
					if (this.Theme != null)
						controlTheme = this.Theme.ToString();
					else
						controlTheme = String.Empty;
					controlTheme = UniqueWordList.AddUniqueWord(controlTheme, "K2BT_TextAction");
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable((string)this.GetVariableNameFromId("Action"), controlTheme, "", null, propertiesControl));
					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						propertiesControl["ColAutoResize"] = false;
						propertiesControl["ColWidth"] = ImageColumnWidth;
					}
					propertiesControl["eventGX"] = GetActionEventName();
					propertiesControl["ReturnOnClick"] = ReturnOnClick;
					propertiesControl["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
					if (AlternateText != null)
						propertiesControl.Add("alt", AlternateText);
					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable((string)this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, propertiesControl));
					break;
			}
            return sb.ToString();
		}
		

		/// <summary>
		/// Inside an action group, the column gets an invisible-column class, ActionColumn, and the
		/// group's own grid column class. The row-hover class is added when the general settings
		/// make grid actions visible only on hover. Other actions get responsive classes derived
		/// from MoveToOverflowMenu and the four ShowIn flags.
		/// </summary>
		private LanviRa.Utils.Strings.CssClasses GetColumnClassListForAction()
		{
			LanviRa.Utils.Strings.CssClasses columnClassList;
            if (this.Parent is ActionGroupNode)
			{
				columnClassList = new CssClasses();
				columnClassList.AddClass("K2BT_InvisibleColumn");
				columnClassList.AddClass("ActionColumn");
				columnClassList.AddClass(((ActionGroupNode)Parent).GetGridActionColumnClass());
				if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.OnlyVisibleOnHover)
					columnClassList.AddClass("ActionVisibleOnRowHover");
			}
			else
			{
                columnClassList = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			return columnClassList;
		}
		#endregion
		/// <summary>
		/// Builds the markup from plain values, so a node is not required. Each type appends, after
		/// a space, the responsive class returned by the helper that matches it to baseTheme. If
		/// actionType is none of the three handled types, the method returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image,
			string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			string themeName;
			string imageFileName;
			Dictionary<string, object> propertiesDictionary;

			switch (actionType)
			{
				case ActionTypeEnum.Button:
					themeName = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					propertiesDictionary = new Dictionary<string, object>();
					propertiesDictionary.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, themeName, caption, eventName, propertiesDictionary);
				case ActionTypeEnum.Text:
					themeName = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					propertiesDictionary = new Dictionary<string, object>();
					propertiesDictionary.Add("eventGX", eventName);
					propertiesDictionary.Add("ReadOnly", true);
					propertiesDictionary.Add("title", tooltip);
					// Text actions are rendered as read-only variables with no label, so only the
					// value is shown.
					propertiesDictionary["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, themeName, "", null, propertiesDictionary);
				case ActionTypeEnum.Image:
					themeName = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					imageFileName = String.Empty;
					// The image is referenced by its key. When no image is given, the file name
					// stays empty and the image control is still emitted.
					if (image != null)
						imageFileName = image.Key.ToString();
					propertiesDictionary = new Dictionary<string, object>();
					propertiesDictionary.Add("eventGX", eventName);
					propertiesDictionary.Add("title", tooltip);
					if (alternateText != null)
						propertiesDictionary.Add("alt", alternateText);
					return WebLayoutHelper.Image(controlName, themeName, imageFileName, propertiesDictionary);
			}


			return null;
		}

		/// <summary>
		/// Collects only the values that each type needs and leaves the rest null before delegating
		/// to the static overload. The Text theme gets K2BT_TextAction even when Theme is null.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image imageObject = null;
			string themeName = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			switch (Type)
			{
				case ActionTypeEnum.Button:
					themeName = Theme.ToString();
					controlName = (string)GetControlNameFromId("ActionControl");
					eventName = GetActionEventName();
					break;

				case ActionTypeEnum.Image:
					if (Image != null)
						imageObject = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					eventName = GetActionEventName();
					themeName = Theme.ToString();
					controlName = (string)GetControlNameFromId("ActionControl");
					break;

				case ActionTypeEnum.Text:
					if (Theme != null)
						themeName = UniqueWordList.AddUniqueWord(Theme.ToString(), "K2BT_TextAction");
					else
						themeName = UniqueWordList.AddUniqueWord(String.Empty, "K2BT_TextAction");
					variableName = (string)GetVariableNameFromId("Action");
					eventName = GetActionEventName();
					break;
			}

			return GenerateActionOutsideGrid(Type, themeName, imageObject, controlName, variableName,
				Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Combo (action group) members cannot be generated on their own and throw. Grid column
		/// actions use the grid generator, and every other action is generated outside a grid.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is ActionGroupNode)
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

			if (this.Parent is GridColumnsNode)
				return GenerateActionInGrid();
			return GenerateActionOutsideGrid();
		}


		/// <summary>
		/// Writes an event-code line assigning the column header class to the action's
		/// &amp;-prefixed variable. Under generators other than ThemeClassic the class list is
		/// empty, so the line assigns whatever an empty list renders as.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string actionName = "&" + (string)this.GetVariableNameFromId("Action");

			LanviRa.Utils.Strings.CssClasses columnClassList = new CssClasses();
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ThemeClassic)
				columnClassList = GetColumnClassListForAction();

			string cssClasesStr = columnClassList.GetValueForEventCodeAssignment();
			sb.AppendLine(actionName + ".ColumnHeaderClass = " + cssClasesStr);
		}

		/// <summary>
		/// Same as the header assignment but for cell classes, with rowClass appended when
		/// non-empty. Under generators other than ThemeClassic, rowClass is therefore the only
		/// class.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string actionName = "&" + (string)this.GetVariableNameFromId("Action");

			LanviRa.Utils.Strings.CssClasses columnClassList = new CssClasses();
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.ThemeClassic)
				columnClassList = GetColumnClassListForAction();
			if (!String.IsNullOrEmpty(rowClass))
				columnClassList.AddClass(rowClass);
			string cssClassesStr = columnClassList.GetValueForEventCodeAssignment();

			sb.AppendLine(actionName + ".ColumnClass = " + cssClassesStr );
		}

		
		/// <summary>
		/// Button and Image check their control's Visible property, and Text checks its
		/// &amp;-prefixed variable. Any other type throws with the internal name in the message.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return (string)GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + (string)GetVariableNameFromId("Action") + ".Visible = True";
				default:
					throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
			}
		}

		/// <summary>
		/// Visibility is conditional when the action has a condition or security enabled. Failing
		/// that, it is conditional only if the action depends on row selection and
		/// ShowActionOnlyIfAvailable is set.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			if (!String.IsNullOrEmpty(GetConditionText()) || HasSecurityEnabled)
				return true;
			else if (EffectiveRowSelection() != ActionRowSelection.None)
				return ShowActionOnlyIfAvailable;
			else
				return false;
		}

		internal override string ControlName
		{
			get
			{
				// Image actions in a grid column are emitted as variables, so their name is the
				// &-prefixed variable; outside a grid they are controls. Text actions are always
				// variables.
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						return (string)GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
							return String.Format("&{0}", GetVariableNameFromId("Action"));
						else
							return (string)GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", GetVariableNameFromId("Action"));
					default:
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		
		internal override string VariableInternalId
		{
			get 
			{
				return "Action";
			}
		}

		public override bool IsComboAction
		{
			get { return this.Parent is ActionGroupNode; }
		}

		/// <summary>
		/// Finds the grid whose rows carry this action: a direct grid column, an action group in a
		/// grid column, or any FreeStyleSection ancestor's grid. Returns null when the action is
		/// not row-level.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get 
			{
				FreeStyleSectionNode freeStyleSectionNode;

				if (this.Parent is GridColumnsNode)
					return this.GetParent<BaseGridNode>();

				if (this.Parent is ActionGroupNode && this.Parent.Parent is GridColumnsNode)
					return this.GetParent<BaseGridNode>();

				freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

                if (freeStyleSectionNode != null)
					return freeStyleSectionNode.GetParent<BaseGridNode>();
		
				return null;
			}
		}

		public override string GetTableContainerControlName()
		{
			// Resolves the container table declared by the ControlDef attribute on this class,
			// whose name pattern includes the internal name.
			return (string)GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			return 19952;
		}

		public string GetName()
		{
			// Returns InternalName, unlike IWebFormAction.Id, which returns Name.
			return this.InternalName;
		}
 	}	
}
