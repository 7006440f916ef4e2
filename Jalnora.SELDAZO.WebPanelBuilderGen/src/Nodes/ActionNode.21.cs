/*
 * Defines a designer node for a single action, which can be a button, an image or a text link,
 * placed in the tree of a web-panel form. Each property value is kept in the node's property bag
 * and read back by name. GetDefaultValue, IsVisibleProperty, IsValid and GetValues decide
 * defaults, visibility, validity and choice lists, mostly from the parent node type (grid column,
 * actions container or action group) and from whether the form uses the Generated generator.
 * GetWebForm and GetAbstractWebForm turn the node into markup: a grid-variable column when the
 * parent is a grid column, otherwise a button, image or read-only variable with responsive CSS
 * classes. Actions inside an action group produce no markup of their own. Further helpers write
 * event-code lines for column classes and build visibility conditions and control names for other
 * generation code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.Common;
using Jalnora.Genexus.Common.Objects.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Grid.GridPanel.Nodes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Occurrences;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Common.Diagnostics;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Grid.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Grid.GridPanel.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Grid.GridPanel.Nodes.Types;
using Jalnora.SELDAZO.ObjectDesigner.Grid.GridPanel.Nodes.Groups;
using Jalnora.Genexus.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Breadcrumb;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

using System.Text.RegularExpressions;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.Common.Helpers.Structures;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.ObjectDesigner.TouchPointHelpers;
using Jalnora.Genexus.Common.Structures;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef declares a container table whose name is built from InternalName;
	/// GetTableContainerControlName resolves that same control through the id "ContainerTable".
	/// </summary>
	[NodeDefinition( "Action", true, @"LanviRa.Resources.Icons, Action", typeof( Icons ),
		InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName") ]
	[ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Container, "ActionContainerTable_{InternalName}", resizable: true)]
	public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues, Jalnora.SELDAZO.Common.IStandardGridActionColumn
	{
		public ActionNode( BaseDesignerNode parent, FormDesignerPart formDesignerPart )
			: base( parent, formDesignerPart ) { }

		#region Node properties

		#region IStandardAction

		/// <summary>
		/// Stored through the shared ElementRelativePositionProperty definition on Attributes
		/// rather than by a property-name lookup, so its default and validation come from that
		/// definition.
		/// </summary>
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public override  ElementRelativePositionEnum ElementRelativePosition
		{
			get { return (ElementRelativePositionEnum)ElementRelativePositionProperty.Instance.GetValue(Attributes); }
			set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value);	}
		}

		/// <summary>
		/// Its default, validity and visibility are handled by the "Type" cases of GetDefaultValue,
		/// IsValid and IsVisibleProperty, which all depend on the parent node type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public override ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }

			set
			{
				SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// The default comes from GetThemeDefaultValue and depends on Type, so the resolver is
		/// keyed to "Type"; the getter reads through BaseDesignerNode.GetClassType instead of a
		/// plain GetPropertyValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("Type")]
		[BaseDesignerNodeValidResolver("Type")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get { return Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode.GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Shown only for Image actions directly inside a grid column, with its default taken from
		/// the designer settings; a value of 0 makes generation leave the column auto-resizing
		/// without a fixed ColWidth.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		public UInt32 ImageColumnWidth
		{
			get { return GetPropertyValue<UInt32>("ImageColumnWidth"); }
			set { SetPropertyValue("ImageColumnWidth", value); }
		}

		/// <summary>
		/// Visible only when the parent is an ActionsNode that does not sit inside a grid; Position
		/// takes over that role for grid-level actions.
		/// </summary>
		[DefaultValue(Region_Enum.Left)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Description("Position")]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The choices come from GetValues, one per region of the active layout object; the value
		/// "Downloads Section" also changes the default button theme in GetThemeDefaultValue.
		/// </summary>
		[DefaultValue("Grid-Associated (Left)")]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public string Position
		{
			get { return GetPropertyValue<string>("Position"); }
			set { SetPropertyValue("Position", value); }
		}

		/// <summary>
		/// Defaults to "Never", and its choices are the fixed overflow values rather than the grid
		/// layout. It is visible only in grid columns, where any value other than "Never" hides the
		/// four ShowIn flags.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValuesResolver]
		[Category("Layout")]
		public string MoveToOverflowMenu
		{
			get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
			set { SetPropertyValue("MoveToOverflowMenu", value); }
		}



		/// <summary>
		/// Hidden for actions inside an action group; for grid columns it is emitted as the
		/// ReturnOnClick column property.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Prompt")]
		public bool ReturnOnClick
		{
			get { return GetPropertyValue<bool>("ReturnOnClick"); }
			set { SetPropertyValue("ReturnOnClick", value); }
		}

		/// <summary>
		/// Defaults to ShowInSmall, which is the last link in the responsive default chain
		/// described at ShowInLarge.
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
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[Category("Responsive Design")]
		public bool ShowInSmall
		{
			get { return GetPropertyValue<bool>("ShowInSmall"); }
			set { SetPropertyValue("ShowInSmall", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[Category("Responsive Design")]
		public bool ShowInMedium
		{
			get { return GetPropertyValue<bool>("ShowInMedium"); }
			set { SetPropertyValue("ShowInMedium", value); }
		}

		/// <summary>
		/// ShowInLarge is the root of a default chain: ShowInMedium defaults to it, ShowInSmall to
		/// ShowInMedium, and ShowInExtraSmall to ShowInSmall. If only ShowInLarge is set to false,
		/// all four resolve to false, and setting ShowInSmall to true then turns only Small and
		/// ExtraSmall back on.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
		[DefaultValue(true)]
		[Category("Responsive Design")]
		public bool ShowInLarge
		{
			get { return GetPropertyValue<bool>("ShowInLarge"); }
			set { SetPropertyValue("ShowInLarge", value); }
		}

		
		/// <summary>
		/// The default comes from the designer settings in GetDefaultValue. The property is shown
		/// only for actions that belong to a grid's actions, and HasConditionalVisibility uses it
		/// only when rows can be selected.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange") ]
		[BaseDesignerNodeDefaultValueResolver("") ]//I'm using this just to force the use of the SpecificBaseDesignerNodeResolverDelegate instead of the default DefaultValueResolverAttribute
		[Category("Grid")]
		public bool ShowActionOnlyIfAvailable
		{
			get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
			set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
		}

		#endregion

		#endregion


		/// <summary>
		/// Position lists the action regions of the layout object bound to the root web form;
		/// Generated forms use the responsive layout object, others the classic one. Each region
		/// string serves as both value and display text. MoveToOverflowMenu lists the fixed
		/// overflow values, and any other property gets an empty list.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			switch (propertyName)
			{
				case "Position":

					LayoutObject lo = null;
					WebFormNode wfn = FormDesignerPart.RootElement as WebFormNode;
					if (wfn.WebFormGenerator == WebFormGenerators_Enum.Generated)
					{
						lo = LayoutObjectCache.GetLayoutObject(wfn.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
					}
					else
					{
						lo = LayoutObjectCache.GetLayoutObject(wfn.LayoutObject.EntityKey, this.FormDesignerPart.Model);
					}

					return from s in lo.AvailableActionsRegions
						   select ((new ValuesItem(s, s)));

				/*I don't think we should filter the editing of this property according to the grid layout, since it's the developer defining the position attribute*/
				case "MoveToOverflowMenu":
					return from s in CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues
						   select ((new ValuesItem(s, s)));
				default:
					return Enumerable.Empty<ValuesItem>();
			}
		}

		/// <summary>
		/// Returns true with a value for each property it handles and otherwise defers to the base
		/// class. For Theme it returns false when no default class could be worked out.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;

				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;


				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;

				// Only Image actions get a default tooltip, made from InternalName by inserting a
				// space at each lower-to-upper case boundary: "ExportToExcel" becomes "Export To
				// Excel". Other types default to an empty tooltip.
				case "Tooltip":
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
						value = string.Empty;
					else
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					return true;

				// A grid-column parent forces Text, because buttons are invalid there. An
				// ActionsNode parent is asked for its default type, and Button is the fallback
				// when that answer is null or the parent is of another kind.
				case "Type":
					value = null;

					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
					}
					else if (Parent is ActionsNode)
					{
						value = ((ActionsNode)Parent).GetDefaultActionType();
					}

					if (value == null)
						value = ActionTypeEnum.Button;
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "MoveToOverflowMenu":
					value = "Never";
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				case @"ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().
						ShowActionsOnlyIfAvailable;
					return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);

		}


		/// <summary>
		/// Calculate a default theme. It depends on whether the action is a text, image, or button action and the 
		/// current layout.
		/// </summary>
		/// <returns></returns>
		private object GetThemeDefaultValue()
		{
			ActionTypeEnum currentActionType;
			object def = null;
			// The layout-defined class for the action's Type, supplied by an ActionsNode parent,
			// takes priority over the built-in defaults below.
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null)
			{
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						def = parent.GetLayoutDefinedTextClassValue();
						break;
					case ActionTypeEnum.Image:
						def = parent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Button:
						def = parent.GetLayoutDefinedButtonClassValue();
						break;
				}
			}

			if (def != null)
				return def;

			// The fallback switches on the effective action type rather than Type. Text gets an
			// empty class and Image gets "Image_Action".
			currentActionType = GetEffectiveActionType();
			switch (currentActionType)
			{
				case ActionTypeEnum.Text:
					def = new ClassType(Model, "");
					break;
				case ActionTypeEnum.Image:
					def = new ClassType(Model, "Image_Action");
					break;
				case ActionTypeEnum.Button:
					// A button among a grid's actions in the "Downloads Section" takes the button
					// class of the global export standard action, or a null class when no export
					// action is configured. Other buttons get "Button_Standard" on non-Generated
					// forms and the main-action button class on Generated ones.
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
					{
						var exportAction = GlobalSettings.ExportStandardAction;
						def = new ClassType(Model, exportAction == null ? null : exportAction.ButtonClass);
					}
					else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Generated)
					{
						def = new ClassType(Model, "Button_Standard");
					}
					else
					{
						def = new ClassType(Model, "LanviRaButton_MainAction");
					}
					break;
			}
			return def;
		}

		/// <summary>
		/// Visibility rules are keyed on where the node sits. Region needs an ActionsNode outside a
		/// grid, while Position needs one inside a grid. Type, Theme and ReturnOnClick are hidden
		/// inside action groups, and unlisted properties defer to the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "ImageColumnWidth":
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
					{
						return false;
					}
					return Parent is GridColumnsNode;
								
				case "Type":
					return !(Parent is ActionGroupNode);
				
				case "Region": 
					if (!(Parent is ActionsNode))
						return false;
					
					return !(Parent.Parent is BaseGridNode);

				case "Theme":
					return !(Parent is ActionGroupNode);

				case "ReturnOnClick":
					return !(Parent is ActionGroupNode);
				
				// The responsive flags apply only to Generated forms, and in a grid column only
				// while the action stays out of the overflow menu.
				case "ShowInExtraSmall":
				case "ShowInSmall":
				case "ShowInLarge":
				case "ShowInMedium":

					if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Generated)
					{
						return false;
					}
					if (Parent is GridColumnsNode)
						return MoveToOverflowMenu == "Never";
					return true;
				case "MoveToOverflowMenu":
					return Parent is GridColumnsNode;

				// Visible for an action directly in a grid's ActionsNode, or for one inside an
				// action group within such an ActionsNode, where the grid is three levels up.
				case "ShowActionOnlyIfAvailable":
					if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
						return true;

					if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
						return Parent.Parent.Parent is BaseGridNode;
					return false;

				case "Position":
					if (Parent is ActionsNode)
						return Parent.Parent is BaseGridNode;

					return false;
			}


			return base.IsVisibleProperty(propertyName, propertyBag);
		}

		/// <summary>
		/// Rejects Button as a Type inside a grid column, which keeps the Button branches of
		/// GetWebForm and GenerateActionInGrid from throwing. Any Theme value is accepted.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Type":
					if ((ActionTypeEnum)value != ActionTypeEnum.Button)
						return true;

					if (Parent as GridColumnsNode != null)
						return false; //Button actions are not allowed in grids

					return true;
				case "Theme":
					return true;
			}

			return base.IsValid(propertyName, propertyBag, value);
		}

		/// <summary>
		/// Only adds the relative-position warning from ElementRelativePositionProperty to the
		/// output. It returns true whatever that check writes, so the warning never fails
		/// validation.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);
			return true;
		}

		public override string InternalCaption
		{
			get
			{
				// Uses InternalName as the caption, falling back to the base caption when
				// InternalName is null or empty.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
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
		/// Inside an action group nothing is emitted, because the group renders its actions. In a
		/// grid column the action becomes a grid variable column; elsewhere it becomes a button, an
		/// image or a read-only variable.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Parent is ActionGroupNode)
				return sb.ToString();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				switch (this.Type)
				{
					case ActionTypeEnum.Text:
						// Each event binding follows the same rule: a Custom event type uses the
						// event name derived from id "Event", and any other type uses the standard
						// "Enter" event.
						properties["eventGX"] = EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter";
						properties["ColReadOnly"] = true;
						properties["ReturnOnClick"] = this.ReturnOnClick;
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, properties));
						break;

					case ActionTypeEnum.Image:
						// The auto-resize is turned off only when a positive width is set; with 0
						// the grid keeps its own sizing.
						if (ImageColumnWidth > 0)
						{
							properties["ColAutoResize"] = false;
							properties["ColWidth"] = this.ImageColumnWidth;
						}
						properties["eventGX"] = EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter";
						properties["ReturnOnClick"] = this.ReturnOnClick;
						if (AlternateText != null)
							properties.Add("alt", AlternateText);
						sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, properties));
						break;

					case ActionTypeEnum.Button:
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			string fixedTheme = string.Empty;
			Dictionary<string, object> parameters = new Dictionary<string, object>();

			switch (this.Type)
			{
				case ActionTypeEnum.Button:
					fixedTheme = Theme.ToString();
					parameters.Add("title", Tooltip);
					sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), fixedTheme, Caption, EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") :"Enter", parameters));
					break;

				case ActionTypeEnum.Image:
					fixedTheme = Theme.ToString();
					string imageUri = string.Empty;
					if (this.Image != null)
					{
						// The image reference is resolved against the model, and its key becomes
						// the URI; the URI stays empty when there is no reference or it does not
						// resolve to an image.
						Image gxImage = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
						if (gxImage != null)
							imageUri = gxImage.Key.ToString();
					}
					if (AlternateText != null)
						parameters.Add("alt", AlternateText);
					sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), fixedTheme, imageUri, EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter", Tooltip, parameters));
					break;

				case ActionTypeEnum.Text:
					// Theme is null-checked only for Text, where a null theme yields an empty
					// class instead of a call on null.
					if (Theme != null)
						fixedTheme = Theme.ToString();
					parameters.Add("eventGX", EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter");
					parameters.Add("ReadOnly", true);
					parameters.Add("title", Tooltip);
					sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), fixedTheme, null, parameters));
					break;
			}

		    return sb.ToString();
		}


		/// <summary>
		/// Builds the grid column from the effective action type, with column classes from
		/// GetColumnClassListForAction. Only Text sets ColVisible from Visible and ColReadOnly.
		/// Buttons throw, matching the rule in IsValid.
		/// </summary>
		internal string GenerateActionInGrid()
		{
			StringBuilder sb = new StringBuilder();
			Dictionary<string, object> properties = new Dictionary<string, object>();

			CssClasses cssClasses = GetColumnClassListForAction();

			ActionTypeEnum actionType = GetEffectiveActionType();

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					properties.Add("eventGX",this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") :"Enter");
					properties["ColReadOnly"] = true;
					properties["ReturnOnClick"] = this.ReturnOnClick;
					properties["ColVisible"] = this.Visible;
					properties["ColumnClass"] = cssClasses.GetValueForWebFormProperty();

					// AddUniqueWord appends the text-action class to the theme once, so a theme
					// that already contains it is not given a duplicate.
					string themeValue = UniqueWordList.AddUniqueWord(this.Theme != null ? this.Theme.ToString() : string.Empty, "K2BT_TextAction");

					sb.Append(WebLayoutHelper.SimpleGridVariable(
						this.GetVariableNameFromId("Action"),
						themeValue,
						string.Empty,  null, properties));
					break;

				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						properties["ColAutoResize"] = false;
						properties["ColWidth"] = this.ImageColumnWidth;
					}
					properties.Add("eventGX",this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter");
					properties["ReturnOnClick"] = this.ReturnOnClick;
					properties["ColumnClass"] = cssClasses.GetValueForWebFormProperty();
					if (this.AlternateText != null)
						properties.Add("alt", this.AlternateText);

					sb.Append(WebLayoutHelper.SimpleGridVariable(
						this.GetVariableNameFromId("Action"),
						this.Theme.ToString(),
						string.Empty,  null, properties));
					break;

				case ActionTypeEnum.Button:
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}


			return sb.ToString();
		}


		//Based onColumnClassList for a standard grid
		private CssClasses GetColumnClassListForAction()
		{
			CssClasses colClass;
			if (this.Parent is ActionGroupNode)
			{
				//Inside a group, used for the GroupMenuSelection class for DropDown actions visibility rule.
				colClass = new CssClasses();
				colClass.AddClass("K2BT_InvisibleColumn");
				colClass.AddClass("ActionColumn");
				colClass.AddClass(((ActionGroupNode)this.Parent).GetGridActionColumnClass());

				if (Jalnora.SELDAZO.Common.Entities.SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GridActionsVisibility
							== GridActionsVisibility.VisibleOnRowHover)
				{
					colClass.AddClass("ActionVisibleOnRowHover");
				}
			}
			else
			{
				colClass = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, 
					ShowInSmall, ShowInMedium, ShowInLarge);
			}

			return colClass;
		}

		/// <summary>
		/// Each branch appends a type-specific responsive class to the base theme after a space,
		/// for example "Image_Action" plus the image class for the flags. Text uses the variable
		/// name with its label hidden, while Image and Button use the control name. An unknown type
		/// yields null.
		/// </summary>
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image,
			string controlName, string variableName, string caption, string eventName,
			string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
		{
			Dictionary<string, object> attributes = new Dictionary<string, object>();
			Dictionary<string, object> variableAttributes = new Dictionary<string, object>();

			var themeValue = baseTheme;

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					themeValue = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					variableAttributes.Add("eventGX", eventName);
					variableAttributes.Add("ReadOnly", true);
					variableAttributes.Add("title", tooltip);
					variableAttributes["labelPosition"] = "None";

					return WebLayoutHelper.Variable(variableName, themeValue, "", null,
						variableAttributes);

				case ActionTypeEnum.Image:
					themeValue = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					string imageUri = string.Empty;
					if (image != null)
						imageUri = image.Key.ToString();
					
					attributes.Add("eventGX", eventName);
					attributes.Add("title", tooltip);
					if (alternateText != null)
						attributes.Add("alt", alternateText);

					return WebLayoutHelper.Image(controlName, themeValue, imageUri, attributes);
				case ActionTypeEnum.Button:
					themeValue = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					return WebLayoutHelper.Button(controlName, themeValue, caption, eventName,
						new Dictionary<string, object>()
						{
							{ "title",tooltip }
						});
			}

			return null;
		}


		/// <summary>
		/// Collects the inputs the static overload needs for the node's Type. Text gets a variable
		/// name and the text-action class, while Image and Button get the control name; inputs that
		/// a branch does not set stay null.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			Image gxImage = null;
			string baseTheme = null;
			string btnControlName = null;
			string variableName = null;
			string eventName = null;

			switch (this.Type)
			{
				case ActionTypeEnum.Image:
					if (this.Image != null)
					{
						gxImage = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
					}
					eventName = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter";
					baseTheme = Theme.ToString();
					btnControlName = this.GetControlNameFromId("ActionControl");
					break;

				case ActionTypeEnum.Text:
					baseTheme = UniqueWordList.AddUniqueWord(Theme != null ? Theme.ToString() : string.Empty, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter";
					break;

				case ActionTypeEnum.Button:
					baseTheme = Theme.ToString();
					btnControlName = this.GetControlNameFromId("ActionControl");
					eventName = this.EventType == Jalnora.SELDAZO.ObjectDesigner.Interop.EventType_Enum.Custom ? GetEventNameFromId("Event") : "Enter";
					break;
			}

			return GenerateActionOutsideGrid(this.Type, baseTheme, gxImage, btnControlName, variableName, this.Caption, eventName,
				this.Tooltip, this.AlternateText, 
				this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			
		}

		/// <summary>
		/// An action inside a group cannot produce markup alone, so this throws and leaves
		/// generation to the wrapping group; otherwise the grid or non-grid path is chosen by the
		/// parent.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ActionGroupNode)
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo); //Wrapping Node Action Group is the one who should respond here.

			if (this.Parent is GridColumnsNode)
				return GenerateActionInGrid();
			else
				return GenerateActionOutsideGrid();
		}

		/// <summary>
		/// Writes one event-code line that sets the column header class of the action's variable,
		/// with the "&amp;" prefix. The class list is filled only on Generated forms and is empty
		/// otherwise.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			string variableName = @"&" + this.GetVariableNameFromId("Action");
			CssClasses cssClass = new CssClasses();

			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generated)
			{
				cssClass = GetColumnClassListForAction();
			}
			sb.AppendLine(variableName + ".ColumnHeaderClass = " + cssClass.GetValueForEventCodeAssignment());
		}

        
		/// <summary>
		/// Like AppendColumnHeaderInitialization but sets ColumnClass, and it adds rowClass when
		/// that is non-empty, so a row-dependent class is combined with the responsive column
		/// classes.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string variableName = @"&" + this.GetVariableNameFromId("Action");
			CssClasses cssClass = new CssClasses();
			
				if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Generated)
				{
					cssClass = GetColumnClassListForAction();
				}

				if (!string.IsNullOrEmpty(rowClass))
					cssClass.AddClass(rowClass);
				
				sb.AppendLine(variableName + ".ColumnClass = " + cssClass.GetValueForEventCodeAssignment());
		}
		

		#region IStandardActionLink Members
		/// <summary>
		/// Returns event-code text that tests visibility: the control name for Button and Image, or
		/// the "&amp;" variable for Text. Any other type throws.
		/// </summary>
		public string GetVisibilityCheckCondition()
		{
			switch (this.Type)
			{
				case ActionTypeEnum.Button:
				case ActionTypeEnum.Image:
					return this.GetControlNameFromId("ActionControl") + ".Visible = True";
				case ActionTypeEnum.Text:
					return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
				default:
					throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
			}
		}

        /// <summary>
        /// The action counts as conditionally visible when it has a condition text, has security
        /// enabled, or needs a selected row while ShowActionOnlyIfAvailable is set.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            if (!string.IsNullOrEmpty(GetConditionText()) ||
                HasSecurityEnabled ||
                (EffectiveRowSelection() != RowSelectionMode.NoSelection && ShowActionOnlyIfAvailable))
                return true;

            return false;
        }
        #endregion

        #region IStandardAction Members
        /// <summary>
        /// Resolved from the effective action type. An Image in a grid column is a grid variable
        /// and so gets the "&amp;" variable form, while outside a grid it is a control like a
        /// Button.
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
                        {
                            return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                        }
                        return GetControlNameFromId("ActionControl");
                    default:
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
                }
            }
        }

        internal override string VariableInternalId
        {
            get { return "Action"; }
        }

        /// <summary>
        /// Actions directly inside an action group are treated as combo actions.
        /// </summary>
        public override bool IsComboAction => Parent is ActionGroupNode;

		#endregion

		/// <summary>
		/// Finds the grid that owns a row-level action. That is the nearest grid ancestor for a
		/// grid-column action or for one inside a group in a grid column; otherwise it is the grid
		/// above an enclosing FreeStyleSection ancestor, or null when there is none.
		/// </summary>
		public BaseDesignerNode GetGridIfIsInRowGridAction
		{
			get
			{
				if (Parent is GridColumnsNode)
					return GetParent<BaseGridNode>();
				
				if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode) //The Action Group is the first thing inside.
					return GetParent<BaseGridNode>();

				//If is in a FS
				FreeStyleSectionNode fsParent = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
				if (fsParent == null)
					return null;

				return fsParent.GetParent<BaseGridNode>();

			}
		}

		/// <summary>
		/// Uses the same "ContainerTable" id that the ControlDef attribute on the class declares.
		/// </summary>
		public override string GetTableContainerControlName()
		{
			return this.GetControlNameFromId("ContainerTable");
		}
		public override int GetHelpPageId()
		{
			return 19952;
		}
		#region IStandardGridActionColumn Members

		/// <summary>
		/// Identifies the action in a grid action column by its InternalName.
		/// </summary>
		public string GetName()
		{
			return this.InternalName;
		}


		#endregion
	}
}
