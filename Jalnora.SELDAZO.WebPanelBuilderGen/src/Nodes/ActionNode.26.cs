/*
 * Defines the designer node for one action (a button, an image or a text link) and turns its
 * settings into form markup and event code. Its settings live in a property bag that is read and
 * written by name. The resolver attributes on each property send defaults, visibility, validity
 * and value lists through GetDefaultValue, IsVisibleProperty, IsValid and GetValues. Almost every
 * rule depends on the parent node: under a grid columns node the action becomes a grid column
 * variable, under an action group it produces no standalone markup, and anywhere else it becomes a
 * standalone control. GetWebForm and GetAbstractWebForm are two separate rendering paths; only the
 * second adds responsive classes built from the ShowIn* flags.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Artech.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;

using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.CustomTypes;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;

using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using ResourcesStrings = LanviRa.Resources.Messages;
using LanviRa.Utils.Strings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The ControlDef declares a server-side container table whose name embeds InternalName.
    /// GetTableContainerControlName looks up the same "ContainerTable" id, so the two must stay in
    /// step.
    /// </summary>
    [NodeDefinition("Action", true, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),  InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    [ControlDef("ContainerTable", ControlType_Enum.Table, ControlVisibilityType_Enum.Server, "ActionContainerTable_{InternalName}", true)]
    public class ActionNode : BaseStandaloneAction, IInitialize, IWebFormAction, INodeGetValues
    {

        #region Constructors
        /// <summary>
        /// Passes parent and form part straight to the base node and adds no state of its own.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }
        #endregion

        /// <summary>
        /// The default comes from the "Type" case of GetDefaultValue, which depends on the parent.
        /// IsValid rejects Button when the parent is a grid columns node, because both grid
        /// renderers throw for buttons.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [BaseDesignerNodeValidResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public override ActionTypeEnum Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<ActionTypeEnum>("Type"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// This setting is shown only when the parent is an AttributesNode (see IsVisibleProperty)
        /// and otherwise keeps its declared default of true.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValueAttribute(true)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public override bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("NoSkip", value); }
        }


        /// <summary>
        /// The default is computed by GetThemeDefaultValue, which depends on the current Type, so
        /// the default resolver is keyed on "Type". IsValid accepts any value for this property.
        /// </summary>
        [BaseDesignerNodeValidResolver("Type")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Type")]
        [Description("Class")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return GetClassType(this, "Theme"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("Theme", value); }
        }

        /// <summary>
        /// Shown only for Image actions inside grid columns, and defaults to the designer setting
        /// ImageActionColumnWidth. Any value above 0 turns off column auto-resize and fixes the
        /// column width. A value of 0 leaves auto-resize as it is.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("Type")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver(null)]
        public uint ImageColumnWidth
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<uint>("ImageColumnWidth"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ImageColumnWidth", value); }
        }

        /// <summary>
        /// Shown only when the parent is an ActionsNode that does not sit directly under a grid
        /// node. Position covers the grid case instead.
        /// </summary>
        [NodePropertyDefinition]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Description("Position")]
        [Category("Layout")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// Free text, but the choices offered come from the layout object's AvailableActionsRegions
        /// through GetValues. The value "Downloads Section" changes the default button class in
        /// GetThemeDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [Category("Layout")]
        [DefaultValue("Grid-Associated (Left)")]
        public string Position
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<string>("Position"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("Position", value); }
        }


        /// <summary>
        /// Choices come from MoveToOverflowMenuValues and the default is "Never". Inside grid
        /// columns, any other value hides the four ShowIn* flags. The value is also passed to the
        /// responsive column class builder.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeValuesResolver]
        [NodePropertyDefinition]
        [Category("Layout")]
        public string MoveToOverflowMenu
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<string>("MoveToOverflowMenu"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("MoveToOverflowMenu", value); }
        }

        /// <summary>
        /// Copied into the grid column properties for Text and Image actions. It is hidden when the
        /// parent is an action group.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Prompt")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ReturnOnClick
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("ReturnOnClick"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ReturnOnClick", value); }
        }

        /// <summary>
        /// The four ShowIn* defaults form a chain: ExtraSmall defaults to Small, Small to Medium,
        /// Medium to Large, and Large has a fixed default of true. Setting only ShowInLarge
        /// therefore sets the starting value that the smaller sizes inherit by default.
        /// </summary>
        [BaseDesignerNodeDefaultValueResolver("ShowInSmall")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("ShowInExtraSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ShowInExtraSmall", value); }
        }

        [Category("Responsive Design")]
        [BaseDesignerNodeDefaultValueResolver("ShowInMedium")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        public bool ShowInSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("ShowInSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ShowInSmall", value); }
        }

        [BaseDesignerNodeDefaultValueResolver("ShowInLarge")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [Category("Responsive Design")]
        public bool ShowInMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("ShowInMedium"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ShowInMedium", value); }
        }

        /// <summary>
        /// This is the end of the default chain that the three smaller sizes read from.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Responsive Design")]
        [BaseDesignerNodeVisibleResolver("MoveToOverflowMenu")]
        [DefaultValueAttribute(true)]
        public bool ShowInLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("ShowInLarge"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ShowInLarge", value); }
        }


        /// <summary>
        /// The default comes from the designer setting ShowActionsOnlyIfAvailable.
        /// HasConditionalVisibility reads this property only when the action's effective row
        /// selection is not None.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("")]
        [Category("Grid")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool ShowActionOnlyIfAvailable
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.GetPropertyValue<bool>("ShowActionOnlyIfAvailable"); }
            [MethodImpl(MethodImplOptions.NoInlining)]set { this.SetPropertyValue("ShowActionOnlyIfAvailable", value); }
        }


        /// <summary>
        /// Supplies dropdown values for properties marked with a values resolver. Each value is
        /// used as both the stored value and its display text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerable<ValuesItem> GetValues(string propertyName)
        {
            switch (propertyName)
            {
                case "Position":
                    LayoutObject layout = null;
                    // The root must be a WebFormNode. The layout object is chosen by generator:
                    // the responsive layout for the Layout generator and the classic layout
                    // otherwise. Both are fetched through the cache by entity key.
                    var root = this.FormDesignerPart.RootElement as WebFormNode;
                    if (root.WebFormGenerator == WebFormGenerators_Enum.Layout)
                    {
                        layout = LayoutObjectCache.GetLayoutObject(root.ResponsiveLayoutObject.EntityKey, this.FormDesignerPart.Model);
                    }
                    else
                    {
                        layout = LayoutObjectCache.GetLayoutObject(root.LayoutObject.EntityKey, this.FormDesignerPart.Model);
                    }
                    return from s in layout.AvailableActionsRegions
                            select new ValuesItem(s, s);
                case "MoveToOverflowMenu":
                    return from s in CommonGenerationHelpers.MoveToOverflowMenuValues.AllValues
                           select new ValuesItem(s, s);
                default:
                    // Any other property name gets an empty list, not null, so callers can always
                    // enumerate the result.
                    return Enumerable.Empty<ValuesItem>();
            }
        }
    

        /// <summary>
        /// Returns true when it supplies a default for propertyName, leaving the value in value.
        /// Names it does not handle fall through to the base node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Theme":
                    {
                        value = GetThemeDefaultValue();
                        // Returns false when GetThemeDefaultValue finds no class, so no Theme
                        // default is reported.
                        return value != null;
                    }
                case "ShowInExtraSmall":
                    {
                        // Reads the neighbouring size from the same property bag, so a pending
                        // edit to ShowInSmall flows into ShowInExtraSmall's default.
                        value = properties.GetPropertyValue<bool>("ShowInSmall");
                        return true;
                    }
                case "ShowInSmall":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInMedium");
                        return true;
                    }
                case "ShowInMedium":
                    {
                        value = properties.GetPropertyValue<bool>("ShowInLarge");
                        return true;
                    }

                case "Tooltip":
                    {
                        // For Image actions the tooltip defaults to InternalName with a space
                        // inserted wherever a lowercase letter is followed by an uppercase one.
                        // For example, "DeleteCustomer" becomes "Delete Customer", while
                        // "PDFExport" is unchanged because no lowercase letter precedes an
                        // uppercase one. Other types get an empty tooltip.
                        value = properties.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image ? 
                                Regex.Replace(properties.GetPropertyValue<string>("InternalName"), "([a-z])([A-Z])", "$1 $2"):
                                string.Empty;
                        return true;
                    }
                case "ShowActionOnlyIfAvailable":
                    {
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ShowActionsOnlyIfAvailable;
                        return true;
                    }
                case "ImageColumnWidth":
                    {
                        value = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>().ImageActionColumnWidth;
                        return true;
                    }
                // Grid column actions always default to Text, because Button is invalid there.
                // Under an ActionsNode the parent chooses; if that gives null, or the parent is of
                // any other kind, the default is Button.
                case "Type":
                    {
                        value = null;
                        if (this.Parent is GridColumnsNode)
                        {
                            value = ActionTypeEnum.Text;
                            return true;
                        }
                        if (this.Parent is ActionsNode) { value = (this.Parent as ActionsNode).GetDefaultActionType(); }
                        if (value == null)
                        {
                            value = ActionTypeEnum.Button;
                        }
                        return true;
                    }
                case "MoveToOverflowMenu":
                    {
                        value = "Never";
                        return true;
                    }
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }
        /// <summary>
        /// GetThemeDefaultValue
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetThemeDefaultValue()
        {
            // Works in two stages. First, an ActionsNode parent may supply a class its layout
            // defines for the current Type. If none results, a fallback is picked by
            // GetEffectiveActionType. An unrecognised type in both stages leaves null.
            object result = null;
            if (this.Parent is ActionsNode)
            {
                ActionsNode parentNode = this.Parent as ActionsNode;
                // This stage switches on Type, while the fallback below uses
                // GetEffectiveActionType, so the two stages may pick from different action kinds.
                switch (this.Type)
                {
                    case ActionTypeEnum.Button:
                        {
                            result = parentNode.GetLayoutDefinedButtonClassValue();
                            break;
                        }
                    case ActionTypeEnum.Image:
                        {
                            result = parentNode.GetLayoutDefinedImageClassValue();
                            break;
                        }
                    case ActionTypeEnum.Text:
                        {
                            result = parentNode.GetLayoutDefinedTextClassValue();
                            break;
                        }
                }
            }
            if (result == null)
            {
                switch (GetEffectiveActionType())
                {
                    case ActionTypeEnum.Button:
                        {
                            // An action in the "Downloads Section" of a grid's actions node reuses
                            // the export standard action's button class. When no export action is
                            // configured, the ClassType is built with a null name.
                            if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode) && (this.Position == "Downloads Section"))
                            {
                                IStandardAction exportAction = GlobalSettings.ExportStandardAction;
                                result = new ClassType(this.Model, exportAction == null ? null : exportAction.ButtonClass);
                            }
                            else if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator != WebFormGenerators_Enum.Layout)
                            {
                                result = new ClassType(this.Model, "Button_Standard");
                            }
                            else
                            {
                                result = new ClassType(this.Model, "LanviRaButton_MainAction");
                            }
                            break;
                        }
                    case ActionTypeEnum.Image:
                        {
                            result = new ClassType(Model, "Image_Action");
                            break;
                        }
                    case ActionTypeEnum.Text:
                        {
                            // Text actions fall back to a ClassType with an empty class name
                            // rather than null, so GetDefaultValue still reports a default.
                            result = new ClassType(Model, "");
                            break;
                        }
                }
            }
            return result;
        }


        /// <summary>
        /// Decides which properties the designer shows, mostly from the parent node's kind and the
        /// root form's generator. Names not handled here fall through to the base node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Position":
                    // Position is meaningful only for an actions bar attached directly to a grid.
                    return (this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode);
                case "Type":
                case "Theme":
                case "ReturnOnClick":
                    // These three are hidden for actions inside an action group.
                    return !(this.Parent is ActionGroupNode);
                case "ImageColumnWidth":
                    {
                        // Reads Type from the property bag instead of this.Type, so the visibility
                        // follows a Type change before it is saved.
                        return propertyBag.GetPropertyValue<ActionTypeEnum>("Type") == ActionTypeEnum.Image && (this.Parent is GridColumnsNode);
                    }
                case "ShowActionOnlyIfAvailable":
                    {
                        // Two tree shapes qualify: an actions node directly under a grid, or an
                        // action group inside such an actions node.
                        if ((this.Parent is ActionsNode) && (this.Parent.Parent is BaseGridNode))
                        {
                            return true;
                        }
                        return (this.Parent is ActionGroupNode) && (this.Parent.Parent is ActionsNode) && (this.Parent.Parent.Parent is BaseGridNode);
                    }
                case "NoSkip":
                    return this.Parent is AttributesNode;
                case "ShowInSmall":
                case "ShowInExtraSmall":
                case "ShowInMedium":
                case "ShowInLarge":
                    {
                        // The responsive flags apply only with the Layout generator. Inside grid
                        // columns they are also hidden once the action moves to the overflow menu.
                        // Note that this reads the saved MoveToOverflowMenu, not the property bag.
                        WebFormNode webFormNode = this.FormDesignerPart.RootElement as WebFormNode;
                        if (webFormNode.WebFormGenerator != WebFormGenerators_Enum.Layout)
                        {
                            return false;
                        }
                        if (this.Parent is GridColumnsNode)
                        {
                            return MoveToOverflowMenu == "Never";
                        }
                        return true;
                    }
                case "Region":
                    {
                        // Region applies only to an actions node that is not attached to a grid,
                        // which is the complement of the Position case.
                        if (!(this.Parent is ActionsNode))
                        {
                            return false;
                        }

                        return !(this.Parent.Parent is BaseGridNode);
                    }
                case "MoveToOverflowMenu":
                    return this.Parent is GridColumnsNode;

            }
            return base.IsVisibleProperty(propertyName, propertyBag);
        }

        /// <summary>
        /// Only the Type rule is enforced here; Theme is always accepted. For Type, value must be a
        /// boxed ActionTypeEnum, because the unboxing cast throws otherwise.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsValid(string propertyName, IPropertyBag propertyBag, object value)
        {
            switch (propertyName)
            {
                case "Type":
                    {
                        // Button under grid columns is rejected, matching the exceptions thrown by
                        // GetWebForm and GenerateActionInGrid for that combination.
                        if (((ActionTypeEnum)value == ActionTypeEnum.Button) && (this.Parent is GridColumnsNode))
                        {
                            return false;
                        }
                        return true;
                    }
                case "Theme":
                    {
                        return true;
                    }
            }
            return base.IsValid(propertyName, propertyBag, value);
        }

        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                // A non-empty InternalName is used as the caption; otherwise the base caption is
                // used.
                if (!string.IsNullOrEmpty(this.InternalName))
                {
                    return this.InternalName;
                }
                return base.InternalCaption;
            }
        }

        string IWebFormAction.Id
        {
            // The interface id is the node Name, not InternalName.
            [MethodImpl(MethodImplOptions.NoInlining)]get { return this.Name; }
        }

        bool IWebFormAction.ShouldBeGenerated
        {
            // Every action reports that it should be generated, whatever its parent or settings.
            [MethodImpl(MethodImplOptions.NoInlining)]get { return true; }
        }


        #region IFormGeneratorNode Members
        /// <summary>
        /// Renders through the Jalnora WebForm helpers. It returns an empty string for actions in a
        /// group, a grid variable for grid columns (throwing for buttons), and otherwise a button,
        /// image or read-only variable control. In every case the event is the node's own "Event"
        /// name for Execute actions and "Enter" for any other event type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetWebForm(WebFormPart webFormPart)
        {
            StringBuilder sb = new StringBuilder();
            string controlClass;
            string pictureToken;
            Dictionary<string, object> properties;
            Dictionary<string, object> gridProperties;
            Image image;
            ActionTypeEnum type;

            if (this.Parent is ActionGroupNode)
            {
                // Actions in a group contribute no markup of their own here, whereas
                // GetAbstractWebForm throws in the same situation.
                return sb.ToString();
            }

            if (this.Parent is GridColumnsNode)
            {
                gridProperties = new Dictionary<string, object>();
                // This path uses the saved Type, not GetEffectiveActionType, unlike
                // GenerateActionInGrid.
                type = this.Type;
                switch (type)
                {
                    case ActionTypeEnum.Text:
                        {
                            gridProperties["eventGX"] = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                            // Marks the column read-only so the text action shows as a link-like
                            // value rather than an editable cell.
                            gridProperties["ColReadOnly"] = true;
                            gridProperties["ReturnOnClick"] = this.ReturnOnClick;
                            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, new bool?(true), null, gridProperties));
                            break;
                        }
                    case ActionTypeEnum.Image:
                        {
                            // With ImageColumnWidth 40, the column gets ColAutoResize false and
                            // ColWidth 40. With 0, neither key is set.
                            if (this.ImageColumnWidth > 0)
                            {
                                gridProperties["ColAutoResize"] = false;
                                gridProperties["ColWidth"] = this.ImageColumnWidth;
                            }
                            gridProperties["eventGX"] = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                            gridProperties["ReturnOnClick"] = this.ReturnOnClick;
                            // The "alt" key is added only when AlternateText is non-null. An empty
                            // string is still added.
                            if (this.AlternateText != null)
                            {
                                gridProperties.Add("alt", this.AlternateText);
                            }
                            sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.GridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), string.Empty, new bool?(true), null, gridProperties));
                            break;
                        }
                    case ActionTypeEnum.Button:
                        // Button actions cannot live in a grid column; IsValid blocks this choice
                        // in the designer as well.
                        throw new WebPanelDesignerException(ResourcesStrings.PELRETECButtonActionNotAllowedInGrid);
                }
                return sb.ToString();
            }

            type = this.Type;
            switch (type)
            {
                case ActionTypeEnum.Button:
                    {
                        controlClass = this.Theme.ToString();
                        properties = new Dictionary<string, object>();
                        // The tooltip becomes the button's "title" attribute. Button and Text add
                        // it without a null check.
                        properties.Add("title", this.Tooltip);
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Button(this.GetControlNameFromId("ActionControl"), controlClass, this.Caption, EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter", properties));
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        controlClass = this.Theme.ToString();
                        image = null;
                        pictureToken = string.Empty;
                        // pictureToken stays empty when no image is set or when the reference does
                        // not resolve to an Image in the model. When it does resolve, the token is
                        // the image's key text.
                        if (this.Image != null)
                        {
                            image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
                            if (image != null)
                            {
                                pictureToken = image.Key.ToString();
                            }
                        }
                        properties = new Dictionary<string, object>();
                        if (this.AlternateText != null)
                        {
                            properties.Add("alt", this.AlternateText);
                        }
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Image(this.GetControlNameFromId("ActionControl"), controlClass, pictureToken, EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter", this.Tooltip, properties));
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        // Only the Text branch guards against a null Theme, mapping it to an empty
                        // class.
                        controlClass = this.Theme == null
                                            ? string.Empty
                                            : this.Theme.ToString();
                        properties = new Dictionary<string, object>();
                        properties.Add("eventGX", EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter");
                        properties.Add("ReadOnly", true);
                        properties.Add("title", this.Tooltip);
                        sb.Append(Jalnora.Genexus.Common.Helpers.WebForm.Variable(this.GetVariableNameFromId("Action"), controlClass, null, properties));
                        break;
                    }
            }
            // A type outside the three known ones yields an empty string.
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Layout-path renderer for grid column actions. It switches on GetEffectiveActionType and
        /// attaches the column classes from GetColumnClassListForAction as ColumnClass.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GenerateActionInGrid()
        {
            StringBuilder actionInGrid = new StringBuilder();
            Dictionary<string, object> properties;
            properties = new Dictionary<string, object>();
            CssClasses columnClasses = this.GetColumnClassListForAction();
            ActionTypeEnum type = this.GetEffectiveActionType();
            switch (type)
            {
                case ActionTypeEnum.Text:
                    {
                        properties["eventGX"] = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                        properties["ColReadOnly"] = true;
                        properties["ReturnOnClick"] = this.ReturnOnClick;
                        // The column's visibility mirrors the node's Visible property; only the
                        // Text branch sets it.
                        properties["ColVisible"] = this.Visible;
                        properties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                        string textTheme = this.Theme == null ? string.Empty : this.Theme.ToString();
                        // The text action class is combined with the theme through
                        // UniqueWordList.AddUniqueWord. A null Theme contributes an empty string
                        // first.
                        string controlTheme = UniqueWordList.AddUniqueWord(textTheme, "K2BT_TextAction");
                        actionInGrid.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), controlTheme, "", null, properties));
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        if (this.ImageColumnWidth > 0)
                        {
                            properties["ColAutoResize"] = false;
                            properties["ColWidth"] = this.ImageColumnWidth;
                        }
                        properties["eventGX"] = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                        properties["ReturnOnClick"] = this.ReturnOnClick;
                        properties["ColumnClass"] = columnClasses.GetValueForWebFormProperty();
                        if (AlternateText != null)
                        {
                            properties.Add("alt", AlternateText);
                        }
                        actionInGrid.Append(WebLayoutHelper.SimpleGridVariable(this.GetVariableNameFromId("Action"), this.Theme.ToString(), "", null, properties));
                        break;
                    }
                case ActionTypeEnum.Button:
                    // Same rule as GetWebForm: buttons are refused in grid columns.
                    throw new WebPanelDesignerException(ResourcesStrings.PELRETECButtonActionNotAllowedInGrid);
            }
            return actionInGrid.ToString();
        }

        /// <summary>
        /// Actions in a group get a fixed set of classes for hidden action columns, plus the
        /// group's own column class. They also get a hover class when the general settings choose
        /// VisibleOnRowHover. All other actions get responsive classes derived from
        /// MoveToOverflowMenu and the four ShowIn* flags.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private CssClasses GetColumnClassListForAction()
        {
            CssClasses result;
            if (this.Parent is ActionGroupNode)
            {
                result = new CssClasses();
                result.AddClass(("K2BT_InvisibleColumn"));
                result.AddClass("ActionColumn");
                result.AddClass((this.Parent as ActionGroupNode).GetGridActionColumnClass());
                if (SELDAZOGeneralSettings.GetSELDAZOGeneralSettings(this.Model).GetPropertyValue<GridActionsVisibility>("GridActionsVisibility") == GridActionsVisibility.VisibleOnRowHover)
                {
                    result.AddClass("ActionVisibleOnRowHover");
                }
            }
            else
            {
                result = WebLayoutHelper.GetResponsiveColumnClassesForAction(this.FormDesignerPart.Model, this.MoveToOverflowMenu, this.ShowInExtraSmall, this.ShowInSmall, this.ShowInMedium, this.ShowInLarge);
            }

            return result;
        }



        /// <summary>
        /// Collects the inputs for the static overload, one set per action type. Button and Image
        /// use a control name and Text uses a variable name, so the unused name stays null. The
        /// image is resolved only for Image actions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GenerateActionOutsideGrid()
        {
            Image image = null;
            string controlName = null;
            string variableName = null;
            string controlTheme = null;
            string eventName = null;
            ActionTypeEnum actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    {
                        controlTheme = this.Theme.ToString();
                        controlName = this.GetControlNameFromId("ActionControl");
                        eventName = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                        break;
                    }
                case ActionTypeEnum.Image:
                    {
                        if (this.Image != null)
                        {
                            image = this.Image.GetKBObject(this.FormDesignerPart.Model) as Image;
                        }
                        // Like Button and Text, the Image event name here switches to
                        // "Enter" for non-Execute event types.
                        eventName = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                        controlTheme = this.Theme.ToString();
                        controlName = this.GetControlNameFromId("ActionControl");
                        break;
                    }
                case ActionTypeEnum.Text:
                    {
                        // A null Theme is treated as an empty class before the text action class
                        // is combined in.
                        string controlTextTheme = "";
                        if  (this.Theme != null)
                        {
                            controlTextTheme = this.Theme.ToString();
                        }

                        controlTheme = UniqueWordList.AddUniqueWord(controlTextTheme, "K2BT_TextAction");
                        variableName = this.GetVariableNameFromId("Action");
                        eventName = EventType == EventTypeEnum.Execute ? this.GetEventNameFromId("Event") : "Enter";
                        break;
                    }

            }            

            // Passes this.Type again, along with Caption, Tooltip, AlternateText and the four
            // responsive flags taken from the node.
            return GenerateActionOutsideGrid(this.Type, controlTheme, image, controlName, variableName, Caption, eventName, Tooltip, AlternateText, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
        }

        /// <summary>
        /// Genera el HTML de una acción fuera del grid ej: Botón, un Link, una Imagen, etc.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GenerateActionOutsideGrid(ActionTypeEnum actionType, string baseTheme, Image image, string controlName, string variableName, string caption, string eventName, string tooltip, string alternateText, bool ShowInExtraSmall,  bool ShowInSmall, bool ShowInMedium, bool ShowInLarge)
        {
            // Each branch appends a responsive class to baseTheme, separated by a space; for
            // example, a base of "Image_Action" plus responsive class R gives "Image_Action R".
            // The class comes from a different WebLayoutHelper method per action type.
            Dictionary<string, object> properties;
            string theme;

            switch (actionType)
            {
                case ActionTypeEnum.Button:
                    {
                        theme = baseTheme + " " + WebLayoutHelper.GetResponsiveButtonClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        properties = new Dictionary<string, object>();
                        properties.Add("title", tooltip);
                        // For buttons, the event name goes straight to the Button helper rather
                        // than through an "eventGX" property.
                        return WebLayoutHelper.Button(controlName, theme, caption, eventName, properties);
                    }
                case ActionTypeEnum.Image:
                    {
                        theme = baseTheme + " " + WebLayoutHelper.GetResponsiveImageClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        string pictureToken = string.Empty;
                        if (image != null)
                        {
                            // An absent image leaves the picture token empty instead of failing.
                            pictureToken = image.Key.ToString();
                        }
                        properties = new Dictionary<string, object>();
                        properties.Add("eventGX", eventName);
                        properties.Add("title", tooltip);
                        if (alternateText != null)
                        {
                            properties.Add("alt", alternateText);
                        }
                        return WebLayoutHelper.Image(controlName, theme, pictureToken, properties);
                    }
                case ActionTypeEnum.Text:
                    {
                        theme = baseTheme + " " + WebLayoutHelper.GetResponsiveAttributeClass(ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);
                        properties = new Dictionary<string, object>();
                        properties.Add("eventGX", eventName);
                        properties.Add("ReadOnly", true);
                        properties.Add("title", tooltip);
                        // Text actions suppress their label by setting labelPosition to "None";
                        // this is set through the indexer after the fixed keys.
                        properties["labelPosition"] = "None";
                        return WebLayoutHelper.Variable(variableName, theme, "", null, properties);
                    }
            }
            // Any action type other than the three handled returns null, not an empty string.
            return null;
        }

        /// <summary>
        /// Layout-path dispatcher. Actions in a group cannot be rendered standalone and throw. Grid
        /// column actions go to GenerateActionInGrid and all others to GenerateActionOutsideGrid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetAbstractWebForm(WebFormPart webFormPart)
        {
            if (this.Parent is ActionGroupNode)
            {
                throw new WebPanelDesignerException(ResourcesStrings.PELRETECCannotGenerateWebFormForActionInCombo);
            }
            else if (this.Parent is GridColumnsNode)
            {
                return GenerateActionInGrid();
            }
            else
            {
                return GenerateActionOutsideGrid();
            }
        }

        /// <summary>
        /// Emits one event-code line that sets the grid variable's header class. For a variable
        /// named V, the line reads "&amp;V.ColumnHeaderClass = " followed by the class list
        /// formatted for event code. Without the Layout generator the list is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void AppendColumnHeaderInitialization(StringBuilder sb)
        {
            string gridVariableName = string.Concat("&", this.GetVariableNameFromId("Action"));

            CssClasses columnClasses = new CssClasses();
            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout)
            {
                columnClasses = this.GetColumnClassListForAction();
            }
            string cssClasses = columnClasses.GetValueForEventCodeAssignment();
            sb.AppendLine(string.Concat(gridVariableName, ".ColumnHeaderClass = ", cssClasses));
        }


        /// <summary>
        /// Like AppendColumnHeaderInitialization, but targets ColumnClass and appends rowClass when
        /// it is non-empty. This lets a caller add a per-row class on top of the column classes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AppendConditionalCellClassCode(StringBuilder sb, string rowClass)
        {
            string gridVariableName = string.Concat("&", this.GetVariableNameFromId("Action"));

            CssClasses columnClasses = new CssClasses();

            if ((this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Layout)
            {
                columnClasses = this.GetColumnClassListForAction();
            }
            if (!string.IsNullOrEmpty(rowClass))
            {
                columnClasses.AddClass(rowClass);
            }
            string cssClasses = columnClasses.GetValueForEventCodeAssignment();

            sb.AppendLine(string.Concat(gridVariableName, ".ColumnClass = ", cssClasses));
        }

        #region Visibility and AccessRights
        /// <summary>
        /// Returns the event-code expression that sets the action visible. Button and Image target
        /// the control, and Text targets the "&amp;"-prefixed variable. Any other Type throws
        /// NotImplementedException naming the InternalName.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetVisibilityCheckCondition()
        {
            ActionTypeEnum actionType = this.Type;
            switch (actionType)
            {
                case ActionTypeEnum.Button:
                case ActionTypeEnum.Image:
                    return string.Concat(this.GetControlNameFromId("ActionControl"), ".Visible = True");
                case ActionTypeEnum.Text:
                    return string.Concat("&", this.GetVariableNameFromId("Action"), ".Visible = True");
            }
            throw new System.NotImplementedException(string.Format(ResourcesStrings.VisiblityCheckConditionNotImplemented, (this.InternalName)));
        }
        /// <summary>
        /// Indica si la accion tiene visibilidad condicional
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasConditionalVisibility()
        {
            if ((Condition != null) && !string.IsNullOrEmpty((string)Condition.Data))
            {
                return true;
            }
            if (this.HasSecurityEnabled)
            {
                return true;
            }
            if (EffectiveRowSelection() != RowTypeEnum.None)
            {
                return ShowActionOnlyIfAvailable;
            }
            return false;
        }
        #endregion

        #region IWebFormAction members

        /// <summary>
        /// Control Name
        /// </summary>
        internal override string ControlName
        {
            // Switches on GetEffectiveActionType. Image actions in grid columns, and all Text
            // actions, are addressed by their "&"-prefixed variable, while buttons and other
            // images use the control name. Any other type throws with the current Type in the
            // message.
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                ActionTypeEnum actionType = GetEffectiveActionType();
                switch (actionType)
                {
                    case ActionTypeEnum.Button:
                        return this.GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Image:
                        if (this.Parent is GridColumnsNode)
                        {
                            return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                        }
                        return this.GetControlNameFromId("ActionControl");
                    case ActionTypeEnum.Text:
                        return string.Format("&{0}", this.GetVariableNameFromId("Action"));
                }
                throw new WebPanelDesignerException(string.Format(ResourcesStrings.PELRETECErrorGettingControlNameForAction, this.Type));
            }
        }

        internal override string VariableInternalId
        {
            // Matches the "Action" id passed to GetVariableNameFromId throughout this class.
            [MethodImpl(MethodImplOptions.NoInlining)]get { return "Action"; }
        }
        #endregion IWebFormAction members

        #region IWebFormAction Members
        /// <summary>
        /// is combo action
        /// </summary>
        public override bool IsComboAction
        {
            // An action counts as a combo action exactly when its parent is an ActionGroupNode.
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                return this.Parent is ActionGroupNode;
            }
        }

        /// <summary>
        /// Get Grid if the action is in grid action
        /// </summary>
        public BaseDesignerNode GetGridIfIsInRowGridAction
        {
            // Finds the grid for row-level actions. It covers an action directly in grid columns,
            // an action in a group under grid columns, and an action inside a free-style section
            // ancestor. It returns null when none of these applies.
            [MethodImpl(MethodImplOptions.NoInlining)]get
            {
                if (this.Parent is GridColumnsNode)
                {
                    return this.GetParent<BaseGridNode>();
                }
                if ((this.Parent is ActionGroupNode) && (this.Parent.Parent is GridColumnsNode))
                {
                    return this.GetParent<BaseGridNode>();
                }
                // The ancestor lookup uses a path expression over the node tree; the result is
                // cast to FreeStyleSectionNode before the grid is looked up from it.
                FreeStyleSectionNode ancestor = (FreeStyleSectionNode)this.SelectSingleElement("ancestor::FreeStyleSection");
                if ((ancestor != null))
                {
                    return ancestor.GetParent<BaseGridNode>();
                }
                return null;
            }
        }
        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override string GetTableContainerControlName()
        {
            // Uses the same "ContainerTable" id as the ControlDef attribute on the class.
            return this.GetControlNameFromId("ContainerTable");
        }

        /// <summary>
        /// Returns a fixed help page identifier for this node type.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override int GetHelpPageId()
        {return 19952;}

    }
}
