/*
 * Models one action placed in a web panel form designer, such as a button, an image or a read-only
 * text variable, and turns it into form markup and event-code fragments. Its properties live in
 * the base node's property bag under their own names, and the resolver attributes send default,
 * validity, visibility and value-list queries to GetDefaultValue, IsValid, IsVisibleProperty and
 * GetValues. The parent node decides the output shape: under a ComboNode nothing is produced or an
 * exception is raised, under a GridColumnsNode a grid column variable is produced, and anywhere
 * else a standalone control is produced. GetWebForm builds markup with the WebForm helpers.
 * GetAbstractWebForm dispatches to the in-grid builder or to the outside-grid builder, which is a
 * public static method that other code can call without a node.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	/// <summary>
	/// The ControlDef attribute declares a container table named from the action's InternalName,
	/// and GetTableContainerControlName resolves that same "ContainerTable" id.
	/// </summary>
	[NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDefAttribute("ContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.VisibleInGrid, 
        "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeValidResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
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

		/// <summary>
		/// Visible only when the parent is an AttributesNode.
		/// </summary>
		[DefaultValue(true)]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            get
            {
                return GetPropertyValue<bool>("NoSkip");
            }
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }

		[BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Appearance")]
        [NodePropertyDefinition]
		[Description("Class")]
        public ClassType Theme
        {
            get
            {
				return (ClassType)GetClassType(this, "Theme");
            }
            set
            {
                SetPropertyValue("Theme", value);
            }
        }     

		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[BaseDesignerNodeVisibleResolver("Type")]
		[NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
		[Description("Position")]
        [NodePropertyDefinition]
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
        
		[BaseDesignerNodeValuesResolver]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        [NodePropertyDefinition]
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

		[BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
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

		[BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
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

		[BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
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

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(true)]
        [Category("Responsive Design")]
        [NodePropertyDefinition]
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

		[BaseDesignerNodeDefaultValueResolver("")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Grid")]
		[NodePropertyDefinition]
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
		/// Supplies the value list for Position only; every other property gets an empty sequence.
		/// </summary>
		public IEnumerable<ValuesItem> GetValues(string propertyName)
		{
			if (propertyName == "Position")
			{
                LayoutObject layoutObject = null;
				// The responsive generator reads regions from ResponsiveLayoutObject and any other
				// generator reads them from LayoutObject. Both are fetched through the shared
				// cache by entity key and model.
				WebFormNode webFormNode = FormDesignerPart.RootElement as WebFormNode;
				if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.Responsive)
				{
					layoutObject = Common.LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
				}
				else
				{
					layoutObject = Common.LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
				}
				// Each region name serves as both the stored value and the displayed text.
				return layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
			}
			return Enumerable.Empty<ValuesItem>();
		}

		/// <summary>
		/// Returns true when this node supplies a default for the property, and otherwise hands the
		/// property to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
            switch (propertyName)
			{
                case "Theme": 
                    // Theme reports no default when GetThemeDefaultValue yields null, for example
                    // for a type outside Button, Image and Text.
                    value = GetThemeDefaultValue();
					return value != null;
                case "Tooltip": 
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image) 
					{
						// Image actions derive their tooltip from the internal name by inserting a
						// space at each lowercase-to-uppercase boundary. For example,
						// "NewOrderLine" becomes "New Order Line".
						value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
						return true;
					}
                    value = String.Empty;
                    return true;   
                // These three cases make up the responsive chain, so each size inherits from the
                // next larger one.
                case "ShowInExtraSmall": 
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
                case "ShowInMedium": 
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
                case "ShowInSmall": 
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
                case "ShowActionOnlyIfAvailable": 
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
                case "ImageColumnWidth": 
                    value = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
                case "Type": 
                    // The value is reset first so that a null answer from the parent falls through
                    // to Button instead of leaking out.
                    value = null;
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    if (Parent is ActionsNode)
                    {
						// A null result from the parent means it sets no default type, and control
						// falls through to Button.
						value = ((ActionsNode)Parent).GetDefaultActionType();
						if (value != null)
							return true;
                    }
                    value = ActionTypeEnum.Button;
                    return true;
			}
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Reads the Type property, so changing the action type changes the theme default. A class
		/// defined by the parent ActionsNode's layout takes precedence. Otherwise each type has a
		/// fixed fallback: Button depends on the form generator, Image uses "Image_Action", and
		/// Text uses a class with an empty name.
		/// </summary>
		private object GetThemeDefaultValue()
		{
			Object value;
			ActionsNode parentActionNode = Parent as ActionsNode;

			ActionTypeEnum actionType = Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					value = (parentActionNode != null) ? parentActionNode.GetLayoutDefinedButtonClassValue() : null;
					if (value != null)
						return value;
					// The button fallback depends on the generator: non-responsive forms get
					// "Button_Standard", and responsive forms get the main-action button class.
					if (((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.Responsive)
					{
						value = new ClassType(Model, "Button_Standard");
					} else 
					{
						value = new ClassType(Model, "LanviRaButton_MainAction");
					}
					break;
				case ActionTypeEnum.Image:
					value = (parentActionNode != null) ? parentActionNode.GetLayoutDefinedImageClassValue() : null;
					if (value != null)
						return value;
					value = new ClassType(Model, "Image_Action");
					break;
				case ActionTypeEnum.Text:
					value = (parentActionNode != null) ? parentActionNode.GetLayoutDefinedTextClassValue() : null;
					if (value != null)
						return value;
					value = new ClassType(Model, "");
					break;
				default:
					return null;
			}
			return value;
		}

        /// <summary>
        /// Visibility depends on where the node sits in the tree. The Position and Region checks
        /// both require an ActionsNode parent and split on whether that parent sits inside a grid.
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
                case "ShowInMedium": 
                case "ShowInSmall": 
                case "ShowInExtraSmall": 
                    // The four responsive size flags apply only when the root form uses the
                    // responsive generator.
                    return ((WebFormNode)FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.Responsive;
                case "ShowActionOnlyIfAvailable": 
                    // The flag also applies to a combo that sits in a grid's ActionsNode, not only
                    // to direct grid actions.
                    return ((Parent is ActionsNode) && (Parent.Parent is BaseGridNode)) ||
                        ((Parent is ComboNode) && (Parent.Parent is ActionsNode) && (Parent.Parent.Parent is BaseGridNode));
                case "NoSkip": 
                    return (Parent is AttributesNode);
                case "ImageColumnWidth": 
					// Reads Type from the supplied property bag instead of this node, so a pending
					// type change is respected while the property grid is being evaluated.
					if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
						return (Parent is GridColumnsNode);
					return false;
                case "Theme": 
                case "Type": 
                case "ReturnOnClick": 
                    // Actions inside a combo hide their own Theme, Type and ReturnOnClick.
                    return (Parent is ComboNode) == false;
            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Only Type has a real rule here. Theme always passes, and other properties go to the base
        /// class.
        /// </summary>
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type": 
                    if((ActionTypeEnum)value == ActionTypeEnum.Button && Parent is GridColumnsNode)
                        return false;
                    return true;  
                case "Theme": 
                    return true;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Uses the internal name when it is set, so the node's caption tracks the action name;
        /// otherwise the base caption is used.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (!String.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }
                return base.InternalCaption;
            }
        }

        /// <summary>
        /// Builds markup through the WebForm helpers. Grid column actions become a grid variable,
        /// and other actions become a button, image or read-only variable.
        /// </summary>
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            // A combo item produces no markup of its own, so an empty string is returned.
            if (Parent is ComboNode)
            {
                return sb.ToString();
            }

            ActionTypeEnum actionType = Type;
            string actionClass = null;
            Image image = null;
            Dictionary<string, object> standandProperties;
            Dictionary<string, object> extraProperties;

            if (Parent is GridColumnsNode)
            {
                extraProperties = new Dictionary<string, object>();
                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        // With the default event type, the event name comes from the node's
                        // generated "Event" id; any other event type binds the action to "Enter".
                        extraProperties["eventGX"] = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                        extraProperties["ColReadOnly"] = true;
                        extraProperties["ReturnOnClick"] = ReturnOnClick;
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, (ControlInfo)null, extraProperties));
                        break;
                    case ActionTypeEnum.Image:
                        // Only a positive width fixes the column size. Auto-resize is turned off
                        // together with it, so the width takes effect.
                        if (ImageColumnWidth > 0)
                        {
                            extraProperties["ColAutoResize"] = false;
                            extraProperties["ColWidth"] = ImageColumnWidth;
                        }
                        extraProperties["eventGX"] = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                        extraProperties["ReturnOnClick"] = ReturnOnClick;
                        if (AlternateText != null)
                        {
                            extraProperties.Add("alt", AlternateText);
                        }
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, (ControlInfo)null, extraProperties));
                        break;
                    case ActionTypeEnum.Button:
                        // Buttons cannot live in a grid column. IsValid blocks choosing Button
                        // there, and this throw covers a node that reaches generation anyway.
                        throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                }
            }
            else
            {
                switch (actionType)
			 	{
					case ActionTypeEnum.Button:
						actionClass = Theme.ToString();
						standandProperties = new Dictionary<string, object>
						{
							{ "title", (Tooltip) }
						};
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), actionClass,
							Caption, (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter"), standandProperties));
						break;
					case ActionTypeEnum.Image:
						actionClass = Theme.ToString();
						// The image key is emitted as the image value. The value stays empty when
						// no image is set or the reference does not resolve to an Image in the
						// model.
						string alternateHtmlValue = String.Empty;
						if (Image != null)
						{
							image = Image.GetKBObject(FormDesignerPart.Model) as Image;
						}
						if (image != null)
						{
							alternateHtmlValue = image.Key.ToString();
						}
						standandProperties = new Dictionary<string, object>();
						if (AlternateText != null)
						{
							standandProperties.Add("alt", AlternateText);
						}
						sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), actionClass,
							alternateHtmlValue, (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter"), Tooltip, standandProperties));
						break;
					case ActionTypeEnum.Text:
						// Text actions guard against a null Theme here; the Button and Image
						// branches call ToString on Theme directly.
						if (Theme != null)
						{
							actionClass = (Theme).ToString();
						}
						else
						{
							actionClass = String.Empty;
						}
						standandProperties = new Dictionary<string, object>
						{
							{ "eventGX", (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter") },
							{ "ReadOnly", true },
							{ "title", (Tooltip) }
						};
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), actionClass, (ControlInfo)null, standandProperties));
						break;
				}
            }
            return sb.ToString();
        }

        /// <summary>
        /// The grid-column builder for the abstract form. Unlike GetWebForm, it uses
        /// WebLayoutHelper and adds the responsive column classes from the four ShowIn flags,
        /// joined by spaces.
        /// </summary>
        private string GenerateActionInGrid()
        {

            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> properties = new Dictionary<string, object>();

            ActionTypeEnum actionType = Type;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        properties["ColAutoResize"] = false;
                        properties["ColWidth"] = ImageColumnWidth;
                    }
                    properties["eventGX"] = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                    properties["ReturnOnClick"] = ReturnOnClick;
                    properties["ColumnClass"] = string.Join(" ", Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (AlternateText != null)
                    {
                        properties.Add("alt", AlternateText);
                    }
                    sb.Append(Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), (Theme).ToString(), "", (ControlInfo)null, properties));
                    break;
                case ActionTypeEnum.Text:
                    properties["eventGX"] = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                    properties["ColReadOnly"] = true;
                    properties["ReturnOnClick"] = ReturnOnClick;
                    // Only text columns carry the node's Visible flag into the column's
                    // visibility.
                    properties["ColVisible"] = Visible;
                    properties["ColumnClass"] = string.Join(" ", Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                    string theme = (Theme != null) ? ((Theme).ToString()) : String.Empty;
                    string defaultClass = "K2BT_TextAction";
                    // The "K2BT_TextAction" class is added to whatever theme is set, so text
                    // actions keep that base styling even with a custom or empty theme.
                    theme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(theme, defaultClass);

                    sb.Append(Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, "", (ControlInfo)null, properties));
                    break;
            }
            
            return sb.ToString();
        }

        /// <summary>
        /// Static so that callers without a node can build the same markup. The control class is
        /// the base theme, a space, then a responsive class chosen per type. Types other than
        /// Button, Image and Text return null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, 
                string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, 
                bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string staticClass;
            string descriptionHtml = String.Empty;
            Dictionary<string, object> properties;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    // For example, a theme of "Button_Standard" becomes "Button_Standard" followed
                    // by the responsive button class for the four size flags.
                    staticClass = baseTheme + " " + 
                        Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    properties = new Dictionary<string, object>
                    {
                        { "title", tooltip }
                    };
                    // Buttons receive the event as a direct argument rather than as an "eventGX"
                    // entry in the properties.
                    return WebLayoutHelper.Button(controlName, staticClass, caption, eventName, properties);
                case ActionTypeEnum.Image:
                    staticClass = baseTheme + " " + 
                        Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    if (image != null)
                    {
                        descriptionHtml = image.Key.ToString();
                    }
                    properties = new Dictionary<string, object>
                    {
                        { "eventGX", eventName },
                        { "title", tooltip }
                    };
                    if (alternateText != null)
                    {
                        properties.Add("alt", alternateText);
                    }
                    return WebLayoutHelper.Image(controlName, staticClass, descriptionHtml, properties);
                case ActionTypeEnum.Text:
                    staticClass = baseTheme + " " + 
                         Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    properties = new Dictionary<string, object>
                    {
                        { "eventGX", eventName },
                        { "ReadOnly", true },
                        { "title", tooltip }
                    };
                    // Text actions are rendered without a label.
                    properties["labelPosition"] = "None";
                    return Common.Helpers.WebLayoutHelper.Variable(variableName, staticClass, "", (ControlInfo)null, properties);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Collects only the pieces each type needs and leaves the rest null. Button and Image set
        /// a control name, Text sets a variable name, and only Image resolves the image object.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            ActionTypeEnum actionType = Type;
            string theme = null;
            string controlName = null;
            Image image = null;
            string variableName = null;
            string eventName = null;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    theme = (Theme).ToString();
                    controlName = (string)GetControlNameFromId("ActionControl");
                    eventName = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                    break;
                case ActionTypeEnum.Image:
                    if (Image != null)
                    {
                        image = Image.GetKBObject(FormDesignerPart.Model) as Image;
                    }
                    eventName = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                    theme = (Theme).ToString();
                    controlName = (string)GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    theme = (Theme != null) ? ((Theme).ToString()) : String.Empty;
                    string defaultClass = "K2BT_TextAction";
                    theme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(theme, defaultClass);

                    variableName = (string)GetVariableNameFromId("Action");
                    eventName = (EventType == EventTypeEnum.Default ? GetEventNameFromId("Event") : "Enter");
                    break;
			}

			// Passes the Type property again rather than the local copy, along with the node's
			// caption, tooltip, alternate text and size flags.
			return GenerateActionOutsideGrid(Type, theme, image, 
                controlName, variableName, Caption, eventName, Tooltip, AlternateText, 
                ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Dispatches on the parent. Combo items throw, because they have no standalone form; grid
        /// columns use the in-grid builder; all other actions use the outside-grid builder.
        /// </summary>
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
            {
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            else if (this.Parent is GridColumnsNode)
            {
                return GenerateActionInGrid();
            }
            return this.GenerateActionOutsideGrid();
        }
        
        /// <summary>
        /// Emits one assignment of ColumnHeaderClass in generated event code. Responsive classes
        /// are included only under the responsive generator, and each one becomes a ThemeClass
        /// reference joined by a space literal. For example, classes a and b give "ThemeClass:a +
        /// !" " + ThemeClass:b".
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string actionVarName = "&" + GetVariableNameFromId("Action");
            List<string> actionSizeClass = new List<string>();
            string actionSizeTheme;
            
            if (((WebFormNode)(FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                actionSizeClass = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            actionSizeTheme = string.Join(" + !\" \" + ", actionSizeClass.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(actionVarName + ".ColumnHeaderClass = " + actionSizeTheme);
        }

        /// <summary>
        /// Same pattern as the header line, but assigns ColumnClass and appends rowClass as the
        /// last ThemeClass when it is not empty.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string actionVarName = "&" + GetVariableNameFromId("Action");
            List<string> actionSizeClass = new List<string>();
            string actionSizeTheme;
            if (((WebFormNode)(FormDesignerPart.RootElement)).WebFormGenerator == WebFormGenerators_Enum.Responsive)
            {
                actionSizeClass = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            if (!String.IsNullOrEmpty(rowClass))
            {
                actionSizeClass.Add(rowClass);
            }
            actionSizeTheme = string.Join(" + !\" \" + ", actionSizeClass.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(actionVarName + ".ColumnClass = " + actionSizeTheme);
        }

        /// <summary>
        /// Text actions are checked through their variable, while buttons and images are checked
        /// through their control name. Any other type throws.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            switch (Type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
            }
            throw new NotImplementedException(String.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }

        /// <summary>
        /// Checks in a fixed order. A non-empty condition or enabled security makes visibility
        /// conditional at once. A row selection of 0 then rules it out, before the
        /// ShowActionOnlyIfAvailable flag is consulted.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            ConditionType condition = Condition;
            if (condition != null && !String.IsNullOrEmpty(condition.Data))
            {
                return true;
            }
            if (HasSecurityEnabled)
            {
                return true;
            }
            if (EffectiveRowSelection() == 0)
            {
                return false;
            }
            return ShowActionOnlyIfAvailable;
        }

        /// <summary>
        /// Buttons always use the control name and text actions always use the "&amp;"-prefixed
        /// variable. Images use the variable inside grid columns and the control name elsewhere,
        /// matching how each case is generated.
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
                        return "&" + GetVariableNameFromId("Action");
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                            return "&" + GetVariableNameFromId("Action");
                        else
                            return GetControlNameFromId("ActionControl");
                    default:
                        throw new WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, Type));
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
            get
            {
                return Parent is ComboNode;
            }
        }

        /// <summary>
        /// Returns the grid that owns a row action. That covers direct grid columns, a combo inside
        /// grid columns, and any action nested in a FreeStyleSection, whose grid is used. Returns
        /// null when none of these apply.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (Parent is GridColumnsNode)
				{
					return GetParent<BaseGridNode>();
                }
				else
                {
                    if ((Parent is ComboNode) && (Parent.Parent is GridColumnsNode))
                    {
						return GetParent<BaseGridNode>();
                    }
					// An ancestor query walks up the node tree to find an enclosing
					// FreeStyleSection at any depth.
					FreeStyleSectionNode fssParent = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
					if (fssParent != null)
					{
						return fssParent.GetParent<BaseGridNode>();
					}
                    return null;
                }

            }
        }

        public override string GetTableContainerControlName()
        {
            return (string)this.GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}
