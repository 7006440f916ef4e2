/*
 * Represents one action in a web panel designer tree and turns it into generated form text. Its
 * designer properties are stored in a property bag through GetPropertyValue and SetPropertyValue,
 * and the overrides IsVisibleProperty, GetDefaultValue, IsValid and GetValues decide per property
 * name what the designer shows, suggests and accepts. Most of those answers depend on where the
 * node sits: directly under grid columns, in an actions container inside or outside a grid, inside
 * a combo, or under attributes. GetWebForm builds the classic form text. GetAbstractWebForm sends
 * grid-column actions to GenerateActionInGrid and all others to GenerateActionOutsideGrid, whose
 * instance overload collects theme, names and event before calling the static overload. The four
 * responsive Show flags default in a chain from Large down to ExtraSmall.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Jalnora.Common.Properties;
using Jalnora.Common.Framework.Extensibility;
using Jalnora.Common.Framework.Services;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Enums;
using Jalnora.Architecture.Common.Events;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Resources;
using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Attributes;
using Jalnora.Architecture.UI.Framework.Designer;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Reflection;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Actions;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Attributes;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Properties;
using LanviRa.Resources;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Parts.UserControls;
using Jalnora.Genexus.Common.Parts.Layout;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AbstractControls;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.AbstractBasicControls;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The "ContainerTable" id declared here is the same id GetTableContainerControlName passes to
    /// GetControlNameFromId, so renaming one without the other breaks the lookup of the container
    /// table's name.
    /// </summary>
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.AlwaysVisible, "ActionContainerTable_{InternalName}",true)]
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction, IInitialize, IBaseDesignerNode, IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator,
        IMethodsGenerator, INodeGetDefaultValue, INodeIsVisibleProperty, INodeValidProperty, INodeGetValues
    {
        #region Constructor

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {

        }
        #endregion
        #region Properties
        /// <summary>
        /// Its default, visibility and validity are answered by the "Type" cases of
        /// GetDefaultValue, IsVisibleProperty and IsValid below. Changing Type also changes the
        /// Theme default, the Tooltip default and whether ImageColumnWidth is shown.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Type", value); }
        }
        /// <summary>
        /// Shown only when the parent is an AttributesNode, per IsVisibleProperty.
        /// </summary>
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        public override bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }
        /// <summary>
        /// The getter goes through GetClassType instead of the plain bag read. When no value is
        /// stored, the default comes from GetThemeDefaultValue, which depends on Type. IsValid
        /// accepts any value for this property.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Description("Class")]
        public ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Visible only for Image actions placed directly in grid columns. The default comes from
        /// the designer settings' ImageActionColumnWidth. A value of 0 leaves the column's
        /// auto-resize and width untouched during generation.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver()]
        public UInt32 ImageColumnWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<UInt32>("ImageColumnWidth"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ImageColumnWidth", value); }
        }


        /// <summary>
        /// Region and Position never show together: Region is offered for actions in an actions
        /// container whose own parent is not a grid, and Position for those whose parent is.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        [Description("Position")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }
        /// <summary>
        /// The allowed values are not fixed here; GetValues reads them from the layout object's
        /// available action regions.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeValuesResolver()]
        [NodePropertyDefinition()]
        [Category("Layout")]
        public string Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<string>("Position"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Hidden for actions inside a combo. For grid actions it is copied into the generated
        /// variable's "ReturnOnClick" property.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Prompt")]
        public bool ReturnOnClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("ReturnOnClick"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// If this is unset it takes the value of ShowInSmall, which in turn defaults from
        /// ShowInMedium and then ShowInLarge. For example, with only ShowInLarge stored as false,
        /// Medium, Small and ExtraSmall all resolve to false.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        public bool ShowInExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("ShowInExtraSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("ShowInSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("ShowInMedium"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowInMedium", value); }
        }

        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Responsive Design")]
        [DefaultValue(true)]
        public bool ShowInLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("ShowInLarge"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowInLarge", value); }
        }
        /// <summary>
        /// The default comes from the designer settings' ShowActionsOnlyIfAvailable.
        /// HasConditionalVisibility reads this value only when the action's effective row selection
        /// is something other than None.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition()]
        [Category("Grid")]
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Only "Position" has a value list. It is built from the layout object that matches the
        /// form's generator, and every other name gets an empty sequence.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject layoutObject = null;
                    WebFormNode webForm = FormDesignerPart.RootElement as WebFormNode;
                    // Angular forms use the responsive layout object, while other generators use
                    // the classic one. Both are fetched through LayoutObjectCache by entity key
                    // and model.
                    if (webForm.WebFormGenerator == WebFormGenerators_Enum.Angular)
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(webForm.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);

                    }
                    else
                    {
                        layoutObject = LayoutObjectCache.GetLayoutObject(webForm.LayoutObject.EntityKey, FormDesignerPart.Model);
                    }
                    // Each region string serves as both the stored value and the displayed text of
                    // its item.
                    return (layoutObject.AvailableActionsRegions.Select(s => new ValuesItem(s, s)));

            }

            return Enumerable.Empty<ValuesItem>();
        }


        /// <summary>
        /// Returns true when a default was produced, and puts it in value. Properties not handled
        /// here are delegated to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    value = null;
                    // Actions directly in grid columns default to Text, because IsValid rejects
                    // Button there and both generators throw for a Button in a grid.
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }
                    if (Parent is ActionsNode)
                    {
                        // The container's preferred type is used when it gives one. If it gives
                        // null, the check below falls back to Button.
                        value = (Parent as ActionsNode).GetDefaultActionType();
                    }
                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;
                case "Theme":
                    // Returns false when no theme could be derived, so the caller sees no default.
                    // GetThemeDefaultValue yields null only when Type is none of Button, Image or
                    // Text.
                    value = GetThemeDefaultValue();
                    return value != null;
                case "ShowActionOnlyIfAvailable":
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ShowActionsOnlyIfAvailable;
                    return true;
                case "ShowInExtraSmall":
                    // These three cases form the responsive chain. Each size reads the next larger
                    // size from the same property bag, so a change to ShowInLarge flows down to
                    // any smaller sizes that are still unset.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ImageColumnWidth":
                    // Supplies the settings value that becomes this action's default grid-column
                    // width. Generation later treats 0 as no fixed width.
                    value = ((WebPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>()).ImageActionColumnWidth;
                    return true;
                case "Tooltip":
                    // Image actions get a tooltip derived from their name by putting a space at
                    // each lower-to-upper case boundary, so "DeleteItem" becomes "Delete Item".
                    // All other types default to an empty tooltip.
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
                    value = null;
                    // Any value assigned just before is overwritten, because the base call sets
                    // the out parameter itself.
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }



        /// <summary>
        /// First asks an ActionsNode parent for the class its layout defines for the current Type.
        /// Only if that yields null does it fall back to a built-in class name for that type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private Object GetThemeDefaultValue()
        {
            Object defaultTheme = null;
            if (Parent is ActionsNode)
            {
                ActionsNode parent = Parent as ActionsNode;

                ActionTypeEnum actionType = Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        defaultTheme = parent.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        defaultTheme = parent.GetLayoutDefinedTextClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        defaultTheme = parent.GetLayoutDefinedImageClassValue();
                        break;
                }
            }
            if (defaultTheme == null)
            {
                switch (Type)
                {
                    // Angular forms get their own button class, and other generators get the
                    // standard button class.
                    case ActionTypeEnum.Button:
                        // LanviRa use their own control
                        if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
                        {
                            defaultTheme = new ClassType(Model, "LanviRaButton_MainAction");
                        }
                        else
                        {
                            defaultTheme = new ClassType(Model, "Button_Standard");
                        }
                        break;
                    case ActionTypeEnum.Image:
                        defaultTheme = new ClassType(Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Text:
                        // Text actions fall back to an empty class name, not to null, so the Theme
                        // default still resolves and text generation gets a blank theme.
                        defaultTheme = new ClassType(Model, string.Empty);
                        break;
                }
            }
            return defaultTheme;
        }


        /// <summary>
        /// Hides or shows each property based on the node's position in the tree and on the form
        /// generator. Unlisted names go to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    // Position is shown only for grid-level action containers, and Region for all
                    // other action containers. Nodes not under an ActionsNode see neither.
                    return Parent is ActionsNode && Parent.Parent is BaseGridNode;
                case "Region":
                    return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInExtraSmall":
                case "ShowInLarge":
                    // The responsive flags only affect Angular output, so other generators hide
                    // them.
                    return (FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular;
                case "NoSkip":
                    return Parent is AttributesNode;
                case "ReturnOnClick":
                case "Theme":
                case "Type":
                    // Actions inside a combo hide these properties. GetWebForm emits nothing for
                    // them, and GetAbstractWebForm throws for them.
                    return !(Parent is ComboNode);
                case "ImageColumnWidth":
                    // Reads Type from the property bag passed in rather than from the node, so the
                    // answer follows the value currently being edited.
                    return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image &&
                        Parent is GridColumnsNode;
                case "ShowActionOnlyIfAvailable":
                    // Shown for actions in a grid's actions container, or for actions in a combo
                    // that sits in such a container.
                    if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                    {
                        return true;
                    }
                    return Parent is ComboNode &&
                        Parent.Parent is ActionsNode &&
                        Parent.Parent.Parent is BaseGridNode;
                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }

        /// <summary>
        /// Theme is always accepted. A Button type is rejected only when the parent is grid
        /// columns, and every other type is accepted. Other properties defer to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    return true;
                case "Type":
                    {
                        if ((ActionTypeEnum)value == ActionTypeEnum.Button)
                        {
                            return !(Parent is GridColumnsNode);
                        }
                        return true;
                    }
            }
            return base.IsValid(propertyName, propertyBag, value);
        }
        #endregion


        /// <summary>
        /// Uses InternalName as the caption when it is set; when it is null or empty it falls back
        /// to the base caption.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (String.IsNullOrEmpty(InternalName))
                {
                    return base.InternalCaption;
                }
                else
                {
                    return InternalName;
                }
            }
        }



        #region Code generation / Acessors
        #region WebFormGenerator Members

        /// <summary>
        /// Produces the classic form text. A combo child yields an empty string. A grid-column
        /// child yields a grid variable for Text or Image and throws for Button. Anywhere else it
        /// yields a button, image or read-only variable.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            string theme;
            Image image = null;

            if (Parent is ComboNode)
            {
                return sb.ToString();
            }

            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                ActionTypeEnum type = Type;
                switch (type)
                {
                    case ActionTypeEnum.Text:
                        // When EventType is Embedded, the event is the node's own generated event
                        // name; otherwise it is "Enter". The same choice is repeated in every
                        // branch below.
                        properties["eventGX"] = EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter";
                        properties["ColReadOnly"] = true;
                        properties["ReturnOnClick"] = ReturnOnClick;
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), String.Empty, true, null, properties));
                        break;
                    case ActionTypeEnum.Image:
                        // A positive width turns off auto-resize and fixes the column width. With
                        // 0 the column keeps its default sizing.
                        if (ImageColumnWidth > 0)
                        {
                            properties["ColAutoResize"] = false;
                            properties["ColWidth"] = ImageColumnWidth;
                        }
                        properties["eventGX"] = EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter";
                        properties["ReturnOnClick"] = ReturnOnClick;

                        // The alt entry is added only for non-null text, so an empty string is
                        // still written as alt.
                        if (AlternateText != null)
                        {
                            properties.Add("alt", AlternateText);
                        }
                        sb.Append(WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, properties));
                        break;
                    case ActionTypeEnum.Button:
                        throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                }
                // A Type outside the three handled values falls through and returns an empty
                // string.
                return sb.ToString();
            }
            else
            {
                string src = String.Empty;
                Dictionary<string, object> properties;
                ActionTypeEnum type = Type;
                switch (type)
                {

                    case ActionTypeEnum.Button:
                        theme = Theme.ToString();
                        Dictionary<string, object> buttonProperty = new Dictionary<string, object>();
                        buttonProperty.Add("title", Tooltip);
                        sb.Append(WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption, EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter", buttonProperty));
                        break;
                    case ActionTypeEnum.Image:
                        theme = Theme.ToString();

                        // The image reference is resolved against the model. If it is unset or
                        // does not resolve to an Image, the source becomes an empty string.
                        image = Image != null ? Image.GetKBObject(FormDesignerPart.Model) as Image : null;
                        src = image != null ? image.Key.ToString() : string.Empty;
                        properties = new Dictionary<string, object>();
                        if (AlternateText != null)
                        {
                            properties.Add("alt", AlternateText);
                        }
                        sb.Append(WebForm.Image(GetControlNameFromId("ActionControl"), theme, src, EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter", Tooltip, properties));
                        break;
                    case ActionTypeEnum.Text:
                        // Only the Text branch tolerates a null Theme, using an empty class
                        // instead. The Button and Image branches call ToString on it directly.
                        theme = Theme == null ? string.Empty : Theme.ToString();
                        properties = new Dictionary<string, object>();

                        properties.Add("eventGX", EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter");
                        properties.Add("ReadOnly", true);
                        properties.Add("title", Tooltip);
                        sb.Append(WebForm.Variable(GetVariableNameFromId("Action"), theme, null, properties));
                        break;
                }
                return sb.ToString();
            }
        }

		/// <summary>
		/// Grid-column generation for GetAbstractWebForm. Unlike the classic grid branch, it adds
		/// the responsive column classes. For Text it also sets column visibility and makes sure
		/// the fixed text-action class is present.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionInGrid()
        {
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            Dictionary<string, object> properties = new Dictionary<string, object>();

            string theme;
            ActionTypeEnum type = Type;
            switch (type)
            {
                case ActionTypeEnum.Text:
                    properties["eventGX"] = EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter";
                    properties["ColReadOnly"] = true;
                    properties["ReturnOnClick"] = ReturnOnClick;
                    properties["ColVisible"] = Visible;
                    // The responsive classes for the four size flags are joined with single spaces
                    // into one ColumnClass value.
                    properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                    theme = Theme == null ? string.Empty : Theme.ToString();
                    // Adds the fixed text-action class to the theme only when it is not already
                    // there. An empty theme ends up holding just that class.
                    theme = (string)LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, "", null, properties));
                    break;
                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        properties["ColAutoResize"] = false;
                        properties["ColWidth"] = ImageColumnWidth;
                    }
                    properties["eventGX"] = EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter";
                    properties["ReturnOnClick"] = ReturnOnClick;
                    properties["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());

                    if (AlternateText != null)
                    {
                        properties.Add("alt", AlternateText);
                    }
                    sb.Append(WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, properties));
                    break;
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds non-grid markup from explicit values, so it needs no node. Each type appends its
        /// own kind of responsive class to the base theme after one space. For example, a button
        /// with theme "Button_Standard" gets "Button_Standard " followed by the responsive button
        /// class. Parameters a type does not use are ignored, and an unknown type returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string theme;
            string src;

            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    theme = baseTheme;
                    theme = theme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    Dictionary<string, object> textProperties = new Dictionary<string, object>();
                    textProperties.Add("eventGX", eventName);
                    textProperties.Add("ReadOnly", true);
                    textProperties.Add("title", tooltip);
                    textProperties["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName, theme, "", null, textProperties);
                case ActionTypeEnum.Image:
                    theme = baseTheme;
                    theme = theme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    src = image != null ? image.Key.ToString() : string.Empty;

                    Dictionary<string, object> imageProperties = new Dictionary<string, object>();
                    imageProperties.Add("eventGX", eventName);
                    imageProperties.Add("title", tooltip);
                    if (alternateText != null)
                    {
                        imageProperties.Add("alt", alternateText);
                    }

                    return WebLayoutHelper.Image(controlName, theme, src, imageProperties);
                case ActionTypeEnum.Button:
                    theme = baseTheme;
                    theme = theme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                    Dictionary<string, object> properties = new Dictionary<string, object>();
                    properties.Add("title", tooltip);
                    return WebLayoutHelper.Button(controlName, theme, caption, eventName, properties);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Gathers the theme, control or variable name and event for the current Type, then hands
        /// everything to the static overload. The Image case always uses the generated event name,
        /// while Button and Text choose between it and "Enter".
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            Image image = null;
            string theme = null;
            string variableName = null;
            string controlName = null;
            string theEvent = null;

            switch (Type)
            {
                case ActionTypeEnum.Button:
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    theEvent = EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    // The image stays null when none is set or it does not resolve to an Image.
                    // The static overload then emits an empty source.
                    if (Image != null)
                    {
                        image = Image.GetKBObject(FormDesignerPart.Model) as Image;
                    }
                    theEvent = GetEventNameFromId("Event");
                    theme = Theme.ToString();
                    controlName = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    theme = (string)LanviRa.Utils.Strings.UniqueWordList.AddUniqueWord(Theme == null ? string.Empty : Theme.ToString(), "K2BT_TextAction");
                    variableName = GetVariableNameFromId("Action");
                    theEvent = EventType == GxEventType.Embedded ? GetEventNameFromId("Event") : "Enter";
                    break;
            }

            // Caption, tooltip, alternate text and the four responsive flags are passed for every
            // type. The static overload picks the ones it needs.
            return GenerateActionOutsideGrid(Type, theme, image, controlName, variableName, Caption, theEvent, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Sends grid-column actions to GenerateActionInGrid and all other non-combo actions to
        /// GenerateActionOutsideGrid. Combo children throw here, whereas GetWebForm returns an
        /// empty string for them.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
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
        /// Appends one statement that sets the header class of the action's grid variable. For
        /// Angular with responsive classes a and b, the right side is ThemeClass:a + !" " +
        /// ThemeClass:b. For other generators the list is empty, so the right side is blank.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {

            // Prepare Class
            string classTarget = "&" + GetVariableNameFromId("Action");
            List<string> classes = new List<string>();

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            string conditionalClass = String.Join(" + !\" \" + ", classes.Select(t => "ThemeClass:" + t).ToArray());

            sb.AppendLine(classTarget + ".ColumnHeaderClass = " + conditionalClass);
        }

        /// <summary>
        /// Like the header variant, but writes ColumnClass and appends rowClass after the
        /// responsive classes when it is not null or empty. In non-Angular forms, rowClass can be
        /// the only class emitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string classTarget = "&" + GetVariableNameFromId("Action");
            List<string> classes = new List<string>();
            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Angular)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            if (!String.IsNullOrEmpty(rowClass))
            {
                classes.Add(rowClass);
            }
            string conditionalClass = String.Join(" + !\" \" + ", classes.Select(t => "ThemeClass:" + t).ToArray());
            sb.AppendLine(classTarget + ".ColumnClass = " + conditionalClass);
        }

        /// <summary>
        /// Returns a condition text that tests visibility. Button and Image test the control name,
        /// Text tests the variable with an "&amp;" prefix, and any other type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum type = Type;
            switch (type)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
            }
        }

        /// <summary>
        /// True when a non-empty condition expression exists or security is enabled. Otherwise, for
        /// an action with a row selection other than None, the answer is ShowActionOnlyIfAvailable.
        /// In every remaining case it is false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            Jalnora.SELDAZO.ObjectDesigner.Types.ConditionType condition = Condition;
            string conditionExpression = null;
            // The object cast makes this a plain reference null check, bypassing any == operator
            // ConditionType may overload.
            if ((object)condition != null)
            {
                conditionExpression = condition.Data;
            }
            if (!string.IsNullOrEmpty(conditionExpression) || (this.HasSecurityEnabled == true))
            {
                return true;
            }

            if (EffectiveRowSelection() != ActionDisplaySettingsNode.CallTypeEnum.None)
            {
                return this.ShowActionOnlyIfAvailable;
            }

            return false;
        }
        #endregion
        #region Properties
        /// <summary>
        /// Text actions, and Image actions placed directly in grid columns, are rendered as
        /// variables, so their name gets the "&amp;" variable prefix. Buttons and other Image
        /// actions use the control name. An unknown Type throws.
        /// </summary>
        internal override string ControlName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                switch (Type)
                {
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", GetVariableNameFromId("Action"));
                        }
                        return GetControlNameFromId("ActionControl");
                    default:
                        throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
                }
            }
        }

        /// <summary>
        /// "Action" is the same id used with GetVariableNameFromId throughout this class.
        /// </summary>
        internal override string VariableInternalId
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "Action"; }
        }

        /// <summary>
        /// True exactly when the direct parent is a combo, the same test that makes GetWebForm
        /// return empty and GetAbstractWebForm throw.
        /// </summary>
        public override bool IsComboAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return Parent is ComboNode; }
        }

        /// <summary>
        /// Finds the grid that owns this action when it acts per row. That is the case when the
        /// action is directly in grid columns, in a combo directly in grid columns, or anywhere
        /// inside a free style section of a grid. Otherwise it returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                else
                {
                    if (Parent is ComboNode &&
                        Parent.Parent is GridColumnsNode)
                    {
                        return GetParent<BaseGridNode>();
                    }
                    // Actions in Free Style Section of a Grid (FreeStyleSection)
                    else
                    {
                        // Searches every ancestor for a free style section, not only the direct
                        // parent, so actions nested deeper inside the section are covered too.
                        FreeStyleSectionNode freeStyleSection = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                        if (freeStyleSection != null)
                        {
                            return freeStyleSection.GetParent<BaseGridNode>();
                        }
                    }
                    return null;
                }
            }
        }
        #endregion


        /// <summary>
        /// Returns the generated name of the container table registered under the "ContainerTable"
        /// id in the class attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("ContainerTable");
        }

        #endregion
		/// <summary>
		/// Returns a fixed help page id for this node type.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19952;
        }
    }
}
