/*
 * Defines a designer node for one action (button, image or text) in a web panel form. It keeps its
 * settings in the node's property bag, supplies defaults, visibility and validation for them, and
 * turns them into form markup or generated code lines. The parent node decides most behavior:
 * under grid columns the action becomes a grid column variable, under a combo it yields no markup,
 * and elsewhere it becomes a standalone control. GetWebForm builds markup directly, while
 * GetAbstractWebForm dispatches to GenerateActionInGrid or GenerateActionOutsideGrid, which add
 * responsive classes taken from the ShowIn flags.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a container table whose name pattern includes the internal name;
	/// GetTableContainerControlName resolves it through the same "ContainerTable" id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName"),
	ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.SectionContext, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, ObjectDesigner.UDM.IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
	{
		/// <summary>
		/// Takes the parent node and designer part and passes them to the base class;
		/// FormDesignerPart is later used to reach the root form, the model and the designer
		/// settings.
		/// </summary>
		public ActionNode(ObjectDesigner.UDM.BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Its default comes from GetDefaultValue and depends on the parent kind; IsValid rejects
		/// Button when the parent is a grid-columns node.
		/// </summary>
		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeValidResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			// Every property here reads and writes the property bag under its own name, so the
			// string must match the cases in GetDefaultValue, IsVisibleProperty and IsValid.
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		[DefaultValue(true), NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Read through GetClassType rather than GetPropertyValue; when unset, GetDefaultValue
		/// supplies a class chosen by GetThemeDefaultValue from the action type.
		/// </summary>
		[Category("Appearance"), BaseDesignerNodeValidResolver("Type"), BaseDesignerNodeDefaultValueResolver("Type"), NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange"), Description("Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// A width of 0 leaves the grid column's automatic sizing alone; any larger value fixes the
		/// column width when the markup is generated.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver(null), BaseDesignerNodeVisibleResolver("Type"), NodePropertyDefinition()]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { this.SetPropertyValue("ImageColumnWidth", value); }
		}

		[NodePropertyDefinition(), Category("Layout"), BaseDesignerNodeVisibleResolver("OnParentChange"), Description("Position"), DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Its allowed strings come from GetValues, which lists the action regions of the active
		/// layout object.
		/// </summary>
		[NodePropertyDefinition(), BaseDesignerNodeValuesResolver(), Category("Layout"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { this.SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Supplies choices only for "Position"; any other property name gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode rootElement = this.FormDesignerPart.RootElement as WebFormNode;
				// Smart-devices forms read the responsive layout object, others read the standard
				// one; both are fetched through LayoutObjectCache by entity key.
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
					layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				else
					layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, this.FormDesignerPart.Model);

				// Each region name is used as both the stored value and the displayed text.
				return from s in layoutObject.AvailableActionsRegions select new ValuesItem(s, s);
			}
			return Enumerable.Empty<ValuesItem>();
		}

		[NodePropertyDefinition(), Category("Prompt"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { this.SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// Defaults form a chain: ExtraSmall copies Small, Small copies Medium, Medium copies
		/// Large, and Large defaults to true. With Large true and Medium set false, Small and
		/// ExtraSmall default to false until set.
		/// </summary>
		[Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInSmall"), NodePropertyDefinition(), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
		}

		[NodePropertyDefinition(), Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInMedium"), BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { this.SetPropertyValue("ShowInSmall", value); }
		}

		[Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInLarge"), BaseDesignerNodeVisibleResolver("OnParentChange"), NodePropertyDefinition()]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { this.SetPropertyValue("ShowInMedium", value); }
		}

		[NodePropertyDefinition(), Category("Responsive Design"), BaseDesignerNodeVisibleResolver("OnParentChange"), DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { this.SetPropertyValue("ShowInLarge", value); }
		}

		[NodePropertyDefinition(), BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("OnParentChange"), Category("Grid")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { this.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		/// <summary>
		/// Returns true when this class supplied the default; names not handled here fall through
		/// to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = null;
					// A grid column defaults to Text, because IsValid forbids Button there and the
					// grid markup path throws for Button.
					if (this.Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					// Under an actions node, the parent's default type is used; if it gives null,
					// the type falls back to Button.
					if (this.Parent is ActionsNode)
						value = (this.Parent as ActionsNode).GetDefaultActionType();
					if (value == null)
						value = ActionTypeEnum.Button;
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					// Reports no default when GetThemeDefaultValue found no class, for example for
					// an action type outside Button, Image and Text.
					return value != null;
				case "Tooltip":
					// Image actions get a tooltip built by splitting camel case in the internal
					// name, so "SaveChanges" becomes "Save Changes"; other types get an empty
					// tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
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
					// Both settings-based defaults read the web panel designer settings of this
					// designer part, so changing those settings changes the default for new
					// actions.
					var settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = settings.ShowActionsOnlyIfAvailable;
					return true;
				case "ImageColumnWidth":
					var designerSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
					value = designerSettings.ImageActionColumnWidth;
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// First asks an actions-node parent for the class its layout defines for the current type;
		/// only when that yields null does it fall back to fixed class names per type.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object defaultValue = null;

			ActionTypeEnum type;
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				type = this.Type;
				switch (type)
				{
					case ActionTypeEnum.Button:
						defaultValue = parent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						defaultValue = parent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						defaultValue = parent.GetLayoutDefinedTextClassValue();
						break;
					default:
						break;
				}
			}

			if (defaultValue != null)
				return defaultValue;

			type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					// Buttons take a different fixed class on smart-devices forms than on other
					// forms.
					if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.SmartDevices)
					{
						defaultValue = new ClassType(this.Model, "Button_Standard");
					}
					else
					{
						defaultValue = new ClassType(this.Model, "LanviRaButton_MainAction");
					}
					break;
				case ActionTypeEnum.Image:
					defaultValue = new ClassType(this.Model, "Image_Action");
					break;
				case ActionTypeEnum.Text:
					defaultValue = new ClassType(this.Model, "");
					break;
				default:
					break;
			}

			return defaultValue;
		}

		/// <summary>
		/// Visibility depends on the parent chain and the form generator; names not listed defer to
		/// the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ImageColumnWidth":
					// The image column width only matters for image actions placed directly in
					// grid columns.
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) && (this.Parent is GridColumnsNode);
				case "ShowInSmall":
					return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SmartDevices;
				case "Theme":
					return !(this.Parent is ComboNode);
				case "Type":
					return !(this.Parent is ComboNode);
				case "NoSkip":
					return (this.Parent is AttributesNode);
				case "Region":
					// Region and Position are mutually exclusive: Region shows for actions outside
					// a grid, Position for actions in a grid's actions node.
					return (this.Parent is ActionsNode) && !(this.Parent.Parent is BaseGridNode);
				case "Position":
					return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
				case "ReturnOnClick":
					return !(this.Parent is ComboNode);
				case "ShowActionOnlyIfAvailable":
					// Shown for grid actions, including ones inside a combo within a grid's
					// actions node, since these are the cases where row availability can hide the
					// action.
					return ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
						|| ((this.Parent is ComboNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode));
				case "ShowInMedium":
				case "ShowInLarge":
				case "ShowInExtraSmall":
					// All four responsive flags are only offered on smart-devices forms.
					return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.SmartDevices;
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					// The value is cast to ActionTypeEnum directly, so it must be an action type
					// when the name is "Type".
					if (((ActionTypeEnum)value == ActionTypeEnum.Button) &&
						(this.Parent is GridColumnsNode))
						return false;

					return true;
				case "Theme":
					return true;

			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Uses the internal name as the caption when it is set, else the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(this.InternalName))
					return this.InternalName;

				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Builds the classic form markup. Combo children return an empty string, grid-column
		/// actions become grid variables, and others become text variables, image controls or
		/// buttons.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (this.Parent is ComboNode)
				return sb.ToString();

			Dictionary<string, object> dictionary;
			string baseTheme;
			if (!(this.Parent is GridColumnsNode))
			{
				ActionTypeEnum type = this.Type;
				switch (type)
				{
					case ActionTypeEnum.Text:
						baseTheme = (Theme != null) ? Theme.ToString() : string.Empty;
						dictionary = new Dictionary<string, object>();
						// The event is the action's own event when EventType is Action; otherwise
						// the control fires "Enter".
						dictionary.Add("eventGX", (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter");
						dictionary.Add("ReadOnly", true);
						dictionary.Add("title", this.Tooltip);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), baseTheme, null, dictionary));
						break;
					case ActionTypeEnum.Image:
						baseTheme = this.Theme.ToString();
						KBObjectReference image = this.Image;
						string imageControlName = string.Empty;
						// The image control name stays empty when no image is referenced or the
						// reference does not resolve to an Image in this model.
						if (image != null)
						{
							Image imageObject = image.GetKBObject(this.FormDesignerPart.Model) as Image;
							if (imageObject != null)
								imageControlName = imageObject.Key.ToString();
						}
						dictionary = new Dictionary<string, object>();
						if (AlternateText != null)
							dictionary.Add("alt", AlternateText);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), baseTheme, imageControlName, (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter", this.Tooltip, dictionary));
						break;
					case ActionTypeEnum.Button:
						baseTheme = this.Theme.ToString();
						dictionary = new Dictionary<string, object>();
						dictionary.Add("title", this.Tooltip);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), baseTheme, Caption, (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter", dictionary));
						break;
				}
			}
			else
			{
				dictionary = new Dictionary<string, object>();
				ActionTypeEnum type2 = this.Type;
				switch (type2)
				{
					case ActionTypeEnum.Text:
						dictionary["eventGX"] = (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter";
						dictionary["ColReadOnly"] = true;
						dictionary["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, dictionary));
						break;
					case ActionTypeEnum.Image:
						// Example: a width of 40 sets ColAutoResize false and ColWidth 40; a width
						// of 0 adds neither key.
						if (this.ImageColumnWidth > 0u)
						{
							dictionary["ColAutoResize"] = false;
							dictionary["ColWidth"] = this.ImageColumnWidth;
						}
						dictionary["eventGX"] = (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter";
						dictionary["ReturnOnClick"] = this.ReturnOnClick;
						if (AlternateText != null)
							dictionary.Add("alt", AlternateText);
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, true, null, dictionary));
						break;
					case ActionTypeEnum.Button:
						// Buttons cannot be grid columns, matching the rule in IsValid.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					default:
						break;
				}
			}

			return sb.ToString();
		}

		/// <summary>
		/// Builds abstract-form markup for an action in grid columns, adding responsive column
		/// classes from the four ShowIn flags to the cell.
		/// </summary>
		string GenerateActionInGrid()
		{
			var returnString = string.Empty;
			Dictionary<string, object> dictionary = new Dictionary<string, object>();

			ActionTypeEnum type = this.Type;
			String baseTheme = string.Empty;
			if (Theme != null)
				baseTheme = Theme.ToString();
			// Adds the fixed text-action class word to the theme once; AddUniqueWord avoids adding
			// it twice.
			baseTheme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(baseTheme, "K2BT_TextAction");

			switch (type)
			{
				case ActionTypeEnum.Text:
					dictionary["eventGX"] = (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter";
					dictionary["ColReadOnly"] = true;
					dictionary["ReturnOnClick"] = ReturnOnClick;
					dictionary["ColVisible"] = Visible;
					// Only text columns carry a ColVisible entry taken from the base Visible flag.
					dictionary["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					returnString = WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), baseTheme, "", null, dictionary);
					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0u)
					{
						dictionary["ColAutoResize"] = false;
						dictionary["ColWidth"] = ImageColumnWidth;
					}
					dictionary["eventGX"] = (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter";
					dictionary["ReturnOnClick"] = ReturnOnClick;
					dictionary["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge).ToArray());
					if (AlternateText != null)
						dictionary.Add("alt", AlternateText);
					returnString = WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, dictionary);
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				default:
					break;
			}

			return returnString;
		}

		/// <summary>
		/// Appends the responsive class for the given type to baseTheme, separated by a space, then
		/// renders a button, image or variable. Buttons use controlName and caption, images use
		/// controlName and the image key, text uses variableName; an unhandled type returns null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					baseTheme += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					Dictionary<string, object> dict = new Dictionary<string, object>();
					dict.Add("title", tooltip);
					return WebLayoutHelper.Button(
						controlName,
						baseTheme,
						caption,
						eventName,
						dict
					);
				case ActionTypeEnum.Image:
					baseTheme += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					string value = string.Empty;
					// A null image leaves the image value empty rather than failing.
					if (image != null)
					{
						value = image.Key.ToString();
					}

					Dictionary<string, object> atributos = new Dictionary<string, object>();
					atributos.Add("eventGX", eventName);
					atributos.Add("title", tooltip);

					if (alternateText != null)
						atributos.Add("alt", alternateText);

					return WebLayoutHelper.Image(
						controlName,
						baseTheme,
						value,
						atributos
					);
				case ActionTypeEnum.Text:
					baseTheme += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					Dictionary<string, object> atributos1 = new Dictionary<string, object>();
					atributos1.Add("eventGX", eventName);
					atributos1.Add("ReadOnly", true);
					atributos1.Add("title", tooltip);

					// Text actions render with no label, so only the variable itself appears.
					atributos1["labelPosition"] = "None";

					return WebLayoutHelper.Variable(
						variableName,
						baseTheme,
						"",
						null,
						atributos1
					);
				default:
					return null;
			}
		}

		/// <summary>
		/// Gathers only what each type needs from this node and passes it to the static overload;
		/// fields unused by the type stay null.
		/// </summary>
		string GenerateActionOutsideGrid()
		{
			Image image = null;
			string baseTheme = null;
			string variableName = null;
			string controlName = null;
			string eventName = null;

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					baseTheme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					eventName = (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					if (Image != null)
						image = Image.GetKBObject(this.FormDesignerPart.Model) as Image;
					eventName = GetEventNameFromId("Event");
					baseTheme = Theme.ToString();
					controlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Text:
					baseTheme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
					variableName = GetVariableNameFromId("Action");
					eventName = (EventType == EventType_enum.Action) ? GetEventNameFromId("Event") : "Enter";
					break;
			}

			var returnString = GenerateActionOutsideGrid(
				actionType: this.Type,
				baseTheme: baseTheme,
				image: image,
				controlName: controlName,
				variableName: variableName,
				caption: this.Caption,
				eventName: eventName,
				tooltip: this.Tooltip,
				alternateText: this.AlternateText,
				ShowInExtraSmall: this.ShowInExtraSmall,
				ShowInSmall: this.ShowInSmall,
				ShowInMedium: this.ShowInMedium,
				ShowInLarge: this.ShowInLarge
			);
			return returnString;
		}

		/// <summary>
		/// Routes by parent: a combo throws instead of returning empty markup as GetWebForm does,
		/// grid columns go to GenerateActionInGrid, and others go to GenerateActionOutsideGrid.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (this.Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (this.Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			else
			{
				return this.GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Emits one code line setting the action variable's ColumnHeaderClass. Classes are
		/// collected only on smart-devices forms; each becomes ThemeClass:name, joined with a space
		/// literal, so A and B give ThemeClass:A + !" " + ThemeClass:B.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName = "&" + GetVariableNameFromId("Action");
			List<string> themeClasses;
			string themeClassesExpression;

			themeClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
			{
				themeClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			themeClassesExpression = string.Join(
				" + !\" \" + ",
				themeClasses.Select(s => "ThemeClass:" + s).ToArray()
			);
			sb.AppendLine(variableName + ".ColumnHeaderClass = " + themeClassesExpression);
		}

		//Se usa para colocar la clase en las columnas con condiciones de mostrar
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			// Works like AppendColumnHeaderInitialization but sets ColumnClass and appends
			// rowClass, when not empty, after the responsive classes.
			string variableName = "&" + GetVariableNameFromId("Action");
			List<string> themeClasses;
			string themeClassesExpression;

			themeClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
			{
				themeClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}

			if (!string.IsNullOrEmpty(rowClass))
			{
				themeClasses.Add(rowClass);
			}

			themeClassesExpression = string.Join(
				" + !\" \" + ",
				themeClasses.Select(s => "ThemeClass:" + s).ToArray()
			);
			sb.AppendLine(variableName + ".ColumnClass = " + themeClassesExpression);
		}

		/// <summary>
		/// Returns the expression that tests whether the action is shown: controls for buttons and
		/// images, the &amp;-prefixed variable for text. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + GetVariableNameFromId("Action") + ".Visible = True";
			}
			throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// True when the action has a non-empty condition, has security enabled, or shows only when
		/// a row selection exists; callers use this to decide whether visibility code is needed.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data))
				return true;

			if (this.HasSecurityEnabled )
				return true;

			if (EffectiveRowSelection() != RowSelection_Enum.None && this.ShowActionOnlyIfAvailable)
				return true;

			return false;
		}

		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}

		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 19952;
		}

		internal override string VariableInternalId
		{
			get { return "Action"; }
		}

		/// <summary>
		/// Names the runtime element for the action: buttons are controls, text is a variable, and
		/// images are variables in grid columns but controls elsewhere, matching how GetWebForm
		/// renders them.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				if (this.Type == ActionTypeEnum.Button)
				{
					return GetControlNameFromId("ActionControl");
				}

				if (this.Type == ActionTypeEnum.Text)
				{
					return string.Format("&{0}", GetVariableNameFromId("Action"));
				}

				if (this.Type == ActionTypeEnum.Image)
				{
					if (this.Parent is GridColumnsNode)
					{
						return string.Format("&{0}", GetVariableNameFromId("Action"));
					}
					else
					{
						return GetControlNameFromId("ActionControl");
					}
				}

				// Reached only for a type other than Button, Text or Image.
				throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}


		public override bool IsComboAction
		{
			get { return this.Parent is ComboNode; }
		}

		/// <summary>
		/// Finds the grid an in-row action belongs to: directly in grid columns, or in a combo
		/// within grid columns. Otherwise it looks for a free-style section ancestor and returns
		/// that section's grid, or null when there is none.
		/// </summary>
		public ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if ((this.Parent is GridColumnsNode) || ((this.Parent is ComboNode) && (this.Parent.Parent is GridColumnsNode)))
					return this.GetParent<BaseGridNode>();

				FreeStyleSectionNode genattributeNode = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");

				if (genattributeNode != null)
					return genattributeNode.GetParent<BaseGridNode>();

				return null;
			}
		}

	}
}
