/*
 * Represents one action in a panel designer and turns it into layout XML. Its properties live in
 * the node's property bag. Type, ButtonType and Variant take their defaults from the layout slot
 * of the parent actions node. IsVisibleProperty shows or hides properties depending on whether the
 * parent renders as a toolbar and on the Type and ButtonType values. GetLayout returns toolbar
 * markup, custom button markup built with SDLayoutHelper, or a copy of a template action found in
 * the layout root by control id. The estimate methods read the same templates.
 */
using System;
using System.Linq;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false,
		"LanviRa.Resources.Icons, Action",
		typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true,
		InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart): base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty; otherwise the
		/// InternalName value is returned as the caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return (string)InternalName;
			}
		}

		#region Properties

		/// <summary>
		/// Stored under the "Type" key. When it is unset, GetDefaultValue fills it from the
		/// parent's layout slot and otherwise uses Button. It drives most branches of
		/// IsVisibleProperty, GetLayout and both estimate methods.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type 
		{
			get 
			{
				return base.GetPropertyValue<ActionTypeEnum>("Type");
			}
			set 
			{
				this.SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip 
		{
			get 
			{
				return base.GetPropertyValue<bool>("NoSkip");
			}
			set 
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region 
		{
			get 
			{
				return base.GetPropertyValue<Region_Enum>("Region");
			}
			set 
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Visible only for Button-type actions outside a toolbar. Its default comes from the slot
		/// and is otherwise Level2. Together with Variant it forms the template control id, unless
		/// it is Custom, in which case the button markup is built directly.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType 
		{
			get 
			{
				return base.GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			set 
			{
				this.SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Default comes from the parent's slot and is otherwise HighPriority. It is only the
		/// second half of the template control id and is never written into the output XML.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get
			{
				return base.GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			set
			{
				this.SetPropertyValue("Variant", value);
			}
		}


		/// <summary>
		/// Shown only for Image actions outside a toolbar. It is still passed to the toolbar and
		/// custom builders and set on cloned button templates.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get
			{
				return base.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			set
			{
				this.SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Visible for custom buttons or for any action inside a toolbar. It is passed to
		/// SDLayoutHelper.Action in both of those paths.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.Style)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		public ClassType Class
		{
			get
			{
				return base.GetPropertyValue<ClassType>("Class");
			}
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Used only on the custom and toolbar paths. For a custom button GetEstimatedWidth appends
		/// "dip", so 120 becomes "120dip", and the default 0 becomes "0dip".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Width
		{
			get
			{
				return base.GetPropertyValue<int>("Width");
			}
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Height
		{
			get
			{
				return base.GetPropertyValue<int>("Height");
			}
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}


		/// <summary>
		/// Shown only for Custom buttons outside a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Visible only in toolbar mode, where it is handed to SDLayoutHelper.BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get
			{
				return base.GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			set
			{
				this.SetPropertyValue("Priority", value);
			}
		}

		#endregion

		#region Node Methods

		/// <summary>
		/// Every action node counts as included, whatever its parent or properties.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Three properties get computed defaults and report true; every other name is left
		/// entirely to the base implementation, including its return value.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;

			if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();
			else if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else
				return base.GetDefaultValue(propertyName, properties, out value);

			return true;
		}

		/// <summary>
		/// Uses Button when the parent is not an ActionsNode, when the parent has no slot name, or
		/// when no slot definition matches. Otherwise it uses the slot definition's DefaultType.
		/// </summary>
		private object GetTypeDefaultValue() 
		{
			if (this.Parent is ActionsNode) 
			{
				ActionsNode parent = (ActionsNode)this.Parent;
				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ActionTypeEnum.Button;

				// Walks up to the enclosing LayoutContentNode and searches the layout definition's
				// actions nodes for the first one whose InternalName equals the parent's slot
				// name. FirstOrDefault yields null when none matches, so control falls through to
				// the Button default.
				LayoutDefinitionActionsNode actsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(delegate(LayoutDefinitionActionsNode acts) {
					return acts.InternalName == parent.LayoutSlotName;
				});

				if (actsNode != null)
					return actsNode.DefaultType;
			}
			return ActionTypeEnum.Button;
		}


		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, using the slot's DefaultButtonType with Level2
		/// as the fallback.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = (ActionsNode)this.Parent;
				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonTypeEnum.Level2;

				LayoutDefinitionActionsNode actsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(delegate(LayoutDefinitionActionsNode acts)
				{
					return acts.InternalName == parent.LayoutSlotName;
				});

				if (actsNode != null)
					return actsNode.DefaultButtonType;
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup, using the slot's DefaultVariant with HighPriority as the fallback.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = (ActionsNode)this.Parent;
				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonVariantEnum.HighPriority;

				LayoutDefinitionActionsNode actsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(delegate (LayoutDefinitionActionsNode acts) {
					return acts.InternalName == parent.LayoutSlotName;
				});

				if (actsNode != null)
					return actsNode.DefaultVariant;
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Inside a toolbar every type-specific appearance property is hidden except Class, and
		/// Priority is shown. Outside a toolbar, Button-only and Image-only properties follow Type.
		/// Width, Height and InvisibleMode also require ButtonType Custom. Names not listed here
		/// are visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !IsIncludedInToolbar();
				case "ButtonType":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
				case "Image":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
				case "ImagePosition":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;
				case "InvisibleMode":
					if (Type != ActionTypeEnum.Button)
						return false;
					if (ButtonType != ButtonTypeEnum.Custom)
						return false;
					return !IsIncludedInToolbar();
				case "Class":
					// Class is the one property that can be visible in toolbar mode and outside
					// it.
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();
				case "Height":
					if (Type != ActionTypeEnum.Button)
						return false;
					if (ButtonType != ButtonTypeEnum.Custom)
						return false;
					return !IsIncludedInToolbar();
				case "NoSkip":
					return !(Parent is ActionsNode);
				case "Width":
					if (Type != ActionTypeEnum.Button)
						return false;
					if (ButtonType != ButtonTypeEnum.Custom)
						return false;
					return !IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
				default:
					break;
			}

			return true;
		}

		/// <summary>
		/// For ButtonType Level2 and Variant HighPriority this gives "Action_Level2_HighPriority".
		/// That string is matched against the controlName attribute of a template action in the
		/// layout root.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		#endregion

		#region Layout

		/// <summary>
		/// The toolbar check comes first, so a toolbar action ignores Type entirely. A Level1
		/// button produces null, meaning no markup, unless the settings enable generating Level1
		/// actions. A Type other than Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;

			if ((parent != null) && (parent.Render == ActionsNode.ActionsRender_Enum.Toolbar))
				return GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = this.Type;

			if (type == ActionTypeEnum.Button)
			{
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
					return GetLayoutForButtonAction(layoutRoot);

				return null;
			}

			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);

			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
		}


		/// <summary>
		/// Wraps a single SDLayoutHelper.Action element between begin and end action bar item
		/// markup. The caption goes through GetCaption, so Android capitalization applies.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());

			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document for an action element whose controlName
			// equals "Action_Image".
			XmlNode action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (action != null)
			{
				// Works on a copy so the template in the layout root stays unchanged and can be
				// reused by other actions.
				action = action.Clone();
				SDLayoutHelper.SetProperty(action, "controlName", this.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, whatever Caption holds.
				SDLayoutHelper.SetProperty(action, "caption", string.Empty);
				SDLayoutHelper.SetProperty(action, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(action, "image", Image);
				SDLayoutHelper.SetProperty(action, "enabled", true);
				SDLayoutHelper.SetProperty(action, "disabledImage", DisabledImage);
				return action.OuterXml;
			}

			throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum actionType = ButtonType;

			// Custom buttons skip template lookup. They pass the raw Caption rather than
			// GetCaption, so no Android uppercasing happens on this path.
			if (actionType == ButtonTypeEnum.Custom)
				return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);

			XmlNode action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));

			if (action != null)
			{
				// Copied for the same reason as the image path: the template must stay intact for
				// later lookups.
				action = action.Clone();
				SDLayoutHelper.SetProperty(action, "controlName", this.GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(action, "caption", GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(action, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(action, "image", this.Image);
				SDLayoutHelper.SetProperty(action, "enabled", true);
				SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);
				
				return action.OuterXml;
				
			}
			// Reached when the layout definition has no template for this ButtonType and Variant
			// pair.
			throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Returns the caption uppercased only when the target operating system resolved from the
		/// layout root is Android and CapitalizeAndroidActionDescriptions is on. Otherwise it
		/// returns Caption unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			string caption = this.Caption;

			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			SDOSEnum os = SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model);

			if ((os == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions))
				return caption.ToUpper();
			else
				return caption;
		}

		/// <summary>
		/// Mirrors the branch selection of GetLayout and reads the template's height attribute. It
		/// returns 0 for toolbar actions, skipped Level1 buttons, custom buttons with no matching
		/// template, missing templates or a missing attribute. int.Parse throws FormatException on
		/// a non-numeric value.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;
			XmlNode action = null;

			if ((parent != null) && (parent.Render == ActionsNode.ActionsRender_Enum.Toolbar))
				return 0;

			ActionTypeEnum type = this.Type;

			if (type == ActionTypeEnum.Button)
			{
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
					action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
				action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (action != null)
			{
				XmlAttribute attHeight = action.Attributes["height"];
				if (attHeight != null)
					return int.Parse(attHeight.Value);
			}

			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode rendered as a toolbar; any other parent
		/// gives false.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode) && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}



		/// <summary>
		/// Custom buttons report their own Width with a "dip" suffix. Other buttons and image
		/// actions report the template's width attribute as a bare number string. The result is
		/// null when the type is neither Button nor Image, when there is no template, or when the
		/// width is non-numeric or 0.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode action;
			int defWidth;
			XmlAttribute attWidth;
			ActionTypeEnum type = this.Type;

			if (type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
				return Width + "dip";

			if (type == ActionTypeEnum.Image)
				action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			else if (type == ActionTypeEnum.Button)
				action = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			else
				return null;

			if (action == null)
				return null;

			defWidth = 0;

			attWidth = action.Attributes["width"];
			if (attWidth != null && attWidth.Value != null)
			{
				// TryParse leaves defWidth at 0 on failure, so unparsable and zero widths both end
				// in null.
				if (int.TryParse(attWidth.Value, out defWidth))
					if (defWidth != 0)
						return defWidth.ToString();
			}

			return null;
		}
		#endregion
	}
}
