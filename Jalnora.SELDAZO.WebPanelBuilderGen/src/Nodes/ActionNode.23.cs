/*
 * Defines the designer node for a single web panel action: a button, an image or a text link. It
 * exposes the action's editable properties and turns them into web form markup and event code.
 * Every property reads and writes a shared property bag through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue, IsVisibleProperty, IsValid and GetValues answer the
 * designer's questions by property name, and most answers depend on the parent node type and on
 * whether the root form targets SmartDevices. Generation first branches on the parent: grouped
 * actions, per-row grid actions and standalone actions each take their own path. The event-code
 * helpers emit column class assignments and visibility conditions for the same action variable or
 * control.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Properties;
using Artech.GXplorer.Common.FolderSystem;
using Artech.GXplorer.Common;
using Artech.Genexus.Common.Types;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Interfaces;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Generated;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.Strings;
using LanviRa.Utils.UI;
using LanviRa.Utils.Icons;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.VisualEditor;
using Jalnora.SELDAZO.Common.UIModel;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// Most behaviour turns on the parent node: GridColumnsNode (a per-row grid action),
	/// ActionGroupNode (an entry inside a group), ActionsNode (a container, possibly owned by a
	/// grid) or AttributesNode. GetTableContainerControlName looks up the same "ContainerTable" id
	/// that this ControlDef attribute declares.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	[ControlDef("ContainerTable", ControlType_Enum.Label, ControlVisibilityType_Enum.LayoutControl, "ActionContainerTable_{InternalName}", true)]
	public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
	{        
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// The default is resolved in GetDefaultValue: Text under grid columns, otherwise the
		/// ActionsNode parent's default, otherwise Button. IsValid rejects Button under grid
		/// columns, which matches the exceptions the grid generators throw for buttons.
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
        /// IsVisibleProperty shows this flag only when the parent is an AttributesNode.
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
        /// The getter goes through GetClassType rather than reading the bag directly. When unset,
        /// the default comes from GetThemeDefaultValue, which prefers a class defined by the layout
        /// and otherwise uses a fixed class per action type.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Class")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Zero means no width is emitted, so the grid column keeps its automatic sizing. The
        /// default comes from the designer settings, and the property is visible only for Image
        /// actions inside grid columns.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

		/// <summary>
		/// Visible only for an ActionsNode that is not owned by a grid. Grid-owned containers use
		/// Position instead.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The allowed values come from GetValues, which reads the selected layout's action
        /// regions. The value "Downloads Section" also changes the default button class in
        /// GetThemeDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

		/// <summary>
		/// Defaults to "Never", and its values come from the shared overflow-menu list. Under grid
		/// columns, any value other than "Never" hides the four ShowIn flags.
		/// </summary>
		[NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        public string MoveToOverflowMenu
        {
            get { return GetPropertyValue<string>("MoveToOverflowMenu"); }
            set { SetPropertyValue("MoveToOverflowMenu", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// Each size's default copies the next larger size: ShowInLarge defaults to true, Medium
        /// copies Large, Small copies Medium and ExtraSmall copies Small. For example, setting only
        /// ShowInLarge to false makes all four false unless a smaller size is set explicitly.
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
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        /// <summary>
        /// The default comes from the designer settings. When visible and true, it makes
        /// HasConditionalVisibility report true for actions that reach its last check.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }


		/// <summary>
		/// Supplies the dropdown choices for the two properties marked with a values resolver;
		/// every other name yields an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
				LayoutObject selectedResponsiveLayout = null;
				WebFormNode rootElement = FormDesignerPart.RootElement as WebFormNode;
				// SmartDevices forms read the regions from the responsive layout object, and other
				// forms from the plain layout object. Both are looked up through the cache by
				// entity key and the part's model. The root element is assumed to be a
				// WebFormNode.
				if (rootElement.WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
					selectedResponsiveLayout = LayoutObjectCache.GetLayoutObject(rootElement.ResponsiveLayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				else
					selectedResponsiveLayout = LayoutObjectCache.GetLayoutObject(rootElement.LayoutObject.EntityKey, ((KBObjectPart)FormDesignerPart).Model);
				// Each region name serves as both the stored value and the displayed text.
				return selectedResponsiveLayout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
            if (propertyName == "MoveToOverflowMenu")
            {
                return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
            }
            return Enumerable.Empty<ValuesItem>();
		}
		
		/// <summary>
		/// Returns true when a value was produced. Names not handled here fall through to the base
		/// class, while Theme returns false when no class could be determined.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Tooltip":
					// Image actions get a tooltip built from the internal name, with a space
					// inserted at each lowercase-to-uppercase boundary. For example,
					// "DeleteCustomer" becomes "Delete Customer" and "ExportToPDF" becomes "Export
					// To PDF". Other action types get an empty tooltip.
					if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
					else
						value = string.Empty;
					return true;

				case "Type":
					value = null;
					// Grid rows cannot hold buttons (see IsValid and the generators), so the
					// default there is Text, returned before the container rule is consulted.
					if (Parent is GridColumnsNode)
					{
						value = ActionTypeEnum.Text;
						return true;
					}
					if (Parent is ActionsNode)
						value = (Parent as ActionsNode).GetDefaultActionType();
					// Covers both a parent that is not an ActionsNode and a container that yields
					// no type, so a Type default is always produced.
					if (value == null)
						value = ActionTypeEnum.Button;
					return true;

				case "Theme":
					value = GetThemeDefaultValue();
					// A null theme reports no default instead of deferring to the base class.
					return value != null;

				// These three cases form the cascade from larger to smaller screen sizes described
				// on the ShowIn properties. Each reads the neighbouring value from the same
				// property bag, so an explicitly set larger size flows down.
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;

				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;

				case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;

				case "MoveToOverflowMenu":
                    value = "Never";
					return true;
				
                case "ShowActionOnlyIfAvailable":
                    // The two grid-related defaults are taken from the web panel designer settings
                    // of the owning part rather than from the node.
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
                    return true;

                case "ImageColumnWidth":                    
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;
                    return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Picks the default class in two stages and returns null when neither stage yields one.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			object classStyle = null;

			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				// The first stage uses a class the layout defines for the container, chosen by the
				// declared Type.
				switch (Type)
				{
					case ActionTypeEnum.Button:
						classStyle = parent.GetLayoutDefinedButtonClassValue();
						break;
					case ActionTypeEnum.Image:
						classStyle = parent.GetLayoutDefinedImageClassValue();
						break;
					case ActionTypeEnum.Text:
						classStyle = parent.GetLayoutDefinedTextClassValue();
						break;
				}
			}

			// The second stage runs when the layout gave nothing and switches on the effective
			// action type instead.
			if (classStyle == null)
			{
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Button:
						// A button in a grid's actions container positioned in "Downloads Section"
						// takes the export standard action's button class. When no export action
						// is configured, a ClassType with a null name is built.
						if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
						{
							IStandardAction exportAction = GlobalSettings.ExportStandardAction;
							classStyle = new ClassType(Model, exportAction == null ? null : (string)exportAction.ButtonClass);
						}
						else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmartDevices)
							classStyle = new ClassType(Model, "Button_Standard");
						else
							classStyle = new ClassType(Model, "LanviRaButton_MainAction");
						break;
					case ActionTypeEnum.Image:
						classStyle = new ClassType(Model, "Image_Action");
						break;
					case ActionTypeEnum.Text:
						// Text actions get an empty class name rather than null, so the default
						// still counts as found.
						classStyle = new ClassType(Model, string.Empty);
						break;
				}
			}

			// Stays null only when the effective type matches none of the three cases.
			return classStyle;
		}		

		/// <summary>
		/// Decides which properties the designer shows, from the parent chain and the form's
		/// generator. Unlisted names defer to the base class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Theme":
				case "Type":
				case "ReturnOnClick":
					// Members of a group do not show their own theme, type or return-on-click
					// settings.
					return !(Parent is ActionGroupNode);
				case "ShowInLarge":
				case "ShowInMedium":
				case "ShowInSmall":
				case "ShowInExtraSmall":
					// The responsive flags are shown only for SmartDevices forms. Under grid
					// columns they also require MoveToOverflowMenu to be "Never", because
					// otherwise the overflow setting governs the column.
					if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.SmartDevices)
						return false;
					if (Parent is GridColumnsNode)
						return MoveToOverflowMenu == "Never";
					return true;
                case "ImageColumnWidth":
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode;
				case "MoveToOverflowMenu":
					return Parent is GridColumnsNode;
                case "ShowActionOnlyIfAvailable":
                    // True for an action directly in a grid's actions container, or inside a group
                    // within such a container.
                    return (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                        || (Parent is ActionGroupNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
				case "NoSkip":
					return Parent is AttributesNode;
                case "Region":
                    return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
                case "Position":
                    return Parent is ActionsNode && Parent.Parent is BaseGridNode;
                default:
					return base.IsVisibleProperty(propertyName, propertyBag);
			}
		}

		/// <summary>
		/// Theme always accepts any value. Type rejects only Button when the parent is a grid
		/// column; every other combination defers to the base class.
		/// </summary>
		public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
		{
			switch (propertyName)
			{
				case "Theme":
					return true;
				case "Type":
					if ((ActionTypeEnum)value != ActionTypeEnum.Button)
						return true;
					return !(Parent is GridColumnsNode);
			}

			return base.IsValid(propertyName, propertyBag, value);
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return !string.IsNullOrEmpty((string)InternalName) ? (string)InternalName : base.InternalCaption;
			}
		}


		string IWebFormAction.Id
		{
			get { return Name; }
		}

		bool IWebFormAction.ShouldBeGenerated
		{
			get { return true; }
		}

		/// <summary>
		/// Builds the form markup. Grouped actions produce an empty string, grid-column actions
		/// produce a grid variable, and all others produce a variable, button or image control.
		/// </summary>
		public override string GetWebForm(WebFormPart webFormPart)
		{
			StringBuilder sb = new StringBuilder();

			if (Parent is ActionGroupNode)
				return sb.ToString();

			if (Parent is GridColumnsNode)
			{
				Dictionary<string, object> options = new Dictionary<string, object>();
				switch (Type)
				{
					case ActionTypeEnum.Text:
						// Uses the node's own event when the event type is Event; otherwise the
						// action fires the Enter event.
						options["eventGX"] = EventType == ValueOrEventType.Event ? GetEventNameFromId("Event") : "Enter";
						options["ColReadOnly"] = true;
						options["ReturnOnClick"] = ReturnOnClick;
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, options));
						break;
					case ActionTypeEnum.Image:
						// A width of, for example, 40 disables auto-resize and fixes the column at
						// 40. A width of 0 leaves both options unset.
						if (ImageColumnWidth > 0)
						{
							options["ColAutoResize"] = false;
							options["ColWidth"] = ImageColumnWidth;
						}
						options["eventGX"] = EventType == ValueOrEventType.Event ? GetEventNameFromId("Event") : "Enter";
						options["ReturnOnClick"] = ReturnOnClick;
						if (AlternateText != null)
							options.Add("alt", AlternateText);
						sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, options));
						break;
					case ActionTypeEnum.Button:
						// Buttons are not allowed as grid row actions; IsValid rejects this
						// combination, and this exception covers any node that still carries it.
						throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
				}
				return sb.ToString();
			}

			string eventName = EventType == ValueOrEventType.Event ? GetEventNameFromId("Event") : "Enter";
					
			switch (Type)
			{
				case ActionTypeEnum.Text:
					{
						// Outside a grid a null Theme becomes an empty class. The Button and Image
						// branches call Theme.ToString() directly.
						string value = (Theme == null) ? string.Empty : Theme.ToString();
						Dictionary<string, object> attr = new Dictionary<string, object>();
						attr.Add("eventGX", eventName);
						attr.Add("ReadOnly", true);
						attr.Add("title", Tooltip);
						sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), value, null, attr));                        
						break;
					}
				case ActionTypeEnum.Button:
					{
						Dictionary<string, object> options = new Dictionary<string, object>();
						options.Add("title", Tooltip);
						sb.Append(WebForm.Button((string)GetControlNameFromId("ActionControl"), Theme.ToString(), Caption, eventName, options));
					}
					break;
				case ActionTypeEnum.Image:
					{
						string themeClass = Theme.ToString();
						Jalnora.Genexus.Common.Objects.Image image = null;
						// The image URL is the key of the image object resolved from the reference
						// in the form's model. It stays empty when there is no reference or the
						// reference does not resolve to an image.
						KBObjectReference imageRef = Image;
                        string imageUrl = string.Empty;
						if (imageRef != null)
							image = imageRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                      
						if (image != null)
							imageUrl = image.Key.ToString();

						Dictionary<string, object> attributes = new Dictionary<string, object>();
						if (AlternateText != null)
							attributes.Add("alt", AlternateText);

                        sb.Append(WebForm.Image((string)GetControlNameFromId("ActionControl"), themeClass, imageUrl, eventName, Tooltip, attributes));
                    }
					break;
			}

			return sb.ToString();
		}

		/// <summary>
		/// Abstract-form counterpart of the grid branch in GetWebForm. It switches on the effective
		/// action type and also emits ColVisible and the column classes from
		/// GetColumnClassListForAction.
		/// </summary>
		internal string GenerateActionInGrid() 
		{			
			var sb = new StringBuilder();
			var options = new Dictionary<string, object>();

			CssClasses columnClasses = GetColumnClassListForAction();

			switch (GetEffectiveActionType())
			{
				case ActionTypeEnum.Text:
					{
						options["eventGX"] = EventType == ValueOrEventType.Event ? GetEventNameFromId("Event") : "Enter";
						options["ColReadOnly"] = true;
						options["ReturnOnClick"] = ReturnOnClick;
						options["ColVisible"] = Visible;
						options["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

						string value = (Theme == null) ? string.Empty : Theme.ToString();
						// Text actions always include the "K2BT_TextAction" class on top of the
						// theme, passed through UniqueWordList.AddUniqueWord.
						value = UniqueWordList.AddUniqueWord(value, "K2BT_TextAction");
						sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), value, string.Empty, null, options));
					}
					break;
				case ActionTypeEnum.Image:
					if (ImageColumnWidth > 0)
					{
						options["ColAutoResize"] = false;
						options["ColWidth"] = ImageColumnWidth;
					}
					options["eventGX"] = EventType == ValueOrEventType.Event ? GetEventNameFromId("Event") : "Enter";
					options["ReturnOnClick"] = ReturnOnClick;
					options["ColumnClass"] = columnClasses.GetValueForWebFormProperty();

					if (AlternateText != null)
						options.Add("alt", AlternateText);

					sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, null, options));
					break;
				case ActionTypeEnum.Button:
					// As in GetWebForm, a button in grid columns raises a designer exception
					// instead of producing markup.
					throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
			}			

			return sb.ToString();
		}

		/// <summary>
		/// Grouped actions get a fixed set of column classes plus the group's own class. Other
		/// actions get responsive classes derived from MoveToOverflowMenu and the four ShowIn
		/// flags.
		/// </summary>
		private CssClasses GetColumnClassListForAction()
		{
            CssClasses columnClasses;

			if (Parent is ActionGroupNode)
			{
				columnClasses = new CssClasses();
				columnClasses.AddClass("K2BT_InvisibleColumn");
				columnClasses.AddClass("ActionColumn");
				columnClasses.AddClass((Parent as ActionGroupNode).GetGridActionColumnClass());

				// The row-hover class is added only when the general settings of the model set
				// GridActionsVisibility to AlwaysVisible.
				if (((PropertiesObject)K2BGeneralSettings.GetK2BGeneralSettings(Model)).GetPropertyValue<Jalnora.SELDAZO.Common.GridActionsVisibility>("GridActionsVisibility") == Jalnora.SELDAZO.Common.GridActionsVisibility.AlwaysVisible)
				{
					columnClasses.AddClass("ActionVisibleOnRowHover");
				}
			}
			else
			{
                columnClasses = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
			}

            return columnClasses;
		}

		/// <summary>
		/// Shared builder for actions outside a grid. Each branch appends a responsive class for
		/// the four screen-size flags to the base theme and calls the layout helper for the
		/// matching control. Any other action type returns null.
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
			string currTheme, imageUrl;
			Dictionary<string, object> attributes;
			Dictionary<string, object> options;

			switch (actionType)
			{
				case ActionTypeEnum.Text:
					currTheme = baseTheme;
					// A null baseTheme concatenates as empty, so the result then begins with a
					// space. For example, "Button_Standard" becomes "Button_Standard " followed by
					// the responsive class.
					currTheme = currTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					options = new Dictionary<string, object>();
					options.Add("eventGX", eventName);
					options.Add("ReadOnly", true);
					options.Add("title", tooltip);
					// Text actions render as a read-only variable with its label position set to
					// None.
					options["labelPosition"] = "None";
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, currTheme, string.Empty, null, options);                
				case ActionTypeEnum.Image:					
					currTheme = baseTheme;
					currTheme = currTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

					imageUrl = string.Empty;
					if (image != null)
						imageUrl = image.Key.ToString();

					attributes = new Dictionary<string, object>();
					attributes.Add("eventGX", eventName);
					attributes.Add("title", tooltip);
					if (alternateText != null)
						attributes.Add("alt", alternateText);

					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, currTheme, imageUrl, attributes);
				case ActionTypeEnum.Button:
					currTheme = baseTheme;
					currTheme = currTheme + " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					
					options = new Dictionary<string, object>();
					options.Add("title", tooltip);
					return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, currTheme, caption, eventName, options);
				default:
					return null;
			}
		}

		/// <summary>
		/// Gathers this node's values for the static builder. Every action type uses the node's
		/// own event, falling back to Enter when no event is set.
		/// </summary>
		private string GenerateActionOutsideGrid()
		{
			// Text actions pass a variable name and no control name; Button and Image actions pass
			// a control name and no variable name. Only the Image branch resolves an image object
			// from its reference.
			Jalnora.Genexus.Common.Objects.Image image = null;
			string currClass = null, varName = null, ctlName = null, evenName = null;
		
			switch (Type)
			{
				case ActionTypeEnum.Text:
					currClass = (Theme == null) ? string.Empty : Theme.ToString();
                    currClass = UniqueWordList.AddUniqueWord(currClass, "K2BT_TextAction");
					varName = (string)GetVariableNameFromId("Action");
					evenName = (EventType == ValueOrEventType.Event) ? GetEventNameFromId("Event") : "Enter";
                    break;				
				case ActionTypeEnum.Button:
					currClass = Theme.ToString();
					ctlName = (string)GetControlNameFromId("ActionControl");
					evenName = (EventType == ValueOrEventType.Event) ? GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
					KBObjectReference imageRef = Image;
					if (imageRef != null)
						image = imageRef.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;

					evenName = (EventType == ValueOrEventType.Event) ? GetEventNameFromId("Event") : "Enter";
					currClass = Theme.ToString();
					ctlName = (string)GetControlNameFromId("ActionControl");
					break;
			}
			// Caption, tooltip, alternate text and the responsive flags are passed for every type.
			// Only the branch that uses them reads them; for example, the caption is read only for
			// buttons.
			return GenerateActionOutsideGrid(Type,
													currClass, 
                                                    image,
													ctlName, 
													varName, 
													Caption,         
													evenName,													
													Tooltip,													
													AlternateText, 
                                                    ShowInExtraSmall, 
                                                    ShowInSmall,
													ShowInMedium,
													ShowInLarge);
		}

		/// <summary>
		/// Grouped actions are rejected first, so only standalone and grid-column actions reach the
		/// two generators.
		/// </summary>
		public override string GetAbstractWebForm(WebFormPart webFormPart)
		{
			if (Parent is ActionGroupNode)
				throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);

			if (!(Parent is GridColumnsNode))
				return GenerateActionOutsideGrid();//Its action outside of the grid
			return GenerateActionInGrid();
		}

		/// <summary>
		/// Writes an event-code line of the form "&amp;&lt;action variable&gt;.ColumnHeaderClass =
		/// &lt;classes&gt;". Only SmartDevices forms get the computed column classes; other forms
		/// assign an empty class list.
		/// </summary>
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
		{
			CssClasses columnClassList = null;
			string columnClass = null;

			string gridVariableName = "&" + GetVariableNameFromId("Action");
			if((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
				columnClassList = GetColumnClassListForAction();
			else
				columnClassList = new CssClasses();
			columnClass = columnClassList.GetValueForEventCodeAssignment();
			sb.AppendLine(gridVariableName + ".ColumnHeaderClass = " + columnClass);
			
		}
		/// <summary>
		/// Same rule as AppendColumnHeaderInitialization for the cell class, with the optional row
		/// class appended when it is not null or empty.
		/// </summary>
		public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
		{
			string gridVariableName = "&" + GetVariableNameFromId("Action");
			CssClasses columnClassList;
			if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.SmartDevices)
				columnClassList = GetColumnClassListForAction();
			else
				columnClassList = new CssClasses();
			if (!string.IsNullOrEmpty(rowClass))
				columnClassList.AddClass(rowClass);
		
			string columnClass = columnClassList.GetValueForEventCodeAssignment();
			
			sb.AppendLine(gridVariableName + ".ColumnClass = " + columnClass);
		}
		/// <summary>
		/// Text actions are tested through their variable, and Button and Image actions through
		/// their control. Any other type throws NotImplementedException with the internal name.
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
			}
			throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
		}

		/// <summary>
		/// The checks run in order: a non-empty condition, then enabled security, each returns true
		/// and wins over the row-selection rule. Only after both fail does a Selected row selection
		/// force false; otherwise the result is ShowActionOnlyIfAvailable.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			var conditionType = Condition;
			string stringValue = null;
			if (conditionType != null)
				stringValue = conditionType.Data;
			if (!string.IsNullOrEmpty(stringValue))
				return true;

			if (HasSecurityEnabled)
				return true;

			if (EffectiveRowSelection() == WebPanelBuilderGen.RowSelectionType.Selected)
				return false;

			return ShowActionOnlyIfAvailable;
		}
		
		/// <summary>
		/// Image actions in grid columns are addressed through their variable, like Text actions;
		/// Image actions elsewhere and buttons are addressed through their control. Any other
		/// effective type throws a designer exception.
		/// </summary>
		internal override string ControlName
		{
			get
			{
				switch (GetEffectiveActionType())
				{
					case ActionTypeEnum.Text:
						return string.Format("&{0}", GetVariableNameFromId("Action"));
					case ActionTypeEnum.Button:
						return (string)GetControlNameFromId("ActionControl");
					case ActionTypeEnum.Image:
						if (Parent is GridColumnsNode)
							return string.Format("&{0}", GetVariableNameFromId("Action"));
						else
							return (string)GetControlNameFromId("ActionControl");
				}
				throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
			}
		}		
		/// <summary>
		/// The same "Action" id is passed to GetVariableNameFromId throughout this class.
		/// </summary>
		internal override string VariableInternalId
		{
			get
			{
				return "Action";
			}
		}
		
		public override bool IsComboAction
		{
			get
			{				
				return (this.Parent is ActionGroupNode);
			}
		}

        /// <summary>
        /// Returns the owning grid for an action placed directly in grid columns, inside a group in
        /// grid columns, or anywhere under a FreeStyleSection ancestor. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (this.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();
                if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
                    return GetParent<BaseGridNode>();

                FreeStyleSectionNode freeStyleSectionNode = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                if(freeStyleSectionNode != null)
                    return freeStyleSectionNode.GetParent<BaseGridNode>();

                return null;
            }
        }

		/// <summary>
		/// Resolves the name declared by the class's ContainerTable ControlDef attribute.
		/// </summary>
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
