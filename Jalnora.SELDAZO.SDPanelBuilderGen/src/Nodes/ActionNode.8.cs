/*
 * Defines a designer node for a single action in a panel and turns it into layout markup. Its
 * Type, ButtonType and Variant defaults come from the matching actions slot of the enclosing
 * layout definition. Where the layout definition has no matching slot, fixed fallbacks apply
 * instead. Which properties are shown depends on the parent's render mode, the action type and the
 * button type. GetLayout picks the output path: toolbar item, button or image. The button and
 * image paths clone an action template found by control id in the layout XML and fill it with this
 * node's values. GetEstimatedHeight and GetEstimatedWidth read sizes from the same templates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Services;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Data;
using Jalnora.SELDAZO.ObjectDesigner.Designer.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Data;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	///////////////////////////////////////////////////////////////////////
	// Node ActionNode
	///////////////////////////////////////////////////////////////////////
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Shows InternalName when one is set; an empty or null name falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		#region Properties

		/// <summary>
		/// Has no DefaultValue attribute because its default is computed in GetDefaultValue from
		/// the parent's layout slot.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Default comes from GetButtonTypeDefaultValue, and visibility from IsVisibleProperty, so
		/// it is hidden unless Type is Button.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}


		/// <summary>
		/// Shown for custom buttons and for toolbar actions, as decided in IsVisibleProperty.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.GxUserControl)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		#endregion

		/// <summary>
		/// The base check is overridden, so every action node counts as included.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles only Type, ButtonType and Variant here. Any other name is passed to the base
		/// class, which fills value and decides the return.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Type")
			{
				value = GetTypeDefaultValue();
				return true;
			}

			if (propertyName == "ButtonType")
			{
				value = GetButtonTypeDefaultValue();
				return true;
			}

			if (propertyName == "Variant")
			{
				value = GetVariantDefaultValue();
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// When the parent is an ActionsNode with a slot name, the first
		/// LayoutDefinitionActionsNode whose InternalName equals that slot supplies the default.
		/// With no ActionsNode parent, an empty slot name or no matching node, the result is
		/// Button. The two methods below repeat this lookup for their own properties.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var acts = this.Parent as ActionsNode;
				if (string.IsNullOrEmpty(acts.LayoutSlotName))
					return ActionTypeEnum.Button;

				// Searches the layout definition elements of the nearest LayoutContentNode
				// ancestor, so the slot name must match a definition node's InternalName exactly.
				var parent = acts.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
					.GetChildrenByType<LayoutDefinitionActionsNode>()
					.FirstOrDefault(node => node.InternalName == acts.LayoutSlotName);

				if (parent != null)
				{
					return parent.DefaultType;
				}
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType or
		/// Level2 when no slot matches.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var acts = this.Parent as ActionsNode;
				if (string.IsNullOrEmpty(acts.LayoutSlotName))
					return ButtonTypeEnum.Level2;

				var parent = acts.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
					.GetChildrenByType<LayoutDefinitionActionsNode>()
					.FirstOrDefault(node => node.InternalName == acts.LayoutSlotName);

				if (parent != null)
				{
					return parent.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's DefaultVariant or HighPriority when no slot
		/// matches.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var acts = this.Parent as ActionsNode;
				if (string.IsNullOrEmpty(acts.LayoutSlotName))
					return ButtonVariantEnum.HighPriority;

				var parent = acts.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
					.GetChildrenByType<LayoutDefinitionActionsNode>()
					.FirstOrDefault(node => node.InternalName == acts.LayoutSlotName);

				if (parent != null)
				{
					return parent.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Property names not listed here, and names the switch falls through for, are always
		/// visible. Image and DisabledImage are handled even though they are not declared in this
		/// class.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// NoSkip only shows when the action does not sit under an ActionsNode.
					return !(this.Parent is ActionsNode);

				case "Type":
					return !IsIncludedInToolbar();

				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;

				case "ImagePosition":
				case "Image":
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;

				case "Width":
				case "Height":
				case "InvisibleMode":
					// Width, Height and InvisibleMode appear only for a Custom button outside a
					// toolbar. For example, a Level2 button, or an Image action, hides all three.
					if (Type != ActionTypeEnum.Button || ButtonType != ButtonTypeEnum.Custom)
						return false;
					return !IsIncludedInToolbar();

				case "Class":
					// A custom button shows Class in any parent; otherwise Class shows only for
					// toolbar actions.
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();

				case "Priority":
					return IsIncludedInToolbar();
			}

			return true;
		}
		
		/// <summary>
		/// Builds the controlName used to find the button template in the layout definition. For
		/// example, Level2 with HighPriority gives "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId() => $"Action_{ButtonType}_{Variant}";
		private string GetImageActionLayoutObjectControlId() => "Action_Image";

		/// <summary>
		/// Returns an XML fragment for this action. It can also return null, which means a Level1
		/// button that is left out of the layout.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actNode = this.Parent as ActionsNode;

			// Toolbar rendering wins over Type, so the toolbar path runs even for image actions.
			if (actNode != null && actNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return GetLayoutForToolbarAction(layoutRoot);

			var type = this.Type;

			if (type == ActionTypeEnum.Button)
			{
				// When the designer setting asks for Level1 actions in the layout, every button
				// type is emitted, Level1 included.
				if ((this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()
				     .GenerateLevel1ActionsInLayout))
					return GetLayoutForButtonAction(layoutRoot);

				if (this.ButtonType == ButtonTypeEnum.Level1)
					return null;

				return GetLayoutForButtonAction(layoutRoot);
			}

			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);

			// Any Type other than Button or Image has no layout and stops generation with a
			// designer exception.
			throw new SDPanelDesignerException(
				string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the action markup between the begin and end of an action bar item tagged with
		/// Priority. The markup is built directly, not from a layout template.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));	
			sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height,
				this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, ImagePosition, Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());

			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// Takes the first action element anywhere in the layout whose controlName is
			// "Action_Image".
			var node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]",
				GetImageActionLayoutObjectControlId()));

			if (node == null)
			{
				ButtonTypeEnum buttonTypeEnum = this.ButtonType;
				ButtonVariantEnum buttonVariantEnum = this.Variant;

				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton,
					buttonTypeEnum.ToString(), buttonVariantEnum.ToString()));
			}

			// Works on a copy so the template in the layout definition stays unchanged for the
			// next action that uses it.
			node = node.Clone();

			SDLayoutHelper.SetProperty(node, "controlName", this.GetControlNameFromId("Action"));
			// Image actions get an empty caption; only the image and disabled image are shown.
			SDLayoutHelper.SetProperty(node, "caption", string.Empty);
			SDLayoutHelper.SetProperty(node, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(node, "image", this.Image);
			SDLayoutHelper.SetProperty(node, "enabled", true);
			SDLayoutHelper.SetProperty(node, "disabledImage", this.DisabledImage);

			return node.OuterXml;
		}

		/// <summary>
		/// Custom buttons are built directly from this node's size, class and image values. Other
		/// button types clone a template chosen by ButtonType and Variant.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonTypeEnum = this.ButtonType;
			if (buttonTypeEnum == ButtonTypeEnum.Custom)
				return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, ImagePosition, Class);

			// Relies on the enum order: any value after Level3 other than Custom has no template
			// and raises an exception.
			if (buttonTypeEnum > ButtonTypeEnum.Level3)
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));

			// The template must exist for this exact type and variant pair, or a designer
			// exception names both values.
			var node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			if (node == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton,
					this.ButtonType.ToString(), this.Variant.ToString()));
			}

			XmlNode xmlNode = node.Clone();
			SDLayoutHelper.SetProperty(xmlNode, "controlName", this.GetControlNameFromId("Action"));
			SDLayoutHelper.SetProperty(xmlNode, "caption", this.GetCaption(layoutRoot));
			SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
			SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
			SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
			SDLayoutHelper.SetProperty(xmlNode, "imagePosition", this.ImagePosition);
			return xmlNode.OuterXml;
		}
		
		/// <summary>
		/// When the setting is on and the layout's operating system is Android, the caption is
		/// upper-cased with invariant culture rules, so "Save" becomes "SAVE". Otherwise it is
		/// returned unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if(this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions 
			   && SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{	
				return this.Caption.ToUpperInvariant();
			}
			
			return this.Caption;
		}

		/// <summary>
		/// Uses the same choices as GetLayout, so actions that produce no template output measure
		/// 0. That covers toolbar actions, Level1 buttons when the setting is off, other types and
		/// missing templates.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actNode = this.Parent as ActionsNode;
			if (actNode != null && actNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;

			XmlNode xmlNode = null;
			if (this.Type == ActionTypeEnum.Button)
			{
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
				    || this.ButtonType != ButtonTypeEnum.Level1)
					xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}

			if (xmlNode == null)
				return 0;

			// The template's height attribute is parsed as an integer; without the attribute the
			// height is 0.
			XmlAttribute attr = xmlNode.Attributes["height"];
			if (attr != null)
				return int.Parse(attr.Value);

			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode rendered as a toolbar; the visibility rules
		/// and layout paths depend on it.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width as text, or null when it is unknown. A Custom button gives its own Width
		/// with a unit, so 120 becomes "120dip". Otherwise the matching template's numeric width
		/// attribute is returned without a unit, such as "48".
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				int maxWitdh = 0;
				XmlAttribute xmlAttr2;
				if (xmlNode != null)
				{
					xmlAttr2 = xmlNode.Attributes["width"];
					// A missing, non-numeric or zero width falls through to the null result.
					if (xmlAttr2 != null && int.TryParse(xmlAttr2.Value, out maxWitdh) && maxWitdh != 0)
							return maxWitdh.ToString();

				}
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ButtonTypeEnum.Custom)
				{
					return string.Format("{0}dip", this.Width);
				}

				var xmlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				int maxWitdh = 0;
				if (xmlNode != null)
				{
					XmlAttribute xmlAttr1 = xmlNode.Attributes["width"];
					if (xmlAttr1 != null && int.TryParse(xmlAttr1.Value, out maxWitdh) && maxWitdh != 0)
						return maxWitdh.ToString();
				}
			}
			// Reached for types other than Image and Button, and whenever no usable template width
			// is found.
			return null;
		}
	}
}
