/*
 * Defines the designer node for a single action, rendered as a button, an image or a read-only
 * text variable. Its property attributes route defaults, visibility and validity to the overrides
 * GetDefaultValue, IsVisibleProperty, IsValid and GetValues, which decide by property name. Most
 * answers depend on the kind of parent node (grid columns, actions group, combo or attributes) and
 * on whether the root WebFormNode uses the Responsive generator. GetWebForm writes markup through
 * the WebForm helpers, while GetAbstractWebForm sends grid-column actions and all other actions
 * down separate WebLayoutHelper paths that add responsive classes. The remaining members emit
 * event-code lines for column classes and visibility checks, and resolve control names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes {
	/// <summary>
	/// Registers the node under the name "Action" and declares an optional HTML table container
	/// named ActionContainerTable_{InternalName}; GetTableContainerControlName resolves it through
	/// the same "ContainerTable" id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.Optional, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, Jalnora.SELDAZO.ObjectDesigner.UDM.IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues {
		public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart) {
		}

		/// <summary>
		/// Its default, validity and visibility are answered by the "Type" cases of
		/// GetDefaultValue, IsValid and IsVisibleProperty below.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type { get { return base.GetPropertyValue<ActionTypeEnum>("Type"); } set { this.SetPropertyValue("Type", value); } }

		[DefaultValue(true)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip { get { return base.GetPropertyValue<bool>("NoSkip"); } set { this.SetPropertyValue("NoSkip", value); } }

		/// <summary>
		/// The default comes from GetThemeDefaultValue, which depends on Type, so the default and
		/// valid resolvers are keyed on "Type".
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[Description("Class")]
		public ClassType Theme {
			get {
				// Reads through GetClassType instead of GetPropertyValue, so the stored value is
				// turned into a ClassType.
				return (ClassType)GetClassType(this, "Theme");
			}
			set { this.SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// A value of 0 makes generation emit no fixed width, so the image column keeps
		/// auto-resizing; the default comes from the designer settings.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type")]
		public uint ImageColumnWidth { get { return base.GetPropertyValue<uint>("ImageColumnWidth"); } set { this.SetPropertyValue("ImageColumnWidth", value); } }

		/// <summary>
		/// Shown only for an action in an actions group that is not inside a grid; Position takes
		/// its place inside a grid.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[Category("Layout")]
		[Description("Position")]
		public Region_Enum Region { get { return GetPropertyValue<Region_Enum>("Region"); } set { SetPropertyValue("Region", value); } }

		/// <summary>
		/// The allowed values are the region names listed by GetValues from the active layout
		/// object.
		/// </summary>
		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position { get { return base.GetPropertyValue<string>("Position"); } set { base.SetPropertyValue("Position", value); } }

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick { get { return GetPropertyValue<bool>("ReturnOnClick"); } set { SetPropertyValue("ReturnOnClick", value); } }

		/// <summary>
		/// Defaults to ShowInSmall, so an unset ExtraSmall follows whatever Small resolves to.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInExtraSmall { get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); } set { base.SetPropertyValue("ShowInExtraSmall", value); } }

		/// <summary>
		/// Defaults to ShowInMedium, one step of the chain that ends at ShowInLarge.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Responsive Design")]
		[NodePropertyDefinition]
		public bool ShowInSmall { get { return base.GetPropertyValue<bool>("ShowInSmall"); } set { base.SetPropertyValue("ShowInSmall", value); } }

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInMedium { get { return base.GetPropertyValue<bool>("ShowInMedium"); } set { base.SetPropertyValue("ShowInMedium", value); } }

		/// <summary>
		/// Root of the responsive default chain: ExtraSmall follows Small, Small follows Medium and
		/// Medium follows Large. If only ShowInLarge is set to false, all four flags resolve to
		/// false.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
		[NodePropertyDefinition]
		[Category("Responsive Design")]
		public bool ShowInLarge { get { return base.GetPropertyValue<bool>("ShowInLarge"); } set { base.SetPropertyValue("ShowInLarge", value); } }

		/// <summary>
		/// The default is read from the designer settings, not from the DefaultValue attribute.
		/// </summary>
		[Category("Grid")]
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public bool ShowActionOnlyIfAvailable { get { return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); } set { base.SetPropertyValue("ShowActionOnlyIfAvailable", value); } }

		/// <summary>
		/// Supplies the value list for "Position" only; any other property name gives an empty
		/// sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName) {
			switch (propertyName) {
				case "Position":
					LayoutObject layout = null;
					var webForm = this.FormDesignerPart.RootElement as WebFormNode;
					// A responsive root form reads the responsive layout object; otherwise the
					// classic layout object is used. Both come from LayoutObjectCache.
					if(webForm.WebFormGenerator == WebFormGenerators_Enum.Responsive)
						layout = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					else
						layout = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, this.FormDesignerPart.Model);

					// Each available action region serves as both the stored value and the
					// caption.
					return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}


		/// <summary>
		/// Computes defaults for the properties handled here and returns true when a value was
		/// produced; other names go to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value) {
			switch (propertyName) {
				case "Theme":
					value = GetThemeDefaultValue();
					// Returns false when GetThemeDefaultValue finds nothing, which happens for any
					// Type other than Image, Button or Text.
					return value != null;
				case "Type":
					value = null;
					// Grid columns default to Text, because IsValid rejects Button there and
					// generation throws for it.
					if (this.Parent is GridColumnsNode) {
						value = ActionTypeEnum.Text;
					}
					else {
						// An actions-group parent may supply its own default type; a null answer
						// falls back to Button.
						if (this.Parent is ActionsNode)
							value = ((ActionsNode)this.Parent).GetDefaultActionType();
						if (value == null)
							value = ActionTypeEnum.Button;
					}
					return true;
				case "Tooltip":
					// For image actions the tooltip is built from InternalName by inserting a
					// space at each lower-to-upper case boundary, so "DeleteItem" becomes "Delete
					// Item". Other types get an empty tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else {
						value = string.Empty;
					}
					return true;
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				// These three cases form the responsive chain, each reading the next larger size
				// from the property bag.
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Asks the parent actions group for a layout-defined class that matches Type. When there
		/// is no such parent, or it returns null, a fixed class is chosen by type. For Button that
		/// class depends on whether the root form is responsive.
		/// </summary>
		private object GetThemeDefaultValue() {
			object val = null;
			if (this.Parent as ActionsNode != null) {
				ActionsNode parent = this.Parent as ActionsNode;
				switch (this.Type) {
					case ActionTypeEnum.Image:
						val = parent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Button:
						val = parent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Text:
						val = parent.GetLayoutDefinedTextClassValue();
						break;
				}
			}
			if (val == null) {
				switch (this.Type) {
					case ActionTypeEnum.Image:
						val = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Button:
						if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
							val = new ClassType(Model, "LanviRaButton_MainAction");
						else
							val = new ClassType(Model, "Button_Standard");
						break;
					case ActionTypeEnum.Text:
						val = new ClassType(Model, "BaseTextBlock");
						break;
				}
			}
			return val;
		}

		/// <summary>
		/// Decides visibility per property, mostly from where the node sits in the tree.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag) {
			switch (propertyName) {
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					// Theme, Type and ReturnOnClick are hidden for actions inside a combo.
					return !(this.Parent is ComboNode);
				case "NoSkip":
					return this.Parent is AttributesNode;
				case "Region":
					// Region and Position exclude each other: Region applies to an actions group
					// outside a grid, and Position to one whose own parent is a grid.
					return this.Parent is ActionsNode && !(this.Parent.Parent is BaseGridNode);
				case "Position":
					return this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode;
				case "ImageColumnWidth":
					// Reads Type from the property bag rather than the node, so the answer follows
					// a Type value that is being edited.
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && this.Parent is GridColumnsNode;
				case "ShowActionOnlyIfAvailable":
					// Visible for actions in a grid's actions group, and also for actions in a
					// combo that sits inside such a group.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
						return true;
					return this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					// The four responsive flags appear only when the root form uses the Responsive
					// generator.
					return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive;
			}
			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Theme is always accepted. Type rejects only Button under grid columns, which is the same
		/// case where generation throws.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value) {
			switch (propertyName) {
				case "Theme":
					return true;
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button && this.Parent is GridColumnsNode) {
						return false;
					}
					return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption {
			get {
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		/// <summary>
		/// Produces markup through the WebForm helpers. Combo children yield an empty string, and
		/// grid-column actions yield a grid variable.
		/// </summary>
		public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) {
			StringBuilder sb = new StringBuilder();
			if (this.Parent is ComboNode)
				return sb.ToString();

			if (this.Parent is GridColumnsNode) {
				var gridProperties = new Dictionary<string, object>();
				switch (this.Type) {
					case ActionTypeEnum.Image:
						// With ImageColumnWidth 40 the column gets ColAutoResize false and
						// ColWidth 40. With 0 neither entry is set.
						if (ImageColumnWidth > 0) {
							gridProperties["ColAutoResize"] = false;
							gridProperties["ColWidth"] = ImageColumnWidth;
						}
						// The node's named event is used only when EventType is Event; in every
						// other case the "Enter" event is used.
						gridProperties["eventGX"] = EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter";
						gridProperties["ReturnOnClick"] = ReturnOnClick;
						// The alt entry is added only when AlternateText is non-null.
						if (AlternateText != null)
							gridProperties.Add("alt", AlternateText);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridProperties));
						break;
					case ActionTypeEnum.Text:
						gridProperties["eventGX"] = EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter";
						gridProperties["ColReadOnly"] = true;
						gridProperties["ReturnOnClick"] = ReturnOnClick;
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridProperties));
						break;
					case ActionTypeEnum.Button:
						// Button actions cannot be placed in a grid column, matching the IsValid
						// rule.
						throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			// Outside a grid each type maps to its own control: a button, an image or a read-only
			// variable.
			string theme;
			switch (this.Type) {
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					var properties = new Dictionary<string, object>();
					properties.Add("title", Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), theme, this.Caption, EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter", properties));
					break;
				case ActionTypeEnum.Image:
					theme = Theme.ToString();
					KBObjectReference imageReference = this.Image;
					Jalnora.Genexus.Common.Objects.Image image = null;
					string src = string.Empty;
					// src stays empty when there is no image reference or when it does not resolve
					// to an Image object in the model.
					if (imageReference != null)
						image = imageReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					if (image != null)
						src = image.Key.ToString();
					var imgProperties = new Dictionary<string, object>();
					if (AlternateText != null)
						imgProperties.Add("alt", AlternateText);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, src,
						EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter", Tooltip, imgProperties));
					break;
				case ActionTypeEnum.Text:
					// Text uses an empty class when Theme is null.
					theme = (Theme != null ? Theme.ToString() : string.Empty);
					var textProperties = new Dictionary<string, object>();
					textProperties.Add("eventGX", EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter");
					textProperties.Add("ReadOnly", true);
					textProperties.Add("title", Tooltip);
					sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, textProperties));
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// The abstract-form counterpart of the grid branch of GetWebForm. It also adds responsive
		/// column classes, and for text actions it sets ColVisible and combines the theme with
		/// "K2BT_TextAction".
		/// </summary>
		private string GenerateActionInGrid() {
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();
			ActionTypeEnum type = this.Type;
			switch (type) {
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0) {
						properties["ColAutoResize"] = false;
						properties["ColWidth"] = ImageColumnWidth;
					}
					properties["eventGX"] = EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter";
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
						properties.Add("alt", AlternateText);
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), "", null, properties));
					break;
				case ActionTypeEnum.Text:
					properties["eventGX"] = EventType == EventTypeEnum.Event ? this.GetEventNameFromId("Event") : "Enter";
					properties["ColReadOnly"] = true;
					properties["ReturnOnClick"] = ReturnOnClick;
					properties["ColVisible"] = Visible;
					properties["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					string baseClass = (Theme != null ? Theme.ToString() : string.Empty);
					// AddUniqueWord combines the theme class with "K2BT_TextAction" to form the
					// variable's class.
					string generatedClass = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(baseClass, "K2BT_TextAction");
					sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), generatedClass, "", null, properties));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Appends the responsive class for the given type to baseTheme, separated by a space, and
		/// builds the control. Image and Button use controlName, while Text uses variableName with
		/// its label hidden. Returns null for any other type.
		/// </summary>
		public static string GenerateActionOutsideGrid(
			ActionTypeEnum actionType, string baseTheme,
			Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip,
			string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge) {
			string theme;
			switch (actionType) {
				case ActionTypeEnum.Image:
					theme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					string src = string.Empty;
					if (image != null)
						src = image.Key.ToString();
					var imgProperties = new Dictionary<string, object>();
					imgProperties.Add("eventGX", eventName);
					imgProperties.Add("title", tooltip);
					if (alternateText != null)
						imgProperties.Add("alt", alternateText);
					return WebLayoutHelper.Image(controlName, theme, src, imgProperties);
				case ActionTypeEnum.Text:
					theme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					var textProperties = new Dictionary<string, object>();
					textProperties.Add("eventGX", eventName);
					textProperties.Add("ReadOnly", true);
					textProperties.Add("title", tooltip);
					textProperties["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, theme, "", null, textProperties);
				case ActionTypeEnum.Button:
					theme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					var buttonProperties = new Dictionary<string, object>();
					buttonProperties.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, theme, caption, eventName, buttonProperties);
			}
			return null;
		}

		/// <summary>
		/// Gathers the per-type inputs for the static overload. Button and Image set a control id,
		/// Text sets a variable name, and Caption, Tooltip and AlternateText are passed for every
		/// type.
		/// </summary>
		private string GenerateActionOutsideGrid() {
			Jalnora.Genexus.Common.Objects.Image image = null;
			string baseTheme = null, actionControlId = null, actionVariable = null, eventName = null;
			ActionTypeEnum actionType = this.Type;
			switch (actionType) {
				case ActionTypeEnum.Button:
					baseTheme = Theme.ToString();
					actionControlId = GetControlNameFromId("ActionControl");
					eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (Image != null)
						image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
					baseTheme = Theme.ToString();
					actionControlId = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					// The text action's class is the theme combined with "K2BT_TextAction" by
					// AddUniqueWord, the same as in the grid path.
					baseTheme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
					actionVariable = GetVariableNameFromId("Action");
					eventName = EventType == EventTypeEnum.Event ? GetEventNameFromId("Event") : "Enter";
					break;
			}
			return GenerateActionOutsideGrid(this.Type, baseTheme, image, actionControlId, actionVariable, Caption, eventName, Tooltip,
				AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Unlike GetWebForm, which returns an empty string for combo children, this path throws
		/// for them.
		/// </summary>
		public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart) {
			if (this.Parent is ComboNode) {
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (this.Parent is GridColumnsNode) {
				return GenerateActionInGrid();
			}
			else {
				return GenerateActionOutsideGrid();
			}
		}


		/// <summary>
		/// Emits a ColumnHeaderClass assignment only when the root form is responsive and the
		/// helper returns at least one class.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb) {
			string resource = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			// Joins the classes as event-code text, so "a" and "b" become ThemeClass:a + !" " +
			// ThemeClass:b.
			string className = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			if (classes.Count > 0)
				sb.AppendLine(resource + ".ColumnHeaderClass = " + className);
		}

		/// <summary>
		/// Always emits a ColumnClass assignment, joining the responsive classes (responsive forms
		/// only) with rowClass appended last. On a non-responsive form with rowClass "Odd" the
		/// result is &amp;Var.ColumnClass = ThemeClass:Odd.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass) {
			string varName = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive)
				classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

			if (!string.IsNullOrEmpty(rowClass))
				classes.Add(rowClass);

			string classAssignation = string.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(varName + ".ColumnClass = " + classAssignation);
		}

		/// <summary>
		/// Builds the event-code condition that tests the action's visibility: through the control
		/// for Image and Button, and through the variable for Text. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition() {
			ActionTypeEnum type = this.Type;
			switch (type) {
				case ActionTypeEnum.Image:
				case ActionTypeEnum.Button:
					return GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
			}
			throw new System.NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// True when a non-empty condition string is set or security is enabled, since &amp;&amp;
		/// binds tighter than ||. Otherwise it is false when the effective row selection is
		/// Nothing, and else it follows ShowActionOnlyIfAvailable.
		/// </summary>
		public bool HasConditionalVisibility() {
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data as string) ||
				HasSecurityEnabled)
				return true;

			if (this.EffectiveRowSelection() == RowSelection.Nothing)
				return false;

			return ShowActionOnlyIfAvailable;
		}

		/// <summary>
		/// Resolves the name used to refer to the action in code. Image actions in a grid column
		/// are variables, so they get the &amp;-prefixed variable name, like Text actions.
		/// </summary>
		internal override string ControlName {
			get {
				switch (this.Type) {
					case ActionTypeEnum.Button:
						return GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (this.Parent is GridColumnsNode)
							return string.Format("&{0}", this.GetVariableNameFromId("Action"));
						return GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", this.GetVariableNameFromId("Action"));
				}
				throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// The constant "Action" matches the id this class passes to GetVariableNameFromId.
		/// </summary>
		internal override string VariableInternalId {
			get { return "Action"; }
		}

		public override bool IsComboAction { get { return this.Parent is ComboNode; } }

		/// <summary>
		/// Returns the grid an action belongs to. For a grid column, or a combo in one, this is the
		/// nearest grid ancestor; otherwise it is the grid above an enclosing FreeStyleSection.
		/// When neither exists the result is null.
		/// </summary>
		public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction {
			get {
				if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
					return this.GetParent<BaseGridNode>();
				var freestyle = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if(freestyle == null)
					return null;

				return freestyle.GetParent<BaseGridNode>();
			}
		}

		/// <summary>
		/// Uses the "ContainerTable" id declared by the ControlDef attribute on the class.
		/// </summary>
		public override string GetTableContainerControlName() {
			return GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId() {
			return 19952;
		}
	}
}
