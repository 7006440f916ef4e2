/*
 * Implements the designer node for one action in a web panel designer: its properties are stored
 * through GetPropertyValue/SetPropertyValue, and their defaults, visibility, validity and value
 * lists depend on the parent node kind (grid columns, actions container, combo, attributes) and on
 * the form's generator. Markup is produced two ways: GetWebForm builds it with WebForm helpers,
 * while GetAbstractWebForm sends grid-column actions to GenerateActionInGrid and the rest to the
 * static GenerateActionOutsideGrid through WebLayoutHelper. The Type of the action (Image, Text or
 * Button) decides whether it is rendered as a control or as an "&" variable. ControlName,
 * GetVisibilityCheckCondition and the class-code appenders keep to that same split. The node also
 * emits generated-code lines for column header and cell classes and answers whether its visibility
 * is conditional.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Helpers.Undo;
using Jalnora.Common.Properties;
using Jalnora.Design.Common;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Entities;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using SELDAZO = Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Model.UIDesigner;
using System.ComponentModel;
using Jalnora.Architecture.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares a container table control whose name is templated on InternalName;
    /// GetTableContainerControlName resolves the same "ContainerTable" id.
    /// </summary>
    [ControlDefAttribute("ContainerTable", ControlType_Enum.HtmlCustom, ControlVisibilityType_Enum.ServerOnly, "ActionContainerTable_{InternalName}", true)]
    [NodeDefinitionAttribute("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator, IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
        /// <summary>
        /// Holds no state of its own; the parent node and designer part go straight to the base,
        /// which the Parent and FormDesignerPart lookups below depend on.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
            
        }

        /// <summary>
        /// GetDefaultValue picks the default from the parent: Text under grid columns, the actions
        /// container's default under an actions node, Button otherwise. IsValid rejects Button
        /// under grid columns, which matches the generators that throw for a Button in a grid.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        [BaseDesignerNodeValidResolverAttribute("OnParentChange")]
        public override ActionTypeEnum Type
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<ActionTypeEnum>(nameof(Type)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(Type), value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is an AttributesNode.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [DefaultValue(true)]
        public override bool NoSkip
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Boolean>(nameof(NoSkip)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(NoSkip), value); }
        }

        /// <summary>
        /// The getter goes through GetClassType instead of reading the bag directly. Its default
        /// comes from GetThemeDefaultValue and depends on Type; IsValid accepts any value.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolverAttribute("Type")]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeValidResolverAttribute("Type")]
        [Description("Class")]
        [NodePropertyDefinitionAttribute]
        [Category("Appearance")]
        public ClassType Theme
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, nameof(Theme)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(Theme), value); }
        }

        /// <summary>
        /// The generators use a value of 0 to mean no fixed width: only a width above 0 sets
        /// ColWidth and turns off ColAutoResize. The default comes from the designer settings, and
        /// the property is shown only for Image actions under grid columns.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("Type")]
        [BaseDesignerNodeDefaultValueResolverAttribute(null)]
        public UInt32 ImageColumnWidth
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<UInt32>(nameof(ImageColumnWidth)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ImageColumnWidth), value); }
        }

        /// <summary>
        /// Shown only under an actions container that is not inside a grid, which is the opposite
        /// of Position, so at most one of the two is visible for a given parent.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [Description("Position")]
        public Region_Enum Region
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<Region_Enum>(nameof(Region)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(Region), value); }
        }

        /// <summary>
        /// GetValues fills the choice list from the layout's available action regions. The property
        /// is shown only when the actions container sits inside a grid.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeValuesResolverAttribute]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<string>(nameof(Position)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(Position), value); }
        }

        /// <summary>
        /// Copied into the grid column parameters of Text and Image actions, and hidden when the
        /// parent is a combo.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>(nameof(ReturnOnClick)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ReturnOnClick), value); }
        }

        /// <summary>
        /// The four ShowIn* defaults cascade downward: ExtraSmall follows Small, Small follows
        /// Medium, Medium follows Large, and Large defaults to true. Setting only ShowInLarge to
        /// false therefore makes all four false until one is set explicitly. All four are shown
        /// only for the ResponsiveGX generator.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("ShowInSmall")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>(nameof(ShowInExtraSmall)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ShowInExtraSmall), value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("ShowInMedium")]
        [Category("Responsive Design")]
        public bool ShowInSmall
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>(nameof(ShowInSmall)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ShowInSmall), value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("ShowInLarge")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>(nameof(ShowInMedium)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ShowInMedium), value); }
        }

        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [DefaultValue(true)]
        [Category("Responsive Design")]
        public bool ShowInLarge
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>(nameof(ShowInLarge)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ShowInLarge), value); }
        }

        /// <summary>
        /// Its default is read from the designer settings. HasConditionalVisibility consults it
        /// last, and only when row selection is handled.
        /// </summary>
        [NodePropertyDefinitionAttribute]
        [BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolverAttribute("")]
        [Category("Grid")]
        public bool ShowActionOnlyIfAvailable
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return GetPropertyValue<bool>(nameof(ShowActionOnlyIfAvailable)); }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { SetPropertyValue(nameof(ShowActionOnlyIfAvailable), value); }
        }
        
        /// <summary>
        /// Only Position has a value list; every other property gets an empty sequence.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            if (propertyName == nameof(Position))
            {
                LayoutObject layout = null;

                // The root element is cast with "as", so this path expects the form root to be a
                // WebFormNode.
                WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                // The ResponsiveGX generator reads its regions from the responsive layout object;
                // any other generator reads them from the plain layout object. Both are fetched
                // through the layout cache for the current model.
                if (webForm.WebFormGenerator == WebFormGenerators_Enum.ResponsiveGX)
                {
                    layout = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                }
                else
                {
                    layout = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);
                }

                // Each region name is used as both the stored value and the displayed text.
                return layout.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case nameof(Type):
                    // Starts as null so that a null from the actions container, or a parent of
                    // another kind, falls through to the Button fallback below.
                    value = null;
                    if (Parent is GridColumnsNode)
                        value = ActionTypeEnum.Text;
                    else if (Parent is ActionsNode)
                        value = (Parent as ActionsNode).GetDefaultActionType();

                    if (value == null)
                        value = ActionTypeEnum.Button;
                    return true;
                // Reads Type from the property bag being evaluated, not from this node. Only Image
                // actions get a non-empty default: InternalName with a space placed at each
                // lower-to-upper case boundary, so "DoInsertRow" becomes "Do Insert Row".
                case nameof(Tooltip):
                    value = properties.GetPropertyValue<ActionTypeEnum>(nameof(Type)) != ActionTypeEnum.Image
                        ? string.Empty : Regex.Replace(properties.GetPropertyValue<string>(nameof(InternalName)), "([a-z])([A-Z])", "$1 $2");
                    return true;
                // Returns false when GetThemeDefaultValue finds nothing, which happens for a Type
                // other than the three handled ones.
                case nameof(Theme):
                    value = GetThemeDefaultValue();
                    return value != null;
                // The ShowIn* cases read the next larger size from the same bag, so an unset chain
                // resolves up to ShowInLarge.
                case nameof(ShowInExtraSmall):
                    value = properties.GetPropertyValue<bool>(nameof(ShowInSmall));
                    return true;
                case nameof(ShowInSmall):
                    value = properties.GetPropertyValue<bool>(nameof(ShowInMedium));
                    return true;
                case nameof(ShowInMedium):
                    value = properties.GetPropertyValue<bool>(nameof(ShowInLarge));
                    return true;
                case nameof(ShowActionOnlyIfAvailable):
                    value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
                case nameof(ImageColumnWidth):
                    value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                // Any property not listed falls back to the base class's defaults.
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);
            }            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            // Tries the class defined by the layout first, through the actions container, and
            // falls back to fixed class names only when that yields null. Unlike the Tooltip
            // default, this uses this node's Type rather than the property bag.
            object theme = null;
            if (Parent is ActionsNode)
            {
                var actionsNode = Parent as ActionsNode;
                switch (Type)
                {
                    case ActionTypeEnum.Image:
                        theme = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        theme = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Button:
                        theme = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                }
            }

            // The fallback is used when the parent is not an ActionsNode or when the layout
            // defines no class for this Type. Text gets a class with an empty name, so it still
            // ends up non-null.
            if (theme == null)
            {
                switch (Type)
                {
                    case ActionTypeEnum.Image:
                        theme = new ClassType(Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Button:
                        // For buttons, the fallback class differs between the ResponsiveGX
                        // generator and every other generator.
                        theme = (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.ResponsiveGX ?
                            new ClassType(Model, "Button_Standard"):
                            new ClassType(Model, "LanviRaButton_MainAction");
                        break;
                    case ActionTypeEnum.Text:
                        theme = new ClassType(Model, "");
                        break;
                }
            }
            
            return theme;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // The visibility rules depend only on the parent chain and the generator, except
                // ImageColumnWidth, which also reads Type from the bag.
                case nameof(NoSkip):
                    return Parent is AttributesNode;
                case nameof(Position):
                    // When the parent is an ActionsNode with no parent of its own, the "is" test
                    // on null yields false and the property stays hidden.
                    return Parent is ActionsNode && Parent.Parent is BaseGridNode; 
                case nameof(Type):
                case nameof(Theme):
                case nameof(ReturnOnClick):
                    // Combo children hide Type, Theme and ReturnOnClick.
                    return !(Parent is ComboNode);
                case nameof(ImageColumnWidth):
                    return (propertyBag.GetPropertyValue<ActionTypeEnum>(nameof(Type)) == ActionTypeEnum.Image) && Parent is GridColumnsNode;
                case nameof(ShowActionOnlyIfAvailable):
                    // Shown for an action directly under an actions container inside a grid, or
                    // for an action inside a combo that sits under such a container.
                    return (Parent is ActionsNode && Parent.Parent != null && Parent.Parent is BaseGridNode)
                        || (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent != null && Parent.Parent.Parent is BaseGridNode);
                case nameof(Region):
                    return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
                case nameof(ShowInExtraSmall):
                case nameof(ShowInSmall):
                case nameof(ShowInMedium):
                case nameof(ShowInLarge):
                    // The responsive flags only matter to the ResponsiveGX generator, so they are
                    // hidden for the others.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGX;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {        
            switch (propertyName)
            {
                case nameof(Type):
                    // Button is the only Type value rejected, and only when the action is a grid
                    // column; every other type passes.
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                        return !(Parent is GridColumnsNode);
                    return true;
                case nameof(Theme):
                    return true;
            }

            return base.IsValid(propertyName, propertyBag, value);
        }

        public override string InternalCaption
        { 
            // Falls back to the base caption when InternalName is null or empty.
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return !string.IsNullOrEmpty(InternalName) ? InternalName : base.InternalCaption; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {   
            StringBuilder sb = new StringBuilder();
            ActionTypeEnum actionType;
            string themeClass;
            KBObjectReference imageReference;
            Image img;
            string format;
            Dictionary<string, object> variableParameters;

            // Combo children contribute no markup here and produce an empty string;
            // GetAbstractWebForm throws for the same case instead.
            if (Parent is ComboNode)
                return sb.ToString();

            // Inside grid columns the action is rendered as a grid variable built from the
            // "Action" variable id, not as a control.
            if (Parent is GridColumnsNode)
            {
                variableParameters = new Dictionary<string, object>();
                actionType = Type;

                switch (actionType)
                {
                    case ActionTypeEnum.Text:
                        // Internal events use the node's generated event name, and every other
                        // event type uses "Enter". The same rule is repeated in each branch below.
                        variableParameters["eventGX"] = (EventType == ActionEventTypeEnum.Internal) ? GetEventNameFromId("Event") : "Enter";
                        variableParameters["ColReadOnly"] = true;
                        variableParameters["ReturnOnClick"] = ReturnOnClick;

                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, variableParameters));
                        break;

                    case ActionTypeEnum.Image:
                        // A width of 0 leaves the column auto-sized; any positive width fixes it
                        // and turns off auto-resize.
                        if (ImageColumnWidth > 0)
                        {
                            variableParameters["ColAutoResize"] = false;
                            variableParameters["ColWidth"] = ImageColumnWidth;
                        }

                        variableParameters["eventGX"] = (EventType == ActionEventTypeEnum.Internal) ? GetEventNameFromId("Event") : "Enter";
                        variableParameters["ReturnOnClick"] = ReturnOnClick;
                        // "alt" is added only when AlternateText is non-null. An empty string is
                        // still passed through.
                        if (AlternateText != null)
                            variableParameters.Add("alt", AlternateText);

                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, variableParameters));
                        break;

                    // Throws because IsValid already forbids Button under grid columns, so markup
                    // cannot be built for that combination.
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                // A Type not handled by the switch returns the empty builder.
                return sb.ToString();
            }

            actionType = Type;

            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    // The image format string is the resolved Image object's key. It stays empty
                    // when there is no reference or when the reference does not resolve to an
                    // Image in the model.
                    themeClass = Theme.ToString();
                    imageReference = Image;
                    img = null;
                    format = string.Empty;

                    if (imageReference != null)
                    {
                        img = imageReference.GetKBObject(FormDesignerPart.Model) as Image;
                        if (img != null)
                            format = img.Key.ToString();
                    }

                    variableParameters = new Dictionary<string, object>();
                    if (AlternateText != null)
                        variableParameters.Add("alt", AlternateText);

                    sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), themeClass, format, (EventType == ActionEventTypeEnum.Internal) ? GetEventNameFromId("Event") : "Enter", Tooltip, variableParameters));
                    break;

                case ActionTypeEnum.Text:
                    // Only the Text branch guards against a null Theme, falling back to an empty
                    // class.
                    if (Theme is null)
                        themeClass = string.Empty;                 
                    else
                        themeClass = Theme.ToString();

                    variableParameters = new Dictionary<string, object>();
                    variableParameters.Add("eventGX", (EventType == ActionEventTypeEnum.Internal) ? GetEventNameFromId("Event") : "Enter");
                    // Text actions render as a read-only variable that fires the event, with the
                    // tooltip as its title.
                    variableParameters.Add("ReadOnly", true);
                    variableParameters.Add("title", Tooltip);

                    sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), themeClass, null, variableParameters));
                    break;

                case ActionTypeEnum.Button:
                    themeClass = Theme.ToString();

                    variableParameters = new Dictionary<string, object>();
                    variableParameters.Add("title", Tooltip);

                    // Buttons are the only type that pass Caption, which becomes the button text.
                    sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), themeClass, Caption, (EventType == ActionEventTypeEnum.Internal) ? GetEventNameFromId("Event") : "Enter", variableParameters));
                    break;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Method for generate the Actions columns included in the grids
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateActionInGrid()
        {
            // Built like the grid branch of GetWebForm, but it also sets a ColumnClass from the
            // responsive flags, sets ColVisible for Text, and writes through
            // WebLayoutHelper.SimpleGridVariable.
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            string theme;

            switch (Type)
            {
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        attributes["ColAutoResize"] = false;
                        attributes["ColWidth"] = ImageColumnWidth;
                    }

                    attributes["eventGX"] = EventType == ActionEventTypeEnum.Internal ? GetEventNameFromId("Event") : "Enter";
                    attributes["ReturnOnClick"] = ReturnOnClick;
                    // The responsive column classes are joined with single spaces into one class
                    // attribute.
                    attributes["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (AlternateText != null)
                        attributes.Add("alt", AlternateText);

                    theme = Theme.ToString();
                    break;

                case ActionTypeEnum.Text:
                    attributes["eventGX"] = EventType == ActionEventTypeEnum.Internal ? GetEventNameFromId("Event") : "Enter";
                    attributes["ColReadOnly"] = true;
                    attributes["ReturnOnClick"] = ReturnOnClick;
                    // Only Text columns carry ColVisible here; Image columns leave it unset.
                    attributes["ColVisible"] = Visible;
                    attributes["ColumnClass"] = string.Join(" ", Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                    // Text actions always carry "K2BT_TextAction" on top of their theme, added
                    // through AddUniqueWord. A null theme starts from an empty string.
                    theme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(Theme is null ? string.Empty : Theme.ToString(), "K2BT_TextAction");
                    break;

                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
                // An unknown Type returns an empty string before any variable is written.
                default:
                    return sb.ToString();
            }

            sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, "", null, attributes));
            return sb.ToString();
        }
        /// <summary>
        /// Method for generate the Actions outside a columns.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            // Each type adds its own responsive class after the base theme, separated by a space.
            // A null baseTheme concatenates as empty and leaves a leading space. Button and Text
            // return directly from the switch; only Image falls through to the final Image call,
            // and an unknown type returns null.
            string theme, format = string.Empty;
            
            Dictionary<string, object> variableParameters = new Dictionary<string, object>();
            Dictionary<string, object> extraParameters = new Dictionary<string, object>();

            switch (actionType)
            {
                case ActionTypeEnum.Image:
                    theme = baseTheme;
                    theme += (" " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                    if (image != null)
                    {
                        // The image key string serves as the format. It stays empty when no image
                        // object was passed.
                        format = image.Key.ToString();
                    }

                    variableParameters.Add("eventGX", eventName);
                    variableParameters.Add("title", tooltip);
                    if (alternateText != null)
                        variableParameters.Add("alt", alternateText);
                    break;
                case ActionTypeEnum.Button:
                    theme = baseTheme;
                    theme += (" " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                    extraParameters.Add("title", tooltip);
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, extraParameters);
                case ActionTypeEnum.Text:
                    theme = baseTheme;
                    theme += (" " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge));
                    extraParameters.Add("eventGX", eventName);
                    extraParameters.Add("ReadOnly", true);
                    extraParameters.Add("title", tooltip);
                    // The label is suppressed so that the text action shows only the clickable
                    // value.
                    extraParameters["labelPosition"] = "None";
                    return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", null, extraParameters);
                default:
                    return null;
            }
            return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Image(controlName, theme, format, variableParameters);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            // Gathers the per-type inputs for the static overload. Values that a type does not use
            // stay null: variableName for Image and Button, controlName for Text. For an unknown
            // Type everything stays null, and the overload returns null.
            Image image = null;
            string theme = null, variableName = null, controlName = null, eventName = null;

            switch (Type)
            {
                case ActionTypeEnum.Image:
                    // A reference that does not resolve to an Image leaves image null, and the
                    // static overload then uses an empty format.
                    if (Image != null)
                        image = Image.GetKBObject(FormDesignerPart.Model) as Image;
                    // Image actions use the internal event name for internal events and fall
                    // back to "Enter" otherwise, like buttons and text actions.
                    eventName = EventType == ActionEventTypeEnum.Internal ? GetEventNameFromId("Event") : "Enter";
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Button:
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    eventName = EventType == ActionEventTypeEnum.Internal ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Text:
                    // Same theme rule as the grid Text column, so text actions carry the same
                    // class in and out of grids.
                    theme = LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(Theme is null ? string.Empty : Theme.ToString(), "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    eventName = EventType == ActionEventTypeEnum.Internal ? GetEventNameFromId("Event") : "Enter";
                    break;
            }

            return GenerateActionOutsideGrid(
                Type,
                theme,
                image,
                controlName,
                variableName,
                Caption,
                eventName,
                Tooltip,
                AlternateText,
                ShowInExtraSmall,
                ShowInSmall,
                ShowInMedium,
                ShowInLarge);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            // Unlike GetWebForm, which returns an empty string, this path treats an action inside
            // a combo as an error.
            if(Parent is ComboNode)
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            
            return Parent is GridColumnsNode? GenerateActionInGrid() : GenerateActionOutsideGrid();            
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            // Emits one generated-code line that assigns the column header class of the "&" action
            // variable.
            string columnHeaderVariable = "&" + GetVariableNameFromId("Action");

            List<string> classes = new List<string>();
            // Classes are collected only for the ResponsiveGX generator. With any other generator
            // the list stays empty and the emitted line ends in "= " with nothing after it.
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGX)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // Each class becomes a ThemeClass term, and the terms are chained with string
            // concatenation of a space literal. For example, classes a and b give "ThemeClass:a +
            // !\" \" + ThemeClass:b".
            var @class = String.Join(" + !\" \" + ", classes.Select(cls => "ThemeClass:" + cls).ToArray());

            sb.AppendLine(columnHeaderVariable + ".ColumnHeaderClass = " + @class);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            // Same construction as the header version, but it assigns ColumnClass and can add one
            // per-row class.
            string columnHeaderVariable = "&" + GetVariableNameFromId("Action");

            List<string> classes = new List<string>();
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.ResponsiveGX)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            // The row class goes last and is also written as a ThemeClass term. A null or empty
            // rowClass is skipped.
            if (!string.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);

            var @class = String.Join(" + !\" \" + ", classes.Select(cls => "ThemeClass:" + cls).ToArray());

            sb.AppendLine(columnHeaderVariable + ".ColumnClass = " + @class);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            // Image and Button test the visibility of the control, while Text tests the "&"
            // variable; any other type throws.
            switch (Type)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, InternalName));
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            // The checks run in order: non-empty condition data, then security, then row
            // selection, then the ShowActionOnlyIfAvailable flag. The first decisive answer wins.
            var conditonType = Condition;
            object conditionData = null;
            if (conditonType != null)
                conditionData = conditonType.Data;

            // A null Condition leaves the data null, which counts as empty and falls through to
            // the next check.
            if (!String.IsNullOrEmpty((string)conditionData))
                return true;

            if (HasSecurityEnabled)
                return true;

            // When row selection is not handled, the availability flag is ignored and the answer
            // is false.
            if (EffectiveRowSelection() == RowSelection_Enum.NotHandle)
                return false;

            // For example, with no condition data, security off and row selection handled, the
            // result is exactly ShowActionOnlyIfAvailable.
            return ShowActionOnlyIfAvailable;
        }

        internal override string ControlName
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Matches how the generators render each type: buttons are controls, text is an
                // "&" variable, and images are controls except in grid columns, where they are
                // grid variables.
                switch (Type)
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                            return "&" + GetVariableNameFromId("Action");
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return "&" + GetVariableNameFromId("Action");
                    default:
                        // A Type outside the three handled values has no control name and raises a
                        // designer exception that includes the Type.
                        throw new WebPanelDesignerException(string.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, Type));
                }
            }
        }

        /// <summary>
        /// This is the id passed to GetVariableNameFromId("Action") throughout the node, so the
        /// variable names and this id stay in step.
        /// </summary>
        internal override string VariableInternalId 
        { 
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return "Action"; } 
        }

        public override bool IsComboAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return Parent is ComboNode; }
        }

        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get 
            {
                FreeStyleSectionNode s;
                // A direct grid-column action, or an action inside a combo that sits in grid
                // columns, belongs to the nearest enclosing grid.
                if (Parent is GridColumnsNode || (Parent is ComboNode && Parent.Parent is GridColumnsNode))
                {
                    return GetParent<BaseGridNode>();
                }

                // Otherwise the action may sit in a free-style section of a grid row. It then
                // belongs to that section's grid; without such a section the result is null.
                s = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");

                if (s == null)
                {
                    return null;
                }

                return s.GetParent<BaseGridNode>();
            }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            // Uses the same "ContainerTable" id declared in the ControlDef attribute on the class.
            return GetControlNameFromId("ContainerTable");
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19952;
        }

    }
}
