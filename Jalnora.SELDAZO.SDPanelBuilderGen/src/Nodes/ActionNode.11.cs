/*
 * Describes one action in a panel designer and turns it into layout markup. Every property is
 * stored and read by name through GetPropertyValue and SetPropertyValue. Defaults for Type,
 * ButtonType and Variant come from the layout definition slot named by the parent ActionsNode.
 * Which properties are shown depends on Type, ButtonType and whether the parent renders as a
 * toolbar. GetLayout and the two estimate methods find the same template action element in the
 * layout root by controlName, then either clone and fill it or read its size attributes.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Windows.Forms;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.Structure;

using LanviRa.Resources;

using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Editors;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(
		"Action",
		false,
		"LanviRa.Resources.Icons, Action",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName"
	)]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so the node caption
		/// is never blank just because no name was set.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		#region [Public Properties]

		/// <summary>
		/// Has no DefaultValue attribute; its default comes from GetDefaultValue, which reads the
		/// parent's layout slot and falls back to Button.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		#region [Button specific]

		/// <summary>
		/// The default comes from GetDefaultValue, falling back to Level2. IsVisibleProperty shows
		/// it only for Button actions outside a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, falling back to HighPriority. Together with
		/// ButtonType, it forms the controlName used to find the button template.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get	{ return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Visible for Custom buttons, or for any action inside a toolbar, where it is passed to
		/// SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.Button)]
		[DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used only by Custom buttons and toolbar actions, and written into the generated markup
		/// in both cases. For a Custom button, GetEstimatedWidth turns it into a dip value.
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

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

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

		#region [Toolbar specific]

		/// <summary>
		/// Visible only when the parent renders as a toolbar, and passed to BeginActionBarItem.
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

		#region [Public Methods]

		/// <summary>
		/// Returns true no matter where the node sits or what its properties hold.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are resolved here. For any other name, value stays
		/// null and the base resolver decides; for example, "NoSkip" goes to base. The three
		/// helpers always return a boxed value, so these names return true.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();

			if (value == null)
				return base.GetDefaultValue(propertyName, properties, out value);

			return true;
		}

		/// <summary>
		/// Looks up the first layout definition actions node under the enclosing LayoutContentNode
		/// whose InternalName equals the parent's LayoutSlotName. If the parent is not an
		/// ActionsNode, has no slot name, or no slot matches, the fixed fallback is used.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			var parent = this.Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var lda = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (lda != null)
					return lda.DefaultType;
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue, but reads the slot's DefaultButtonType
		/// and falls back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			var parent = this.Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var lda = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (lda != null)
					return lda.DefaultButtonType;
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Uses the same slot lookup again, reading DefaultVariant and falling back to
		/// HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			var parent = this.Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var lda = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (lda != null)
					return lda.DefaultVariant;
			}
			return ButtonVariantEnum.HighPriority;
		}

		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				// Image settings are hidden inside a toolbar and otherwise shown only for Image
				// actions.
				case "Image":
				case "ImagePosition":
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;
					return this.Type == ActionTypeEnum.Image;
				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					return this.Type == ActionTypeEnum.Button;
				// A Custom Button shows Class even inside a toolbar; any other action shows it
				// only inside a toolbar.
				case "Class":
					if (ButtonType == ActionNode.ButtonTypeEnum.Custom && this.Type == ActionTypeEnum.Button)
						return true;
					return IsIncludedInToolbar();
				// Size and invisible mode are shown only for a Custom Button that is not in a
				// toolbar.
				case "Width":
				case "Height":
				case "InvisibleMode":
					if (ButtonType == ActionNode.ButtonTypeEnum.Custom && this.Type == ActionTypeEnum.Button)
						return !IsIncludedInToolbar();
					return false;
				case "Type":
					return !IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
				// Hidden whenever the parent is an ActionsNode, whatever its render mode.
				case "NoSkip":
					return !(this.Parent is ActionsNode);
			}

			// Any property not listed above is always visible.
			return true;
		}

		/// <summary>
		/// Built from the enum names, so Level2 with HighPriority gives
		/// "Action_Level2_HighPriority". This must match a controlName in the layout root, or
		/// layout generation throws.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType + "_" + this.Variant;
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check comes first, so Type is ignored inside a toolbar. A Level1 button
		/// yields null unless the GenerateLevel1ActionsInLayout setting is on, and any Type other
		/// than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if (IsIncludedInToolbar())
				return GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				bool generateLevel1ActionsInLayout = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout;
				if (generateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
					return GetLayoutForButtonAction(layoutRoot);

				return null;
			}

			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);

			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the action markup in an action bar item carrying Priority. The markup is built
		/// directly, not from a layout template.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			layout.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true,
					this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			layout.Append(SDLayoutHelper.EndActionBarItem());

			return layout.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode action;

				// Every image action shares the single "Action_Image" template.
				action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				if (action == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType, this.Variant));
				// Cloning keeps the template in layoutRoot unchanged, so later actions can find
				// and copy it again. The caption is then cleared because image actions show no
				// text.
				action = action.Clone();
				SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(action, "caption", string.Empty);
				SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(action, "image", this.Image);
				SDLayoutHelper.SetProperty(action, "enabled", true);
				SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);

			return action.OuterXml;
		}

		/// <summary>
		/// Level1 to Level3 clone the template matching ButtonType and Variant, then overwrite its
		/// name, caption, event and image attributes. Custom builds new markup with the node's own
		/// size and class, and passes Caption as it is rather than through GetCaption. An unknown
		/// ButtonType throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode action;
			{
				ButtonTypeEnum type = ButtonType;

				switch (type)
				{
					case ButtonTypeEnum.Level1:
					case ButtonTypeEnum.Level2:
					case ButtonTypeEnum.Level3:
						action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
						if (action == null)
							throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType, this.Variant));
						action = action.Clone();
						SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
						SDLayoutHelper.SetProperty(action, "caption", this.GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
						SDLayoutHelper.SetProperty(action, "image", this.Image);
						SDLayoutHelper.SetProperty(action, "enabled", true);
						SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
						SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);
						break;
					case ButtonTypeEnum.Custom:
						return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
					default:
						throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
				}
			}

			return action.OuterXml;
		}

		/// <summary>
		/// On Android, when CapitalizeAndroidActionDescriptions is set, the caption is upper-cased
		/// with the invariant culture, so "Save" becomes "SAVE" under any locale.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				if (settings.CapitalizeAndroidActionDescriptions)
					return this.Caption.ToUpperInvariant();
			}

			return this.Caption;
		}
        #endregion

        #region [Internal Methods]

        /// <summary>
        /// Follows the same branches as GetLayout. It returns 0 for toolbar actions, for a
        /// suppressed Level1 button, when no template is found, or when the template has no height
        /// attribute.
        /// </summary>
        internal int GetEstimatedHeight(XmlNode layoutRoot)
        {
            XmlNode action = null;

            if (IsIncludedInToolbar())
                return 0;

            ActionTypeEnum type = this.Type;

            if (type == ActionTypeEnum.Button)
            {
                bool generateLevel1ActionsInLayout = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout;
                // A Custom button builds the id "Action_Custom_<Variant>", which normally has no
                // template, so the height stays 0 unless such an element exists.
                if (generateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                    action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
            }
            else if (type == ActionTypeEnum.Image)
                action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));

            if (action == null)
                return 0;

            XmlAttribute heightAttribute = (XmlAttribute)action.Attributes["height"];
            if (heightAttribute == null)
                return 0;

            // int.Parse throws if the height attribute is not an integer, unlike the width path
            // below, which returns null.
            return int.Parse(heightAttribute.Value);
        }

        /// <summary>
        /// True only when the parent is an ActionsNode whose Render is Toolbar; any other parent
        /// type gives false.
        /// </summary>
        internal bool IsIncludedInToolbar()
        {
            return ((this.Parent is ActionsNode) && ((this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar));
        }

        /// <summary>
        /// Returns a string so that the Custom case can carry a unit: a Width of 120 gives
        /// "120dip". For a template, the width is returned as a bare number. This method does not
        /// check toolbar placement or Level1 suppression.
        /// </summary>
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            XmlNode action;

            int width;

            if (this.Type == ActionTypeEnum.Button)
            {
                if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
                    return string.Format("{0}dip", this.Width);

                action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
            }
            else if (this.Type == ActionTypeEnum.Image)
                action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
            else
                return null;

            // Null means no estimate is available; this also covers Type values other than Button
            // and Image.
            if (action == null)
                return null;

            width = 0;
            XmlAttribute widthAttribute = (XmlAttribute)action.Attributes["width"];

            if (widthAttribute != null)
            {
                if (!int.TryParse(widthAttribute.Value, out width))
                    return null;

                // A width of zero is treated the same as a missing one, so "0" is never returned.
                if (width == 0)
                    return null;

                return width.ToString();
            }

            return null;
        }

		#endregion
	}
}
