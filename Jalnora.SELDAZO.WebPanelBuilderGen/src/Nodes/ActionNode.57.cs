/*
 * ActionNode is a form-designer node for a clickable action that renders as a button, an image or
 * a read-only text variable. It keeps its settings as named values through GetPropertyValue and
 * SetPropertyValue. The designer's resolver interfaces (GetDefaultValue, IsVisibleProperty,
 * IsValid, GetValues) decide defaults, visibility, validity and value lists from the parent node
 * kind, the action Type and the form generator. GetWebForm builds markup through WebForm helpers,
 * and GetAbstractWebForm builds it through WebLayoutHelper with responsive classes; both branch on
 * whether the action sits in grid columns, a combo or elsewhere. The remaining helpers emit
 * generated code lines for column classes and visibility checks, and resolve control names.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Design;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;

using Artech.Architecture.Common.Categories;
using Artech.Architecture.Common.Description;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Views;
using Artech.Common.Helpers.Reflection;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.Types.Collections;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Registers a container HTML table under the id "ContainerTable", whose name pattern embeds
	/// InternalName; GetTableContainerControlName resolves that same id.
	/// </summary>
	[ControlDef("ContainerTable", ControlType_Enum.HTMLTable, ControlVisibilityType_Enum.ServerControl, "ActionContainerTable_{InternalName}", true)]
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		#region Properties

		/// <summary>
		/// The default comes from the "Type" case of GetDefaultValue, and IsValid rejects Button
		/// when the parent is GridColumnsNode.
		/// </summary>
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// The default is resolved by GetThemeDefaultValue, which reads Type, so the Type property
		/// must be settled before Theme's default is meaningful.
		/// </summary>
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Shown only for Image actions inside GridColumnsNode; the default comes from the designer
		/// settings, and 0 means the grid generators emit no fixed column width.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Shown only when the parent is ActionsNode outside a grid, so it is mutually exclusive
		/// with Position.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Layout")]
		[Description("Position")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The selectable values come from GetValues, and the property is shown only for
		/// ActionsNode directly under a BaseGridNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue("Grid-Associated (Left)")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four ShowIn flags cascade downward through GetDefaultValue: ExtraSmall defaults to
		/// Small, Small to Medium, Medium to Large, and Large defaults to true. For example,
		/// setting only ShowInLarge to false makes the other three default to false as well.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[Category("Responsive Design")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]

		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }			
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from ShowActionsOnlyIfAvailable in the designer settings;
		/// HasConditionalVisibility reads this flag last.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Grid")]	
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#endregion

		

		#region Public methods

		/// <summary>
		/// Only "Position" yields values; they are the layout object's AvailableActionsRegions,
		/// each used as both value and display text. The responsive layout object is used for the
		/// WEB generator, and the plain LayoutObject otherwise.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layoutObject = null;
				WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.WEB) 
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, FormDesignerPart.Model);
				}

				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			else
			{
				return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true when it supplies a default. Theme returns false when no class could be
		/// found, and any other property name falls through to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				// Grid columns default to Text because Button is invalid there. Under ActionsNode
				// the parent's default is used, and if that gives null the value falls back to
				// Button, so this case always yields a type.
				case "Type":
					value = null;
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
					}
					else if (Parent is ActionsNode)
					{
						ActionsNode actionsNode = Parent as ActionsNode;
						value = actionsNode.GetDefaultActionType();
					}
					if (value == null)
					{
						value = ActionTypeEnum.Button;
					}
					return true;
				case "ShowActionOnlyIfAvailable":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				// For Image actions the tooltip default splits camel case in InternalName by
				// inserting a space between a lowercase and an uppercase letter, e.g. "DeleteItem"
				// becomes "Delete Item". Other types default to an empty tooltip.
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = string.Empty;
					}
					return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// First asks an ActionsNode parent for the layout-defined class for the current Type. If
		/// there is no such parent, or it returns null, fixed class names are used instead, and the
		/// Button class depends on whether the generator is WEB. The result is null only when Type
		/// matches none of the three cases.
		/// </summary>
		object GetThemeDefaultValue()
		{
			object value = null;
			ActionsNode actionsNode = null;
			ActionTypeEnum actionType;

			if (Parent is ActionsNode)
			{
				actionsNode = Parent as ActionsNode;
				actionType = Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						value = actionsNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Text:
						value = actionsNode.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Image:
						value = actionsNode.GetLayoutDefinedImageClassValue();
						break;
				}
			}
			if (value == null)
			{
				actionType = Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB)
						{
							value = new ClassType(Model, "LanviRaButton_MainAction");
						}
						else
						{
							value = new ClassType(Model, "Button_Standard");
						}
						break;
					case ActionTypeEnum.Image:
						value = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						value = new ClassType(Model, "Attribute");
						break;
				}
			}
		return value;
		}

		/// <summary>
		/// Actions inside ComboNode hide Theme, Type and ReturnOnClick. The ShowIn flags are shown
		/// only for the WEB generator. Names not listed here are answered by the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
					return !(Parent is ComboNode);
				case "Type":
					return !(Parent is ComboNode);
				case "NoSkip":
					return (Parent is AttributesNode);
				case "ImageColumnWidth":
					return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode);
				case "Position":
					return (Parent is ActionsNode && Parent.Parent is BaseGridNode);
				case "Region":
					return (Parent is ActionsNode && !(Parent.Parent is BaseGridNode));
				case "ReturnOnClick":
					return !(Parent is ComboNode);
				case "ShowInMedium":
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB);
				case "ShowInExtraSmall":
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB);
				case "ShowInSmall":
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB);
				case "ShowInLarge":
					return (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB);
				case "ShowActionOnlyIfAvailable":
					// Visible for grid-level actions, whether they sit directly in the grid's
					// ActionsNode or inside a combo within it.
					return ((Parent is ActionsNode && Parent.Parent is BaseGridNode)
						|| (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode));
				default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Mirrors the GetWebForm rule that throws for Button in grid columns, so the designer can
		/// flag that choice before generation runs. Theme accepts any value.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button && Parent is GridColumnsNode)
						return false;
					return true;
			}
			return base.IsValid(propertyName, propertyBag, value);
		}

		#endregion

		#region INodeCaption members
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName);
			}
		}
		#endregion

		#region IWebFormGenerator members

		/// <summary>
		/// Actions inside ComboNode produce an empty string here. Grid column actions become grid
		/// variable columns built on the "Action" variable, and all other actions become standalone
		/// controls.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			if (Parent is ComboNode)
			{
				return sb.ToString();
			}

			ActionTypeEnum actionType = Type;
			string controlName;
			Dictionary<string, object> htmlAttributes;

			if (Parent is GridColumnsNode)
			{
				htmlAttributes = new Dictionary<string, object>();
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						// Button actions cannot be grid columns; IsValid marks that Type value as
						// invalid as well.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
					case ActionTypeEnum.Image:
						// A positive width both fixes the width and turns off auto-resize; a width
						// of 0 leaves both attributes unset.
						if (ImageColumnWidth > 0)
						{
							htmlAttributes["ColAutoResize"] = false;
							htmlAttributes["ColWidth"] = ImageColumnWidth;
						}
						// Wires the click to the generated event name when EventType is Event, and
						// to "Enter" otherwise; the same choice recurs in every branch below.
						htmlAttributes["eventGX"] = (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter");
						htmlAttributes["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null)
						{
							htmlAttributes.Add("alt", AlternateText);
						}
						sb.Append(WebForm.GridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, htmlAttributes));
						break;
					case ActionTypeEnum.Text:
						htmlAttributes["eventGX"] = (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter");
						htmlAttributes["ColReadOnly"] = true;
						htmlAttributes["ReturnOnClick"] = ReturnOnClick;
						sb.Append(WebForm.GridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, htmlAttributes));
						break;
				}
				return sb.ToString();
			}

			switch (actionType)
			{

				case ActionTypeEnum.Button:
					controlName = Theme.ToString();
					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("title", Tooltip);

					// Theme's class name is used as the control class, and Caption is used as the
					// button text.
					sb.Append(WebForm.Button((string)GetControlNameFromId("ActionControl"), controlName, Caption, (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter"), htmlAttributes));
					break;
				case ActionTypeEnum.Image:
					controlName = Theme.ToString();
					KBObjectReference file = Image;
					// The text alternative is the image object's key, or empty when there is no
					// image reference or it does not resolve to an Image.
					Image image = (file != null) ? file.GetKBObject(Model) as Image : null;

					string textAlternative = image != null ? image.Key.ToString() : string.Empty;

					Dictionary<string, object> imgHtmlAttributes = new Dictionary<string, object>();

					if (AlternateText != null)
					{
						imgHtmlAttributes.Add("alt", AlternateText);
					}

					sb.Append(WebForm.Image((string)GetControlNameFromId("ActionControl"), controlName, textAlternative, (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter"), Tooltip, imgHtmlAttributes));
					break;
				case ActionTypeEnum.Text:
					// Text is the only branch that tolerates a null Theme, using an empty class
					// instead.
					if (Theme != null)
					{
						controlName = Theme.ToString();
					}
					else
					{
						controlName = string.Empty;
					}
					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("eventGX", (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter"));
					htmlAttributes.Add("ReadOnly", true);
					htmlAttributes.Add("title", Tooltip);

					sb.Append(WebForm.Variable((string)GetVariableNameFromId("Action"), controlName, null, htmlAttributes));
					break;
			}
			return sb.ToString();
		}
		#endregion
		#region Private methods
		/// <summary>
		/// Grid-column counterpart used by GetAbstractWebForm. Compared with the grid branch of
		/// GetWebForm, it adds a ColumnClass made from the responsive classes for the four ShowIn
		/// flags, and for Text it also emits ColVisible.
		/// </summary>
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> htmlAttributes = new Dictionary<string, object>();
			ActionTypeEnum actionType = Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						htmlAttributes["ColAutoResize"] = false;
						htmlAttributes["ColWidth"] = ImageColumnWidth;
					}
					htmlAttributes["eventGX"] = (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter");
					htmlAttributes["ReturnOnClick"] = ReturnOnClick;
					htmlAttributes["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
					{
						htmlAttributes.Add("alt", AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), "", null, htmlAttributes));
					break;
				case ActionTypeEnum.Text:
					htmlAttributes["eventGX"] = (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter");
					htmlAttributes["ColReadOnly"] = true;
					htmlAttributes["ReturnOnClick"] = ReturnOnClick;
					htmlAttributes["ColVisible"] = Visible;
					htmlAttributes["ColumnClass"] = string.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					sb.Append(WebLayoutHelper.SimpleGridVariable((string)GetVariableNameFromId("Action"), Theme.ToString(), "", null, htmlAttributes));
					break;
			}
			return sb.ToString();
		}

		/// <summary>
		/// Appends a responsive class, derived from the four ShowIn flags, after the theme class
		/// with a single space. It returns null for a Type outside the three cases.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			ActionTypeEnum actionType = Type;
			string controlName;

			Dictionary<string, object> htmlAttributes;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					controlName = Theme.ToString();

					controlName += " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("title", Tooltip);

					return WebLayoutHelper.Button((string)GetControlNameFromId("ActionControl"), controlName, Caption, (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter"), htmlAttributes);
				case ActionTypeEnum.Image:
					controlName = Theme.ToString();

					controlName += " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					KBObjectReference file = Image;
					Image image = (file != null) ? file.GetKBObject(Model) as Image : null;

					string textAlternative = (image != null) ? image.Key.ToString() : string.Empty;

					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("eventGX", (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter"));
					htmlAttributes.Add("title", Tooltip);
					if (AlternateText != null)
					{
						htmlAttributes.Add("alt", AlternateText);
					}

					return WebLayoutHelper.Image((string)GetControlNameFromId("ActionControl"), controlName, textAlternative, htmlAttributes);
				case ActionTypeEnum.Text:
					if (Theme != null)
					{
						controlName = Theme.ToString();
					}
					else
					{
						controlName = string.Empty;
					}

					controlName += " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					htmlAttributes = new Dictionary<string, object>();
					htmlAttributes.Add("eventGX", (EventType == IconType_Enum.Event ? GetEventNameFromId("Event") : "Enter"));
					htmlAttributes.Add("ReadOnly", true);
					htmlAttributes.Add("title", Tooltip);
					// Suppresses the label because the action text is the variable itself.
					htmlAttributes["labelPosition"] = "None";

					return WebLayoutHelper.Variable((string)GetVariableNameFromId("Action"), controlName, "", null, htmlAttributes);

			}
			return null;
		}

		#endregion

		#region IWebPanelGenerator members

		/// <summary>
		/// Combo actions throw instead of generating; grid column actions go to
		/// GenerateActionInGrid, and all others go to GenerateActionOutsideGrid.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (Parent is GridColumnsNode && !(Parent is ComboNode))
			{
				return GenerateActionInGrid();
			}
			else
			{
				return GenerateActionOutsideGrid();
			}
			
		}
		#endregion

		/// <summary>
		/// Emits a generated assignment of the column header class. Each class is prefixed with
		/// "ThemeClass:" and joined with a quoted space, e.g. classes a and b give
		/// &amp;Var.ColumnHeaderClass = ThemeClass:a + !" " + ThemeClass:b. For non-WEB generators
		/// the class list stays empty.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnControlName = "&" + GetVariableNameFromId("Action");
			List<string> rowClasses = new List<string>();

			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB)
			{
				rowClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			string classString = string.Join(" + !\" \" + ", rowClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(columnControlName + ".ColumnHeaderClass = " + classString);
		}

		/// <summary>
		/// Same construction as AppendColumnHeaderInitialization, but targets ColumnClass and
		/// appends rowClass after the responsive classes when it is non-empty.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string columnControlName = "&" + GetVariableNameFromId("Action");
			List<string> rowClasses = new List<string>();

			if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.WEB)
			{
				rowClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			
			if (!string.IsNullOrEmpty(rowClass))
				rowClasses.Add(rowClass);
			string classString = string.Join(" + !\" \" + ", rowClasses.Select(s => "ThemeClass:" + s).ToArray());

			sb.AppendLine(columnControlName + ".ColumnClass = " + classString);
		} // AppendConditionalCellClassCode

		/// <summary>
		/// Text actions are checked through their &amp;variable, while Button and Image actions are
		/// checked through the control; this matches ControlName except for Image in grid columns.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (Type)
			{
				case ActionTypeEnum.Text:
					return "&" + GetVariableNameFromId("Action") + ".Visible = True";
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return GetControlNameFromId("ActionControl") + ".Visible = True";
				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

		/// <summary>
		/// Order matters: a non-empty Condition or enabled security always counts as conditional.
		/// Otherwise a zero row selection rules it out before the ShowActionOnlyIfAvailable flag is
		/// consulted.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			var condition = Condition;
			if (condition != null && !string.IsNullOrEmpty(condition.Data))
				return true;
			if (HasSecurityEnabled)
				return true;
			if (EffectiveRowSelection() == 0)
				return false;
			return ShowActionOnlyIfAvailable;
		}

		/// <summary>
		/// Image actions in grid columns are variable columns, so they are addressed as
		/// &amp;variable; outside a grid they are controls. Text is always a variable, and any
		/// other Type throws.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						return (string)GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (Parent is GridColumnsNode)
						{
							return string.Format("&{0}", GetVariableNameFromId("Action"));
						}

						return (string)GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return string.Format("&{0}", GetVariableNameFromId("Action"));
					default:
						throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
				}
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
				return Parent is ComboNode;
			}
		}

		/// <summary>
		/// Returns the owning grid for grid column actions, including combos placed in grid
		/// columns. Failing that, it uses the grid of the nearest FreeStyleSection ancestor, and
		/// otherwise returns null.
		/// </summary>
		public UDM.BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode || (Parent is ComboNode && Parent.Parent is GridColumnsNode))
				{
					return GetParent<BaseGridNode>();
				}

				FreeStyleSectionNode freeStyle = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyle != null)
				{
					return freeStyle.GetParent<BaseGridNode>();
				}
				return null;
			}
		}

		public override string GetTableContainerControlName()
		{
			return (string)GetControlNameFromId("ContainerTable");
		}

		public override int GetHelpPageId()
		{
			return 19952;
		}
	}

}
