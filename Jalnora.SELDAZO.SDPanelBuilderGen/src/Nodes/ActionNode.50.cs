/*
 * ActionNode is a panel designer node for one action, shown either as a button or as an image. Its
 * typed properties are read and written by name through the node's property storage. Whether each
 * property is visible depends on Type, ButtonType and whether the parent ActionsNode renders as a
 * toolbar. Defaults for Type, ButtonType and Variant come from the matching layout slot
 * definition. GetLayout returns layout markup in one of three ways: toolbar actions and custom
 * buttons are built with SDLayoutHelper.Action, while image actions and Level1–Level3 buttons copy
 * a template action element from layoutRoot and overwrite its attributes. GetEstimatedHeight and
 * GetEstimatedWidth read their sizes from those same templates.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        {
        }

        /// <summary>
        /// When InternalName is null or empty the base caption is used instead, so an unnamed
        /// action still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return String.IsNullOrEmpty(this.InternalName) ? (String)base.InternalCaption : (String)this.InternalName; }
        }

        #region Node properties

        /// <summary>
        /// The default is not fixed by an attribute. GetDefaultValue supplies it through
        /// GetTypeDefaultValue, from the parent's layout slot or else Button. GetLayout throws for
        /// any value other than Button or Image.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Defaults through GetButtonTypeDefaultValue to the slot's DefaultButtonType or else
        /// Level2. It selects both the template id and the branch taken in
        /// GetLayoutForButtonAction.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [Category("Appearance")]
        public ButtonTypeEnum ButtonType
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ButtonType", value); }
        }

        /// <summary>
        /// Combined with ButtonType into the template control id. For example, Level2 with
        /// HighPriority looks up the template "Action_Level2_HighPriority". Its default comes from
        /// GetVariantDefaultValue.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [Category("Appearance")]
        public ButtonVariantEnum Variant
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ButtonVariantEnum>("Variant"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Variant", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(false)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<bool>("NoSkip"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("NoSkip", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [Category("Layout")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<Region_Enum>("Region"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Region", value); }
        }

        [NodePropertyDefinition()]
        [DefaultValue(ImagePositionEnum.AboveText)]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ImagePositionEnum ImagePosition
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("ImagePosition", value); }
        }

        /// <summary>
        /// Passed to SDLayoutHelper.Action only for custom buttons and toolbar items.
        /// IsVisibleProperty shows it in exactly those two cases.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseClassType(BaseClassTypesEnum.MobileWebComponent)]
        [DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue("")]
        public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Used as given only by custom buttons and toolbar items. For other buttons, the width and
        /// height come from the layout template instead.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [Category("Appearance")]
        public int Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<int>("Width"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [Category("Appearance")]
        public int Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<int>("Height"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Height", value); }
        }

        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Only read in GetLayoutForToolbarAction, where it is passed to BeginActionBarItem.
        /// IsVisibleProperty shows it only when the parent renders as a toolbar.
        /// </summary>
        [NodePropertyDefinition()]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        [Category("Toolbar properties")]
        public ToolbarActionPriority Priority
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return base.GetPropertyValue<ToolbarActionPriority>("Priority"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { SetPropertyValue("Priority", value); }
        }

        #endregion

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsIncluded()
        {
            // Every action node reports itself as included, whatever its parent or type.
            return true;
        }

        // INodeIsVisibleProperty
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
        {
            // Toolbar placement hides the button and image appearance properties and shows
            // Priority. For example, with a Custom button outside a toolbar, Class, Width, Height
            // and InvisibleMode are visible. With the same button inside a toolbar, Class stays
            // visible but Width, Height and InvisibleMode are hidden.
            switch (propertyName)
            {
                case "Variant":
                case "ButtonType":
                    return (IsIncludedInToolbar()) ? false : (Type == ActionTypeEnum.Button);
                case "Priority":
                    return IsIncludedInToolbar();
                case "Type":
                    return !IsIncludedInToolbar();
                case "ImagePosition":
                case "DisabledImage":
                case "Image":
                    return (IsIncludedInToolbar()) ? false : (Type == ActionTypeEnum.Image);
                case "NoSkip":
                    // Hidden under any ActionsNode parent, whether or not it renders as a toolbar.
                    return !(Parent is ActionsNode);
                case "Class":
                    // Class is visible for custom buttons in either placement and for every
                    // toolbar action. Width and Height below are visible only for custom buttons
                    // outside a toolbar.
                    return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) ? true : IsIncludedInToolbar();
                case "Width":
                case "Height":
                case "InvisibleMode":
                    return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) ? !IsIncludedInToolbar() : false;
                default:
                    // Every other property, including Region and NoSkip's siblings without a case
                    // here, is always visible.
                    return true;
            }
        }

        // INodeGetDefaultValue
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Boolean GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
        {
            // Cleared first so that only the three names handled here can return true without
            // consulting the base class.
            value = null;

            switch (propertyName)
            {
                case "Type":
                    value = GetTypeDefaultValue();
                    break;
                case "ButtonType":
                    value = GetButtonTypeDefaultValue();
                    break;
                case "Variant":
                    value = GetVariantDefaultValue();
                    break;
            }

            if (value != null)
                return true;

            // The base call overwrites value, so any other property name gets whatever default the
            // base node defines.
            return base.GetDefaultValue(propertyName, properties, out value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTypeDefaultValue()
        {
            // A slot default applies only when the parent is an ActionsNode with a non-empty
            // LayoutSlotName. Otherwise the fixed fallback at the end is returned.
            if (Parent is ActionsNode)
            {
                var parent = Parent as ActionsNode;

                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    // The lookup climbs to the enclosing LayoutContentNode and scans its layout
                    // definition UI elements. It takes the first LayoutDefinitionActionsNode whose
                    // InternalName equals the slot name. FirstOrDefault yields null when nothing
                    // matches, which leads to the Button fallback.
                    LayoutDefinitionActionsNode layoutActions = ((ActionsNode)Parent).GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(delegate (LayoutDefinitionActionsNode acts)
                    {
                        return (acts.InternalName == parent.LayoutSlotName);
                    });
                    if (layoutActions != null)
                        return layoutActions.DefaultType;
                }
            }
            return ActionTypeEnum.Button;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetButtonTypeDefaultValue()
        {
            // Same slot lookup as GetTypeDefaultValue, but it returns the slot's
            // DefaultButtonType, or Level2 when no slot matches.
            if (Parent is ActionsNode)
            {
                var parent = Parent as ActionsNode;

                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutActions = ((ActionsNode)Parent).GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(delegate (LayoutDefinitionActionsNode acts)
                    {
                        return (acts.InternalName == parent.LayoutSlotName);
                    });
                    if (layoutActions != null)
                        return layoutActions.DefaultButtonType;
                }
            }
            return ButtonTypeEnum.Level2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetVariantDefaultValue()
        {
            // Same slot lookup again, returning the slot's DefaultVariant, or HighPriority when no
            // slot matches.
            if (Parent is ActionsNode)
            {
                var parent = Parent as ActionsNode;

                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    LayoutDefinitionActionsNode layoutActions = ((ActionsNode)Parent).GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(delegate (LayoutDefinitionActionsNode acts)
                    {
                        return (acts.InternalName == parent.LayoutSlotName);
                    });
                    if (layoutActions != null)
                        return layoutActions.DefaultVariant;
                }
            }
            return ButtonVariantEnum.HighPriority;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetButtonActionLayoutObjectControlId()
        {
            // Uses the enum member names, so this id must match a controlName attribute of an
            // action element in the layout document. Otherwise the button layout throws and the
            // estimates fall back.
            return ("Action_" + ButtonType.ToString() + "_" + Variant.ToString());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetImageActionLayoutObjectControlId()
        {
            // Every image action shares this single template, whatever its Variant.
            return ("Action_Image");
        }

        // ISDLayoutGenerator
        [MethodImpl(MethodImplOptions.NoInlining)]
        public String GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // A missing or non-ActionsNode parent is treated the same as a non-toolbar parent.
            var parent = Parent as ActionsNode;
            var type = Type;
            if (parent == null || parent.Render != ActionsNode.ActionsRender_Enum.Toolbar)
            {
                if (type == ActionTypeEnum.Image)
                    return GetLayoutForImageAction(layoutRoot);
                else if (type == ActionTypeEnum.Button)
                {
                    var settings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                    // Level1 buttons are written only when GenerateLevel1ActionsInLayout is set.
                    // Otherwise control reaches the final return and the action produces null.
                    if (settings.GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                        return GetLayoutForButtonAction(layoutRoot);
                }
                else
                {
                    // Any Type other than Image or Button is rejected, with the node name in the
                    // message.
                    throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
                }
            }
            else
                return GetLayoutForToolbarAction(layoutRoot);

            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            // Each toolbar action is wrapped in its own action bar item. It uses GetCaption, so
            // the Android capitalization setting applies here.
            StringBuilder stb = new StringBuilder();

            stb.Append(Helpers.SDLayoutHelper.BeginActionBarItem(Priority));
            stb.Append(Helpers.SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
            stb.Append(Helpers.SDLayoutHelper.EndActionBarItem());

            return stb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private String GetLayoutForImageAction(XmlNode layoutRoot)
        {
            // The leading // searches the whole layout document and takes the first action element
            // whose controlName equals the template id.
            var actlay = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            if (actlay != null)
            {
                // Cloning keeps the template in layoutRoot untouched, so later actions can copy
                // the same template again.
                actlay = actlay.Clone();

                Helpers.SDLayoutHelper.SetProperty(actlay, "controlName", this.GetControlNameFromId("Action"));

                // Image actions always get an empty caption, whatever Caption holds.
                Helpers.SDLayoutHelper.SetProperty(actlay, "caption", string.Empty);

                Helpers.SDLayoutHelper.SetProperty(actlay, "onClickEvent", this.GetEventNameFromId("Event"));

                Helpers.SDLayoutHelper.SetProperty(actlay, "image", Image);

                Helpers.SDLayoutHelper.SetProperty(actlay, "enabled", true);

                Helpers.SDLayoutHelper.SetProperty(actlay, "disabledImage", DisabledImage);


                // Only the edited copy's markup is returned; the clone is never inserted into
                // layoutRoot.
                return (actlay.OuterXml);
            }
            else
                throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal String GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            // Level1 to Level3 copy a template element. Custom is built from the node's own
            // properties. Any other enum value reaches the throw at the end.
            switch (ButtonType)
            {
                case ButtonTypeEnum.Level1:
                case ButtonTypeEnum.Level2:
                case ButtonTypeEnum.Level3:
                    XmlNode actlay = null;

                    actlay = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                    if (actlay != null)
                    {
                        actlay = actlay.Clone();

                        Helpers.SDLayoutHelper.SetProperty(actlay, "controlName", this.GetControlNameFromId("Action"));

                        // Goes through GetCaption, so on Android the caption may be upper-cased.
                        Helpers.SDLayoutHelper.SetProperty(actlay, "caption", GetCaption(layoutRoot));

                        Helpers.SDLayoutHelper.SetProperty(actlay, "onClickEvent", this.GetEventNameFromId("Event"));

                        Helpers.SDLayoutHelper.SetProperty(actlay, "image", Image);

                        Helpers.SDLayoutHelper.SetProperty(actlay, "enabled", true);

                        Helpers.SDLayoutHelper.SetProperty(actlay, "disabledImage", DisabledImage);
                        // Unlike the image layout, button templates also receive imagePosition.
                        Helpers.SDLayoutHelper.SetProperty(actlay, "imagePosition", ImagePosition);

                        return (actlay.OuterXml);
                    }
                    else
                        throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
                case ButtonTypeEnum.Custom:
                    // No template is read here. The caption is this.Caption as is, without the
                    // Android capitalization that GetCaption applies.
                    return (Helpers.SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
            }

            throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCaption(XmlNode layoutRoot)
        {
            // Capitalization happens only when the layout's OS is Android and
            // CapitalizeAndroidActionDescriptions is set. ToUpper uses the current culture. Other
            // platforms always get Caption unchanged.
            var settings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            if (layoutRoot.GetSDOperatingSystem(FormDesignerPart.Model) == SDOSEnum.Android)
            {
                if (settings.CapitalizeAndroidActionDescriptions)
                    return Caption.ToUpper();
            }

            return Caption;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            // Returns 0 for toolbar actions, for Level1 buttons when the Level1 setting is off,
            // and when the template or its height attribute is missing.
            XmlNode actlay = null;

            var parent = Parent as ActionsNode;
            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return 0;

            if (this.Type == ActionTypeEnum.Button)
            {
                var settings = base.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
                // Mirrors the condition in GetLayout, so a button with no generated layout also
                // gets no height.
                if (settings.GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                    actlay = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
            }
            else if (this.Type == ActionTypeEnum.Image)
            {
                actlay = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            }

            if (actlay != null)
            {
                // The attribute indexer yields null when the attribute is absent. int.Parse throws
                // if the height text is not an integer.
                var att = actlay.Attributes["height"];
                if (att != null)
                    return int.Parse(att.Value);
            }

            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsIncludedInToolbar()
        {
            // The same toolbar test that GetLayout and GetEstimatedHeight apply inline.
            return (Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal String GetEstimatedWidth(XmlNode layoutRoot)
        {
            // Returns a string, and the format differs by case. A custom button with Width 120
            // gives "120dip". A template width of 80 gives "80" with no unit. A missing template,
            // an unparsable width or zero gives null. Unlike the height estimate, toolbar
            // placement and the Level1 setting are not checked here.
            XmlNode actlay = null;
            int numericWidth = 0;

            if (this.Type == ActionTypeEnum.Image)
                actlay = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            else if (this.Type == ActionTypeEnum.Button)
            {
                // Width can only be overwritten for custom buttons
                if (ButtonType == ButtonTypeEnum.Custom)
                    return (String.Format("{0}dip", Width));

                // Default width
                actlay = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
            }

            if (actlay != null)
            {
                var desiredWidthAttribute = actlay.Attributes["width"];

                // check the desired width
                if (desiredWidthAttribute != null && int.TryParse(desiredWidthAttribute.Value, out int width))
                    numericWidth = width;

                //if we found a value, use it
                if (numericWidth != 0)
                    return numericWidth.ToString();
            }

            return null;
        }
    }
}
