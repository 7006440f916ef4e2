/*
 * Provides the designer node for one action in a web panel layout. It exposes the action's
 * editable properties, supplies their defaults, visibility and validity, and emits form markup and
 * code fragments for it. The output depends on two things: the parent node, which separates
 * grid-column, combo and standalone actions, and Type, which picks button, image or text output.
 * GetWebForm builds markup through WebForm. GetAbstractWebForm sends the work to
 * GenerateActionInGrid or GenerateActionOutsideGrid, which use WebLayoutHelper and add responsive
 * classes. Control and variable names come from the ids "ActionControl", "Action" and "Event", so
 * ControlName, the class and visibility code generators and the markup builders all refer to the
 * same elements.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Common;

using System.Collections.Generic;
using System.Linq;

using LanviRa.Resources;
using LanviRa.Utils.Strings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef declares a container table under the id "ContainerTable", whose name embeds
    /// InternalName. GetTableContainerControlName looks up that same id, so the two strings must
    /// stay in step.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription="ActionName", CaptionProperties="InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Visible, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// Type drives almost every other member: the theme default, which properties are shown,
        /// whether the action is valid in a grid, and which markup branch runs. Its default comes
        /// from GetDefaultValue and depends on the parent node.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Type", value); }
        }
        /// <summary>
        /// NoSkip defaults to true and is shown only when the parent is an AttributesNode, as
        /// IsVisibleProperty decides.
        /// </summary>
        [DefaultValue(true)]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// The default theme comes from GetThemeDefaultValue, which reads Type. That is why the
        /// default and valid resolvers here name Type rather than OnParentChange. IsValid accepts
        /// any theme value.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Class")]
        public ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// The column width is used only for image actions in grid columns. Zero means no fixed
        /// width, so the grid markup sets no ColWidth and leaves auto-resize alone. The default is
        /// read from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// Region is shown only for actions under an ActionsNode whose parent is not a grid.
        /// Position covers the grid case, so at most one of the two is visible at a time.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        [NodePropertyDefinition]
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Region", value); }
        }
        /// <summary>
        /// The allowed values for Position are not fixed here. They come from the layout object's
        /// available action regions through GetValues.
        /// </summary>
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Grid-Associated (Left)")]
        [Category("Layout")]
        public string Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>("Position"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("Position", value); }
        }
        /// <summary>
        /// ReturnOnClick is passed into the grid-column markup for image and text actions. It is
        /// hidden when the action sits inside a combo.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ReturnOnClick", value); }
        }
        /// <summary>
        /// The four responsive flags form a chain of defaults: ShowInLarge defaults to true, and
        /// each smaller size defaults to the next larger one. For example, setting only ShowInLarge
        /// to false makes Medium, Small and ExtraSmall default to false as well. They are shown
        /// only under the ORIGINAL generator.
        /// </summary>
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }
        /// <summary>
        /// By default this flag follows ShowInMedium, read from the same property bag in
        /// GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ShowInSmall", value); }
        }
        /// <summary>
        /// By default this flag follows ShowInLarge, which is the top of the responsive chain.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ShowInMedium", value); }
        }
        /// <summary>
        /// ShowInLarge has a fixed default of true, and every smaller size flag inherits its
        /// default through the chain.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ShowInLarge", value); }
        }
        /// <summary>
        /// This flag only affects HasConditionalVisibility, and only when the effective row
        /// selection is not Always. Its default comes from the designer settings.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowActionOnlyIfAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
			set { this.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }
        /// <summary>
        /// Only Position has a list of allowed values. Every other property name gets an empty
        /// sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == "Position")
            {
                Jalnora.SELDAZO.Common.LayoutObject layoutObject = null;
                // Under the ORIGINAL generator the regions come from the responsive layout object.
                // Otherwise they come from the plain layout object. Both are fetched through
                // LayoutObjectCache for the current model.
                WebFormNode node = this.FormDesignerPart.RootElement as WebFormNode;
                if (node.WebFormGenerator == WebFormGenerators_Enum.ORIGINAL)
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(node.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                else
                {
                    layoutObject = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(node.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                }
                // Each region string serves as both the stored value and the displayed text of its
                // list item.
                return layoutObject.AvailableActionsRegions.Select(s => new Artech.Common.Properties.ValuesItem(s, s));
            }
            return Enumerable.Empty<Artech.Common.Properties.ValuesItem>();
        }
		/// <summary>
		/// Default values handled here take precedence over the base class. Any property not listed
		/// falls through to base.GetDefaultValue.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Artech.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "ImageColumnWidth":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
					return true;
				case "ShowActionOnlyIfAvailable":
					value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
					return true;
				// If no theme default can be found, this reports that there is no default. It does
				// not defer to the base class in that case.
				case "Theme":
					value = GetThemeDefaultValue();
					return value != null;					
				// Actions in grid columns default to Text, because IsValid rejects Button there.
				// Under an ActionsNode the parent may suggest a type. If it returns null, or the
				// parent is anything else, Button is the default.
				case "Type" :
					value = null;
					if (this.Parent is GridColumnsNode) {
						value=ActionTypeEnum.Text;
					} else {
						if (this.Parent is ActionsNode)
						{
							value = (this.Parent as ActionsNode).GetDefaultActionType();
						}
						if (value == null)
						{
							value = ActionTypeEnum.Button;
						}
					}
					return true;
                // Each responsive size defaults to the current value of the next larger size in
                // the same property bag, which builds the chain Large → Medium → Small →
                // ExtraSmall.
                case "ShowInExtraSmall":
					value = properties.GetPropertyValue<bool>("ShowInSmall");
					return true;
				case "ShowInSmall":
					value = properties.GetPropertyValue<bool>("ShowInMedium");
					return true;
				case "ShowInMedium":
					value = properties.GetPropertyValue<bool>("ShowInLarge");
					return true;
				// Image actions get a tooltip made from InternalName by inserting a space wherever
				// a lowercase letter is followed by an uppercase one. For example,
				// "EditCustomerData" becomes "Edit Customer Data", while "URLOpen" stays unchanged
				// because no lowercase letter precedes an uppercase one. Other types default to an
				// empty tooltip.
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
				default:
					break;
			}
            return base.GetDefaultValue(propertyName, properties, out value);

        }

        /// <summary>
        /// Resolves the theme class in two stages. First it tries the class that the parent
        /// ActionsNode's layout defines for the current Type. If that yields nothing, it falls back
        /// to a fixed class name per type. For a type outside Button, Image and Text it returns
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            object value=null;
            if (this.Parent is ActionsNode)
            {
                ActionsNode parentNode = this.Parent as ActionsNode;
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        value = parentNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = parentNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = parentNode.GetLayoutDefinedTextClassValue();
                        break;
                    default:
                        break;
                }
            }
            if (value != null)
            {
                return value;
            }
            // Fallback classes: a Button gets a different class under the ORIGINAL generator than
            // under the others. An Image gets a fixed image-action class. A Text action gets a
            // ClassType built with an empty name.
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    {
                        if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ORIGINAL)
                        {
                            value = new ClassType(this.Model, "LanviRaButton_MainAction");
                        }
                        else
                        {
                            value = new ClassType(this.Model, "Button_Standard");
                        }
                        break;
                    }
                case ActionTypeEnum.Image:
                        value = new ClassType(this.Model, "Image_Action");
                        break;
                   
                case ActionTypeEnum.Text:
                    {
                        value = new ClassType(this.Model, ""); 
                        break;
                    }
            }
            return value;
        }
        /// <summary>
        /// Decides which properties the property grid shows, based mostly on where the node sits in
        /// the tree. Properties not listed here are left to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Position applies to actions listed directly under a grid's ActionsNode. Region
                // applies to ActionsNode children outside a grid. The two conditions exclude each
                // other.
                case "Position":
                    if (this.Parent is ActionsNode)
                    {
                        return this.Parent.Parent is BaseGridNode;
                    }
                    else
                    {
                        return false;
                    }
                case "Region":
                    if (this.Parent is ActionsNode)
                    {
                        return !(this.Parent.Parent is BaseGridNode);
                    }
                    else
                    {
                        return false;
                    }
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ShowInExtraSmall":
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ORIGINAL;
                // This flag is shown for actions in a grid's action list. It is also shown for
                // actions inside a combo that sits in such a list, which is checked three levels
                // up.
                case "ShowActionOnlyIfAvailable":
                    if (this.Parent is ActionsNode && this.Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }
                    if (this.Parent is ComboNode && this.Parent.Parent is ActionsNode)
                    {
                        return this.Parent.Parent.Parent is BaseGridNode;
                    }
                    return false;
                // The column width is shown only for image actions whose parent is a grid-columns
                // node, since only GetWebForm's grid branch uses it.
                case "ImageColumnWidth":
                    if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                    {
                        return this.Parent is GridColumnsNode;
                    }
                    return false;
                // Inside a combo, the type, theme and return behaviour are hidden. GetWebForm
                // emits nothing for combo actions and GetAbstractWebForm rejects them.
                case "ReturnOnClick":
                case "Type":
                case "Theme":
                    return !(this.Parent is ComboNode);
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }
        /// <summary>
        /// Only Type has a real check. A Button is invalid inside grid columns, matching the
        /// exception both grid markup paths throw for buttons. Theme always passes, and everything
        /// else is checked by the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, Artech.Common.Properties.IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    {
                        if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                        {
                            return !(this.Parent is GridColumnsNode);
                        }
                        return true;
                    }
                case "Theme":
                    return true;
                default:
                    break;
            }
            return base.IsValid(propertyName, propertyBag, value);
        }
        /// <summary>
        /// The caption shown in the designer is InternalName when one is set. An empty or null name
        /// falls back to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (string.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                
                else
                {
                    return this.InternalName;
                }
            }
        }
        /// <summary>
        /// Builds the form markup through WebForm. Combo actions produce an empty string,
        /// grid-column actions become grid variables, and all other actions become a control chosen
        /// by Type. In every branch the event is the one generated from the "Event" id when
        /// EventType is BeforeShow_Default, and "Enter" otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
        {
         
            StringBuilder sb = new StringBuilder();            

            if (this.Parent is ComboNode)
            {
                return sb.ToString();
            }
            if (this.Parent is GridColumnsNode)
            {
                // Grid image columns fix their width only when ImageColumnWidth is above zero. For
                // example, a width of 40 sets ColAutoResize to false and ColWidth to 40, while 0
                // leaves both unset. Text columns are always marked read-only.
                Dictionary<string, object> gridParameters = new Dictionary<string, object>();
                switch (this.Type)
                {
                    case ActionTypeEnum.Image:
                        if (this.ImageColumnWidth > 0)
                        {
                            gridParameters["ColAutoResize"] = false;
                            gridParameters["ColWidth"] = this.ImageColumnWidth;
                        }
                        gridParameters["eventGX"] = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
                        gridParameters["ReturnOnClick"] = this.ReturnOnClick;
                        if (this.AlternateText != null)
                        {
                            gridParameters.Add("alt", this.AlternateText);
                        }
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridParameters));
                        break;
                    case ActionTypeEnum.Text:
                        gridParameters["eventGX"] = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
                        gridParameters["ColReadOnly"] = true;
                        gridParameters["ReturnOnClick"] = this.ReturnOnClick;
                        sb.Append(WebForm.GridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridParameters));
                        break;
                    // Buttons cannot be grid columns. This matches IsValid, which rejects Button
                    // under GridColumnsNode.
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                    default:
                        break;
                }
                return sb.ToString();
            }

            switch (this.Type)
            {
                case ActionTypeEnum.Image:
                    {
                        // The image is resolved from the model. If there is no image reference, or
                        // the reference does not resolve to an Image object, an empty key is
                        // passed.
                        string theme = Theme.ToString();
                        string imageKey = string.Empty;
                        if (this.Image != null)
                        {
                            Artech.Genexus.Common.Objects.Image image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Image;
                            if (image != null)
                            {
                                imageKey = image.Key.ToString();
                            }
                        }
                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        if (this.AlternateText != null)
                        {
                            parameters.Add("alt", this.AlternateText);
                        }

                        sb.Append(WebForm.Image(this.GetControlNameFromId("ActionControl"), theme, imageKey, this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, parameters));
                        break;
                    }
                case ActionTypeEnum.Button:
                    {

                        // The button's tooltip travels as a "title" parameter. The caption becomes
                        // the button text.
                        sb.Append(WebForm.Button(this.GetControlNameFromId("ActionControl"), Theme.ToString(), this.Caption, this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter", new Dictionary<string, object>() { { "title", this.Tooltip } }));
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        // Text actions tolerate a null theme by passing an empty class. They are
                        // emitted as read-only variables named from the "Action" id.
                        string theme;
                        if (this.Theme == null)
                        {
                            theme = string.Empty;
                        }
                        else
                        {
                            theme = Theme.ToString();
                        }
                        Dictionary<string, object> parameters = new Dictionary<string, object>();
                        parameters.Add("eventGX", this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter");
                        parameters.Add("ReadOnly", true);
                        parameters.Add("title", this.Tooltip);
                        sb.Append(WebForm.Variable(this.GetVariableNameFromId("Action"), theme, null, parameters));
                        break;
                    }
                default:
                    break;
            }
            return sb.ToString();
        
        }        
        /// <summary>
        /// Builds the layout markup for an action inside grid columns. Unlike GetWebForm, it adds a
        /// ColumnClass made of the responsive column classes for the four ShowIn flags, joined with
        /// spaces.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionInGrid()
        {
            StringBuilder sb;
            sb = new StringBuilder();
            Dictionary<string, object> parameters = new Dictionary<string, object>();
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                case ActionTypeEnum.Image:
                    if (this.ImageColumnWidth > 0)
                    {
                        parameters["ColAutoResize"] = false;
                        parameters["ColWidth"] = this.ImageColumnWidth;
                    }
                    
                     // The event and ReturnOnClick parameters are set the same way as in
                     // GetWebForm's grid branch. Image columns also keep the optional width and
                     // alt text.
                     parameters["eventGX"] = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
                     parameters["ReturnOnClick"] = this.ReturnOnClick;
                    parameters["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
					if (AlternateText != null)
					{
						parameters.Add("alt", this.AlternateText);
					}
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), Theme.ToString(), "", null, parameters));
                    break;
                case ActionTypeEnum.Text:
                    parameters["eventGX"] = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
                    parameters["ColReadOnly"] = true;
                    parameters["ReturnOnClick"] = this.ReturnOnClick;
                    // Only text columns pass the node's Visible value as ColVisible.
                    parameters["ColVisible"] = this.Visible;
                    parameters["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    string theme;
                    if (Theme != null)
                    {
                        theme = Theme.ToString();
                    }
                    else
                    {
                        theme = string.Empty;
                    }
                    // The text-action class is added on top of the configured theme, or on top of
                    // an empty string when no theme is set.
                    theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), theme, "", null, parameters));
                    break;
                default:
                    break;
            }
                
            return sb.ToString();
        }
         
        /// <summary>
        /// Builds layout markup for an action outside a grid from explicit values, so it does not
        /// read any node state. Each type appends its own responsive class to baseTheme with a
        /// single space. For example, a base theme "A" and a responsive class "B" give "A B". A
        /// null baseTheme concatenates as empty, leaving a leading space. An unknown type returns
        /// null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static string GenerateActionOutsideGrid(ActionTypeEnum actionType,string baseTheme, Artech.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip,string alternateText,bool ShowInExtraSmall,bool ShowInSmall,bool ShowInMedium,bool ShowInLarge)		{
            string theme;
            string imageKey;
			Dictionary<string, object> parameters;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					parameters = new Dictionary<string, object>();
					parameters.Add("title", tooltip);
					return WebLayoutHelper.Button(controlName, theme, caption, eventName, parameters);
                // Image actions ignore caption and variableName. The event, tooltip and optional
                // alt text are passed as parameters, and a null image gives an empty key.
                case ActionTypeEnum.Image:
                    theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					if (image != null)
					{
						imageKey = image.Key.ToString();

					}
					else
					{
						imageKey = string.Empty;
					}
					Dictionary<string, object> tableParameters = new Dictionary<string, object>();           
					tableParameters.Add("eventGX", eventName);
					tableParameters.Add("title", tooltip);
					if (alternateText != null)
					{
						tableParameters.Add("alt", alternateText);
					}
					return WebLayoutHelper.Image(controlName, theme, imageKey, tableParameters);
                // Text actions are rendered as a read-only variable with labelPosition set to
                // None, so no label is generated next to the action.
                case ActionTypeEnum.Text:
                    theme = baseTheme;
					theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
					parameters = new Dictionary<string, object>();
					parameters.Add("eventGX", eventName);
					parameters.Add("ReadOnly", true);
					parameters.Add("title", tooltip);
					parameters["labelPosition"] = "None";
					return WebLayoutHelper.Variable(variableName, theme, "", null, parameters);
				default:
                    return null;
            }
		}
        /// <summary>
        /// Collects the node's state and delegates to the static overload. Each branch fills only
        /// the arguments its type uses: button and image actions fill controlName, text actions
        /// fill variableName. The unused ones stay null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            Artech.Genexus.Common.Objects.Image image = null;
			string theme = null;
			string variableName = null;
            string controlName = null;
            string eventName = null;
			ActionTypeEnum actionType = this.Type;
			switch (actionType)
			{
				case ActionTypeEnum.Button:
					theme = Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					eventName = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
					break;
				case ActionTypeEnum.Image:
		            if (this.Image != null)
		            {
		                image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Artech.Genexus.Common.Objects.Image;

		            }
					// Like the other types, image actions use the generated event name only for
					// BeforeShow_Default and are bound to Enter otherwise.
					eventName = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
					theme = Theme.ToString();
					controlName = this.GetControlNameFromId("ActionControl");
					break;
				// As in the grid path, a null theme becomes empty before the text-action class is
				// added.
				case ActionTypeEnum.Text:
					if (Theme != null)
					{
						theme = Theme.ToString();
					}
					else
					{
						theme = string.Empty;
					}
					theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
					variableName = this.GetVariableNameFromId("Action");
					eventName = this.EventType == EventType_Enum.BeforeShow_Default ? this.GetEventNameFromId("Event") : "Enter";
					break;
				default:
					break;
			}
			return GenerateActionOutsideGrid(actionType, theme, image, controlName, variableName, this.Caption, eventName, this.Tooltip,this.AlternateText, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
		}
        /// <summary>
        /// Combo actions cannot be generated on their own and raise an exception here. Grid-column
        /// actions take the in-grid path, and every other parent takes the outside-grid path.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            if (this.Parent is ComboNode)
            {
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            if (this.Parent is GridColumnsNode)
            {
                return this.GenerateActionInGrid();
            }
            return this.GenerateActionOutsideGrid();
        }
        /// <summary>
        /// Writes one code line that assigns the column header class for the action's grid
        /// variable. Under the ORIGINAL generator the classes are the responsive column classes.
        /// Otherwise the list is empty and the line ends right after the equals sign.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
			string variableName = "&" + this.GetVariableNameFromId("Action");
            List<string> classes = new List<string>();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ORIGINAL)
            {
                classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }
            // Each class becomes a "ThemeClass:" term, and the terms are joined with a space
            // literal. For example, classes X and Y produce: ThemeClass:X + !" " + ThemeClass:Y.
            string classesJoined = String.Join(" + !\" \" + ", classes.Select(s =>  "ThemeClass:" + s).ToArray());
            sb.AppendLine( variableName + ".ColumnHeaderClass = "+ classesJoined);
        }
        /// <summary>
        /// Works like AppendColumnHeaderInitialization but assigns ColumnClass, and appends
        /// rowClass when it is non-empty. For example, no responsive classes plus the row class R
        /// gives ".ColumnClass = ThemeClass:R".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void AppendConditionalCellClassCode(StringBuilder sb,string rowClass)
        {
			string variableName = "&" + this.GetVariableNameFromId("Action");
			List<string> classes = new List<string>();
			if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ORIGINAL)
			{
				classes = Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
			}
			if (!string.IsNullOrEmpty(rowClass))
			{
				classes.Add(rowClass);
			}
			string classesJoined = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
			sb.AppendLine( variableName + ".ColumnClass = "+ classesJoined);
        }
        /// <summary>
        /// Returns the condition text used to test whether the action is currently visible. Image
        /// and button actions check their control, and text actions check their "&amp;"-prefixed
        /// variable. Any other type raises NotImplementedException.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum type = this.Type;
            switch (type)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    return this.GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + this.GetVariableNameFromId("Action") + ".Visible = True";
            }
            throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
        }
        /// <summary>
        /// The action's visibility counts as conditional in three cases. The first is a Condition
        /// whose Data is a non-empty string. The second is enabled security. The third is a row
        /// selection other than Always combined with ShowActionOnlyIfAvailable being set. In all
        /// other cases it is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            if (this.Condition != null && !string.IsNullOrEmpty(this.Condition.Data as string))
            {
                return true;
            }
            if (this.HasSecurityEnabled)
            {
                return true;
            }
            if (this.EffectiveRowSelection() != Jalnora.SELDAZO.Common.Helpers.SelectionType.Always)
            {
                return this.ShowActionOnlyIfAvailable;
            }
            return false;
        }
        /// <summary>
        /// Mirrors the names used in the generated markup. Buttons use the control name, and text
        /// actions use the "&amp;"-prefixed variable. Image actions use the variable inside grid
        /// columns, where they are emitted as grid variables, and the control name elsewhere. Any
        /// other type throws.
        /// </summary>
        internal override string ControlName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.Type == ActionTypeEnum.Button)
                {
                    return this.GetControlNameFromId("ActionControl");
                }
                if (this.Type == ActionTypeEnum.Text)
                {
                    return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                if (this.Type == ActionTypeEnum.Image)
                {
                    if (this.Parent is GridColumnsNode)
                    {
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                    }
                    return this.GetControlNameFromId("ActionControl");
                }
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }
        /// <summary>
        /// This id is the same "Action" id passed to GetVariableNameFromId throughout the markup
        /// and code generators.
        /// </summary>
        internal override string VariableInternalId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return "Action";
            }
        }
        public override bool IsComboAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.Parent is ComboNode;
            }
        }
        /// <summary>
        /// Finds the grid a row-level action belongs to. That is the nearest BaseGridNode ancestor
        /// when the action sits in grid columns, directly or inside a combo there. Otherwise it is
        /// the grid that owns an enclosing FreeStyleSection. It returns null when there is no such
        /// section.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.Parent is GridColumnsNode || (this.Parent is ComboNode && this.Parent.Parent is GridColumnsNode))
                {
                    return base.GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode section = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if (section == null)
                {
                    return null;
                }
                return section.GetParent<BaseGridNode>();
            }
        }
        /// <summary>
        /// The id "ContainerTable" matches the ControlDef attribute on this class, which names the
        /// table after InternalName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return this.GetControlNameFromId("ContainerTable");
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}
