/*
 * Models one web panel action that can be a button, a text link or an image, and turns its
 * settings into form markup and event code. Each property getter and setter goes through the
 * node's property bag. The framework then asks GetDefaultValue, IsVisibleProperty, IsValid and
 * GetValues about a property by name, and most of their answers depend on what kind of node the
 * parent is. Generation takes one of two routes: GetWebForm builds the classic markup, while
 * GetAbstractWebForm hands grid columns to GenerateActionInGrid and everything else to
 * GenerateActionOutsideGrid. Actions inside an action group produce no markup of their own, and
 * the grid routes reject the button type.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
#region IBaseDesignerNode Implementations

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Declares the "ContainerTable" control id, whose name pattern embeds the internal name.
    /// GetTableContainerControlName resolves the container name through that same id.
    /// </summary>
    [ControlDefAttribute("ContainerTable", ControlType_Enum.ContainerControl, ControlVisibilityType_Enum.TableControl, "ActionContainerTable_{InternalName}", true)]
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction,
                                            IWebFormAction,
                                            IStandardGridActionColumn,
                                            IStandardGridActionGroupMember
    {
        /// <summary>
        /// Adds no state of its own. The parent and the form designer part go to the base class,
        /// and later methods read Parent and FormDesignerPart to decide defaults, visibility and
        /// output.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        #region Properties

        #region Behavior

        /// <summary>
        /// GetDefaultValue, IsValid and IsVisibleProperty each have a "Type" case. Under a grid
        /// column, Text becomes the default and Button is rejected; inside an action group the
        /// property is hidden.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeValidResolver("OnParentChange"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Reads and writes through the shared ElementRelativePositionProperty instance over
        /// Attributes, not through GetPropertyValue. InternalValidateData uses the same class to
        /// add its warning.
        /// </summary>
        [NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
        public override Common.PropertyDefinitions.ElementRelativePositionEnum ElementRelativePosition
        {
            get { return ElementRelativePositionProperty.Instance.GetValue(Attributes); }
            set { ElementRelativePositionProperty.Instance.SetValue(Attributes, value); }
        }

        #endregion

        #region Appearance        

        /// <summary>
        /// The getter goes through GetClassType instead of GetPropertyValue. The default comes from
        /// GetThemeDefaultValue, which depends on Type, and IsValid accepts any value.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver("Type"), BaseDesignerNodeVisibleResolver("OnParentChange"), BaseDesignerNodeValidResolver("Type")]
        [Category("Appearance"), Description("Class")]
        public ClassType Theme
        {
            get { return (ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }
        
        /// <summary>
        /// Shown only for image actions in grid columns, and the default comes from the designer
        /// settings' ImageActionColumnWidth. Zero means no fixed width, because both grid
        /// generators write ColWidth only when the value is greater than zero.
        /// </summary>
        [NodePropertyDefinition, BaseDesignerNodeDefaultValueResolver(null), BaseDesignerNodeVisibleResolver("Type")]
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

        /// <summary>
        /// Region of the page
        /// </summary>
        [NodePropertyDefinition, DefaultValue(Region_Enum.Left), Category("Layout"), Description("Position"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            // Visible only for actions directly under an actions node whose own parent is not a
            // grid. The grid case uses Position instead.
            get
            {
                return GetPropertyValue<Region_Enum>("Region");
            }
            set
            {
                SetPropertyValue("Region", value);
            }
        }

        /// <summary>
        /// Position of the page (When there are more than one action in the Region) 
        /// </summary>
        [NodePropertyDefinition, DefaultValue("Grid-Associated (Left)"), Category("Layout"), BaseDesignerNodeValuesResolver, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string Position
        {
            // The choices come from GetValues, which lists the action regions of the form's layout
            // object. The property is visible only for actions in an actions node inside a grid.
            // There, the value "Downloads Section" switches the default button theme to the export
            // standard action's class.
            get
            {
                return GetPropertyValue<string>("Position");
            }
            set
            {
                SetPropertyValue("Position", value);
            }
        }

        /// <summary>
        /// Move To Overflow Menu
        /// </summary>
        [NodePropertyDefinition, Category("Layout"), BaseDesignerNodeDefaultValueResolver("OnParentChange"), BaseDesignerNodeValuesResolver, BaseDesignerNodeVisibleResolver("OnParentChange")]
        public string MoveToOverflowMenu
        {
            // Defaults to "Never" and is shown only in grid columns. Any other value hides the
            // four ShowIn flags there. The value is also passed to the responsive column class
            // helper in GetColumnClassListForAction.
            get
            {
                return GetPropertyValue<string>("MoveToOverflowMenu");
            }
            set
            {
                SetPropertyValue("MoveToOverflowMenu", value);
            }
        }

        #endregion

        #region Prompt

        [NodePropertyDefinition, Category("Prompt"), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            // Copied into the grid attributes of image and text actions in grid columns. Hidden
            // when the parent is an action group.
            get
            {
                return GetPropertyValue<bool>("ReturnOnClick");
            }
            set
            {
                SetPropertyValue("ReturnOnClick", value);
            }
        }

        #endregion

        #region Included Parts
        /// <summary>
        /// Must the control be visible in an extra small displays?
        /// </summary>
        /// 
        [NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInSmall"), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        public bool ShowInExtraSmall
        {
            // Visible only with the native web panel generator, and in grid columns only while
            // MoveToOverflowMenu is "Never". Its default is read from ShowInSmall.
            get
            {
                return GetPropertyValue<bool>("ShowInExtraSmall");
            }
            set
            {
                SetPropertyValue("ShowInExtraSmall", value);
            }
        }

        /// <summary>
        /// Must the control be visible in a small displays?
        /// </summary>
        /// 
        [NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInMedium"), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        public bool ShowInSmall
        {
            // Defaults to whatever ShowInMedium holds in the property bag.
            get
            {
                return GetPropertyValue<bool>("ShowInSmall");
            }
            set
            {
                SetPropertyValue("ShowInSmall", value);
            }
        }

        /// <summary>
        /// Must the control be visible in a medium displays?
        /// </summary>
        /// 
        [NodePropertyDefinition, Category("Responsive Design"), BaseDesignerNodeDefaultValueResolver("ShowInLarge"), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        public bool ShowInMedium
        {
            // Used both by the responsive column classes for grid actions and by the responsive
            // class appended to the theme outside grids. Its default comes from ShowInLarge.
            get
            {
                return GetPropertyValue<bool>("ShowInMedium");
            }
            set
            {
                SetPropertyValue("ShowInMedium", value);
            }
        }

        /// <summary>
        /// Must the control be visible in the largest displays?
        /// </summary>		
        [NodePropertyDefinition, Category("Responsive Design"), DefaultValue(true), BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        public bool ShowInLarge
        {
            // Top of the default chain for the four flags, with a fixed default of true.
            get
            {
                return GetPropertyValue<bool>("ShowInLarge");
            }
            set
            {
                SetPropertyValue("ShowInLarge", value);
            }
        }
        

        #region Grid

        /// <summary>
        /// If true, action appears only when action is applicable
        /// </summary>
        /// 
        [NodePropertyDefinition, Category("Grid"), BaseDesignerNodeDefaultValueResolver(""), BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowActionOnlyIfAvailable 
        {
            // The default comes from the designer settings. The property is shown only for actions
            // in a grid's actions node, either directly or through an action group.
            // HasConditionalVisibility reads it only while a row selection mode is in effect.
            get 
            {
                return GetPropertyValue<bool>("ShowActionOnlyIfAvailable");
            }
            set
            {
                SetPropertyValue("ShowActionOnlyIfAvailable", value);
            }
        }

        #endregion

        #endregion


        #endregion

        #region Variables

        #endregion
        #region Node override

        /// <summary>
        /// Supplies the drop-down choices for Position and MoveToOverflowMenu. Any other property
        /// name gets an empty sequence rather than null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject layoutToUse = null;
                    var webFormNode = FormDesignerPart.RootElement as WebFormNode;
                    // Forms using the native web panel generator read the responsive layout
                    // object; other forms read the classic one. Both are fetched from the cache by
                    // entity key and model.
                    if (webFormNode.WebFormGenerator == WebFormGenerators_Enum.NATIVE_WEBPANEL)
                    {
                        layoutToUse = LayoutObjectCache.GetLayoutObject(webFormNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    }
                    else
                    {
                        layoutToUse = LayoutObjectCache.GetLayoutObject(webFormNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                    }

                    // Each region string serves as both the stored value and the display text.
                    return layoutToUse.AvailableActionsRegions.Select(s => new ValuesItem(s, s));

                case "MoveToOverflowMenu":
                    // The overflow choices are the helper's full value list, each used as both
                    // value and text.
                    return CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues.Select(s => new ValuesItem(s, s));
            }

            return Enumerable.Empty<ValuesItem>();
        }

        /// <summary>
        /// Returns true with a value for every name handled here and defers all other names to the
        /// base class. Theme is the only case here that can report no default, which happens when
        /// GetThemeDefaultValue yields null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    value = null;
                    // A grid column parent overrides every other rule and picks Text, since
                    // IsValid rejects Button under a grid column.
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                        return true;
                    }

                    // Under an actions node, the parent chooses the default type. If it returns
                    // null, or the parent is some other kind of node, the default falls back to
                    // Button.
                    ActionsNode actionsParent = Parent as ActionsNode;
                    if (actionsParent != null)
                    {
                        value = actionsParent.GetDefaultActionType();
                    }
                    if (value == null)
                    {
                        value = ActionTypeEnum.Button;
                    }
                    return true;

                case "Theme":
                    value = GetThemeDefaultValue();
                    return value != null;

                case "Tooltip":
                    // Actions that are not images get an empty tooltip by default.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                    {
                        value = string.Empty;
                        return true;
                    }
                    // Image actions build the tooltip from the internal name by putting a space at
                    // each lowercase-to-uppercase boundary. "DeleteRecord" becomes "Delete
                    // Record", and "ExportPDF" becomes "Export PDF", because only a lowercase
                    // letter followed by an uppercase one matches.
                    value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    return true;

                case "ImageColumnWidth":
                    // Both settings-based defaults read WebPanelDesignerSettings from the form
                    // designer part on every call.
                    WebPanelDesignerSettings webPanelSet = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSet.ImageActionColumnWidth;
                    return true;

                case "ShowActionOnlyIfAvailable":
                    WebPanelDesignerSettings webPanelSettings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    value = webPanelSettings.ShowActionsOnlyIfAvailable;
                    return true;

                case "ShowInExtraSmall":
                    // Each size defaults to the next larger one, and ShowInLarge ends the chain
                    // with true. If only ShowInLarge is set to false, reading ShowInMedium through
                    // the bag gives false, and so on down to ShowInExtraSmall.
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;

                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;

                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;

                case "MoveToOverflowMenu":
                    // Matches the value IsVisibleProperty and the overflow logic compare against,
                    // so new grid actions keep showing their responsive flags.
                    value = "Never";
                    return true;

            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Finds the default class in two steps. First it asks the parent actions node for a
        /// layout-defined class for the current Type. If that gives nothing, it picks a fixed class
        /// name by effective action type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            object value = null;

            ActionsNode actionsParent = Parent as ActionsNode;

            if (actionsParent != null)
            {
                // Switches on Type here, but the fallback below uses GetEffectiveActionType. A
                // Type outside the three cases leaves value null and falls through.
                switch (Type)
                {
                    case ActionTypeEnum.Button:
                        value = actionsParent.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = actionsParent.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = actionsParent.GetLayoutDefinedTextClassValue();
                        break;
                }
            }

            if (value != null)
            {
                return value;
            }

            // Fixed fallbacks are an empty class for text, "Image_Action" for images, and, for
            // buttons, one of three names chosen by placement and generator. An effective type
            // that matches no case returns null, so GetDefaultValue reports no Theme default.
            switch (GetEffectiveActionType())
            {
                case ActionTypeEnum.Text:
                    {
                        value = new ClassType(Model, "");
                        break;
                    }
                case ActionTypeEnum.Button:
                    {
                        // A button in the "Downloads Section" of a grid's actions uses the export
                        // standard action's button class. A null standard action passes a null
                        // class name to ClassType.
                        if (Parent is ActionsNode && Parent.Parent is BaseGridNode && Position == "Downloads Section")
                        {
                            IStandardAction standardAction = GlobalSettings.ExportStandardAction;
                            value = new ClassType(Model, standardAction?.ButtonClass);
                        }
                        else if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NATIVE_WEBPANEL)
                        {
                            // Forms using the native web panel generator get the main-action
                            // button class.
                            value = new ClassType(Model, "LanviRaButton_MainAction");
                        }
                        else
                        {
                            // Every other generator gets the standard button class.
                            value = new ClassType(Model, "Button_Standard");
                        }
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        value = new ClassType(Model, "Image_Action");
                        break;
                    }
            }

            return value;
        }

        /// <summary>
        /// Decides whether the designer shows a property, mostly by looking at the parent chain.
        /// Names not listed here fall back to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                // Position and Region split the actions-node case between them: Position when that
                // node sits in a grid, and Region otherwise. Both are hidden for any other parent.
                case "Position":
                    {
                        if (Parent is ActionsNode)
                        {
                            return Parent.Parent is BaseGridNode;
                        }
                        return false;
                    }
                case "MoveToOverflowMenu":
                    {
                        bool isVisible = Parent is GridColumnsNode;
                        return isVisible;
                    }
                case "Region":
                {
                    if (Parent is ActionsNode)
                    {
                        return !(Parent.Parent is BaseGridNode);
                    }
                    return false;
                    }
                case "ImageColumnWidth":
                    {
                        // Reads Type from the property bag being edited, not from the node's own
                        // Type property.
                        if (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") != ActionTypeEnum.Image)
                        {
                            return false;
                        }
                        return Parent is GridColumnsNode;
                    }
                case "ShowInSmall":
                case "ShowInLarge":
                case "ShowInMedium":
                case "ShowInExtraSmall":
                    {
                        // All four responsive flags are hidden unless the form uses the native web
                        // panel generator.
                        if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.NATIVE_WEBPANEL)
                        {
                            return false;
                        }
                        if (Parent is GridColumnsNode)
                        {
                            // In a grid column the flags appear only while the action stays out of
                            // the overflow menu.
                            return MoveToOverflowMenu == "Never";
                        }
                        return true;
                    }
                case "ShowActionOnlyIfAvailable":
                    {
                        // Shown directly under a grid's actions node. For an action group the
                        // check goes three levels up: group, then actions node, then grid.
                        if (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                        {
                            return true;
                        }
                        if (Parent is ActionGroupNode && Parent.Parent is ActionsNode)
                        {
                            return Parent.Parent.Parent is BaseGridNode;
                        }
                        return false;
                    }
                case "Theme":
                case "Type":
                case "ReturnOnClick":
                    {
                        // Members of an action group hide Theme, Type and ReturnOnClick;
                        // GetWebForm emits nothing for such members.
                        return !(Parent is ActionGroupNode);
                    }
            }

            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Theme accepts anything. Type rejects Button only under a grid column, the same case in
        /// which both grid generators throw.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    return true;
                case "Type":
                    if (((ActionTypeEnum)value) == ActionTypeEnum.Button && Parent is GridColumnsNode)
                    {
                        return false;
                    }
                    return true;
            }

            return base.IsValid(propertyName, propertyBag, value);
        }

        /// <summary>
        /// Only adds the relative-position warning to output and always returns true. Any
        /// validation failure must therefore come from elsewhere.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool InternalValidateData(OutputMessages output)
        {
            ElementRelativePositionProperty.WarningInWebFormDefaultsPreviousVersion(this, output);

            return true;
        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        #endregion
        #region IWebFormAction Implementation

        /// <summary>
        /// Uses Name, whereas GetName returns InternalName.
        /// </summary>
        string IWebFormAction.Id
        {
            get { return Name; }
        }

        /// <summary>
        /// Returns true regardless of the parent, including for action group members whose markup
        /// is empty.
        /// </summary>
        bool IWebFormAction.ShouldBeGenerated
        {
            get { return true; }
        }

        /// <summary>
        /// Builds the classic form markup. Action group members get an empty string, grid columns
        /// get grid variable markup, and other parents get a button, a read-only variable or an
        /// image control. Each event is "Enter" for insert-mode actions, and otherwise the name
        /// derived from the "Event" id.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();

            if (Parent is ActionGroupNode)
            {
                return sb.ToString();
            }

            ActionTypeEnum actionType = Type;

            string theme = null;
            string imageName = null;
            string EventName = null;

            // This grid branch switches on Type, whereas GenerateActionInGrid uses the effective
            // type and also adds column classes.
            if (Parent is GridColumnsNode)
            {
                Dictionary<string, object> gridAttributes = new Dictionary<string, object>();

                switch (actionType)
                {
                    case ActionTypeEnum.Image:
                        {
                            // A width of 0 leaves auto-resize untouched and sets no width. A width
                            // of 40 turns auto-resize off and fixes the column at 40.
                            if (ImageColumnWidth > 0)
                            {
                                gridAttributes["ColAutoResize"] = false;
                                gridAttributes["ColWidth"] = ImageColumnWidth;
                            }

                            gridAttributes["eventGX"] = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                            gridAttributes["ReturnOnClick"] = ReturnOnClick;

                            // The alt attribute is added only when alternate text exists, so null
                            // leaves the key out.
                            if (AlternateText != null)
                            {
                                gridAttributes.Add("alt", AlternateText);
                            }

                            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridAttributes));
                            break;
                        }
                    case ActionTypeEnum.Text:
                        {
                            gridAttributes["eventGX"] = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                            // Text actions in grids are read-only columns, so the cell works as a
                            // link rather than an input.
                            gridAttributes["ColReadOnly"] = true;
                            gridAttributes["ReturnOnClick"] = ReturnOnClick;

                            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, gridAttributes));
                            break;
                        }
                    case ActionTypeEnum.Button:
                        {
                            // Button in a grid column is refused with a designer exception, in
                            // line with IsValid.
                            throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                        }
                }

                // Returns here, so grid columns never reach the standalone control switch below.
                return sb.ToString();
            }

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    {
                        theme = Theme.ToString();
                        EventName = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");

                        Dictionary<string, object> btnAttributes = new Dictionary<string, object>();
                        btnAttributes.Add("title", Tooltip);

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(GetControlNameFromId("ActionControl"), theme, Caption, EventName, btnAttributes));
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        // A null Theme gives an empty class for text actions.
                        theme = Theme != null ? Theme.ToString() : string.Empty;
                        EventName = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");

                        Dictionary<string, object> variableAttributes = new Dictionary<string, object>();
                        variableAttributes.Add("eventGX", EventName);
                        variableAttributes.Add("ReadOnly", true);
                        variableAttributes.Add("title", Tooltip);

                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(GetVariableNameFromId("Action"), theme, null, variableAttributes));

                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        theme = Theme.ToString();
                        imageName = string.Empty;

                        // The image name stays empty when no image is set or when the reference
                        // does not resolve to an Image. Otherwise the image's key is used.
                        if (Image != null)
                        {
                            Image image = Image.GetKBObject(FormDesignerPart.Model) as Image;

                            if (image != null)
                            {
                                imageName = image.Key.ToString();
                            }
                        }

                        Dictionary<string, object> attributes = new Dictionary<string, object>();

                        if (AlternateText != null)
                        {
                            attributes.Add("alt", AlternateText);
                        }

                        EventName = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(GetControlNameFromId("ActionControl"), theme, imageName, EventName, Tooltip, attributes));
                        break;
                    }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Builds the grid column markup for the abstract web form through the layout helper. Both
        /// image and text columns also get the ColumnClass list from GetColumnClassListForAction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            ActionTypeEnum actionType;
            string theme;

            Dictionary<string, object> attributes = new Dictionary<string, object>();

            CssClasses classesList = GetColumnClassListForAction();

            // The effective type picks the branch, and Button throws the same exception as
            // GetWebForm's grid path.
            actionType = GetEffectiveActionType();
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    throw new WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);

                case ActionTypeEnum.Image:
                    if (ImageColumnWidth > 0)
                    {
                        attributes["ColAutoResize"] = false;
                        attributes["ColWidth"] = ImageColumnWidth;
                    }

                    attributes["eventGX"] = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                    attributes["ReturnOnClick"] = ReturnOnClick;
                    attributes["ColumnClass"] = classesList.GetValueForWebFormProperty();

                    if (AlternateText != null)
                    {
                        attributes.Add("alt", AlternateText);
                    }

                    theme = Theme.ToString();

                    string variableName = GetVariableNameFromId("Action");
                    sb.Append(Common.Helpers.WebLayoutHelper.SimpleGridVariable(variableName, theme, "", null, attributes));
                    break;

                case ActionTypeEnum.Text:
                    attributes["eventGX"] = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                    attributes["ColReadOnly"] = true;
                    attributes["ReturnOnClick"] = ReturnOnClick;
                    // Only the text column carries ColVisible, taken from the node's Visible
                    // value.
                    attributes["ColVisible"] = this.Visible;
                    attributes["ColumnClass"] = classesList.GetValueForWebFormProperty();

                    theme = Theme?.ToString() ?? string.Empty;
                    // Adds the "K2BT_TextAction" word to the theme through
                    // UniqueWordList.AddUniqueWord. Text columns get it even when Theme is null or
                    // empty.
                    theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");

                    sb.Append(Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), theme, "", null, attributes));
					
                    break;
            }

            return sb.ToString();
        }

        /// <summary>
        /// Action group members get a fixed set: the invisible and action column classes, the
        /// group's column class, and a row-hover class only when the general GridActionsVisibility
        /// setting is Expanded. Every other action gets responsive classes built from the overflow
        /// choice and the four ShowIn flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses classesList;

            if (Parent is ActionGroupNode)
            {
                classesList = new CssClasses();
                classesList.AddClass("K2BT_InvisibleColumn");
                classesList.AddClass("ActionColumn");
                classesList.AddClass(((ActionGroupNode)Parent).GetGridActionColumnClass());

                if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.Expanded)
                {
                    classesList.AddClass("ActionVisibleOnRowHover");
                }
            }
            else
            {
                classesList = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, MoveToOverflowMenu, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }

            return classesList;

        }
        /// <summary>
        /// A static method, so standalone action markup can be built from plain values without a
        /// node. Each type appends a responsive class for the four flags to the base theme,
        /// separated by one space. Returns null for a type outside the three cases.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme,
                                                        Image image,
                                                        string controlName,
                                                        string variableName,
                                                        string caption,
                                                        string eventName,
                                                        string tooltip,
                                                        string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string theme = null;
            string imageName = null;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    {
                        theme = baseTheme;
                        // A baseTheme of "Button_Standard" becomes "Button_Standard", a space,
                        // then the helper's responsive button class. A null baseTheme yields a
                        // leading space.
                        theme = theme + " " + Common.Helpers.WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                        Dictionary<string, object> btnAttributes = new Dictionary<string, object>();

                        btnAttributes.Add("title", tooltip);

                        return Common.Helpers.WebLayoutHelper.Button(controlName, theme, caption, eventName, btnAttributes);
                    }
                case ActionTypeEnum.Text:
                    {
                        theme = baseTheme;
                        theme = theme + " " + Common.Helpers.WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                        Dictionary<string, object> variableAttributes = new Dictionary<string, object>();
                        variableAttributes.Add("eventGX", eventName);
                        variableAttributes.Add("ReadOnly", true);
                        variableAttributes.Add("title", tooltip);
                        // The text variable also gets labelPosition set to "None", which
                        // GetWebForm's text branch does not set.
                        variableAttributes["labelPosition"] = "None";

                        return Common.Helpers.WebLayoutHelper.Variable(variableName, theme, "", null, variableAttributes);
                    }
                case ActionTypeEnum.Image:
                    {
                        theme = baseTheme;
                        theme = theme + " " + Common.Helpers.WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

                        imageName = string.Empty;
                        // Only the key of an already resolved image is used, so a null image
                        // leaves the name empty.
                        if (image != null)
                        {
                            imageName = image.Key.ToString();
                        }

                        Dictionary<string, object> attributes = new Dictionary<string, object>();

                        // Unlike the button, the image carries its event and tooltip inside the
                        // attributes dictionary.
                        attributes.Add("eventGX", eventName);
                        attributes.Add("title", tooltip);

                        if (alternateText != null)
                        {
                            attributes.Add("alt", alternateText);
                        }

                        return Common.Helpers.WebLayoutHelper.Image(controlName, theme, imageName, attributes);
                    }

            }

            return null;
        }

        /// <summary>
        /// Collects this node's values for the static overload. Each type fills only the names it
        /// needs and leaves the rest null: a text action passes no control name, and a button or
        /// image passes no variable name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            Image image = null;
            string theme = null;
            string variableName = null;
            string controlName = null;
            string eventName = null;

            // Switches on Type, not the effective type used by grid generation.
            switch (Type)
            {
                case ActionTypeEnum.Text:
                    {
                        theme = Theme != null ? Theme.ToString() : string.Empty;
                        theme = UniqueWordList.AddUniqueWord(theme, "K2BT_TextAction");
                        variableName = GetVariableNameFromId("Action");
                        eventName = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                        break;
                    }
                case ActionTypeEnum.Button:
                    {
                        theme = Theme.ToString();
                        controlName = GetControlNameFromId("ActionControl");
                        eventName = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        // If the image reference does not resolve, the image name passed on is
                        // empty.
                        if (Image != null)
                        {
                            image = Image.GetKBObject(FormDesignerPart.Model) as Image;
                        }
                        eventName = EventType == ActionModeEnum.Insert ? "Enter" : GetEventNameFromId("Event");
                        theme = Theme.ToString();
                        controlName = GetControlNameFromId("ActionControl");
                        break;
                    }
            }

            return GenerateActionOutsideGrid(Type, theme, image, controlName, variableName, Caption,
                                                                          eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

        }

        /// <summary>
        /// Throws for action group members, where GetWebForm returns an empty string. Grid columns
        /// go to GenerateActionInGrid and everything else goes to GenerateActionOutsideGrid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ActionGroupNode)
            {
                throw new WebPanelDesignerException(Messages.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            if (Parent is GridColumnsNode)
            {
                return GenerateActionInGrid();
            }

            return GenerateActionOutsideGrid();

        }

        #endregion

        #region Generation Methods
        /// <summary>
        /// Appends one event code line that sets ColumnHeaderClass on the &amp;-prefixed action
        /// variable. Outside the native generator the class list stays empty, and its empty value
        /// is still written.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string variableName = "&" + GetVariableNameFromId("Action");
            CssClasses classList = new CssClasses();
            string classListValue;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NATIVE_WEBPANEL)
            {
                classList = GetColumnClassListForAction();
            }

            classListValue = classList.GetValueForEventCodeAssignment();

            sb.AppendLine(variableName + ".ColumnHeaderClass = " + classListValue);

        }

        /// <summary>
        /// Works like the header line but sets ColumnClass, and adds rowClass to the list unless
        /// rowClass is null or empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string variableName = "&" + GetVariableNameFromId("Action");
            CssClasses classList = new CssClasses();
            string classListValue;

            if ((FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.NATIVE_WEBPANEL)
            {
                classList = GetColumnClassListForAction();
            }

            if (!string.IsNullOrEmpty(rowClass))
            {
                classList.AddClass(rowClass);
            }
            classListValue = classList.GetValueForEventCodeAssignment();

            sb.AppendLine(variableName + ".ColumnClass = " + classListValue);

        }

        /// <summary>
        /// Image and button actions test the Visible of the "ActionControl" control, and text
        /// actions test the &amp;-prefixed variable. Any other Type throws NotImplementedException
        /// with the internal name in the message.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum action = Type;
            switch (action)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new NotImplementedException(string.Format(Messages.VisiblityCheckConditionNotImplemented, InternalName));
            }
        }

        /// <summary>
        /// Security or a non-empty condition text always makes visibility conditional. Without
        /// them, ShowActionOnlyIfAvailable decides, but only while the effective row selection is
        /// not NONE.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            if (HasSecurityEnabled || !string.IsNullOrEmpty(GetConditionText()))
            {
                return true;
            }
            if (EffectiveRowSelection() != RowSelectionsEnum.NONE)
            {
                return ShowActionOnlyIfAvailable;
            }
            return false;
        }

        /// <summary>
        /// Names what event code addresses, matching the markup each route emits. Buttons and
        /// images outside grids use the control, while text actions and images in grid columns use
        /// the &amp;-prefixed variable. An effective type outside these cases throws, with Type in
        /// the message.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                switch (GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        return GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", GetVariableNameFromId("Action"));
                    case ActionTypeEnum.Image:
                        if (Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", GetVariableNameFromId("Action"));
                        }
                        else
                        {
                            return GetControlNameFromId("ActionControl");
                        }
                }
                throw new WebPanelDesignerException(string.Format(Messages.PELRETECErrorGettingControlNameForAction, Type));
            }

        }

        /// <summary>
        /// The same "Action" id that every generator here passes to GetVariableNameFromId.
        /// </summary>
        internal override string VariableInternalId { get { return "Action"; } }

        #endregion

        /// <summary>
        /// True exactly when the parent is an action group. These are the actions GetWebForm skips
        /// and GetAbstractWebForm refuses.
        /// </summary>
        public override bool IsComboAction
        {
            get
            {
                return Parent is ActionGroupNode;
            }
        }

        /// <summary>
        /// Finds the grid for row-level actions: directly in grid columns, in an action group
        /// inside grid columns, or anywhere under a free style section, whose grid ancestor is
        /// returned. Any other placement returns null.
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                if (Parent is ActionGroupNode && Parent.Parent is GridColumnsNode)
                {
                    return GetParent<BaseGridNode>();
                }
                FreeStyleSectionNode parentFreeSection = SelectSingleElement("ancestor::FreeStyleSection") as FreeStyleSectionNode;
                if (parentFreeSection != null)
                {
                    return parentFreeSection.GetParent<BaseGridNode>();
                }
                return null;
            }
        }

        /// <summary>
        /// Resolves the "ContainerTable" id declared by the class attribute.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            return GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {
            return 19952;
        }
        /// <summary>
        /// Returns InternalName, whereas IWebFormAction.Id returns Name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetName()
        {
            return InternalName;
        }
    }

    #endregion
}
