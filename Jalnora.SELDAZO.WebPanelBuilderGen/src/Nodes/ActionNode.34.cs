/*
 * Models one action in a form designer tree and turns it into generated web form markup and code
 * lines. Every property value lives in the base node's property bag. The overrides keyed by
 * property name decide each property's default, visibility, validity and value list, mostly from
 * the kind of parent node and from the generator set on the root WebFormNode. GetWebForm builds
 * markup with the WebForm helpers. GetAbstractWebForm sends grid-column actions to
 * GenerateActionInGrid and other actions to GenerateActionOutsideGrid, and both of those add
 * responsive classes through WebLayoutHelper. The remaining members emit column class assignments
 * and visibility checks, and work out the control name, the enclosing grid and whether visibility
 * is conditional.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Core;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using LanviRa.Resources;
using LanviRa.Utils.Strings;
using Artech.Architecture.Common.Entities;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// GetTableContainerControlName looks up the control registered under the "ContainerTable" id,
    /// the same id given as the first argument of this attribute.
    /// </summary>
    [ControlDef("ContainerTable", ControlType_Enum.Container, ControlVisibilityType_Enum.ContainedBySection, "ActionContainerTable_{InternalName}", true)]
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public class ActionNode : BaseStandaloneAction, IWebFormAction, INodeGetValues
    {
        /// <summary>
        /// Keeps no state of its own; parent and designer part go to the base, and every property
        /// below reads and writes the base property bag by name.
        /// </summary>
        public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// GetDefaultValue picks Text under a GridColumnsNode and otherwise the ActionsNode
        /// parent's default or Button. IsValid rejects Button under a GridColumnsNode. Both cases
        /// depend on the parent, which is what these resolvers are keyed to.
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

        /// <summary>
        /// The default and validity resolvers name "Type" because GetThemeDefaultValue picks the
        /// class from the action type.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition, Category("Appearance")]
        [Description("Class")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Theme
        {
            // Read through GetClassType rather than GetPropertyValue. The generators call ToString
            // on the result, and only the Text paths allow it to be null.
            get { return (Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)GetClassType(this, "Theme"); }
            set { SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is an AttributesNode.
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
        /// The default comes from the designer settings' ImageActionColumnWidth through
        /// GetDefaultValue. The property is visible only for Image actions placed directly in grid
        /// columns, and a value of 0 leaves the column width to auto-resize during generation.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type")]
        [BaseDesignerNodeDefaultValueResolver((string)null)]
        [NodePropertyDefinition]
        public uint ImageColumnWidth
        {
            get { return GetPropertyValue<uint>("ImageColumnWidth"); }
            set { SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// Visible only for actions in an ActionsNode that is not inside a grid, the opposite case
        /// to Position.
        /// </summary>
        [Category("Layout")]
        [Description("Position")]
        [NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// The choices come from GetValues, which reads the layout object's action regions. Visible
        /// only for an ActionsNode inside a BaseGridNode.
        /// </summary>
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        public string Position
        {
            get { return GetPropertyValue<string>("Position"); }
            set { SetPropertyValue("Position", value); }
        }

        /// <summary>
        /// Copied into the grid column attributes by both grid generation paths. Hidden when the
        /// action belongs to a combo.
        /// </summary>
        [Category("Prompt")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            get { return GetPropertyValue<bool>("ReturnOnClick"); }
            set { SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// Defaults to ShowInSmall, which defaults to ShowInMedium, which defaults to ShowInLarge
        /// (true). Setting only ShowInMedium to false therefore makes both smaller sizes default to
        /// false, while ShowInLarge stays true.
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        public bool ShowInExtraSmall
        {
            get { return GetPropertyValue<bool>("ShowInExtraSmall"); }
            set { SetPropertyValue("ShowInExtraSmall", value); }
        }


        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        public bool ShowInSmall
        {
            get { return GetPropertyValue<bool>("ShowInSmall"); }
            set { SetPropertyValue("ShowInSmall", value); }
        }

        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        public bool ShowInMedium
        {
            get { return GetPropertyValue<bool>("ShowInMedium"); }
            set { SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// The root of the responsive default chain: the only size flag with a fixed default. Like
        /// the others, it is shown only under the V9 generator.
        /// </summary>
        [Category("Responsive Design")]
        [NodePropertyDefinition]
        [DefaultValue(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowInLarge
        {
            get { return GetPropertyValue<bool>("ShowInLarge"); }
            set { SetPropertyValue("ShowInLarge", value); }
        }

        /// <summary>
        /// The default is the designer setting ShowActionsOnlyIfAvailable. HasConditionalVisibility
        /// reads this flag only when there is no condition, no security and a row selection other
        /// than None.
        /// </summary>
        [Category("Grid")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")] 
        [BaseDesignerNodeDefaultValueResolver("")]
        public bool ShowActionOnlyIfAvailable
        {
            get { return GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            set { SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }

        /// <summary>
        /// Supplies the value list for Position only; any other property name gets an empty
        /// sequence.
        /// </summary>
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    Jalnora.SELDAZO.Common.LayoutObject layoutObj=null;
                    WebFormNode webformNode = FormDesignerPart.RootElement as WebFormNode;                    
                    // The V9 generator takes its regions from the responsive layout object; every
                    // other generator uses the plain layout object. Either one is fetched from the
                    // cache by entity key and model.
                    if (webformNode.WebFormGenerator == WebFormGenerators_Enum.V9)
                    {
                        layoutObj= Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webformNode.ResponsiveLayoutObject.EntityKey, FormDesignerPart.Model);
                    }
                    else
                    {
                        layoutObj = Jalnora.SELDAZO.Common.LayoutObjectCache.GetLayoutObject(webformNode.LayoutObject.EntityKey, FormDesignerPart.Model);
                    }
                    // Each region string is used as both the stored value and the displayed text.
                    return layoutObj.AvailableActionsRegions.Select(s => new ValuesItem(s, s));
                default:
                    return Enumerable.Empty<ValuesItem>();
            }
        }

        /// <summary>
        /// Returns true when this node supplied the value; for Theme it returns false when no class
        /// could be worked out. Property names not handled here fall through to the base.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Type":
                    value = null;
                    // Grid columns default to Text because IsValid refuses Button there, and both
                    // grid generators throw for Button.
                    if (Parent is GridColumnsNode)
                    {
                        value = ActionTypeEnum.Text;
                    }
                    else
                    {
                        // The ActionsNode's default action type may be null, and Button then
                        // applies. The same Button default also covers any parent that is not an
                        // ActionsNode.
                        if (Parent is ActionsNode)
                            value = ((ActionsNode)Parent).GetDefaultActionType();
                        if (value == null)
                            value = ActionTypeEnum.Button;
                    }
                    return true;
                case "Theme":
                    value = GetThemeDefaultValue();
                    return value != null;
                case "ImageColumnWidth":
                    // Taken from the designer settings, not stored per node, until a value is set
                    // explicitly.
                    value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ImageActionColumnWidth;
                    return true;
                // Each size reads the next larger one from the bag being evaluated, not from this
                // node's getters. So a change to ShowInLarge flows down to every smaller size that
                // was never set.
                case "ShowInMedium":
                    value = properties.GetPropertyValue<bool>("ShowInLarge");
                    return true;
                case "ShowInSmall":
                    value = properties.GetPropertyValue<bool>("ShowInMedium");
                    return true;
                case "ShowInExtraSmall":
                    value = properties.GetPropertyValue<bool>("ShowInSmall");
                    return true;
                case "Tooltip":
                    // Image actions get a tooltip made from InternalName by putting a space at
                    // each lowercase-to-uppercase boundary. For example, "DeleteItem" becomes
                    // "Delete Item", while "URLLink" is left unchanged because no lowercase letter
                    // comes before an uppercase one. Other types get an empty tooltip.
                    if (properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image)
                        value = Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2");
                    else
                        value = string.Empty;
                    return true;
                case "ShowActionOnlyIfAvailable":
                    value = FormDesignerPart.GetSettingsProperties<Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings.WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                    return true;
            }
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Tries the ActionsNode parent's layout-defined class for the current type first. If there
        /// is none, or the parent is not an ActionsNode, it falls back to a fixed class name per
        /// type. It returns null only when Type is none of Button, Image or Text.
        /// </summary>
        private object GetThemeDefaultValue()
        {
            object value=null;
            if (Parent is ActionsNode)
            {
                ActionsNode actionsNode = Parent as ActionsNode;
                // Reading Type goes through the property getter, so an unset Type is itself taken
                // from the "Type" case of GetDefaultValue.
                ActionTypeEnum actionType = Type;
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        value = actionsNode.GetLayoutDefinedButtonClassValue();
                        break;
                    case ActionTypeEnum.Image:
                        value = actionsNode.GetLayoutDefinedImageClassValue();
                        break;
                    case ActionTypeEnum.Text:
                        value = actionsNode.GetLayoutDefinedTextClassValue();
                        break;
                }
            }
            if (value == null)
            {
                switch (Type)
                {
                    case ActionTypeEnum.Button:
                        // The fallback button class depends on the root form's generator: V9 gets
                        // one fixed class name, and every other generator gets another.
                        if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator != WebFormGenerators_Enum.V9)
                            value = new ClassType(Model, "Button_Standard");
                        else
                            value = new ClassType(Model, "LanviRaButton_MainAction");
                        break;
                    case ActionTypeEnum.Image:
                        value = new ClassType(Model, "Image_Action");
                        break;
                    case ActionTypeEnum.Text:
                        value = new ClassType(Model, "");
                        break;
                }
            }
            return value;
        }

        /// <summary>
        /// Region and Position split ActionsNode placements: Region applies outside a grid and
        /// Position inside one. Type, Theme and ReturnOnClick are hidden in combos, where the combo
        /// generates the action.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Region":
                    {
                        return Parent is ActionsNode && !(Parent.Parent is BaseGridNode);
                    }
                case "ImageColumnWidth":
                    {
                        return (propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && Parent is GridColumnsNode);
                    }
                case "Position":
                    {
                        return Parent is ActionsNode && Parent.Parent is BaseGridNode;
                    }
                case "ShowActionOnlyIfAvailable":
                    {
                        // Also covers an action inside a combo that sits in an ActionsNode within
                        // a grid, which is exactly two and three levels up respectively.
                        return (Parent is ActionsNode && Parent.Parent is BaseGridNode)
                            || (Parent is ComboNode && Parent.Parent is ActionsNode && Parent.Parent.Parent is BaseGridNode);
                    }
                case "NoSkip":
                    {
                        return Parent is AttributesNode;
                    }
                case "ShowInSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    {
                        // The responsive size flags only matter to the V9 generator, so other
                        // generators hide them. ShowInExtraSmall below follows the same rule.
                        return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.V9;
                    }
                case "Type":
                    {
                        return (!(Parent is ComboNode));
                    }
                case "Theme":
                    {
                        return (!(Parent is ComboNode));
                    }
                case "ReturnOnClick":
                    {
                        return (!(Parent is ComboNode));
                    }
                case "ShowInExtraSmall":
                    {
                        return ((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.V9;
                    }
            }
            // Property names not listed fall through to the base visibility rules.
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        public override bool IsValid(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    // A Button under a GridColumnsNode is rejected. This matches the exception
                    // both grid generators throw for Button, so a designer that keeps to this
                    // check never reaches those throws.
                    if ((ActionTypeEnum)value == ActionTypeEnum.Button && Parent is GridColumnsNode)
                        return false;
                    else
                        return true;
                case "Theme":
                    {
                        // Any Theme value is accepted.
                        return true;
                    }
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        public override string InternalCaption
        {
            // Shows the action's InternalName once it has one, otherwise the base caption.
            get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
        }

        /// <summary>
        /// Builds markup with the WebForm helpers. Under a GridColumnsNode the action becomes a
        /// grid variable column; elsewhere it becomes an image, a read-only variable or a button.
        /// In every path the event is GetEventNameFromId("Event") for client events and "Enter"
        /// otherwise.
        /// </summary>
        public override string GetWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string actionClass;
            ActionTypeEnum actionType;

            // A combo action returns an empty string here, since the combo control emits it.
            if (IsComboAction)
            {
                //If it is combo the action is generated by the control itself.
            }
            else
            {
                if (this.Parent is GridColumnsNode)
                {
                    // action in a grid.
                    Dictionary<string, object> colFunction = new Dictionary<string, object>();
                    actionType = Type;
                    switch (actionType)
                    {
                        case ActionTypeEnum.Text:
                            // Text columns are read-only and fire the event through the eventGX
                            // attribute rather than a separate control.
                            colFunction["eventGX"] = (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
                            colFunction["ColReadOnly"] = true;
                            colFunction["ReturnOnClick"] = this.ReturnOnClick;
                            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, colFunction));
                            break;
                        case ActionTypeEnum.Image:
                            // A width such as 40 turns auto-resize off and fixes the column at 40.
                            // A width of 0 adds neither attribute.
                            if (ImageColumnWidth > 0)
                            {
                                colFunction["ColAutoResize"] = false;
                                colFunction["ColWidth"] = ImageColumnWidth;
                            }
                            colFunction["eventGX"] = (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
                            colFunction["ReturnOnClick"] = this.ReturnOnClick;
                            if (AlternateText != null)
                            {
                                colFunction.Add("alt", AlternateText);
                            }
                            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(GetVariableNameFromId("Action"), Theme.ToString(), string.Empty, true, null, colFunction));
                            break;
                        case ActionTypeEnum.Button:
                            // Buttons cannot live in a grid column. IsValid normally prevents this
                            // case, but a stored value that bypasses validation ends here with an
                            // exception.
                            throw new Exception.WebPanelDesignerException(Messages.PELRETECButtonActionNotAllowedInGrid);
                    }
                }
                else
                {
                    //Action outside a grid.
                    actionType = Type;
                    switch (actionType)
                    {
                        case ActionTypeEnum.Image:
                            {
                                actionClass = Theme.ToString();
                                string imageName = string.Empty;
                                // The image name is the resolved image object's key. It stays
                                // empty when no image is set or the reference does not resolve to
                                // an Image.
                                if (Image != null)
                                {
                                    Jalnora.Genexus.Common.Objects.Image image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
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
                                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image((string)GetControlNameFromId("ActionControl"), actionClass, imageName, (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter", Tooltip, attributes));
                                break;
                            }
                        case ActionTypeEnum.Text:
                            {
                                // Only the Text case tolerates a null Theme. The Image and Button
                                // cases call ToString on it directly.
                                actionClass = ((object)Theme == null) ? string.Empty : Theme.ToString();
                                Dictionary<string, object> functionAttributes = new Dictionary<string, object>();
                                functionAttributes.Add("eventGX", (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter");
                                functionAttributes.Add("ReadOnly", true);
                                functionAttributes.Add("title", Tooltip);
                                
                                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable((string)GetVariableNameFromId("Action"), (string)actionClass, null, functionAttributes));
                                break;
                            }
                        case ActionTypeEnum.Button:
                            {
                                actionClass = Theme.ToString();
                                Dictionary<string, object> attributes = new Dictionary<string, object>();
                                attributes.Add("title", Tooltip);
                                // Only the Button case passes Caption; image and text actions
                                // carry their label through the tooltip and alt attributes.
                                sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button((string)GetControlNameFromId("ActionControl"), (string)actionClass, Caption, (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter", attributes));
                                break;
                            }
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Grid-column generation for GetAbstractWebForm. It works like the grid branch of
        /// GetWebForm but uses WebLayoutHelper.SimpleGridVariable, adds the responsive column
        /// classes and, for Text, the column visibility. The attributes dictionary is shared by
        /// whichever case runs.
        /// </summary>
        private string GenerateActionInGrid()
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> attributes = new Dictionary<string, object>();
            string actionClass;
            ActionTypeEnum actionType = Type;
            switch (actionType)
            {
                case ActionTypeEnum.Text:
                    attributes["eventGX"] = (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
                    attributes["ColReadOnly"] = true;
                    attributes["ReturnOnClick"] = this.ReturnOnClick;
                    attributes["ColVisible"] = Visible;
                    // Turns the four size flags into column classes for the model and joins them
                    // with single spaces into one ColumnClass value.
                    attributes["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    actionClass = ((object)Theme == null) ? string.Empty : Theme.ToString();
                    // The text-action class is merged into the theme class through
                    // UniqueWordList.AddUniqueWord, so the column carries both.
                    actionClass = UniqueWordList.AddUniqueWord(actionClass, "K2BT_TextAction");
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), actionClass, "", null, attributes));
                    break;
                case ActionTypeEnum.Image:
                    // The same width rule as in GetWebForm: 0 keeps auto-resize, and a positive
                    // width fixes the column.
                    if (ImageColumnWidth > 0)
                    {
                        attributes["ColAutoResize"] = false;
                        attributes["ColWidth"] = this.ImageColumnWidth;
                    }
                    attributes["eventGX"] = (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
                    attributes["ReturnOnClick"] = this.ReturnOnClick;
                    attributes["ColumnClass"] = String.Join(" ", WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge).ToArray());
                    if (AlternateText != null)
                    {
                        attributes.Add("alt", AlternateText);
                    }
                    sb.Append(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableNameFromId("Action"), Theme.ToString(), "", null, attributes));
                    break;
                case ActionTypeEnum.Button:
                    // Button is rejected here for the same reason as in GetWebForm.
                    throw new Exception.WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECButtonActionNotAllowedInGrid);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds the markup only from its arguments, so it can be called without a node. Each type
        /// appends its responsive class to baseTheme after a single space; for example,
        /// "Image_Action" plus the image class gives "Image_Action &lt;class&gt;". Button uses
        /// controlName and caption, Text uses variableName, and Image uses controlName and the
        /// image key. Any other type returns null.
        /// </summary>
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme,  Jalnora.Genexus.Common.Objects.Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall, bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            string actionClass;
            Dictionary<string, object> attributes;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    actionClass = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    attributes = new Dictionary<string, object>();
                    attributes.Add("title", tooltip);
                    return WebLayoutHelper.Button(controlName, actionClass, caption, eventName, attributes);
                case ActionTypeEnum.Text:
                    actionClass = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                    attributes = new Dictionary<string, object>();
                    attributes.Add("eventGX", eventName);
                    attributes.Add("ReadOnly", true);
                    attributes.Add("title", tooltip);
                    // Text actions are rendered without a label.
                    attributes["labelPosition"] = "None";
                    return WebLayoutHelper.Variable(variableName, actionClass, "", null, attributes);
                case ActionTypeEnum.Image:
                    {
                        actionClass = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        string imageName = string.Empty;
                        // A null image gives an empty image name rather than an error.
                        if (image != null)
                        {
                            imageName = image.Key.ToString();
                        }
                        attributes = new Dictionary<string, object>();
                        attributes.Add("eventGX", eventName);
                        attributes.Add("title", tooltip);
                        if (alternateText != null)
                        {
                            attributes.Add("alt", alternateText);
                        }
                        return WebLayoutHelper.Image(controlName, actionClass, imageName, attributes);
                    }
                default: return null;
            }
        }

        /// <summary>
        /// Gathers this node's class, control or variable name, image and event for the current
        /// type and passes them to the static overload. Arguments a type does not use stay null; a
        /// Button, for example, passes a null variable name.
        /// </summary>
        private string GenerateActionOutsideGrid()
        {
            Jalnora.Genexus.Common.Objects.Image image = null;
            string actionClass = null;
            ActionTypeEnum actionType = Type;    
            string actionControl = null;
            string actionVariable = null;
            string eventName = null;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    actionClass = Theme.ToString();
                    actionControl = GetControlNameFromId("ActionControl");
                    eventName = (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
                    break;
                case ActionTypeEnum.Image:
                    if (Image != null)
                    {
                        image = Image.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Image;
                    }
                    // For images the event name is always GetEventNameFromId("Event"); EventType
                    // is not consulted in this case.
                    eventName = GetEventNameFromId("Event");
                    actionClass = Theme.ToString();
                    actionControl = GetControlNameFromId("ActionControl");
                    break;
                case ActionTypeEnum.Text:
                    actionClass = ((object)Theme == null) ? string.Empty : Theme.ToString();                    
                    // Text actions outside a grid get the same extra text-action class as grid
                    // text columns.
                    actionClass = UniqueWordList.AddUniqueWord(actionClass, "K2BT_TextAction");
                    actionVariable = GetVariableNameFromId("Action");
                    eventName = (EventType == EventType_Enum.Client) ? GetEventNameFromId("Event") : "Enter";
                    break;
            }
            // Type is read again here instead of reusing actionType. The two only differ if the
            // property changes between reads.
            return GenerateActionOutsideGrid(Type, actionClass, image, actionControl, actionVariable, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Chooses the generator from the parent: grid columns use GenerateActionInGrid, every
        /// other non-combo parent uses GenerateActionOutsideGrid. Combo actions throw, unlike
        /// GetWebForm, which returns an empty string for them.
        /// </summary>
        public override string GetAbstractWebForm(Jalnora.Genexus.Common.Parts.WebFormPart webFormPart)
        {  
            if (!(this.Parent is ComboNode))
            {
                if(!(this.Parent is GridColumnsNode))
                    return GenerateActionOutsideGrid();
                else
                    return GenerateActionInGrid();
            }
            else
                throw new WebPanelDesignerException(LanviRa.Resources.Messages.PELRETECCannotGenerateWebFormForActionInCombo);
        }

        /// <summary>
        /// Appends one code line assigning the header class of this action's grid column variable.
        /// It contains responsive classes only under the V9 generator.
        /// </summary>
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string actionVarName;
            List<string> responsiveClasses;
            string clazz;

            actionVarName = "&" + GetVariableNameFromId("Action");
            responsiveClasses = new List<string>();

            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.V9)
            {
                responsiveClasses = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            // Each class becomes a ThemeClass reference, and they are joined by a quoted space.
            // For example, classes "a" and "b" give: &Var.ColumnHeaderClass = ThemeClass:a + !" "
            // + ThemeClass:b.
            clazz = String.Join(" + !\" \" + ", responsiveClasses.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(actionVarName + ".ColumnHeaderClass = " + clazz);
        }

        /// <summary>
        /// Like AppendColumnHeaderInitialization, but it sets ColumnClass and adds rowClass last
        /// when it is not empty. For example, V9 class "c1" and rowClass "Odd" give:
        /// &amp;Var.ColumnClass = ThemeClass:c1 + !" " + ThemeClass:Odd.
        /// </summary>
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string actionVarName;
            List<string> classes;
            string clazz;

            actionVarName = "&" + GetVariableNameFromId("Action");
            classes = new List<string>();
            if (((WebFormNode)this.FormDesignerPart.RootElement).WebFormGenerator == WebFormGenerators_Enum.V9)
            {
                classes = WebLayoutHelper.GetResponsiveColumnClassesForAction(FormDesignerPart.Model, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
            }
            if(!String.IsNullOrEmpty(rowClass))
                classes.Add(rowClass);
            clazz = String.Join(" + !\" \" + ", classes.Select(s => "ThemeClass:" + s).ToArray());
            sb.AppendLine(actionVarName + ".ColumnClass = " + clazz);
        }

        /// <summary>
        /// Builds the expression that checks whether the action is visible. Image and Button refer
        /// to the control name, Text refers to the "&amp;"-prefixed variable, and any other type
        /// throws NotImplementedException.
        /// </summary>
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum type = Type;
            switch (type)
            {
                case ActionTypeEnum.Image:
                case ActionTypeEnum.Button:
                    return GetControlNameFromId("ActionControl") + ".Visible = True";
                case ActionTypeEnum.Text:
                    return "&" + GetVariableNameFromId("Action") + ".Visible = True";
                default:
                    throw new System.NotImplementedException(String.Format(LanviRa.Resources.Messages.VisiblityCheckConditionNotImplemented, this.InternalName));
            }
        }

        /// <summary>
        /// Returns true when a non-empty condition or security is present. Otherwise it returns
        /// ShowActionOnlyIfAvailable when rows can be selected, and false when they cannot.
        /// </summary>
        public bool HasConditionalVisibility()
        {
            // Condition is treated as a ParseableString; when it is null, the condition counts as
            // empty.
            object condition = ((Jalnora.Genexus.Common.CustomTypes.ParseableString)Condition == null)?null:((Jalnora.Genexus.Common.CustomTypes.ParseableString)Condition).Data;
            if (String.IsNullOrEmpty(condition as string) && !this.HasSecurityEnabled) //The security check is performed regardless of the conditional visibility value
            {
                if(this.EffectiveRowSelection() != AllowSelectionType.None)
                {
                    return ShowActionOnlyIfAvailable;
                }
                else
                {
                    return false;
                }
            }
            else
                return true; // conditional visibility or security
        }

        /// <summary>
        /// Names what the generated code refers to for each type. Buttons are controls and text
        /// actions are "&amp;" variables. Images are variables inside grid columns, where they are
        /// emitted as grid variables, and controls elsewhere. Any other type throws.
        /// </summary>
        internal override string ControlName
        {
            get
            {
                if (Type == ActionTypeEnum.Button)
                {
                    return GetControlNameFromId("ActionControl");
                }
                if (Type == ActionTypeEnum.Text)
                {
                    return "&" + GetVariableNameFromId("Action");
                }
                else if (Type==ActionTypeEnum.Image)
                {
                    if (this.Parent is GridColumnsNode)
                    {
                        return "&" + GetVariableNameFromId("Action");
                    }
                    else
                    {
                        return GetControlNameFromId("ActionControl");
                    }
                }
                throw new Jalnora.SELDAZO.WebPanelBuilderGen.Exception.WebPanelDesignerException(String.Format(LanviRa.Resources.Messages.PELRETECErrorGettingControlNameForAction, Type));
            }
        }

        internal override string VariableInternalId
        {
            // The id passed to GetVariableNameFromId throughout this class.
            get { return "Action"; }
        }

        public override bool IsComboAction
        {
            // True exactly when the parent is a ComboNode; GetWebForm then emits nothing for this
            // action.
            get { return this.Parent is ComboNode; }
        }

        /// <summary>
        /// Returns the grid that owns this action's row. That is the nearest BaseGridNode for
        /// actions in grid columns, directly or through a combo; otherwise it is the grid above the
        /// nearest FreeStyleSection ancestor. It returns null when there is no such ancestor.
        /// </summary>
        public Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode GetGridIfIsInRowGridAction
        {
            get
            {
                if (Parent is GridColumnsNode || (Parent is ComboNode && Parent.Parent is GridColumnsNode))
                {
                    return GetParent<BaseGridNode>();
                }
                else
                {
                    FreeStyleSectionNode fsn = (FreeStyleSectionNode)SelectSingleElement("ancestor::FreeStyleSection");
                    if (fsn == null)
                        return null;
                    else
                        return fsn.GetParent<BaseGridNode>();
                }
            }
        }
        public override string GetTableContainerControlName()
        {
            // Resolves the control registered under the "ContainerTable" id from the class
            // attribute.
            return (string)GetControlNameFromId("ContainerTable");
        }

        public override int GetHelpPageId()
        {
            // A fixed help page id for this node type.
            return 19952;
        }
    }
}
