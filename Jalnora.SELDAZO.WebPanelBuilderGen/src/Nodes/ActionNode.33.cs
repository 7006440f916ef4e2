/*
 * Models one action in the web panel designer and turns it into form markup or code lines. The
 * action can sit in an actions block, a grid's columns, an attributes node or a combo. Each
 * property is kept in the base node's property bag through GetPropertyValue and SetPropertyValue,
 * and the override methods below supply per-property defaults, visibility, validity and value
 * lists. Generation has two entry points, GetWebForm and GetAbstractWebForm. Both branch first on
 * the parent kind (combo, grid columns, anything else) and then on Type. Button actions are
 * rejected inside grid columns.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.Architecture.Common.Objects;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The id "ContainerTable" declared here is the one GetTableContainerControlName passes to
	/// GetControlNameFromId.
	/// </summary>
	[NodeDefinition("Action",
			  true,
			  "LanviRa.Resources.Icons, Action",
			  typeof(LanviRa.Resources.Icons),
			  InternalNameDescription = "ActionName",
			  CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.HtmlTable, ControlVisibilityType_Enum.AjaxParent, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction
	{
		/// <summary>
		/// Keeps no state of its own; every property value is stored through the base class.
		/// </summary>
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}

		#region Properties

		/// <summary>
		/// GetDefaultValue, IsVisibleProperty and IsValid below each have a "Type" case that
		/// decides this property's default, whether it is shown and which values are accepted.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Defaults to true and is shown only when the parent is an AttributesNode.
		/// </summary>
		[DefaultValue(true)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		public override bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Shown only for an action directly under an ActionsNode whose own parent is not a grid;
		/// Position covers the grid case.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[Description("Position")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}


		/// <summary>
		/// The getter goes through GetClassType instead of GetPropertyValue. Its default comes from
		/// GetThemeDefaultValue and so changes with Type, and IsValid accepts any value.
		/// </summary>
		[BaseDesignerNodeValidResolver("Type")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Description("Class")]
		public ClassType Theme
		{
			get { return GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// The default is read from the designer settings. A value of 0 adds no width options
		/// during generation, because only a width above 0 sets ColAutoResize to false and
		/// ColWidth. Shown only for Image actions under GridColumnsNode.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
		public uint ImageColumnWidth
		{
			get { return GetPropertyValue<uint>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// The choices come from GetValues, which lists the regions available in the layout. Shown
		/// only when the parent ActionsNode belongs to a grid.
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

		/// <summary>
		/// Copied into the grid column options during generation, and hidden when the parent is a
		/// ComboNode.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		[NodePropertyDefinition]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// The four responsive flags default in a chain: ExtraSmall takes Small's value, Small
		/// takes Medium's, Medium takes Large's, and Large defaults to true. Setting only
		/// ShowInLarge to false therefore makes Medium, Small and ExtraSmall default to false. They
		/// are shown only with the Native generator.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category(@"Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		public bool ShowInExtraSmall
		{
			get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
			set { SetPropertyValue("ShowInExtraSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category(@"Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category(@"Responsive Design")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category(@"Responsive Design")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		/// <summary>
		/// The default comes from the designer settings. HasConditionalVisibility uses it together
		/// with the effective row selection.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category(@"Grid")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}
		#endregion

		#region BaseDesignerNode Overrides

		/// <summary>
		/// Only Position has a value list. The layout object is looked up in the cache by entity
		/// key and model, using the web form's ResponsiveLayoutObject under the Native generator
		/// and LayoutObject otherwise. Each region string becomes both the value and the displayed
		/// text. Every other property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject layout = null;
				WebFormNode WebFormNode = this.FormDesignerPart.RootElement as WebFormNode;
				if (WebFormNode.WebFormGenerator == WebFormGenerators_Enum.Native)
				{					
					layout = LayoutObjectCache.GetLayoutObject(WebFormNode.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				else 
				{					
					layout = LayoutObjectCache.GetLayoutObject(WebFormNode.LayoutObject.EntityKey, this.FormDesignerPart.Model);
				}
				 
				return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			else
			{
				return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returning true means the value was supplied here. Theme returns false when no default
		/// was found and does not fall through to the base class. Property names not handled here
		/// are passed to the base.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;
				// Each step reads from the same property bag, so it sees the next larger size's
				// set value or, if unset, that size's own default.
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				// For Image actions the tooltip is InternalName with a space inserted wherever a
				// lowercase letter is followed by an uppercase one. For example, "DeleteRow"
				// becomes "Delete Row", while "XMLFile" stays unchanged because no lowercase
				// letter precedes an uppercase one. Other types default to an empty tooltip.
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
					{
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), @"([a-z])([A-Z])", "$1 $2");
					}
					else
					{
						value = string.Empty;
					}
					return true;
				// Inside grid columns the default is Text, because Button is rejected there by
				// IsValid and by generation. Under an ActionsNode the parent supplies the default,
				// and Button is used when it gives null. Any other parent also gets Button.
				case "Type":
					value = null;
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
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
					}
					return true;
				case "ShowActionOnlyIfAvailable":
					// Both defaults below are read from the WebPanelDesignerSettings of the form
					// part.
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				case "ImageColumnWidth":
					value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// First asks a parent ActionsNode for the class its layout defines for the current Type.
		/// If there is no such class, or the parent is not an ActionsNode, a fixed class name is
		/// used instead, chosen by Type and, for buttons, by the generator. Type is read through
		/// its property, so its own default applies when it is unset.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object result = null;
			ActionsNode actionsNode;
			ActionTypeEnum actionType;

			if (this.Parent is ActionsNode)
			{
				actionsNode = this.Parent as ActionsNode;
				actionType = Type;
				switch (actionType)
				{
					case ActionTypeEnum.Button:
						result = actionsNode.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Text:
						result = actionsNode.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Image:
						result = actionsNode.GetLayoutDefinedImageClassValue();
						break;
				}
			}

			if (result == null)
			{
				actionType = Type;
				switch (actionType)
				{
					case ActionTypeEnum.Text:
						// Text actions fall back to a class with an empty name.
						result = new ClassType(Model, "");
						break;
					case ActionTypeEnum.Image:
						result = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Button:
						WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
						if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Native)
						{
							result = new ClassType(Model, "Button_Standard");
						}
						else
						{
							result = new ClassType(Model, "LanviRaButton_MainAction");
						}
						break;
				}
			}

			return result;
		}

		/// <summary>
		/// Under an ActionsNode, Position and Region exclude each other: Position is shown when the
		/// grandparent is a grid and Region otherwise. Under any other parent, neither is shown.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Position":
					return (Parent is ActionsNode) && (Parent.Parent is BaseGridNode);
				case "Region":
					return (Parent is ActionsNode) && !(Parent.Parent is BaseGridNode);
				case "ShowInLarge":
				case "ShowInSmall":
				case "ShowInMedium":
				case "ShowInExtraSmall":
					// The responsive flags only take effect in the Native generator's output, so
					// they are shown only there.
					return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native;
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					// A combo parent hides Theme, Type and ReturnOnClick.
					return !(Parent is ComboNode);
				case "ImageColumnWidth":
					return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
						(Parent is GridColumnsNode);
				case "NoSkip":
					return Parent is AttributesNode;
				case "ShowActionOnlyIfAvailable":
					// Shown for an action in a grid's actions block, or for one inside a combo
					// that sits in such a block.
					if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode) return true;
					else return this.Parent is ComboNode && this.Parent.Parent is ActionsNode && this.Parent.Parent.Parent is BaseGridNode;
			}

			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Unboxes value as ActionTypeEnum for the Type check. A Button under GridColumnsNode is
		/// refused, matching the Text default there and the exception thrown by both grid
		/// generators.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					if ((ActionTypeEnum)value == ActionTypeEnum.Button && (Parent is GridColumnsNode))
					{
						return false;
					}
					return true;
				case "Theme":
					return true;
			}

			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Shows InternalName when it is set, otherwise the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		#endregion

		/// <summary>
		/// Builds the classic form markup. A combo parent yields an empty string. A grid-columns
		/// parent yields a grid variable column, and Button throws there. Any other parent yields a
		/// variable, image or button control according to Type.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();
			ActionTypeEnum actionType;
			string cssTheme;
			string image;
			KBObjectReference kbObjectReference;
			Jalnora.Genexus.Common.Objects.Image imageObject;
			Dictionary<string, object> gridImageOptions;
			Dictionary<string, object> imageOptions;
			Dictionary<string, object> buttonOptions;
			Dictionary<string, object> options;

			if (Parent is ComboNode)
			{
				return sb.ToString();
			}

			if (Parent is GridColumnsNode)
			{
				gridImageOptions = new Dictionary<string, object>();
				actionType = Type;

				switch (actionType)
				{
					case ActionTypeEnum.Text:
						// Server events bind to the generated event name, and every other event
						// type binds to "Enter". The same rule is repeated in each branch below.
						gridImageOptions["eventGX"] = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
						gridImageOptions["ColReadOnly"] = true;
						gridImageOptions["ReturnOnClick"] = ReturnOnClick;
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"),
							Theme.ToString(), string.Empty, true, null, gridImageOptions));
						break;
					case ActionTypeEnum.Image:
						// A width of 0 leaves the column's default sizing untouched.
						if (ImageColumnWidth > 0)
						{
							gridImageOptions["ColAutoResize"] = false;
							gridImageOptions["ColWidth"] = ImageColumnWidth;
						}
						gridImageOptions["eventGX"] = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
						gridImageOptions["ReturnOnClick"] = ReturnOnClick;
						// The alt option is added whenever AlternateText is not null, even when it
						// is an empty string.
						if (AlternateText != null)
						{
							gridImageOptions.Add("alt", AlternateText);
						}
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"),
							Theme.ToString(), string.Empty, true, null, gridImageOptions));
						break;
					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}

				return sb.ToString();
			}

			actionType = Type;

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					{
						// Only the Text branch checks Theme for null, substituting an empty class.
						if (Theme != null)
						{
							cssTheme = Theme.ToString();
						}
						else
						{
							cssTheme = String.Empty;
						}

						options = new Dictionary<string, object>();
						options.Add("eventGX", (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter");
						options.Add("ReadOnly", true);
						options.Add("title", Tooltip);
						sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), cssTheme, null, options));
					}
					break;
				case ActionTypeEnum.Image:
					{
						cssTheme = Theme.ToString();

						// The image name stays empty when there is no reference or when the
						// reference does not resolve to an Image object in the model.
						kbObjectReference = Image;
						imageObject = null;
						image = string.Empty;

						if (kbObjectReference != null)
						{
							imageObject = kbObjectReference.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
							if (imageObject != null)
							{
								image = imageObject.Key.ToString();
							}
						}

						imageOptions = new Dictionary<string, object>();
						if (AlternateText != null)
						{
							imageOptions.Add("alt", AlternateText);
						}

						sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), cssTheme, image,
							(EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter", Tooltip, imageOptions));
					}
					break;
				case ActionTypeEnum.Button:
					{
						cssTheme = Theme.ToString();

						buttonOptions = new Dictionary<string, object>();
						buttonOptions.Add("title", Tooltip);
						sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), cssTheme, Caption,
							(EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter", buttonOptions));
					}
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// The layout-helper counterpart of the grid branch in GetWebForm. It also adds responsive
		/// column classes derived from the four Show flags. Text columns additionally get
		/// ColVisible from Visible and a theme with "K2BT_TextAction" added through UniqueWordList.
		/// Button throws as before.
		/// </summary>
		private string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> options = new Dictionary<string, object>();
			String actionControlName;
			string theme;

			switch (Type)
			{
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						options["ColAutoResize"] = false;
						options["ColWidth"] = ImageColumnWidth;
					}
					options["eventGX"] = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
					options["ReturnOnClick"] = ReturnOnClick;
					options["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
					{
						options.Add("alt", AlternateText);
					}
					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, options));
					break;
				case ActionTypeEnum.Text:
					options["eventGX"] = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
					options["ColReadOnly"] = true;
					options["ReturnOnClick"] = ReturnOnClick;
					options["ColVisible"] = Visible;
					options["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

					// Treats a null Theme as an empty class before the fixed text-action class is
					// added.
					theme = (Theme == null) ? string.Empty : Theme.ToString();

					actionControlName = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");

					sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), actionControlName, "", null, options));
					break;
				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}

			return sb.ToString();
		}

		/// <summary>
		/// Appends a space and a responsive class, chosen per Type from the four Show flags, to
		/// baseTheme. Button and Image use controlName, while Text uses variableName and turns off
		/// the label. Returns null for any Type value not listed.
		/// </summary>
		public static string GenerateActionOutsideGrid(
			ActionTypeEnum actionType,
			String baseTheme,
			Jalnora.Genexus.Common.Objects.Image image,
			String controlName,
			String variableName,
			String caption,
			String eventName,
			String tooltip,
			String alternateText,
			bool ShowInExtraSmall,
			bool ShowInSmall,
			bool ShowInMedium,
			bool ShowInLarge
			)
		{
			Dictionary<string, object> options;
			Dictionary<string, object> gridImageOptions;

			string theme;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					{
						theme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
						options = new Dictionary<string, object>();
						options.Add("title", tooltip);
						return WebLayoutHelper.Button(controlName, theme, caption, eventName, options);
					}
				case ActionTypeEnum.Image:
					{
						theme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

						string imageName;

						// A null image yields an empty image name.
						if (image != null)
						{
							imageName = image.Key.ToString();
						}
						else
						{
							imageName = string.Empty;
						}

						gridImageOptions = new Dictionary<string, object>();
						gridImageOptions.Add("eventGX", eventName);
						gridImageOptions.Add("title", tooltip);
						if (alternateText != null)
						{
							gridImageOptions.Add("alt", alternateText);
						}

						return WebLayoutHelper.Image(controlName, theme, imageName, gridImageOptions);
					}
				case ActionTypeEnum.Text:
					{
						theme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

						options = new Dictionary<string, object>();
						options.Add("eventGX", eventName);
						options.Add("ReadOnly", true);
						options.Add("title", tooltip);
						options["labelPosition"] = "None";
						return WebLayoutHelper.Variable(variableName, theme, "", null, options);
					}
			}
			return null;
		}

		/// <summary>
		/// Collects the values for the current Type and hands them to the static overload. Text
		/// leaves actionControlName null, and Image and Button leave actionName null; the overload
		/// reads only the name its branch needs.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Jalnora.Genexus.Common.Objects.Image image = null;
			String theme = String.Empty;
			String actionControlName = null;
			String actionName = null;
			String eventName = null;
			ActionTypeEnum actionType = Type;

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					theme = (Theme == null) ? string.Empty : Theme.ToString();
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					actionName = GetVariableNameFromId("Action");
					eventName = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					// Image stays null when there is no reference or the reference does not
					// resolve to an Image, which gives an empty image name downstream.
					if (Image != null)
					{
						image = Image.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
					}

					eventName = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
					theme = Theme.ToString();
					actionControlName = GetControlNameFromId("ActionControl");
					break;
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					actionControlName = GetControlNameFromId("ActionControl");
					eventName = (EventType == EventTypeEnum.Server) ? GetEventNameFromId("Event") : "Enter";
					break;
			}


			return GenerateActionOutsideGrid(this.Type, theme, image, actionControlName, actionName, Caption, eventName,
				Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
		}

		/// <summary>
		/// Unlike GetWebForm, which returns an empty string for a combo parent, this path throws
		/// for one. Grid columns go to GenerateActionInGrid and every other parent to
		/// GenerateActionOutsideGrid.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ComboNode)
			{
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
			}
			else if (Parent is GridColumnsNode)
			{
				return GenerateActionInGrid();
			}
			else
			{
				return GenerateActionOutsideGrid();
			}
		}

		/// <summary>
		/// Emits one generated code line setting the column header class. Classes are gathered only
		/// under the Native generator. Each class is prefixed with "ThemeClass:" and the parts are
		/// joined with a quoted-space concatenation. For example, classes A and B give
		/// "&amp;X.ColumnHeaderClass = ThemeClass:A + !" " + ThemeClass:B", where X is the action
		/// variable name.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string columnCodeName;
			List<String> columnClasses;
			string classString;

			columnCodeName = "&" + GetVariableNameFromId("Action");
			columnClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			classString = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(columnCodeName + ".ColumnHeaderClass = " + classString);
		}

		/// <summary>
		/// Works like AppendColumnHeaderInitialization but assigns ColumnClass. When rowClass is
		/// non-empty it is added after the responsive classes.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string columnCodeName;
			List<String> columnClasses;
			string classString;

			columnCodeName = "&" + GetVariableNameFromId("Action");
			columnClasses = new List<string>();
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Native)
			{
				columnClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				columnClasses.Add(rowClass);
			}
			classString = String.Join(" + !\" \" + ", columnClasses.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine(columnCodeName + ".ColumnClass = " + classString);
		}

		/// <summary>
		/// Text actions are checked through their variable, and Button and Image through their
		/// control name. Any other Type throws NotImplementedException.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			ActionTypeEnum actionType = Type;

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					return "&" + GetVariableNameFromId("Action") + ".Visible = True";
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					String actionControlName = GetControlNameFromId("ActionControl");
					return actionControlName + ".Visible = True";
			}
			throw new NotImplementedException(String.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
		}

		/// <summary>
		/// True when any of these holds: the condition has non-empty data, security is enabled, or
		/// rows can be selected (effective selection not None) while ShowActionOnlyIfAvailable is
		/// set.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			string conditionData = (Condition != null) ? Condition.Data : null;
			return !string.IsNullOrEmpty(conditionData) || HasSecurityEnabled || (EffectiveRowSelection() != RowSelection_Enum.None && ShowActionOnlyIfAvailable);
		}
		
		/// <summary>
		/// Text actions are always variables and Button actions always controls. Image actions are
		/// variables inside grid columns and controls elsewhere. Any other Type throws
		/// WebPanelDesignerException.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (Type)
				{
					case ActionTypeEnum.Button:
						return GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Text:
						return String.Format("&{0}", GetVariableNameFromId("Action"));
					case ActionTypeEnum.Image:
						if (Parent is GridColumnsNode)
						{
							return String.Format("&{0}", GetVariableNameFromId("Action"));
						}
						return GetControlNameFromId("ActionControl");
				}
				throw new WebPanelDesignerException(String.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
			}
		}

		/// <summary>
		/// The same "Action" id is passed to GetVariableNameFromId throughout this class.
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
		/// Returns the enclosing grid when the action sits directly in grid columns or in a combo
		/// inside them. Otherwise it returns the grid above the nearest FreeStyleSection ancestor,
		/// or null when there is no such ancestor.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				FreeStyleSectionNode freeStyleSectionNode;
				if (Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				if (Parent is ComboNode && Parent.Parent is GridColumnsNode)
				{
					return base.GetParent<BaseGridNode>();
				}
				freeStyleSectionNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
				if (freeStyleSectionNode == null)
				{
					return null;
				}
				else
				{
					return freeStyleSectionNode.GetParent<BaseGridNode>();
				}
			}
		}

		/// <summary>
		/// Uses the container table declared by the ControlDef attribute on this class.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return GetControlNameFromId("ContainerTable");
		}
		public override int GetHelpPageId()
		{
			return 19952;
		}
	}
}
