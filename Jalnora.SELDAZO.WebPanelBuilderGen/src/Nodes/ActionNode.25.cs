/*
 * Models one action (a button, an image or a text link) as a node in a web panel designer tree,
 * exposing its editable properties and generating its web form markup and event code.
 * GetDefaultValue, IsVisibleProperty and IsValid answer per property name, mostly by checking what
 * kind of node the parent is: grid columns, an actions container, an action group or attributes.
 * GetAbstractWebForm routes actions in grid columns to GenerateActionInGrid and all others to the
 * instance GenerateActionOutsideGrid. That method gathers the theme, control, variable and event
 * names and passes them to its static overload. GetColumnClassListForAction builds the CSS class
 * list shared by the grid column markup and by the header and cell class code appenders.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Methods;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Generation;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	/// <summary>
	/// Declares a container table control that is emitted only when it has content, named from a
	/// pattern holding the InternalName placeholder; GetTableContainerControlName reads the same
	/// "ContainerTable" id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.OnlyIfHasContent, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode: BaseStandaloneAction, IInitialize, IWebFormAction, INodeGetValues {

		public ActionNode( BaseDesignerNode parent, FormDesignerPart formDesignerPart ) : base(parent, formDesignerPart) {
		}

		/// <summary>
		/// The default comes from GetDefaultValue: Text under grid columns, the container's choice
		/// under an actions container, otherwise Button. IsValid rejects Button under grid columns,
		/// and the property is hidden inside an action group.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		public override ActionTypeEnum Type { get { return GetPropertyValue<ActionTypeEnum>("Type"); } set { SetPropertyValue("Type", value); } }

		/// <summary>
		/// Shown only when the parent is an AttributesNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		public override bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		/// <summary>
		/// The default is computed by GetThemeDefaultValue and depends on Type; IsValid accepts any
		/// value.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Class")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		public ClassType Theme { get { return GetClassType(this, "Theme"); } set { SetPropertyValue("Theme", value); } }

		/// <summary>
		/// Shown only for image actions placed directly in grid columns. The default comes from the
		/// ImageActionColumnWidth designer setting, and zero leaves the column's auto-resize
		/// untouched during generation.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public uint ImageColumnWidth { get { return GetPropertyValue<uint>("ImageColumnWidth"); } set { SetPropertyValue("ImageColumnWidth", value); } }

		#region Responsive

		/// <summary>
		/// Shown only for actions in an actions container whose own parent is not a grid; Position
		/// covers the grid case.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region { get { return GetPropertyValue<Region_Enum>("Region"); } set { SetPropertyValue("Region", value); } }

		/// <summary>
		/// Choices come from GetValues, which reads the layout object's action regions. The value
		/// "Downloads Section" changes the default Button theme in GetThemeDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[DefaultValue("Grid-Associated (Left)")]
		[Category("Layout")]
		public String Position { get { return GetPropertyValue<string>("Position"); } set { SetPropertyValue("Position", value); } }

		/// <summary>
		/// Shown only for actions in grid columns and defaults to "Never". Any other value hides
		/// the four ShowIn flags and feeds the responsive column classes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Layout")]
		public String MoveToOverflowMenu { get { return GetPropertyValue<string>("MoveToOverflowMenu"); } set { SetPropertyValue("MoveToOverflowMenu", value); } }


		/// <summary>
		/// Copied into the grid variable modifiers as ReturnOnClick; hidden inside an action group.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick { get { return GetPropertyValue<bool>("ReturnOnClick"); } set { SetPropertyValue("ReturnOnClick", value); } }

		/// <summary>
		/// The four ShowIn defaults form a cascade: ExtraSmall copies Small, Small copies Medium,
		/// and Medium copies Large, which defaults to true. For example, setting only ShowInLarge
		/// to false makes the other three default to false as well. The flags are shown only under
		/// the Modules generator.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall { get { return GetPropertyValue<bool>("ShowInExtraSmall"); } set { SetPropertyValue("ShowInExtraSmall", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall { get { return GetPropertyValue<bool>("ShowInSmall"); } set { SetPropertyValue("ShowInSmall", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium { get { return GetPropertyValue<bool>("ShowInMedium"); } set { SetPropertyValue("ShowInMedium", value); } }

		/// <summary>
		/// Top of the default cascade; the only one of the four flags with a fixed default.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge { get { return GetPropertyValue<bool>("ShowInLarge"); } set { SetPropertyValue("ShowInLarge", value); } }

		// Properties used in Grids with Optional Actions
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[Category("Grid")]
		public bool ShowActionOnlyIfAvailable { get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); } set { SetPropertyValue("ShowActionOnlyIfAvailable", value); } }

		#endregion

		/// <summary>
		/// Supplies drop-down choices for Position and MoveToOverflowMenu. Every other property
		/// name yields an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues( string propertyName ) {
			switch( propertyName ) {
				case "Position":
					LayoutObject layoutObject = null;
					WebFormNode rootNode = this.FormDesignerPart.RootElement as WebFormNode;
					// The Modules generator reads regions from the responsive layout object and
					// every other generator from the plain one; both lookups go through the cache
					// using the entity key and the part's model.
					if (rootNode.WebFormGenerator == WebFormGenerators_Enum.Modules) {
						layoutObject = LayoutObjectCache.GetLayoutObject(rootNode.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model);
					} else {
						layoutObject = LayoutObjectCache.GetLayoutObject(rootNode.LayoutObject.EntityKey, ((KBObjectPart)this.FormDesignerPart).Model);
					}
					return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
				case "MoveToOverflowMenu":
					return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true when a default was produced. Theme returns false when no default could be
		/// derived, and names not handled here go to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
			switch ( propertyName ) {
				case "Type":
					if ( this.Parent as GridColumnsNode != null ) {
						value = ActionTypeEnum.Text;
					} else if ( this.Parent as ActionsNode != null ) {
						value = (this.Parent as ActionsNode).GetDefaultActionType();
					} else {
						value = null;
					}
					// Also catches a null from the actions container's GetDefaultActionType, so
					// Type always ends up with a value.
					if ( value == null ) {
						value = ActionTypeEnum.Button;
					}
					break;

				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;

				// Image actions get a tooltip built from InternalName by putting a space between
				// each lowercase letter and the uppercase letter after it, so "DeleteRow" becomes
				// "Delete Row". Every other type gets an empty tooltip.
				case "Tooltip":
					if ( properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image ) {
						value = String.Empty;
					} else {
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					break;

				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					break;

				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					break;

				case "ShowInExtraSmall":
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

				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		/// <summary>
		/// Asks the parent actions container for a layout-defined class for the declared Type
		/// first. Only when that yields null does it fall back to built-in classes chosen by the
		/// effective action type. A type not listed leaves the result null.
		/// </summary>
		private object GetThemeDefaultValue() {
			object themeValue = null;

			if ( this.Parent as ActionsNode != null ) {
				ActionsNode actionsNode = this.Parent as ActionsNode;
				switch ( this.Type ) {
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

			if ( themeValue == null ) {
				switch ( this.GetEffectiveActionType() ) {
					case ActionTypeEnum.Text:
						themeValue = new ClassType(this.Model, "");
						break;

					case ActionTypeEnum.Image:
						themeValue = new ClassType(this.Model, "Image_Action");
						break;

					case ActionTypeEnum.Button:
						// A button in a grid's actions container placed in "Downloads Section"
						// takes the export standard action's ButtonClass. The null-conditional
						// passes null into the ClassType when that action is not set.
						if ( this.Parent as ActionsNode != null && this.Parent.Parent as BaseGridNode != null && this.Position == "Downloads Section" ) {
							themeValue = new ClassType(
								this.Model,
								Jalnora.SELDAZO.Common.Entities.GlobalSettings.ExportStandardAction?.ButtonClass
							);
						} else if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Modules ) {
							themeValue = new ClassType(this.Model, "Button_Standard");
						} else {
							themeValue = new ClassType(this.Model, "LanviRaButton_MainAction");
						}
						break;
				}
			}

			return themeValue;
		}

		/// <summary>
		/// Visibility depends on the parent chain and, for the responsive flags, on the form's
		/// generator. Names not listed are left to the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			switch( propertyName ) {
				case "Type":
				case "Theme":
				case "ReturnOnClick":
					return !(this.Parent is ActionGroupNode);

				case "NoSkip":
					return this.Parent is AttributesNode;

				case "MoveToOverflowMenu":
					return this.Parent is GridColumnsNode;

				case "Region":
					if ( this.Parent as ActionsNode != null ) {
						return !(this.Parent.Parent is BaseGridNode);
					}
					return false;

				case "Position":
					if ( this.Parent as ActionsNode != null ) {
						return this.Parent.Parent is BaseGridNode;
					}
					return false;

				case "ImageColumnWidth":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) {
						return this.Parent as GridColumnsNode != null;
					}
					return false;

				case "ShowActionOnlyIfAvailable":
					// Shown for actions directly in a grid's actions container, or inside an
					// action group within such a container.
					if ( this.Parent as ActionsNode != null && this.Parent.Parent is BaseGridNode ) {
						return true;
					}
					if ( this.Parent as ActionGroupNode != null && this.Parent.Parent is ActionsNode ) {
						return this.Parent.Parent.Parent is BaseGridNode;
					}
					return false;

				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInLarge":
					// The breakpoint flags apply only to the Modules generator. Inside grid
					// columns they are shown only while the action is never moved to the overflow
					// menu.
					if ( (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Modules ) {
						return false;
					}
					if ( this.Parent as GridColumnsNode == null ) {
						return true;
					}
					return MoveToOverflowMenu == "Never";

				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// A Type change is rejected only for Button under grid columns, matching the exception the
		/// generators throw. Any other Type value falls through to the Theme case and is accepted.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value) {
			switch( propertyName ) {
				case "Type":
					if( (ActionTypeEnum)value != ActionTypeEnum.Button || this.Parent as GridColumnsNode == null )
						goto case "Theme";

					return false;
				case "Theme":
					return true;
				default:
					return base.IsValid(propertyName, propertyBag, value);
			}
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption { get { return !String.IsNullOrEmpty(this.InternalName) ? this.InternalName : base.InternalCaption; } }

		string IWebFormAction.Id { get { return this.Name; } }
		bool IWebFormAction.ShouldBeGenerated { get { return true; } }

		/// <summary>
		/// Emits the classic web form markup. Members of an action group produce an empty string
		/// here. The event is the node's own event when EventType is Action, and "Enter" otherwise.
		/// </summary>
		public override string GetWebForm( WebFormPart webFormPart ) {
			StringBuilder sb = new StringBuilder();

			if ( this.Parent as ActionGroupNode != null ) {
				return sb.ToString();
			}

			// Inside grid columns only images and text are emitted, as grid variables; a button
			// throws.
			if (this.Parent as GridColumnsNode != null) {
				Dictionary<string, object> modifierProperties = new Dictionary<string, object>();

				switch (this.Type) {
					case ActionTypeEnum.Image:
						// A positive width turns off column auto-resize and fixes the width; zero
						// keeps the default sizing.
						if (ImageColumnWidth > 0) {
							modifierProperties["ColAutoResize"] = false;
							modifierProperties["ColWidth"] = ImageColumnWidth;
						}
						modifierProperties["eventGX"] = EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
						modifierProperties["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null) {
							modifierProperties.Add("alt", AlternateText);
						}
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, modifierProperties));
						break;
					case ActionTypeEnum.Text:
						modifierProperties["eventGX"] = EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
						modifierProperties["ColReadOnly"] = true;
						modifierProperties["ReturnOnClick"] = ReturnOnClick;
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, modifierProperties));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
			} else {
				switch (this.Type) {
					case ActionTypeEnum.Button:
						string buttonTheme = Theme.ToString();
						var buttonModifiers = new Dictionary<string, object>();
						buttonModifiers.Add("title", Tooltip);
						sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), buttonTheme, Caption, EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter", buttonModifiers));
						break;
					case ActionTypeEnum.Image:
						string imageTheme = Theme.ToString();
						String value = String.Empty;
						// When the image reference is missing or does not resolve to an Image in
						// the model, the markup gets an empty image value.
						if (Image != null) {
							Image image = Image.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Image;
							if (image != null) {
								value = image.Key.ToString();
							}
						}
						var imageModifiers = new Dictionary<string, object>();
						if (AlternateText != null) {
							imageModifiers.Add("alt", AlternateText);
						}
						sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), imageTheme, value, EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter", Tooltip, imageModifiers));
						break;
					case ActionTypeEnum.Text:
						// Text actions accept a null Theme and use an empty class instead.
						string textTheme = Theme != null ? Theme.ToString() : String.Empty;
						var variableModifiers = new Dictionary<string, object>();
						variableModifiers.Add("eventGX", EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter");
						variableModifiers.Add("ReadOnly", true);
						variableModifiers.Add("title", Tooltip);
						sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), textTheme, null, variableModifiers));
						break;
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Emits grid markup for the layout-based generator. It switches on the effective action
		/// type, whereas GetWebForm switches on Type, and it adds a column class list and, for
		/// text, column visibility.
		/// </summary>
		internal string GenerateActionInGrid() {
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> modifierProperties = new Dictionary<string, object>();
			CssClasses columnClassList = GetColumnClassListForAction();

			switch (this.GetEffectiveActionType())
			{
				case ActionTypeEnum.Text:
					modifierProperties["eventGX"] = EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
					modifierProperties["ColReadOnly"] = true;
					modifierProperties["ReturnOnClick"] = ReturnOnClick;
					modifierProperties["ColVisible"] = Visible;
					modifierProperties["ColumnClass"] = columnClassList.GetValueForWebFormProperty();

					string themeText = Theme != null ? Theme.ToString() : String.Empty;
					// The text theme is merged with "K2BT_TextAction" through
					// UniqueWordList.AddUniqueWord before being used as the control class.
					string control = UniqueWordList.AddUniqueWord(themeText, "K2BT_TextAction");
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), control, "", null, modifierProperties));

					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						modifierProperties["ColAutoResize"] = false;
						modifierProperties["ColWidth"] = ImageColumnWidth;
					}

					modifierProperties["eventGX"] = EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
					modifierProperties["ReturnOnClick"] = ReturnOnClick;
					modifierProperties["ColumnClass"] = columnClassList.GetValueForWebFormProperty();
					if (AlternateText != null)
					{
						modifierProperties.Add("alt", AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), "", null, modifierProperties));

					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// Members of an action group get fixed column classes plus the group's action column
		/// class. "ActionVisibleOnRowHover" is added when the general GridActionsVisibility setting
		/// is Always. Other actions get responsive classes derived from the overflow setting and
		/// the four breakpoint flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction() {
			CssClasses classList;
			if (Parent as ActionGroupNode != null)
			{
				classList = new CssClasses();
				classList.AddClass("K2BT_InvisibleColumn");
				classList.AddClass("ActionColumn");
				classList.AddClass((Parent as ActionGroupNode).GetGridActionColumnClass());

				if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.Always) {
					classList.AddClass("ActionVisibleOnRowHover");
				}
			}
			else {
				classList = WebLayoutHelper.GetResponsiveColumnClassesForAction(((KBObjectPart)this.FormDesignerPart).Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			return classList;
		}

		/// <summary>
		/// Appends the type-specific responsive class to baseTheme after a space; a null baseTheme
		/// concatenates as empty. Returns null for a type other than the three handled.
		/// </summary>
		public static String GenerateActionOutsideGrid(ActionTypeEnum actionType, String baseTheme, Genexus.Common.Objects.Image image, String controlName, String variableName, String caption, String eventName, String tooltip, String alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge) {
			switch (actionType) {
				case ActionTypeEnum.Button:
					baseTheme = (baseTheme + string.Format(" {0}", WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));
					var buttonModifiers = new Dictionary<string, object>();
					buttonModifiers.Add("title", tooltip);

					return WebLayoutHelper.Button(controlName, baseTheme, caption, eventName, buttonModifiers);
				case ActionTypeEnum.Image:
					baseTheme = (baseTheme + string.Format(" {0}", WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));

					String value = String.Empty;
					// A null image leaves the image value empty rather than failing.
					if (image != null) {
						value = image.Key.ToString();
					}

					Dictionary<string, object> modifierProperties = new Dictionary<string, object>();
					modifierProperties.Add("eventGX", eventName);
					modifierProperties.Add("title", tooltip);
					if (alternateText != null) {
						modifierProperties.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, baseTheme, value, modifierProperties);
				case ActionTypeEnum.Text:
					baseTheme = (baseTheme + string.Format(" {0}", WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge)));

					var variableModifiers = new Dictionary<string, object>();
					variableModifiers.Add("eventGX", eventName);
					variableModifiers.Add("ReadOnly", true);
					variableModifiers.Add("title", tooltip);
					// Text actions are rendered with their label hidden.
					variableModifiers["labelPosition"] = "None";

					return WebLayoutHelper.Variable(variableName, baseTheme, "", null, variableModifiers);
			}

			return null;
		}

		/// <summary>
		/// Fills only the names the current Type needs, leaving the rest null: buttons and images
		/// use a control name, text uses a variable name. Everything is then handed to the static
		/// overload together with caption, tooltip, alternate text and the breakpoint flags.
		/// </summary>
		private string GenerateActionOutsideGrid() {
			Image image = null;
			String theme = null;
			String variableName = null;
			String controlName = null;
			String specificEvent = null;

			switch (this.Type) {
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					specificEvent = this.EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (Image != null) {
						image = Image.GetKBObject(((KBObjectPart)this.FormDesignerPart).Model) as Image;
					}
					specificEvent = this.EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
					theme = Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					String themeText = Theme != null ? Theme.ToString() : String.Empty;
					// Merges "K2BT_TextAction" into the text theme, as GenerateActionInGrid does.
					theme = UniqueWordList.AddUniqueWord(themeText, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					specificEvent = this.EventType == EventTypeEnum.Action ? this.GetEventNameFromId("Event") : "Enter";
					break;
			}

			return GenerateActionOutsideGrid(this.Type, theme, image, controlName, variableName, Caption, specificEvent, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Members of an action group cannot be generated on their own and throw. Grid-column
		/// actions and standalone actions take separate generators.
		/// </summary>
		public override string GetAbstractWebForm( WebFormPart webFormPart ) {
			if( this.Parent as ActionGroupNode != null ) {
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}

			if (this.Parent as GridColumnsNode != null) {
				return GenerateActionInGrid();
			} else {
				return GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Writes event code of the form "&amp;&lt;variable&gt;.ColumnHeaderClass =
		/// &lt;classes&gt;". Outside the Modules generator the class list stays empty.
		/// </summary>
		internal void AppendColumnHeaderInitialization( StringBuilder sb ) {
			var variable = "&" + this.GetVariableNameFromId("Action");

			var classList = new CssClasses();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Modules) {
				classList = GetColumnClassListForAction();
			}

			var value = classList.GetValueForEventCodeAssignment();
			var columnHeaderInitializationCode = $"{variable}.ColumnHeaderClass = {value}";
			
			sb.AppendLine(columnHeaderInitializationCode);
		}

		/// <summary>
		/// Like AppendColumnHeaderInitialization, but assigns ColumnClass and adds rowClass when it
		/// is non-empty. For example, a non-Modules form with rowClass "Odd" assigns just that one
		/// class.
		/// </summary>
		public void AppendConditionalCellClassCode( StringBuilder sb, string rowClass ) {
			var variable = "&" + this.GetVariableNameFromId("Action");

			CssClasses classList = new CssClasses();

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Modules) {
				classList = GetColumnClassListForAction();
			}
			if (!string.IsNullOrEmpty(rowClass)) {
				classList.AddClass(rowClass);
			}

			var value = classList.GetValueForEventCodeAssignment();
			var columnClassInitializationCode = $"{variable}.ColumnClass = {value}";

			sb.AppendLine(columnClassInitializationCode);
		}

		/// <summary>
		/// Buttons and images are tested through their control name, and text through its "&amp;"
		/// variable. Any other type throws, naming the action's InternalName.
		/// </summary>
		public string GetVisibilityCheckCondition() {
			var type = this.Type;
			if( type == ActionTypeEnum.Button || type == ActionTypeEnum.Image )
				return $"{this.GetControlNameFromId("ActionControl")}.Visible = True";
			else if( type == ActionTypeEnum.Text )
				return $"&{this.GetVariableNameFromId("Action")}.Visible = True";
			throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// Visibility is conditional when a condition text is configured or security is enabled.
		/// Without either, it is conditional only when some row selection is in effect and
		/// ShowActionOnlyIfAvailable is set.
		/// </summary>
		public bool HasConditionalVisibility() {
			object condition = Condition?.Data;

			if (!String.IsNullOrEmpty((string)condition)) {
				// A condition is configured for the action
				return true;
			}

			if (HasSecurityEnabled) {
				return true;
			}

			switch(EffectiveRowSelection()) {
				case EffectiveRowSelectionTypeEnum.None:
					return false;
				default:
					return ShowActionOnlyIfAvailable;
			}
		}

		/// <summary>
		/// Text actions, and image actions in grid columns, are addressed through their "&amp;"
		/// variable; buttons and other images use the control name. An unknown effective type
		/// throws.
		/// </summary>
		internal override string ControlName {
			get {
				switch( this.GetEffectiveActionType() ) {
					case ActionTypeEnum.Button:
						return this.GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", this.GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if( this.Parent as GridColumnsNode != null )
							return String.Format("&{0}", this.GetVariableNameFromId("Action"));
						goto case ActionTypeEnum.Button;
					default:
						throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
				}
			}
		}

		/// <summary>
		/// Matches the "Action" id passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId { get { return "Action"; } }

		/// <summary>
		/// True for the same nodes whose GetAbstractWebForm throws and whose GetWebForm returns
		/// empty.
		/// </summary>
		public override bool IsComboAction {
			get { return this.Parent as ActionGroupNode != null; }
		}

		/// <summary>
		/// Checks in order: directly in grid columns, in an action group inside grid columns, then
		/// inside any FreeStyleSection ancestor. Each case returns the nearest BaseGridNode
		/// ancestor, and the result is null when none applies.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction {
			get {
				if (this.Parent as GridColumnsNode != null)
				{
					return this.GetParent<BaseGridNode>();
				}

				if (this.Parent as ActionGroupNode != null && this.Parent.Parent as GridColumnsNode != null)
				{
					// The action is in the grid's column
					return this.GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode != null) {
					// The action is in the grid
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		public override string GetTableContainerControlName() {
			return this.GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId() {
			return 19952;
		}

	}
}
