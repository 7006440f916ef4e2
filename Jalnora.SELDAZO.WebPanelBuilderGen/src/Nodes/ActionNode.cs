/*
 * Models one action in a web panel designer and turns it into form markup. The node's place in the
 * tree decides most of its behavior: under a grid's columns, inside an action group, or in an
 * actions container that may or may not belong to a grid. Designer property defaults, visibility
 * and validity all depend on that place and on the action's Type. Markup is produced either for
 * the classic web form by GetWebForm or for the abstract layout by GetAbstractWebForm, with one
 * branch each for image, button and text actions. The CSS class lists for grid columns all come
 * from GetColumnClassListForAction, and the responsive ShowIn flags default in a chain from large
 * screens down to extra small.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Resources;
using System.Text.RegularExpressions;
using LanviRa.Utils.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using GeneratorCommon = Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Entities = Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using ElementRelativePositionProperty = Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty;
using CommonGenerationHelpers = Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The container table control name is built from the internal name, and
	/// GetTableContainerControlName looks it up with the same "ContainerTable" id given here.
	/// </summary>
	[ControlDef("ContainerTable", ControlType_Enum.ContainerTable, ControlVisibilityType_Enum.Standard, "ActionContainerTable_{InternalName}", true)]
	[NodeDefinition("Action", true,
					"Action",
					InternalNameDescription = "ActionName",
					CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues, IStandardGridActionColumn, IStandardGridColumn, IStandardGridActionGroupMember
	{
		#region Constructors

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Properties

		/// <summary>
		/// GetDefaultValue gives Text in grid columns and otherwise the actions container's default
		/// or Button. IsValid rejects Button in grid columns, and IsVisibleProperty hides this
		/// property inside an action group.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Unlike the other properties, this one is read and written through the shared property
		/// definition instance directly on the node's Attributes.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override ElementRelativePositionEnum ElementRelativePosition
		{
			get { return Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions.ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
		}

		/// <summary>
		/// GetThemeDefaultValue supplies the default, which is looked up again when Type changes.
		/// IsValid accepts any value for this property.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[Category("Appearance")]
		[Description("Class")]
		[NodePropertyDefinition]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The default comes from the designer settings' ImageActionColumnWidth. Zero keeps the
		/// grid column auto-resizing, while 40 emits ColAutoResize false and ColWidth 40.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Shown only for actions in an actions container that is not attached to a grid. Position
		/// covers the grid case.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		[NodePropertyDefinition]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The selectable values are the current layout's action regions, listed by GetValues. The
		/// value "Downloads Section" also changes the default button theme in GetThemeDefaultValue.
		/// </summary>
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[NodePropertyDefinition]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Defaults to "Never" and is offered only in grid columns. Any value other than "Never"
		/// hides the ShowIn flags there and feeds the responsive column classes.
		/// </summary>
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		[NodePropertyDefinition]
		public string MoveToOverflowMenu
		{
			get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
			set { SetPropertyValue("MoveToOverflowMenu", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four ShowIn flags form a chain in which each size defaults to the value of the next
		/// larger one. ShowInLarge defaults to true.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// Because of the chain, setting only ShowInMedium to false makes ShowInSmall and
		/// ShowInExtraSmall default to false, while ShowInLarge stays true.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the designer settings' ShowActionsOnlyIfAvailable.
		/// HasConditionalVisibility uses it only when the action has some row selection.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[NodePropertyDefinition]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Supplies the drop-down values for Position and MoveToOverflowMenu. Any other property
		/// name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			LayoutObject layout;
			switch (propertyName)
			{
				case "Position":
					layout = null;
					WebFormNode rootElement = (WebFormNode)FormDesignerPart.RootElement;
					// The upgrade generator reads its regions from the responsive layout object,
					// and every other generator reads them from the classic layout object. Both
					// are fetched through LayoutObjectCache.
					if (rootElement.WebFormGenerator == WebFormGenerators_Enum.GX_EV2_Upgrade)
					{
						layout = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					else
					{
						layout = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					// Each region string serves as both the stored value and the displayed text.
					return layout.AvailableActionsRegions.Select((string s) => { return new ValuesItem(s, s); });
				case "MoveToOverflowMenu":
					return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select((string s) => { return new ValuesItem(s, s); });
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Returns true with a value for each property handled here. Theme is the only exception,
		/// returning false when no class can be found. Any other property name goes to the base
		/// class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Theme":
					value = GetThemeDefaultValue();
					// The result is false only if neither the actions container nor the effective
					// action type yields a class.
					return value != null;
				case "Type":
					value = null;
					// Grid columns default to Text because IsValid and both generators reject
					// Button actions there.
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
					}
					else
					{
						if (Parent is ActionsNode)
						{
							value = (Parent as ActionsNode).GetDefaultActionType();
						}

						// This covers the actions container returning null as well as any other
						// kind of parent.
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
					}
					return true;
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image
						&& properties.GetPropertyValue<string>("InternalName") != null)
					{
						// Inserts a space at each lowercase-to-uppercase boundary, so
						// "ExportToExcel" becomes "Export To Excel". "PDFExport" stays unchanged
						// because it has no such boundary.
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						// Non-image actions, and image actions without an internal name, get an
						// empty tooltip.
						value = String.Empty;
					}
					return true;
				case "ShowActionOnlyIfAvailable":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "ShowInExtraSmall":
					// The value is read from the property bag, so it reflects the pending value of
					// the next larger size rather than the stored one.
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
		}

		/// <summary>
		/// Looks first to a parent actions container for a layout-defined class matching the
		/// declared Type. If that yields nothing, a fixed class is chosen by the effective action
		/// type and the generator in use.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object themeDefaultValue = null;

			if (Parent is ActionsNode)
			{
				ActionsNode actionsParent = Parent as ActionsNode;

				switch (this.Type)
				{
					case ActionTypeEnum.Button:
						themeDefaultValue = actionsParent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						themeDefaultValue = actionsParent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						themeDefaultValue = actionsParent.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			if (themeDefaultValue == null)
			{
				// This fallback switches on GetEffectiveActionType, whereas the lookup above
				// switched on the declared Type.
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						// A grid's downloads-section buttons take the button class of the export
						// standard action from global settings. If no export action is defined,
						// the ?. operator passes a null class name.
						if (Parent is ActionsNode && (Parent.Parent is BaseGridNode) && this.Position == "Downloads Section")
						{
							themeDefaultValue = new ClassType(Model, Entities.GlobalSettings.GetExportStandardAction(Model)?.ButtonClass);
						}
						else if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GX_EV2_Upgrade)
						{
							themeDefaultValue = new ClassType(Model, "LanviRaButton_MainAction");
						}
						else
						{
							themeDefaultValue = new ClassType(Model, "Button_Standard");
						}
						break;
					case ActionTypeEnum.Image:
						themeDefaultValue = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						// Text actions get a non-null ClassType here, so GetDefaultValue still
						// reports that a default was found.
						themeDefaultValue = new ClassType(Model, "");
						break;
				}
			}
			return themeDefaultValue;
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
				case "Theme":
				case "ReturnOnClick":
					// These three properties are hidden for members of an action group.
					return !(Parent is ActionGroupNode);
				case "Region":
					// Region and Position are mutually exclusive. Both need an actions container
					// parent, and whether that container's parent is a grid decides which one is
					// shown.
					return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
				case "Position":
					return Parent is ActionsNode && Parent.Parent is BaseGridNode;
				case "ImageColumnWidth":
					// Type is read from the property bag so that visibility follows a pending
					// change of Type.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode;
				case "ShowInExtraSmall":
				case "ShowInLarge":
				case "ShowInSmall":
				case "ShowInMedium":
					// Responsive flags appear only under the upgrade generator. In grid columns
					// they appear only while the action is not moved to the overflow menu.
					return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GX_EV2_Upgrade
							&& (!(Parent is GridColumnsNode) || this.MoveToOverflowMenu == "Never");
				case "ShowActionOnlyIfAvailable":
					// True for an actions container directly under a grid, and for an action group
					// inside such a container.
					return (((Parent is ActionsNode) && Parent.Parent != null && (Parent.Parent is BaseGridNode))
							|| ((Parent is ActionGroupNode) && Parent.Parent is ActionsNode && Parent.Parent.Parent != null && Parent.Parent.Parent is BaseGridNode));
				case "MoveToOverflowMenu":
					return Parent is GridColumnsNode;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Type rejects only Button inside grid columns, and every other Type value passes.
		/// Properties not named here are decided by the base class.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button && Parent is GridColumnsNode)
					{
						return false;
					}
					break;
				case "Theme":
					//Always valid, It could have invalid values only if the base class or the Type property change
					//So in those cases, the assignment code is responsible to asign a valid theme.
					return true;

				default:
					return base.IsValid(propertyName, propertyBag, value);
			}

			return true;
		}

		#endregion

		#region Overrides

		/// <summary>
		/// Can add a warning about ElementRelativePosition to the output but never fails
		/// validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

			return true;
		}

		/// <summary>
		/// The internal name is used when present, and the base caption otherwise.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (String.IsNullOrEmpty(InternalName) == false)
					return InternalName;

				return base.InternalCaption;
			}
		}

		/// <summary>
		/// The web form action id is the internal name, the same value GetName returns.
		/// </summary>
		string IWebFormAction.Id
		{
			get { return this.InternalName; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		/// <summary>
		/// Produces classic web form markup. Action group members produce an empty string. Outside
		/// grid columns the result is an image control, a button or a read-only variable. Inside
		/// grid columns it is a grid variable, and a Button action throws there.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			//Actions in combos are not supported in 3.0 webform, combos are not supported either.
			if (!(Parent is ActionGroupNode))
			{
				if (!(Parent is GridColumnsNode))
				{
					switch (Type)
					{
						case ActionTypeEnum.Image:
							string ctrlClass_Image = Theme.ToString();
							Artech.Genexus.Common.Objects.Image image = null;
							KBObjectReference imageReference = Image;
							// The image GUID stays empty when there is no image reference or the
							// reference does not resolve to an Image object.
							string imageGuid = String.Empty;
							if (imageReference != null)
							{
								image = imageReference.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Image;
								if (image != null) imageGuid = image.Key.ToString();
							}
							Dictionary<string, object> extraProperties = new Dictionary<string, object>();
							if (this.AlternateText != null)
							{
								extraProperties.Add("alt", this.AlternateText);
							}

							// Custom events use the action's generated event name. Every other
							// event type is bound to "Enter", and every branch of this file
							// repeats this choice.
							sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), ctrlClass_Image, imageGuid, (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter"), this.Tooltip, extraProperties));
							break;
						case ActionTypeEnum.Button:
							string ctrlClass_Button = Theme.ToString();
							Dictionary<string, object> extrapropertiesButton = new Dictionary<string, object>() { { "title", Tooltip } };
							sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), ctrlClass_Button, Caption, (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter"), extrapropertiesButton));
							break;
						case ActionTypeEnum.Text:
							string ctrlClass_Variable = Theme != null ? Theme.ToString() : string.Empty;
							Dictionary<string, object> extraPropertiesVariable = new Dictionary<string, object>()
							{
								{ "eventGX", EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter"},
								{"readonly",true},
								{"title", Tooltip }
							};
							sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), ctrlClass_Variable, null, extraPropertiesVariable));
							break;
					}
				}
				else
				{
					Dictionary<string, object> extraProperties = new Dictionary<string, object>();
					switch (Type)
					{
						case ActionTypeEnum.Image:
							// A zero width leaves the column auto-resizing. Only a positive width
							// fixes the column width.
							if (ImageColumnWidth > 0)
							{
								extraProperties["ColAutoResize"] = false;
								extraProperties["ColWidth"] = ImageColumnWidth;
							}
							extraProperties["eventGX"] = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
							extraProperties["ReturnOnClick"] = ReturnOnClick;

							if (this.AlternateText != null)
							{
								extraProperties.Add("alt", this.AlternateText);
							}

							sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), String.Empty, true, null, extraProperties));
							break;
						case ActionTypeEnum.Text:
							extraProperties["eventGX"] = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
							extraProperties["ColReadOnly"] = true;
							extraProperties["ReturnOnClick"] = ReturnOnClick;
							sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), String.Empty, true, null, extraProperties));
							break;
						case ActionTypeEnum.Button:
							// Matches IsValid, which rejects Button in grid columns. This throw is
							// reached only if such a value was stored anyway.
							throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					}
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds the abstract layout version of an in-grid action, switching on the effective
		/// action type. Unlike GetWebForm, it adds the ColumnClass computed by
		/// GetColumnClassListForAction.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> extraProperties = new Dictionary<string, object>();
			CssClasses columnClassList = GetColumnClassListForAction();

			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						extraProperties["ColAutoResize"] = false;
						extraProperties["ColWidth"] = ImageColumnWidth;
					}
					extraProperties["eventGX"] = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
					extraProperties["ReturnOnClick"] = ReturnOnClick;
					extraProperties["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

					if (this.AlternateText != null)
					{
						extraProperties.Add("alt", this.AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, extraProperties));
					break;

				case ActionTypeEnum.Text:
					extraProperties["eventGX"] = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
					extraProperties["ColReadOnly"] = true;
					extraProperties["ReturnOnClick"] = ReturnOnClick;
					extraProperties["ColVisible"] = Visible;
					extraProperties["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
					// Text actions carry K2BT_TextAction together with their theme, as they also
					// do outside the grid in GenerateActionOutsideGrid.
					string classTheme = UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");

					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), classTheme, "", null, extraProperties));
					break;

				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Action group members inside a grid become a hidden column. That column carries the
		/// group's action column class, plus a row-hover class when the general settings choose
		/// OnRowHover. Other actions get responsive classes computed from MoveToOverflowMenu and
		/// the four ShowIn flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction()
		{
			CssClasses columnClassList;
			//IN GRID ACTIONS
			if (Parent is ActionGroupNode)
			{
				columnClassList = new CssClasses();
				columnClassList.AddClass("K2BT_InvisibleColumn");
				columnClassList.AddClass("ActionColumn");
				columnClassList.AddClass((Parent as ActionGroupNode).GetGridActionColumnClass());
				if (Entities.SELDAZOGeneralSettings.Get(Model).GridActionsVisibility == GridActionsVisibility.OnRowHover)
				{
					columnClassList.AddClass("ActionVisibleOnRowHover");
				}
			}
			//OUT GRID ACTIONS
			else
			{
				columnClassList = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, this.MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			return columnClassList;
		}

		/// <summary>
		/// Starts from baseTheme and adds a responsive class that matches the action type. Image
		/// and Button actions use controlName, and Text actions use variableName. An unrecognised
		/// type returns null instead of markup.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Artech.Genexus.Common.Objects.Image image, string controlName, string variableName,
												string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			CssClasses columnClassList = new CssClasses(baseTheme);
			switch (actionType)
			{
				case ActionTypeEnum.Image:
					columnClassList.AddClass(WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
					string imageGuid = String.Empty;
					if (image != null) imageGuid = image.Key.ToString();
					Dictionary<string, object> extraProperties = new Dictionary<string, object>() { {"eventGX",eventName}, { "title", tooltip } };
					if (alternateText != null)
					{
						extraProperties.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, columnClassList.GetValueForWebFormProperty(), imageGuid, extraProperties);
				case ActionTypeEnum.Button:
					columnClassList.AddClass(WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
					Dictionary<string, object> extrapropertiesButton = new Dictionary<string, object>() { { "title", tooltip } };
					return WebLayoutHelper.Button(controlName, columnClassList.GetValueForWebFormProperty(), caption, eventName, extrapropertiesButton);
				case ActionTypeEnum.Text:
					columnClassList.AddClass(WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
					Dictionary<string, object> extraPropertiesVariable = new Dictionary<string, object>()
							{
								{ "eventGX", eventName},
								{"readonly",true},
								{"title", tooltip },
								{"labelPosition", "None" }
							};
					return WebLayoutHelper.Variable(variableName, columnClassList.GetValueForWebFormProperty(), "", null, extraPropertiesVariable);
				default:
					return null;
			}
		}

		/// <summary>
		/// Collects the per-type inputs and hands them to the static overload. Only one name
		/// applies per type, so the same name is passed as both the control and the variable name.
		/// With any other Type the locals stay null.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Object customData = null;
			string image = null;
			string varCtrlName = null;
			string eventCtrl = null;
			switch (Type)
			{
				case ActionTypeEnum.Image:
					if (Image != null)
					{
						// The image object is resolved here only for Image actions. For other
						// types customData stays null.
						customData = Image.GetKBObject(FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Image;
					}
					eventCtrl = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
					image = Theme.ToString();
					varCtrlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Button:
					image = Theme.ToString();
					varCtrlName = GetControlNameFromId("ActionControl");
					eventCtrl = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
					break;
				case ActionTypeEnum.Text:
					image = UniqueWordList.AddUniqueWord(this.Theme != null ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");
					customData = null;
					varCtrlName = GetVariableNameFromId("Action");
					eventCtrl = (EventType == EventTypeEnum.Custom ? GetEventNameFromId("Event") : "Enter");
					break;
				default:
					break;
			}

			return GenerateActionOutsideGrid(this.Type, image, customData as Artech.Genexus.Common.Objects.Image, varCtrlName, varCtrlName,
					this.Caption, eventCtrl, this.Tooltip, this.AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Unlike GetWebForm, which returns an empty string for action group members, this throws
		/// for them. Grid-column actions are routed to GenerateActionInGrid.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			//Actions in combos are not supported in 3.0 webform, combos are not supported either.
			if (!(Parent is ActionGroupNode))
			{
				if (!(Parent is GridColumnsNode))
				{
					return GenerateActionOutsideGrid();
				}

				return this.GenerateActionInGrid();
			}
			throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
		}

		/// <summary>
		/// Writes an event code line that sets ColumnHeaderClass on the action variable. The line
		/// is written only when the class list produces non-empty code.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string actionLocalVarVar = "&" + GetVariableNameFromId("Action");
			CssClasses columnClassList = new CssClasses();
			// Outside the upgrade generator the class list is empty and no header class is assigned.
			if (((WebFormNode)base.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GX_EV2_Upgrade)
			{
				columnClassList = GetColumnClassListForAction();
			}
			string code = columnClassList.GetValueForEventCodeAssignment();
			if (!string.IsNullOrEmpty(code))
				sb.AppendLine(actionLocalVarVar + ".ColumnHeaderClass = " + code);
		}

		/// <summary>
		/// Always writes a ColumnClass assignment, with rowClass appended to the column classes
		/// when it is given. For example, outside the upgrade generator with rowClass "Selected",
		/// the list holds only "Selected".
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string actionLocalVarVar = "&" + GetVariableNameFromId("Action");
			CssClasses columnClassList = new CssClasses();
			if (((WebFormNode)base.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.GX_EV2_Upgrade)
			{
				columnClassList = GetColumnClassListForAction();
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				columnClassList.AddClass(rowClass);
			}
			string code = columnClassList.GetValueForEventCodeAssignment();
			sb.AppendLine(actionLocalVarVar + ".ColumnClass = " + code);
		}

		/// <summary>
		/// Button and Image actions test the control's visibility, while Text actions test the
		/// "&amp;"-prefixed variable. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			string line;
			switch (Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					line = GetControlNameFromId("ActionControl") + ".Visible = True";
					break;
				case ActionTypeEnum.Text:
					line = "&" + GetVariableNameFromId("Action") + ".Visible = True";
					break;
				default:
					throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
			}
			return line;
		}

		/// <summary>
		/// True when there is a condition, when security is enabled, or when row selection is in
		/// use together with ShowActionOnlyIfAvailable.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return !String.IsNullOrEmpty(GetConditionText()) || this.Security || ((this.EffectiveRowSelection() != RowSelectionEnum.None) && this.ShowActionOnlyIfAvailable);
		}

		/// <summary>
		/// Image actions in grid columns are emitted as grid variables and elsewhere as image
		/// controls. For that reason their name takes the variable form only inside grid columns.
		/// </summary>
		internal override String GetControlName()
		{
			String controlName;
			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Button:
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					controlName = string.Format("&{0}", GetVariableNameFromId("Action"));
					break;
				case ActionTypeEnum.Image:
					if (Parent is GridColumnsNode)
					{
						controlName = string.Format("&{0}", GetVariableNameFromId("Action"));
					}
					else
					{
						controlName = GetControlNameFromId("ActionControl");
					}
					break;
				default:
					throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
			}

			return controlName;
		}

		/// <summary>
		/// Matches the "Action" id that every GetVariableNameFromId call in this node uses.
		/// </summary>
		internal override String VariableInternalId
		{
			get { return "Action"; }
		}

		public override bool IsComboAction
		{
			get { return Parent is ActionGroupNode; }
		}

		// Generated names of the action's subroutines, as the form's confirmation dispatch calls them.
		public string UserSub
		{
			get { return GetEventNameFromId(BaseStandaloneAction.EventsInternalId.UserSub); }
		}

		public string ConfirmNo
		{
			get { return GetEventNameFromId(BaseStandaloneAction.EventsInternalId.ConfirmNo); }
		}

		// The row-positioning subroutine, or empty when the action needs none.
		public string SetRowPosition
		{
			get { return NeedSetRowPositionSubrutine ? GetEventNameFromId(BaseStandaloneAction.EventsInternalId.SetRowPosition) : string.Empty; }
		}

		// The generated name of one of the action's methods, by internal id.
		public string GetValue(string methodInternalId)
		{
			return GetEventNameFromId(methodInternalId);
		}

		// The action acts on a grid row (in the grid's columns or a freestyle section).
		public bool IsInGrid
		{
			get { return GetGridIfIsInRowGridAction != null; }
		}

		// The action writes an activity log entry of its own.
		public bool GenerateActivityLog
		{
			get { return ActivityLogValue == LanviRa.Utils.ActivityLogValue.Include; }
		}
		/// <summary>
		/// Returns the enclosing grid when the action sits in grid columns, either directly or
		/// through an action group. Otherwise it returns the grid that owns an enclosing freestyle
		/// section, and null when there is none.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode
					|| Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
				}
				// Toma en cuenta el caso de las acciones dentro de freestyle
				FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSection == null) return null;
				return freeStyleSection.GetParent<BaseGridNode>();
			}
		}

		public override String GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}
		public override int GetHelpPageId()
		{
			return 19952;
		}

		#endregion

		#region IIBaseColumnAction Members

		/// <summary>
		/// Returns the internal name, the same value as the web form action id.
		/// </summary>
		public string GetName()
		{
			return InternalName;
		}

		/// <summary>
		/// Mirrors the Visible property for the grid column interfaces.
		/// </summary>
		public bool IsVisible
		{
			get { return Visible; }
		}

		#endregion
	}
}
