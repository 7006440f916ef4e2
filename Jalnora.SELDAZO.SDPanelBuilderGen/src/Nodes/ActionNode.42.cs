/*
 * Defines the designer node for a single panel action and turns it into layout markup. Property
 * values go through GetPropertyValue and SetPropertyValue. The defaults for Type, ButtonType and
 * Variant come from the layout definition slot named by the parent ActionsNode. Which properties
 * are shown depends on whether that parent renders as a toolbar and on the current Type and
 * ButtonType. GetLayout builds an XML fragment in one of two ways: it composes it with
 * SDLayoutHelper, or it clones a template action element from the layout root and overwrites its
 * attributes with this node's values.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ActionName", CaptionProperties="InternalName")]
	public partial class ActionNode : BaseStandaloneAction,
		INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows a caption.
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

		/// <summary>
		/// There is no DefaultValue attribute here; the default comes from GetDefaultValue, which
		/// reads the parent's layout slot.
		/// </summary>
		[NodePropertyDefinition,
		 BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		 BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("OnParentChange"),
		 DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}
		#region Button

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("OnParentChange"),
		 DefaultValue(Region_Enum.Left),
		 Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The default comes from GetButtonTypeDefaultValue. Level1, Level2 and Level3 select a
		/// cloned layout template, and Custom builds the markup from Width, Height and the other
		/// properties.
		/// </summary>
		[NodePropertyDefinition,
		 BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		 BaseDesignerNodeVisibleResolver("Type:OnParentChange"),
		 Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// The default comes from GetVariantDefaultValue. Together with ButtonType, it forms the
		/// control name used to find the button template.
		/// </summary>
		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("Type:OnParentChange"),
		 BaseDesignerNodeDefaultValueResolver("OnParentChange"),
		 Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("Type:OnParentChange"),
		 DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}
		#endregion

		/// <summary>
		/// Visibility is decided in IsVisibleProperty: the class is shown inside a toolbar, or for
		/// a Custom button.
		/// </summary>
		[NodePropertyDefinition,
		 BaseClassType(BaseClassTypesEnum.Button),
		 Category("Appearance"),
		 BaseDesignerNodeVisibleResolver("ButtonType:Type"),
		 DefaultValue(""),
		 DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("ButtonType:Type"),
		 Category("Appearance"),
		 DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("ButtonType:Type"),
		 Category("Appearance"),
		 DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("ButtonType:Type"),
		 Category("Appearance"),
		 DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition,
		 BaseDesignerNodeVisibleResolver("OnParentChange"),
		 DefaultValue(ToolbarActionPriority.Normal),
		 Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are resolved here. When a helper yields a non-null
		/// value, that value is used; otherwise, including for every other property name, the base
		/// implementation decides.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			if(propertyName == "Type")
				value = GetTypeDefaultValue();
			else if(propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();
			else
				value = null;

			if (value != null) return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Example: if the parent ActionsNode has LayoutSlotName "X", the nearest
		/// LayoutContentNode's layout definition elements are searched for the actions node whose
		/// InternalName is "X", and its DefaultType is returned. A non-ActionsNode parent, an empty
		/// slot name or no match yields Button. The anonymous object only holds the cast parent for
		/// the lambda.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var a = new
				{
					parent = this.Parent as ActionsNode
				};

				if (string.IsNullOrEmpty(a.parent.LayoutSlotName))
					return ActionTypeEnum.Button;

				LayoutDefinitionActionsNode las = a.parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
												       .GetChildrenByType<LayoutDefinitionActionsNode>()
												       .FirstOrDefault(acts => acts.InternalName == a.parent.LayoutSlotName);

				if (las != null)
				{
					return las.DefaultType;
				}
			}

			return ActionTypeEnum.Button;
		}
		/// <summary>
		/// Follows the same slot lookup as GetTypeDefaultValue but reads DefaultButtonType, falling
		/// back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var a = new
				{
					parent = this.Parent as ActionsNode
				};

				if (string.IsNullOrEmpty(a.parent.LayoutSlotName))
					return ActionNode.ButtonTypeEnum.Level2;

				LayoutDefinitionActionsNode las = a.parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
												       .GetChildrenByType<LayoutDefinitionActionsNode>()
												       .FirstOrDefault(acts => acts.InternalName == a.parent.LayoutSlotName);

				if (las != null)
				{
					return las.DefaultButtonType;
				}
			}

			return ActionNode.ButtonTypeEnum.Level2;
		}
		/// <summary>
		/// Follows the same slot lookup but reads DefaultVariant, falling back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var a = new
				{
					parent = this.Parent as ActionsNode
				};

				if (string.IsNullOrEmpty(a.parent.LayoutSlotName))
					return ActionNode.ButtonVariantEnum.HighPriority;

				LayoutDefinitionActionsNode las = a.parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
												       .GetChildrenByType<LayoutDefinitionActionsNode>()
												       .FirstOrDefault(acts => acts.InternalName == a.parent.LayoutSlotName);

				if (las != null)
				{
					return las.DefaultVariant;
				}
			}

			return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Inside a toolbar, Type, ButtonType, Variant and the image properties are hidden and
		/// Priority is shown. Outside a toolbar, Width, Height and InvisibleMode appear only for a
		/// Custom Button. NoSkip is hidden whenever the parent is an ActionsNode. Names not listed
		/// are visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
				case "Class":
					// For a non-Button type, or a Button that is not Custom, the class is shown
					// only in a toolbar; a Custom button always shows it.
					if (Type != ActionTypeEnum.Button) return this.IsIncludedInToolbar();
					if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom) return true;
					return this.IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					if (this.IsIncludedInToolbar()) return false;
					return Type == ActionTypeEnum.Button;
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (this.IsIncludedInToolbar()) return false;
					return Type == ActionTypeEnum.Image;
				case "Width":
				case "Height":
				case "InvisibleMode":
					if (this.Type != ActionNode.ActionTypeEnum.Button) return false;
					if (this.ButtonType != ActionNode.ButtonTypeEnum.Custom) return false;
					return !this.IsIncludedInToolbar();
				case "NoSkip":
					return !(Parent is ActionsNode);
			}

			return true;
		}

		/// <summary>
		/// Example: ButtonType Level2 with Variant HighPriority gives "Action_Level2_HighPriority",
		/// the controlName searched for in the layout root.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType + "_" + Variant;
		}
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check comes first, so a toolbar action ignores Type entirely. A Level1
		/// button returns null, meaning no markup, unless GenerateLevel1ActionsInLayout is set.
		/// Types other than Button and Image throw.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionTypeEnum actionType = Type;
			ActionsNode parActions = Parent as ActionsNode;

			if (parActions != null && parActions.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}

			if (actionType == ActionTypeEnum.Button)
			{
				if (!((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout &&
					ButtonType == ButtonTypeEnum.Level1)
				{
					return null;
				}
				return GetLayoutForButtonAction(layoutRoot);
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}

			throw new SDPanelDesignerException(
				string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps the action markup between a begin item carrying the Priority and an end item. It
		/// always uses the helper rather than a template, whatever the ButtonType.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			sb.Append(SDLayoutHelper.Action(
						this.GetControlNameFromId("Action"),
						this.GetEventNameFromId("Event"),
						this.Width,
						this.Height,
						this.GetCaption(layoutRoot),
						true,
						this.InvisibleMode,
						true,
						this.Image,
						this.DisabledImage,
						this.ImagePosition,
						this.Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());

			return sb.ToString();
		}

		/// <summary>
		/// Requires an "Action_Image" template in the layout root, otherwise it throws. The caption
		/// is cleared because an image action shows no text.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode ret = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (ret == null)
			{
				throw new SDPanelDesignerException(
				string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton,
				ButtonType.ToString(), Variant.ToString()));
			}

			// XmlNode.Clone copies the whole subtree, so the attribute changes below leave the
			// shared template in layoutRoot untouched for other actions.
			ret = ret.Clone();
			SDLayoutHelper.SetProperty(ret, "controlName", this.GetControlNameFromId("Action"));
			SDLayoutHelper.SetProperty(ret, "caption", string.Empty);
			SDLayoutHelper.SetProperty(ret, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(ret, "image", Image);
			SDLayoutHelper.SetProperty(ret, "enabled", true);
			SDLayoutHelper.SetProperty(ret, "disabledImage", DisabledImage);

			return ret.OuterXml;
		}

		/// <summary>
		/// Level1 to Level3 buttons clone the template matching ButtonType and Variant. Custom
		/// builds markup from the node's own properties and uses Caption directly, without the
		/// Android handling in GetCaption. Any other ButtonType throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode ret;

			ButtonTypeEnum bt = this.ButtonType;
			if (bt == ButtonTypeEnum.Level1 ||
				bt == ButtonTypeEnum.Level2 ||
				bt == ButtonTypeEnum.Level3)
			{
				ret = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (ret == null)
				{
					throw new SDPanelDesignerException(
					string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton,
					ButtonType.ToString(), Variant.ToString()));
				}

				ret = ret.Clone();
			}
			else if (bt == ButtonTypeEnum.Custom)
			{
				return SDLayoutHelper.Action(
					this.GetControlNameFromId("Action"),
					this.GetEventNameFromId("Event"),
					this.Width,
					this.Height,
					this.Caption,
					true,
					this.InvisibleMode,
					true,
					this.Image,
					this.DisabledImage,
					this.ImagePosition,
					this.Class);
			}
			else
			{
				throw new SDPanelDesignerException(
					string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
			}

			// These attributes override what the template carried. Unlike the image action,
			// imagePosition is also set here.
			SDLayoutHelper.SetProperty(ret, "controlName", this.GetControlNameFromId("Action"));
			SDLayoutHelper.SetProperty(ret, "caption", this.GetCaption(layoutRoot));
			SDLayoutHelper.SetProperty(ret, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(ret, "image", this.Image);
			SDLayoutHelper.SetProperty(ret, "enabled", true);
			SDLayoutHelper.SetProperty(ret, "disabledImage", this.DisabledImage);
			SDLayoutHelper.SetProperty(ret, "imagePosition", this.ImagePosition);

			return ret.OuterXml;
		}

		/// <summary>
		/// The caption is upper-cased only when the layout's target OS is Android and
		/// CapitalizeAndroidActionDescriptions is on; otherwise Caption is returned unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
			{
				return Caption.ToUpper();
			}

			return Caption;
		}

		/// <summary>
		/// Toolbar actions return 0. Otherwise the height attribute of the matching template is
		/// read, skipping Level1 buttons under the same setting GetLayout uses. A missing template
		/// or attribute yields 0, and int.Parse throws if the value is not an integer.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			if (this.IsIncludedInToolbar())
				return 0;

			XmlNode jButton = null;
			ActionTypeEnum actionType = Type;

			//Button
			if (actionType == ActionTypeEnum.Button)
			{
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout ||
					ButtonType != ActionNode.ButtonTypeEnum.Level1)
				{
					jButton = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (actionType == ActionTypeEnum.Image)
			{
				//Image
				jButton = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (jButton == null)
				return 0;

			XmlAttribute a = jButton.Attributes["height"];
			if (a == null)
				return 0;

			return int.Parse(a.Value);
		}

		/// <summary>
		/// The parent must be an ActionsNode whose Render is Toolbar; any other parent counts as
		/// not in a toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}
	}
}
