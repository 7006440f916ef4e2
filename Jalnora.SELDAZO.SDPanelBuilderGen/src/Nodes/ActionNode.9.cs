/*
 * Defines the designer node for a single action. It also builds that action's layout markup for
 * the panel. Each property is read and written by name through the base node's property storage.
 * Defaults for Type, ButtonType and Variant come from the layout slot definition the parent
 * actions node is bound to. Which properties show depends on the parent's render mode, the action
 * Type and the ButtonType. GetLayout and the size estimators either clone a template `action`
 * element from the layout definition document or build the markup through SDLayoutHelper.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Common.Framework.Commands;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Resolvers;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties="InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty,
        ISDLayoutGenerator, INodeGetDefaultValue
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
        {

        }

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed action
        /// still shows some caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                if (string.IsNullOrEmpty(InternalName)) return base.InternalCaption;
                else return InternalName;
            }
        }

        /// <summary>
        /// Its default comes from GetTypeDefaultValue through GetDefaultValue. Its visibility comes
        /// from IsVisibleProperty, which hides it for toolbar actions.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [NodePropertyDefinition]
        public ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// Shown only when the parent is not an ActionsNode (see IsVisibleProperty).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]

        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        /// <summary>
        /// IsVisibleProperty has no case for Region, so it is always reported visible.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        public Region_Enum Region
        {
            get { return GetPropertyValue<Region_Enum>("Region"); }
            set { SetPropertyValue("Region", value); }
        }


        /// <summary>
        /// Defaults to the bound slot's DefaultButtonType, else Level2. It is shown only outside a
        /// toolbar and only when Type is Button.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ButtonTypeEnum ButtonType
        {
            get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            set { SetPropertyValue("ButtonType", value); }
        }


        /// <summary>
        /// Together with ButtonType it forms the template control id. For example, Level2 and
        /// HighPriority look up "Action_Level2_HighPriority".
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ButtonVariantEnum Variant
        {
            get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
            set { SetPropertyValue("Variant", value); }
        }


        /// <summary>
        /// Shown only for Image actions outside a toolbar. The value is still written into button
        /// templates and into custom or toolbar markup.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        public ImagePositionEnum ImagePosition
        {
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set { SetPropertyValue("ImagePosition", value); }
        }


        /// <summary>
        /// Shown for custom buttons in any context, and for every toolbar action.
        /// </summary>
        [NodePropertyDefinition]
        [BaseClassType(BaseClassTypesEnum.Control)]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue("")]
        [Category("Appearance")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// For custom buttons this is passed straight to SDLayoutHelper.Action and reported by
        /// GetEstimatedWidth as dips. For example, 120 gives "120dip".
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        public int Width
        {
            get { return GetPropertyValue<int>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(0)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        public int Height
        {
            get { return GetPropertyValue<int>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        /// <summary>
        /// Passed to SDLayoutHelper.Action for custom buttons and toolbar items. Templated buttons
        /// keep the template's own setting.
        /// </summary>
        [Category("Appearance")]
        [NodePropertyDefinition]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        /// <summary>
        /// Shown only for toolbar actions. It is passed to SDLayoutHelper.BeginActionBarItem when
        /// the toolbar item is opened.
        /// </summary>
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        [Category("Toolbar properties")]
        [NodePropertyDefinition]
        public ToolbarActionPriority Priority
        {
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set { SetPropertyValue("Priority", value); }
        }

        /// <summary>
        /// Every action node reports itself as included, whatever its parent or settings.
        /// </summary>
        public override bool IsIncluded()
        {
            return true;
        }

        /// <summary>
        /// Computes defaults locally for Variant, ButtonType and Type and delegates every other
        /// name to the base class. For the three local cases it returns false only if the computed
        /// value is null.
        /// </summary>
        public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
        {
            switch (propertyName)
            {
                case "Variant":
                    value = GetVariantDefaultValue();
                    break;

                case "ButtonType":
                    value = GetButtonTypeDefaultValue();
                    break;

                case "Type":
                    value = GetTypeDefaultValue();
                    break;
                default:
                    return base.GetDefaultValue(propertyName, properties, out value);                    
            }
            return (value!=null);
        }

        /// <summary>
        /// When the parent ActionsNode is bound to a layout slot, looks for the
        /// LayoutDefinitionActionsNode with the same InternalName. It searches the layout
        /// definition UI elements of the enclosing LayoutContentNode. The first match supplies
        /// DefaultType. With no parent slot or no match, the result is Button.
        /// </summary>
        private object GetTypeDefaultValue()
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionNode = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutActionNode != null)
                    return layoutActionNode.DefaultType;
            }
            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Same slot lookup as GetTypeDefaultValue, but returns the slot's DefaultButtonType. Falls
        /// back to Level2.
        /// </summary>
        private object GetButtonTypeDefaultValue()
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionNode = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutActionNode != null)
                    return layoutActionNode.DefaultButtonType;
            }
            return ButtonTypeEnum.Level2;

        }

        /// <summary>
        /// Same slot lookup again, returning DefaultVariant. Falls back to HighPriority.
        /// </summary>
        private object GetVariantDefaultValue()
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutActionNode = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutActionNode != null)
                    return layoutActionNode.DefaultVariant;
            }
            return ButtonVariantEnum.HighPriority;
        }

  
        /// <summary>
        /// Hides properties that the active layout path ignores. For a toolbar action, Type,
        /// ButtonType, Variant, Width, Height, InvisibleMode and the image properties are hidden,
        /// while Priority and Class are shown. For a parent rendered Floating, IsIncludedInToolbar
        /// is false, so the button and image settings are shown instead.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Variant":
                case "ButtonType":
                    return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;

                case "Type":
                    return !IsIncludedInToolbar();

                case "Priority":
                    return IsIncludedInToolbar();

                case "NoSkip":
                    return !(Parent is ActionsNode); //Element inside layout

                case "Width":
                case "Height":
                case "InvisibleMode":
                    // Explicit sizing and invisible mode apply only to custom buttons. Every other
                    // button size comes from its template in the layout definition.
                    return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();

                case "Image":
                case "DisabledImage":
                case "ImagePosition":
                    return !IsIncludedInToolbar() && Type == ActionTypeEnum.Image;

                case "Class":
                    // Checked before the toolbar test, so a custom button shows Class even when it
                    // is inside a toolbar.
                    if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
                        return true;
                    return IsIncludedInToolbar();

            }
            return true;
        }


        /// <summary>
        /// Relies on the enum names. For example, ButtonType Level3 and a Variant named
        /// HighPriority give "Action_Level3_HighPriority", the controlName that
        /// GetLayoutForButtonAction and the estimators search for.
        /// </summary>
        private string GetButtonActionLayoutObjectControlId()
        {
            return "Action_" + ButtonType + "_" + Variant;
        }

        private string GetImageActionLayoutObjectControlId()
        {
            // All image actions share one template, whatever their ButtonType or Variant.
            return "Action_Image";
        }


        /// <summary>
        /// Any ActionsNode parent whose render is not Floating gets toolbar markup, whatever the
        /// Type. Otherwise the markup depends on Type. A Level1 button yields null, meaning no
        /// markup, unless the designer setting GenerateLevel1ActionsInLayout is on. Any Type other
        /// than Button or Image throws.
        /// </summary>
        public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && parent.Render != ActionsNode.ActionsRender_Enum.Floating)
            {
                return GetLayoutForToolbarAction(layoutRoot);
            }

            switch (Type)
            {
                case ActionTypeEnum.Button:
                    if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()
                            .GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                        return GetLayoutForButtonAction(layoutRoot);
                    return null;

                case ActionTypeEnum.Image:
                    return GetLayoutForImageAction(layoutRoot);
            }
            throw new SDPanelDesignerException(
                    string.Format(Messages.UnsupportedTypeAction, Name));
        }

        /// <summary>
        /// Wraps the action between the begin and end action bar item markers. The caption goes
        /// through GetCaption, so the Android capitalization rule applies here.
        /// </summary>
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            StringBuilder str = new StringBuilder();

            str.Append(SDLayoutHelper.BeginActionBarItem(Priority));
            str.Append(
                SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true,
                    InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
            str.Append(SDLayoutHelper.EndActionBarItem());
            return str.ToString();
        }

        /// <summary>
        /// Searches the whole layout document for the "Action_Image" template and clones it, so the
        /// shared template stays unchanged for the next action. It then overwrites the control
        /// name, the event, both images and the enabled flag. The caption is forced to empty.
        /// </summary>
        private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
            XmlNode res = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            if (res != null)
            {
                res = (XmlNode)res.Clone();
                SDLayoutHelper.SetProperty(res, "controlName", GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(res, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(res, "image", Image);
                SDLayoutHelper.SetProperty(res, "disabledImage", DisabledImage);
                SDLayoutHelper.SetProperty(res, "caption", string.Empty);
                SDLayoutHelper.SetProperty(res, "enabled", true);
                return res.OuterXml;
            }
            // The error message is formatted with ButtonType and Variant even though the lookup
            // used the fixed image id.
            throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

        }


        /// <summary>
        /// Custom buttons are built from the node's own properties and use Caption directly,
        /// without GetCaption. Other types must exist as templates in the layout definition.
        /// </summary>
        internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            ButtonTypeEnum buttonType = ButtonType;
            if (buttonType == ButtonTypeEnum.Custom)
                return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true,
                    InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
            // Depends on enum declaration order. Any value declared after Level3, other than the
            // already-handled Custom, is rejected.
            if (buttonType > ButtonTypeEnum.Level3)
                throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));

            XmlNode res = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
            if (res != null)
            {
                // Cloned before editing so the template in the layout document is not altered for
                // later lookups. The clone's OuterXml is returned.
                res = (XmlNode)res.Clone();
                SDLayoutHelper.SetProperty(res, "controlName", GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(res, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(res, "caption", GetCaption(layoutRoot));
                SDLayoutHelper.SetProperty(res, "image", Image);
                SDLayoutHelper.SetProperty(res, "disabledImage", DisabledImage);
                SDLayoutHelper.SetProperty(res, "imagePosition", ImagePosition);
                SDLayoutHelper.SetProperty(res, "enabled", true);
                return res.OuterXml;
            }
            throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }

        /// <summary>
        /// Upper-cases with the invariant culture only when the layout targets Android and the
        /// designer setting CapitalizeAndroidActionDescriptions is on. For example, "Save" becomes
        /// "SAVE". Every other case returns Caption unchanged.
        /// </summary>
        private string GetCaption(XmlNode layoutRoot)
        {
            if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((KBObjectPart)FormDesignerPart).Model) == SDOSEnum.Android)
            {
                SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
                if (settings.CapitalizeAndroidActionDescriptions)
                {
                    return Caption.ToUpperInvariant();
                }
            }
            return Caption;
        }

        /// <summary>
        /// Follows the same branching as GetLayout. A toolbar-style parent and an omitted Level1
        /// button both give 0, since neither produces inline markup. Otherwise it reads the
        /// template's height attribute. If the template or attribute is missing, the result is 0. A
        /// non-numeric height makes int.Parse throw.
        /// </summary>
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            ActionsNode parent=Parent as ActionsNode;
            if (parent != null && parent.Render != ActionsNode.ActionsRender_Enum.Floating)
                return 0;

            XmlNode buttonNode = null;
            ActionTypeEnum type = Type;
            if (type == ActionTypeEnum.Button)
            {
                if (((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>()
                        .GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                {
                    // Custom buttons also go through this template lookup, using the id built from
                    // ButtonType and Variant, rather than through the node's Height.
                    buttonNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
                }
            }
            else if (type == ActionTypeEnum.Image)
            {
                buttonNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
            }
            if (buttonNode != null)
            {
                XmlAttribute valNode = (XmlAttribute)buttonNode.Attributes["height"];
                if (valNode != null)
                    return int.Parse((string)valNode.Value);

            }
            return 0;
        }

        /// <summary>
        /// True only for render Toolbar. Floating and any other render value give false, even
        /// though GetLayout treats every non-Floating parent as a toolbar.
        /// </summary>
        internal bool IsIncludedInToolbar()
        {
            return (Parent is ActionsNode) && (((ActionsNode)Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
        }

        /// <summary>
        /// Returns a string rather than a number. Custom buttons give Width with a "dip" suffix.
        /// Templated actions give the template's bare width value, so width="88" gives "88". Unlike
        /// GetEstimatedHeight, it does not check the parent's render mode or the Level1 setting.
        /// </summary>
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
                return string.Format("{0}dip", Width);

            XmlNode buttonNode;
            if (Type == ActionTypeEnum.Button)
                buttonNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
            else if (Type == ActionTypeEnum.Image)
                buttonNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
            else
                return null;

            // A missing template gives null here instead of the exception GetLayout would throw.
            if (buttonNode == null)
                return null;

            int res = 0;
            XmlAttribute valNode = (XmlAttribute)buttonNode.Attributes["width"];
            if (valNode == null || valNode.Value == null)
                return null;
            // A missing, non-numeric or zero width all give null, which callers receive as no
            // estimate.
            if (!int.TryParse((string)valNode.Value, out res))
                return null;
            if (res == 0)
                return null;
            return res.ToString();
        }
    }
}
