/*
 * Represents one action in the panel designer tree and turns it into an XML layout fragment. Its
 * settings live in the node's property bag. Defaults for Type, ButtonType and Variant come from
 * the layout-slot definition that the parent ActionsNode points to. IsVisibleProperty hides or
 * shows properties depending on Type, ButtonType and whether the parent renders as a toolbar.
 * GetLayout, GetEstimatedHeight and GetEstimatedWidth all look up the same template elements in
 * the layout document, keyed "Action_{ButtonType}_{Variant}" for buttons or "Action_Image" for
 * image actions. Toolbar and Custom buttons skip those templates and are built through
 * SDLayoutHelper.Action.
 */
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
    public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
    {
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        #region Properties

        #region InternalCaption

        /// <summary>
        /// Falls back to the base caption when InternalName is null or empty, so an unnamed action
        /// still shows a caption.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
            }
        }

        #endregion

        #region Type

        /// <summary>
        /// There is no constant default here: GetDefaultValue routes "Type" to GetTypeDefaultValue,
        /// which reads the parent's layout slot.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
            get { return GetPropertyValue<ActionTypeEnum>("Type"); }
            set { SetPropertyValue("Type", value); }
        }

        #endregion

        #region NoSkip

        /// <summary>
        /// IsVisibleProperty shows this only when the parent is not an ActionsNode.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }

        #endregion

        #region Region

        /// <summary>
        /// IsVisibleProperty has no case for Region, so it takes the default branch and is always
        /// visible.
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

        #endregion

        #region ButtonType

        /// <summary>
        /// Together with Variant, this selects the template element
        /// ("Action_{ButtonType}_{Variant}") that button layouts clone. Its default comes from the
        /// slot definition, otherwise Level2.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ButtonTypeEnum ButtonType
        {
            get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
            set { SetPropertyValue("ButtonType", value); }
        }

        #endregion

        #region Variant

        /// <summary>
        /// The default comes from the slot definition, otherwise HighPriority. A ButtonType/Variant
        /// pair with no matching template makes GetLayoutForButtonAction throw.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [Category("Appearance")]
        public ButtonVariantEnum Variant
        {
            get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
            set { SetPropertyValue("Variant", value); }
        }

        #endregion

        #region ImagePosition

        /// <summary>
        /// Written onto the cloned button template and passed to SDLayoutHelper.Action. It is shown
        /// in the grid only for Image actions outside a toolbar.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        public ImagePositionEnum ImagePosition
        {
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set { SetPropertyValue("ImagePosition", value); }
        }

        #endregion

        #region Class

        /// <summary>
        /// Used only by the SDLayoutHelper.Action paths (toolbar and Custom buttons). It is visible
        /// only in exactly those cases.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue("")]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.ButtonCustomAction)]
        [DefaultResolver(typeof(Genexus.Common.Resolvers.ControlClassDefaultResolver))]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        #endregion

        #region Width

        /// <summary>
        /// For Custom buttons this is passed to SDLayoutHelper.Action, and GetEstimatedWidth
        /// reports it as "{Width}dip". Template-based buttons ignore it.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [Category("Appearance")]
        public int Width
        {
            get { return GetPropertyValue<int>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        #endregion

        #region Height

        /// <summary>
        /// Passed to SDLayoutHelper.Action for toolbar and Custom actions. GetEstimatedHeight does
        /// not read it; it reads the template's height attribute instead.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        [Category("Appearance")]
        public int Height
        {
            get { return GetPropertyValue<int>("Height"); }
            set { SetPropertyValue("Height", value); }
        }

        #endregion

        #region InvisibleMode

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        [Category("Appearance")]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        #endregion

        #region Priority

        /// <summary>
        /// Visible only for toolbar actions, where it is passed to
        /// SDLayoutHelper.BeginActionBarItem.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        [Category("Toolbar properties")]
        public ToolbarActionPriority Priority
        {
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set { SetPropertyValue("Priority", value); }
        }

        #endregion
        #endregion

        #region Methods

        #region GetDefaultValue

        /// <summary>
        /// Unconditionally reports the node as included.
        /// </summary>
        public override bool IsIncluded()
        {
            return true;
        }

        /// <summary>
        /// Gets the default value for the custom resolved property (see <see cref="DefaultResolverAttribute"/>).
        /// This method is the default implementation for <see cref="INodeGetDefaultValue"/> interface.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        /// <param name="properties">Property bag properties</param>
        /// <param name="value">Default value</param>
        /// <returns>
        /// <c>True</c> if value was resolved; otherwise, <c>false</c> for default resolution.
        /// </returns>
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // For Variant, Type and ButtonType the helper result is returned. For any other name
            // value is null, so the base resolver runs and its out parameter replaces value.
            if (propertyName == "Variant")
            {
                value = GetVariantDefaultValue();
            }
            else if (propertyName == "Type")
            {
                value = GetTypeDefaultValue();
            }
            else if (propertyName == "ButtonType")
            {
                value = GetButtonTypeDefaultValue();
            }
            else
            {
                value = null;
            }

            // A non-null value short-circuits and returns true. Otherwise the base call both
            // decides the result and assigns value.
            return value != null || base.GetDefaultValue(propertyName, properties, out value);
        }

        /// <summary>
        /// Follows parent ActionsNode → LayoutSlotName → enclosing LayoutContentNode → its
        /// layout-definition UI elements → the LayoutDefinitionActionsNode whose InternalName
        /// equals the slot name. It returns that node's DefaultType, or Button when there is no
        /// ActionsNode parent, no slot name or no match.
        /// </summary>
        private object GetTypeDefaultValue()
        {
            ActionsNode parent = Parent as ActionsNode;

            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                // FirstOrDefault means that if several definitions share the slot name, the first
                // one supplies the default.
                LayoutDefinitionActionsNode layoutDefinitionActions = ((LayoutContentNode)(parent.GetParent<LayoutContentNode>())).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutDefinitionActions != null)
                {
                    return layoutDefinitionActions.DefaultType;
                }
            }

            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Same slot lookup as GetTypeDefaultValue, but it returns DefaultButtonType, falling back
        /// to Level2.
        /// </summary>
        private object GetButtonTypeDefaultValue()
        {
            ActionsNode parent = Parent as ActionsNode;
            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutDefinitionActions = ((LayoutContentNode)(parent.GetParent<LayoutContentNode>())).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutDefinitionActions != null)
                {
                    return layoutDefinitionActions.DefaultButtonType;
                }
            }

            return ButtonTypeEnum.Level2;
        }

        /// <summary>
        /// Same slot lookup, returning DefaultVariant, falling back to HighPriority.
        /// </summary>
        private object GetVariantDefaultValue()
        {
            ActionsNode parent = Parent as ActionsNode;

            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode layoutDefinitionActions = ((LayoutContentNode)(parent.GetParent<LayoutContentNode>())).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
                if (layoutDefinitionActions != null)
                {
                    return layoutDefinitionActions.DefaultVariant;
                }
            }

            return ButtonVariantEnum.HighPriority;
        }
        #endregion

        #region IsVisibleProperty

        /// <summary>
        /// Example: a Button with ButtonType Custom outside a toolbar shows Width, Height,
        /// InvisibleMode and Class but hides Priority. Put in a toolbar, it hides Type, ButtonType,
        /// Variant, Width, Height and the image properties, and shows Priority and Class. Unlisted
        /// names fall through to true without consulting the base.
        /// </summary>
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "Type":
                    return !IsIncludedInToolbar();
                case "NoSkip":
                    return !(Parent is ActionsNode);
                case "ButtonType":
                case "Variant":
                    if (IsIncludedInToolbar())
                        return false;
                    return Type == ActionTypeEnum.Button;
                case "Width":
                case "Height":
                case "InvisibleMode":
                    // Width, Height and InvisibleMode need both Type Button and ButtonType Custom
                    // before the toolbar check matters.
                    if (Type != ActionTypeEnum.Button || ButtonType != ButtonTypeEnum.Custom)
                        return false;
                    return !IsIncludedInToolbar();
                case "ImagePosition":
                // Image and DisabledImage are not declared in this file but follow the same rule
                // as ImagePosition.
                case "Image":
                case "DisabledImage":
                    if (IsIncludedInToolbar())
                        return false;
                    return Type == ActionTypeEnum.Image;
                case "Priority":
                    return IsIncludedInToolbar();
                case "Class":
                    // Class is shown for Custom buttons even outside a toolbar; otherwise only
                    // toolbar membership decides.
                    if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
                        return true;
                    return IsIncludedInToolbar();
                default:
                    break;
            }
            return true;
        }
        #endregion
        #region GetLayout

        /// <summary>
        /// Returns the layout for the current action.
        /// </summary>
        /// <param name="s">One of the layout sizes (<b>share</b>, <b>right</b> or <b>bottom</b>).</param>
        /// <param name="layoutRoot">The SD Layout definition <b>XmlDocument</b> root node instance, when available.</param>
        /// <returns>The layout definition fragment as <b>XML</b>.</returns>
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The toolbar check runs before Type is examined, so a toolbar action uses the toolbar
            // markup whatever its Type.
            ActionsNode parent = Parent as ActionsNode;
            ActionTypeEnum type = Type;

            if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
            {
                return GetLayoutForToolbarAction(layoutRoot);
            }

            if (type == ActionTypeEnum.Image)
            {
                return GetLayoutForImageAction(layoutRoot);
            }
            else if (type == ActionTypeEnum.Button)
            {
                // A Level1 button produces no fragment (null) unless the
                // GenerateLevel1ActionsInLayout setting is on. GetEstimatedHeight applies the same
                // condition.
                if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                {
                    return GetLayoutForButtonAction(layoutRoot);
                }
                return null;
            }

            // Any Type other than Image or Button outside a toolbar reaches this exception.
            throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
        }

        /// <summary>
        /// Wraps the SDLayoutHelper.Action markup between the begin and end action-bar item
        /// markers. It uses GetCaption, so Android capitalisation applies here.
        /// </summary>
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            StringBuilder layout = new StringBuilder();
            layout.Append(SDLayoutHelper.BeginActionBarItem(Priority));
            layout.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot),
                true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
            layout.Append(SDLayoutHelper.EndActionBarItem());
            return layout.ToString();
        }

        private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
            // Every image action clones the single "Action_Image" template and then overrides its
            // name, event and image attributes. The caption is forced to empty.
            string imageControlId = GetImageActionLayoutObjectControlId();

            XmlNode element = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", imageControlId));
            if (element == null)
            {
                throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
            }
            // Cloning leaves the template in layoutRoot untouched, so later actions can clone it
            // again.
            element = (XmlNode)element.Clone();
            SDLayoutHelper.SetProperty(element, "controlName", GetControlNameFromId("Action"));
            SDLayoutHelper.SetProperty(element, "caption", string.Empty);
            SDLayoutHelper.SetProperty(element, "onClickEvent", GetEventNameFromId("Event"));
            SDLayoutHelper.SetProperty(element, "image", Image);
            SDLayoutHelper.SetProperty(element, "enabled", true);
            SDLayoutHelper.SetProperty(element, "disabledImage", DisabledImage);
            return element.OuterXml;
        }

        internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
            string buttonControlId = GetButtonActionLayoutObjectControlId();
            ButtonTypeEnum buttonType = ButtonType;

            // This relies on enum declaration order: every ButtonTypeEnum value at or before
            // LevelClosing is expected to have a template in the layout document.
            if (buttonType <= ButtonTypeEnum.LevelClosing)
            {
                XmlNode element = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", buttonControlId));
                if (element == null)
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
                }
                element = (XmlNode)element.Clone();

                SDLayoutHelper.SetProperty(element, "controlName", GetControlNameFromId("Action"));
                SDLayoutHelper.SetProperty(element, "caption", GetCaption(layoutRoot));
                SDLayoutHelper.SetProperty(element, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(element, "image", Image);
                SDLayoutHelper.SetProperty(element, "enabled", true);
                SDLayoutHelper.SetProperty(element, "disabledImage", DisabledImage);
                SDLayoutHelper.SetProperty(element, "imagePosition", ImagePosition);

                return element.OuterXml;
            }
            else if (buttonType == ButtonTypeEnum.Custom)
            {
                // Custom buttons have no template and are built from this node's own Width,
                // Height, Class and InvisibleMode. They pass Caption directly rather than
                // GetCaption.
                return SDLayoutHelper.Action(GetControlNameFromId("Action"),
                    GetEventNameFromId("Event"), Width, Height, Caption,
                   true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
            }
            // Reached by any ButtonType after LevelClosing other than Custom.
            throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
        }

        /// <summary>
        /// Upper-cases the caption only when the layout's operating system resolves to Android and
        /// CapitalizeAndroidActionDescriptions is set. ToUpper uses the current culture.
        /// </summary>
        private string GetCaption(XmlNode layoutRoot)
        {
            var settingsProperties = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
            if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settingsProperties.CapitalizeAndroidActionDescriptions)
                return Caption.ToUpper();
            else
                return Caption;
        }
        #endregion

        #region EstimatedHeight

        /// <summary>
        /// Returns 0 for toolbar actions, suppressed Level1 buttons, other types, a missing
        /// template or a template without a height attribute. Otherwise it returns the template's
        /// height.
        /// </summary>
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            ActionsNode actionsNode = Parent as ActionsNode;
            XmlNode buttonNode = null;
            ActionTypeEnum actionType = Type;

            if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
            {
                return 0;
            }

            if (actionType == ActionTypeEnum.Button)
            {
                if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                {
                    buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                }
            }
            else if (actionType == ActionTypeEnum.Image)
            {
                buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            }

            if (buttonNode != null)
            {
                XmlAttribute attrib = buttonNode.Attributes["height"];
                // int.Parse is used here, unlike the TryParse in GetEstimatedWidth, so a height
                // value that is not an integer throws instead of yielding 0.
                if (attrib != null)
                    return int.Parse(attrib.Value);
            }
            return 0;
        }

        #endregion
        #region IsIncludedInToolbar

        /// <summary>
        /// This is the condition used throughout IsVisibleProperty, GetLayout and
        /// GetEstimatedHeight to detect toolbar rendering.
        /// </summary>
        internal bool IsIncludedInToolbar()
        {
            return (Parent is ActionsNode && ((ActionsNode)Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
        }
        #endregion

        #region EstimatedWidth

        /// <summary>
        /// Example: a Custom button with Width 120 yields "120dip". Other buttons and image actions
        /// yield the template's width as a bare number such as "88". The result is null when the
        /// template or width is missing, not an integer, or zero. Unlike the height estimate, there
        /// is no toolbar check here.
        /// </summary>
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            ActionTypeEnum actionType = Type;

            // Custom buttons are answered from Width before any template lookup, because their
            // control id usually has no template.
            if (actionType == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
            {
                return string.Format("{0}dip", Width);
            }

            XmlNode node;
            if (actionType == ActionTypeEnum.Button)
            {
                node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
            }
            else if (actionType == ActionTypeEnum.Image)
            {
                node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
            }
            else
            {
                return null;
            }

            XmlAttribute widthAttrib = node == null ? null : node.Attributes["width"];
            int widthAttribValue;
            if (widthAttrib == null)
                return null;
            if (!int.TryParse(widthAttrib.Value, out widthAttribValue))
                return null;
            if (widthAttribValue == 0)
                return null;
            return widthAttribValue.ToString();
        }
        #endregion
        #endregion
        #region Layout object Ids

        private string GetButtonActionLayoutObjectControlId()
        {
            // Example: ButtonType Level1 with Variant HighPriority gives
            // "Action_Level1_HighPriority". The enum names are used verbatim, so renaming an enum
            // member changes which template is found.
            return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
        }

        private string GetImageActionLayoutObjectControlId()
        {
            // All image actions share this one fixed template id, whatever their ButtonType or
            // Variant.
            return "Action_Image";
        }
        #endregion
    }
}
