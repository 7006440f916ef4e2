/*
 * Models one action in a panel designer tree: it keeps its settings in a property bag, works out
 * defaults and property visibility from its parent and type, and turns itself into layout markup.
 * Defaults for Type, ButtonType and Variant come from the layout definition's actions slot whose
 * name matches the parent's LayoutSlotName, with fixed fallbacks. GetLayout picks a toolbar,
 * button or image path. The button and image paths clone a template action element from the layout
 * root, found by a control name built from ButtonType and Variant, and overwrite its attributes.
 * The height and width estimates read the same templates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.Resolvers;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
				: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows something in the tree.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				else
				{
					return InternalName;
				}
			}
		}

		#region Properties

		/// <summary>
		/// It has no DefaultValue attribute, so its default comes from GetDefaultValue, which looks
		/// it up through the parent's layout slot.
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
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Layout")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		#region Action properties

		/// <summary>
		/// Like Type, its default is computed: it comes from the matching layout slot, or is Level2
		/// when no slot applies.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		#region Type = Image

		/// <summary>
		/// IsVisibleProperty shows this only for Image actions that are not in a toolbar.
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

		#region Type = Button and ButtonType = Custom

		/// <summary>
		/// IsVisibleProperty shows this for Custom buttons and for every toolbar action, because
		/// the toolbar markup always passes Class.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Web)]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used as-is in Custom button markup and, with a dip suffix, as the estimated width; 0 is
		/// the default.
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

		#endregion

		#region Type = Button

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

		#endregion

		#region Type = Button or Image and Action belongs to Toolbar

		/// <summary>
		/// IsVisibleProperty shows this only when the parent renders as a toolbar; it is passed to
		/// BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		#endregion

		#endregion

		#region Overrides

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Type, ButtonType and Variant are computed here. Any other property, or a null computed
		/// value, goes to the base implementation.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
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
				default:
					value = null;
					break;
			}

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Lookup chain: parent ActionsNode with a non-empty LayoutSlotName, then the nearest
		/// LayoutContentNode ancestor, then its layout definition elements, then the first
		/// LayoutDefinitionActionsNode whose InternalName equals the slot name. Any other parent,
		/// an empty slot name or no match gives Button.
		/// </summary>
		private Object GetTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				if (!String.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var actions = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (actions != null)
						return actions.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue, with Level2 as the fallback. A change
		/// to the matching rule must be made in all three helpers.
		/// </summary>
		private Object GetButtonTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				if (!String.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var actions = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (actions != null)
						return actions.DefaultButtonType;
				}
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, with HighPriority as the fallback.
		/// </summary>
		private Object GetVariantDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode parent = Parent as ActionsNode;
				if (!String.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var actions = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (actions != null)
						return actions.DefaultVariant;
				}
			}
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility depends on Type, ButtonType and whether the parent renders as a toolbar.
		/// Example: a Custom button under a toolbar hides Width and Height (the Custom branch
		/// returns !IsIncludedInToolbar(), which is false) but shows Class. Properties not listed
		/// are visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !IsIncludedInToolbar();
				case "NoSkip":
					// NoSkip is offered only when the action is not inside an ActionsNode.
					return !(Parent is ActionsNode);
				case "InvisibleMode":
				case "Width":
				case "Height":
					if (Type != ActionTypeEnum.Button || ButtonType != ButtonTypeEnum.Custom)
						return false;
					else
						return !IsIncludedInToolbar();

				case "Class":
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;
				case "Priority":
					return (IsIncludedInToolbar());
				case "ImagePosition":
				case "Image":
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
			}
			return (true);
		}

		#endregion

		#region Layout

		/// <summary>
		/// Enum names form the id. For example, Level2 with HighPriority gives
		/// "Action_Level2_HighPriority", which is matched against the controlName attribute in the
		/// layout definition.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Any ActionsNode parent whose Render is not Hidden gets toolbar markup, whatever the
		/// Type. Otherwise a Level1 button yields null unless GenerateLevel1ActionsInLayout is set.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;

			if (parent != null && parent.Render != ActionsNode.ActionsRender_Enum.Hidden)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}

			ActionTypeEnum type = Type;

			if (type == ActionTypeEnum.Button)
			{
				if (ButtonType == ButtonTypeEnum.Level1 && !FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
				{
					return null;
				}

				return GetLayoutForButtonAction(layoutRoot);
			}
			else if (type == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}

			// Reached for any Type other than Button or Image; the message carries the node name.
			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Wraps the action markup between begin and end action bar item markers, using Priority.
		/// The caption goes through GetCaption, so Android capitalization applies here.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder output = new StringBuilder();
			output.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			output.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			output.Append(SDLayoutHelper.EndActionBarItem());

			return output.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The template is looked up anywhere under layoutRoot; SelectSingleNode returns the
			// first match in document order.
			XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (node != null)
			{
				// The clone keeps edits off the layout definition, which later lookups read again.
				node = node.Clone();
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
				// Image actions get an empty caption, and unlike the button path they do not set
				// imagePosition.
				SDLayoutHelper.SetProperty(node, "caption", String.Empty);
				SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(node, "image", Image);
				SDLayoutHelper.SetProperty(node, "enabled", true);
				SDLayoutHelper.SetProperty(node, "disabledImage", DisabledImage);
			}
			else
				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));

			return node.OuterXml;
		}

		/// <summary>
		/// Custom buttons are built directly from node properties with the raw Caption, so no
		/// Android capitalization applies. Level1 to Level3 start from a cloned template and
		/// overwrite its attributes. Any other ButtonType throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum types = ButtonType;
			XmlNode node = null;

			switch (types)
			{
				case ButtonTypeEnum.Custom:
					return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					if (node != null)
					{
						node = node.Clone(); //Clone the found XmlNode, otherwise modifying the properties would modify the values from the Definition XmlNode instance.
					}
					else
					{
						throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
					}
					SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(node, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(node, "image", Image);
					SDLayoutHelper.SetProperty(node, "enabled", true);
					SDLayoutHelper.SetProperty(node, "disabledImage", DisabledImage);
					SDLayoutHelper.SetProperty(node, "imagePosition", ImagePosition);
					return node.OuterXml;
			}

			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, Name));
		}

		/// <summary>
		/// Upper-cases with invariant culture only when the layout's operating system is Android
		/// and CapitalizeAndroidActionDescriptions is on; otherwise Caption is returned unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android)
			{
				if (settings.CapitalizeAndroidActionDescriptions)
				{
					return Caption.ToUpperInvariant();
				}
			}
			return Caption;
		}

		#endregion

		#region Layout properties resolution

		/// <summary>
		/// Returns 0 when the action is in a non-hidden ActionsNode, when a Level1 button is not
		/// generated, or when the template or its height attribute is missing. For example,
		/// height="48" gives 48. A non-integer value makes Int32.Parse throw.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = Parent as ActionsNode;
			if (parent != null && parent.Render != ActionsNode.ActionsRender_Enum.Hidden)
				return 0;

			XmlNode node = null;
			ActionTypeEnum type = Type;

			if (type == ActionTypeEnum.Button)
			{
				// Mirrors the Level1 skip in GetLayout, so a Level1 button that produces no markup
				// also adds no height.
				if (ButtonType != ButtonTypeEnum.Level1 || FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
					node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
			{
				node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (node == null)
				return 0;
			XmlAttribute heightAttribute = node.Attributes["height"];
			return heightAttribute == null ? 0 : Int32.Parse(heightAttribute.Value);
		}

		/// <summary>
		/// Only Render == Toolbar counts here, although GetLayout uses toolbar markup for every
		/// non-Hidden render mode.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a string: a Custom button gives "{Width}dip" (for example, Width 120 gives
		/// "120dip"), and template buttons and images give the bare width attribute. It returns
		/// null when the template or attribute is missing, not an integer, or zero. Unlike the
		/// height estimate, it does not check toolbar placement or Level1 generation.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int estimatedWidth;

			if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
			{
				return String.Format("{0}dip", Width);
			}
			else if (Type == ActionTypeEnum.Button)
			{
				XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (node == null || node.Attributes == null)
					return null;

				XmlAttribute widthAttribute = node.Attributes["width"];
				if (widthAttribute == null || widthAttribute.Value == null ||
						!Int32.TryParse(widthAttribute.Value, out estimatedWidth))
					return null;

				// A zero width falls through to the final null, meaning there is no estimate.
				if (estimatedWidth != 0)
					return estimatedWidth.ToString();
			}
			else if (Type == ActionTypeEnum.Image)
			{
				XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				if (node == null || node.Attributes == null)
					return null;

				XmlAttribute widthAttribute = node.Attributes["width"];
				Int32 imageWidth = 0;
				if (widthAttribute == null || widthAttribute.Value == null ||
						!Int32.TryParse(widthAttribute.Value, out imageWidth))
					return null;

				if (imageWidth != 0)
					return imageWidth.ToString();
			}

			return null;
		}

		#endregion
	}
}
