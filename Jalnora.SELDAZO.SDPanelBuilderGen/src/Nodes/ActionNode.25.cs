/*
 * Describes a designer node for one action on a panel. The node also turns that action into layout
 * XML text. All property values are read and written by string key through the base class's
 * property accessors. Defaults for Type, ButtonType and Variant come from the layout-definition
 * actions slot named by a parent ActionsNode. Which properties are shown depends on whether that
 * parent renders as a toolbar and on Type and ButtonType. GetLayout, GetEstimatedWidth and
 * GetEstimatedHeight find a template `action` element in the layout XML by controlName. The layout
 * methods either clone and fill that element or build markup through SDLayoutHelper; toolbar
 * actions and custom buttons use SDLayoutHelper.
 */
using System;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Common.Framework.Resources;
using Jalnora.Common.Framework.Xslt;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Properties;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Resolvers;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        /// <summary>
        /// The node keeps no fields of its own, so construction only hands the parent and designer
        /// part to the base class.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // An empty or null InternalName falls back to the base caption. For example, ""
                // shows the base caption, while "Save" shows "Save".
                return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName;
            }
        }

        /// <summary>
        /// The string key "Type" must match the case labels in GetDefaultValue and
        /// IsVisibleProperty. If the key is renamed without those labels, this property loses its
        /// computed default and its visibility rule.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ActionTypeEnum Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// NoSkip is shown only when the parent is not an ActionsNode, as IsVisibleProperty
        /// decides.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        [DefaultValue(false)]
        public bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// Region uses the same key-based storage. Left is its declared default.
        /// </summary>
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { base.SetPropertyValue("Region", value); }
        }

        /// <summary>
        /// ButtonType drives the template lookup key through GetButtonActionLayoutObjectControlId.
        /// It also decides whether Class, Width, Height and InvisibleMode are shown.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ButtonTypeEnum ButtonType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ButtonType", value); }
        }

        /// <summary>
        /// Variant is the second half of the template controlName. For example, Variant
        /// HighPriority with ButtonType Level2 gives "Action_Level2_HighPriority".
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ButtonVariantEnum Variant
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<ButtonVariantEnum>("Variant"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Variant", value); }
        }

        /// <summary>
        /// ImagePosition is shown for image actions outside toolbars. It is still written onto
        /// preset button templates and passed for custom and toolbar actions.
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        [NodePropertyDefinition]
        public ImagePositionEnum ImagePosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ImagePosition", value); }
        }

        /// <summary>
        /// Class gets its default from ControlClassDefaultResolver. It is applied only through
        /// SDLayoutHelper.Action, for custom buttons and toolbar actions.
        /// </summary>
        [Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypeAttribute(BaseClassTypesEnum.Control)]
        [DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        [Category("Appearance")]
        [DefaultValue("")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition]
        public ClassType Class
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<ClassType>("Class"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Width only affects output for custom buttons and toolbar actions. GetEstimatedWidth
        /// reports a custom button's width in dip, so 120 becomes "120dip" and the default 0
        /// becomes "0dip".
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition]
        public int Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("Width"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Width", value); }
        }

        /// <summary>
        /// Height is passed to SDLayoutHelper.Action for custom and toolbar actions.
        /// GetEstimatedHeight does not use it and reads the template's height instead.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition]
        public int Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("Height"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Height", value); }
        }

        /// <summary>
        /// InvisibleMode is passed only to SDLayoutHelper.Action. Cloned preset templates keep
        /// whatever invisible behaviour the template element carries.
        /// </summary>
        [Category("Appearance")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition]
        public InvisibleModeEnum InvisibleMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Priority is shown only for toolbar actions. It is what GetLayoutForToolbarAction hands
        /// to BeginActionBarItem.
        /// </summary>
        [Category("Toolbar properties")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ToolbarActionPriority Priority
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<ToolbarActionPriority>("Priority"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Priority", value); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsIncluded()
        {
            // This node reports itself as included unconditionally.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Each listed property has its own resolver. Every other name leaves value null so
            // that the base class decides.
            switch (propertyName)
            {
                case "Type":
                    value = this.GetTypeDefaultValue();
                    break;
                
                case "ButtonType":
                    value = this.GetButtonTypeDefaultValue();
                    break;

                case "Variant":
                    value = this.GetVariantDefaultValue();
                    break;

                default:
                    value = null;
                    break;
            }

            // The three resolvers return boxed enum values, never null. So for Type, ButtonType
            // and Variant the base default is never consulted.
            if (value != null)
            {
                return true;
            }

            return base.GetDefaultValue(propertyName, properties, out value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTypeDefaultValue()
        {
            // Outside an ActionsNode there is no layout slot to consult, so Button is the fixed
            // default.
            if (!(this.Parent is ActionsNode))
                return ActionTypeEnum.Button;

            ActionsNode parent = this.Parent as ActionsNode;
            if (!string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                // This finds the layout-definition actions element whose InternalName equals the
                // parent's LayoutSlotName. The first match wins, and no match falls through to
                // Button.
                var layoutActions = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutActions != null)
                    return layoutActions.DefaultType;
            }
            
            return ActionTypeEnum.Button;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetButtonTypeDefaultValue()
        {
            // Same slot lookup as GetTypeDefaultValue, but it reads DefaultButtonType. Level2 is
            // the fallback when there is no ActionsNode parent, no slot name or no matching slot.
            if (!(this.Parent is ActionsNode))
                return ButtonTypeEnum.Level2;

            ActionsNode parent = this.Parent as ActionsNode;
            if (!string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                var layoutActions = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutActions != null)
                    return layoutActions.DefaultButtonType;
            }

            return ButtonTypeEnum.Level2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetVariantDefaultValue()
        {
            // Same slot lookup again, reading DefaultVariant. HighPriority is the fallback in the
            // same three cases.
            if (!(this.Parent is ActionsNode))
                return ButtonVariantEnum.HighPriority;

            ActionsNode parent = this.Parent as ActionsNode;
            if (!string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                var layoutActions = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutActions != null)
                    return layoutActions.DefaultVariant;
            }

            return ButtonVariantEnum.HighPriority;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // For example, under an ActionsNode rendered as Toolbar, Type, ButtonType, Variant,
            // the image properties, Width, Height and InvisibleMode are hidden, while Priority and
            // Class are shown.
            switch (propertyName)
            {
                case "Type":
                    return !this.IsIncludedInToolbar();

                case "ButtonType":
                case "Variant":
                    // ButtonType and Variant only matter for non-toolbar buttons, because they
                    // select the preset template.
                    return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;

                case "Priority":
                    return this.IsIncludedInToolbar();

                case "Image":
                case "DisabledImage":
                case "ImagePosition":
                    return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;

                case "Class":
                    // Class is shown for a toolbar action whatever its Type. Otherwise it is shown
                    // only for a Button whose ButtonType is Custom, matching the two paths that
                    // pass classType.
                    return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();

                case "Width":
                case "Height":
                case "InvisibleMode":
                    // For example, a non-toolbar action with Type Button and ButtonType Custom
                    // shows Width, Height and InvisibleMode. Switching ButtonType to Level2 hides
                    // all three.
                    return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();

                case "NoSkip":
                    return !(this.Parent is ActionsNode);
            }

            // Any property name not listed here stays visible.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsIncludedInToolbar()
        {
            // This is true only when the direct parent is an ActionsNode rendered as Toolbar.
            // Deeper ancestors are not examined.
            return (this.Parent is ActionsNode) && ((this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            // The result is a string. Custom buttons carry a "dip" suffix, preset and image
            // templates give a bare number, and null means no estimate.
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    if (this.ButtonType == ButtonTypeEnum.Custom)
                    {
                        return this.Width.ToString() + "dip";
                    }
                    else
                    {
                        // Only Level1-3 presets reach this lookup. It finds the layout-definition
                        // action whose controlName matches the preset, e.g.
                        // "Action_Level2_HighPriority". SelectSingleNode returns null when no such
                        // node exists, and the method then returns null, meaning no estimate.
                        var node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
                        // A width attribute of 0 or one that does not parse as an integer counts
                        // as no estimate, and the method returns null.
                        int result = 0;
                        var widthAttr = node != null ? node.Attributes["width"] : null;
                        if (widthAttr != null && int.TryParse(widthAttr.Value, out result) && result != 0)
                        {
                            return result.ToString();
                        }
                    }
                    break;

                // Any Type other than Button or Image skips both cases and returns null.
                case ActionTypeEnum.Image:
                    // Image actions always resolve to the single "Action_Image" definition,
                    // whatever ButtonType or Variant hold. A missing node gives no estimate,
                    // the same as for buttons.
                    var n = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
                    int w = 0;
                    var attr = n != null ? n.Attributes["width"] : null;
                    if (attr != null && int.TryParse(attr.Value, out w) && w != 0)
                        return w.ToString();

                    break;
            }

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            // Toolbar actions take no height in the layout, so they report 0 before any template
            // lookup.
            var parent = this.Parent as ActionsNode;
            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return 0;

            XmlNode node = null;
            switch (this.Type)
            {
                case ActionTypeEnum.Button:
                    // This mirrors GetLayout, which emits nothing for Level1 buttons when
                    // GenerateLevel1ActionsInLayout is off, so they contribute no height.
                    if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
                        return 0;

                    // For a Custom button this looks up "Action_Custom_<Variant>". The height
                    // comes from that template if one exists, not from the Height property.
                    node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
                    break;

                case ActionTypeEnum.Image:
                    node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
                    break;
            }

            // A missing template or a missing height attribute gives 0. A height attribute that is
            // not an integer makes int.Parse throw a FormatException.
            if (node != null)
            {
                var attr = node.Attributes["height"];
                if (attr != null)
                    return int.Parse(attr.Value);
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetButtonActionLayoutObjectControlId()
        {
            // This relies on enum ToString names. ButtonType Level3 with Variant HighPriority
            // gives "Action_Level3_HighPriority", which must equal a template's controlName
            // attribute exactly.
            return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetImageActionLayoutObjectControlId()
        {
            return "Action_Image";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {   
            // The toolbar check comes before any Type check, so a toolbar action never reaches the
            // Button and Image branches.
            var parent = this.Parent as ActionsNode;
            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
            {
                return this.GetLayoutForToolbarAction(layoutRoot);
            }

            var type = this.Type;
            if (type == ActionTypeEnum.Button)
            {
                // A null return means the action produces no layout markup at all. Callers receive
                // null, not an empty string.
                if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && this.ButtonType == ButtonTypeEnum.Level1)
                    return null;

                return this.GetLayoutForButtonAction(layoutRoot);
            }
            
            if (type == ActionTypeEnum.Image)
                return this.GetLayoutForImageAction(layoutRoot);
            
            // Only Button and Image are supported outside toolbars. Any other Type raises an
            // SDPanelDesignerException naming the node.
            throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            // The action markup is wrapped between BeginActionBarItem and EndActionBarItem. The
            // item carries this action's Priority, and the markup is built from the node's own
            // properties, not from a template.
            StringBuilder sb = new StringBuilder();
            sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
            sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), visible: true, invisibleMode: this.InvisibleMode, enabled: true, image: this.Image, disabledImage: this.DisabledImage, imagePosition: this.ImagePosition, classType: this.Class));
            sb.Append(SDLayoutHelper.EndActionBarItem());

            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
            // Every image action shares the one "Action_Image" template element.
            XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));

            if (actionNode != null)
            {
                // XmlNode.Clone makes a deep copy. The SetProperty calls below therefore change
                // only the copy and leave the template in layoutRoot unchanged for later actions.
                actionNode = actionNode.Clone();

                SDLayoutHelper.SetProperty(actionNode, "enabled", true);
                SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
                // Image actions always emit an empty caption, whatever Caption holds.
                SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
                SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
                SDLayoutHelper.SetProperty(actionNode, "disabledImage", this.DisabledImage);
                SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));

                return actionNode.OuterXml;
            }

            // The message is filled with ButtonType and Variant even though the lookup was for the
            // image template.
            throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            var buttonType = this.ButtonType;
            
            // Custom buttons skip the template lookup and use this.Caption directly. Because
            // GetCaption is not called, the Android uppercase setting does not apply on this path.
            if (buttonType == ButtonTypeEnum.Custom)
                return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, visible: true, invisibleMode: this.InvisibleMode, enabled: true, image: this.Image, disabledImage: this.DisabledImage, imagePosition: this.ImagePosition, classType: this.Class);

            // This comparison depends on enum declaration order. Any value after Level3 other than
            // Custom, which already returned above, is rejected.
            if (buttonType > ButtonTypeEnum.Level3)
                throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));

            XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));

            if (actionNode != null)
            {
                // The clone keeps the template's own attributes, such as width and height, while
                // the calls below overwrite the per-action values.
                actionNode = actionNode.Clone();

                SDLayoutHelper.SetProperty(actionNode, "enabled", true);
                SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(actionNode, "caption", this.GetCaption(layoutRoot));
                SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
                SDLayoutHelper.SetProperty(actionNode, "disabledImage", this.DisabledImage);
                SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
                // Preset buttons also get imagePosition written, which image actions do not.
                SDLayoutHelper.SetProperty(actionNode, "imagePosition", this.ImagePosition);

                return actionNode.OuterXml;
            }

            // A preset button with no matching template fails here, naming its ButtonType and
            // Variant. GetEstimatedWidth and GetEstimatedHeight treat the same miss as no
            // estimate.
            throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCaption(XmlNode layoutRoot)
        {
            var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            // Captions are uppercased only when the layout targets Android and
            // CapitalizeAndroidActionDescriptions is on. For example, "Save" becomes "SAVE".
            // ToUpper uses the current culture's casing rules.
            if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
            {
                return this.Caption.ToUpper();
            }

            return this.Caption;
        }
    }
}
