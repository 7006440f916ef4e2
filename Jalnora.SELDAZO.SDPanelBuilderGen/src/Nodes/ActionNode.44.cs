/*
 * Defines the designer node for a single action, which renders as a button, as an image, or as a
 * toolbar item when its parent ActionsNode renders as a toolbar. When the parent names a layout
 * slot, the defaults for Type, ButtonType and Variant come from the matching actions entry in the
 * layout definition; otherwise fixed fallbacks apply. Which properties the designer shows depends
 * on Type, ButtonType and whether the action sits in a toolbar. GetLayout returns an XML string:
 * Level1–Level3 buttons and image actions copy a template action element found in layoutRoot by
 * controlName and overwrite its attributes, while custom buttons and toolbar items are built
 * through SDLayoutHelper.Action. The height and width estimates read the same template elements,
 * so they stay consistent with the generated markup.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.ModelViewCommand.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using LanviRa.Utils;
using Artech.Core.Framework.Services.Commands;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{

		#region Constructor

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) :
			base(parent, formDesignerPart)
		{
		}

		#endregion

		#region Definition of model Properties

		/// <summary>
		/// The designer caption is the action's InternalName; an empty or null name falls back to
		/// the base caption.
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
				base.SetPropertyValue("Type", value);
			}
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip { get { return base.GetPropertyValue<bool>("NoSkip"); } set { base.SetPropertyValue("NoSkip", value); } }

		[DefaultValue(Region_Enum.Left), Category("Layout")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region { get { return base.GetPropertyValue<Region_Enum>("Region"); } set { base.SetPropertyValue("Region", value); } }

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType { get { return base.GetPropertyValue<ButtonTypeEnum>("ButtonType"); } set { base.SetPropertyValue("ButtonType", value); } }

		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant { get { return base.GetPropertyValue<ButtonVariantEnum>("Variant"); } set { base.SetPropertyValue("Variant", value); } }

		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition { get { return base.GetPropertyValue<ImagePositionEnum>("ImagePosition"); } set { base.SetPropertyValue("ImagePosition", value); } }

		[Category("Appearance")]
		[DefaultValue("")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public ClassType Class { get { return base.GetPropertyValue<ClassType>("Class"); } set { base.SetPropertyValue("Class", value); } }

		[Category("Appearance")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width { get { return base.GetPropertyValue<int>("Width"); } set { base.SetPropertyValue("Width", value); } }

		[Category("Appearance")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height { get { return base.GetPropertyValue<int>("Height"); } set { base.SetPropertyValue("Height", value); } }

		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode { get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { base.SetPropertyValue("InvisibleMode", value); } }

		[DefaultValue(ToolbarActionPriority.Normal), Category("Toolbar properties")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ToolbarActionPriority Priority { get { return base.GetPropertyValue<ToolbarActionPriority>("Priority"); } set { base.SetPropertyValue("Priority", value); } }

		#endregion


		#region Validation Methods

		/// <summary>
		/// Every action node counts as included, whatever its parent or settings.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Supplies computed defaults for Variant, ButtonType and Type from the enclosing layout
		/// slot. Any other property, or a null computed value, is delegated to the base resolver,
		/// whose result is returned.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Variant":
					{
						value = GetVariantDefaultValue();
						break;
					}
				case "ButtonType":
					{
						value = GetButtonTypeDefaultValue();
						break;
					}
				case "Type":
					{
						value = GetTypeDefaultValue();
						break;
					}
				default:
					{
						value = null;
						break;
					}
			}
			if (value == null)
			{
				return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		/// <summary>
		/// Within the layout definition of the enclosing LayoutContentNode, finds the first
		/// LayoutDefinitionActionsNode whose InternalName equals the parent's LayoutSlotName and
		/// uses its DefaultType. With no ActionsNode parent, an empty slot name or no match, the
		/// default is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var actions = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actions.LayoutSlotName))
				{
					var  layoutActionCollection = actions.GetParent<LayoutContentNode>()
																   .GetLayoutDefinitionUIElements()
																   .GetChildrenByType<LayoutDefinitionActionsNode>()
																   .FirstOrDefault(acts => acts.InternalName == actions.LayoutSlotName);

					if (layoutActionCollection != null)
					{
						return layoutActionCollection.DefaultType;
					}
				}

			}

			return ActionTypeEnum.Button;
			
		}
		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, but reads DefaultButtonType and falls back to
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var actions = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actions.LayoutSlotName))
				{
					var  layoutActionCollection = actions.GetParent<LayoutContentNode>()
																   .GetLayoutDefinitionUIElements()
																   .GetChildrenByType<LayoutDefinitionActionsNode>()
																   .FirstOrDefault(acts => acts.InternalName == actions.LayoutSlotName);

					if (layoutActionCollection != null)
					{
						return layoutActionCollection.DefaultButtonType;
					}
				}
			}
			
			return ButtonTypeEnum.Level2;

		}
		/// <summary>
		/// Same slot lookup again, reading DefaultVariant and falling back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				var actions = this.Parent as ActionsNode;

				if (!string.IsNullOrEmpty(actions.LayoutSlotName))
				{

					var layoutActionCollection = actions.GetParent<LayoutContentNode>()
																   .GetLayoutDefinitionUIElements()
																   .GetChildrenByType<LayoutDefinitionActionsNode>()
																   .FirstOrDefault(acts => acts.InternalName == actions.LayoutSlotName);

					if (layoutActionCollection != null)
					{
						return layoutActionCollection.DefaultVariant;
					}
				}
				
			}
			return ButtonVariantEnum.HighPriority;

		}

		/// <summary>
		/// Decides which properties the designer shows. For example, Class appears for a Button
		/// whose ButtonType is Custom, and also for any toolbar item, while Width, Height and
		/// InvisibleMode appear only for a custom button outside a toolbar. Properties not listed
		/// are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{

			switch (propertyName)
			{
				case "Class":
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();

				case "Width":
				case "InvisibleMode":
				case "Height":
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();

				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;

				case "ButtonType":
				case "Variant":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;

				// NoSkip is shown only when the parent is not an ActionsNode.
				case "NoSkip":
					return !(this.Parent is ActionsNode);

				case "Type":
					return !this.IsIncludedInToolbar();

				// Priority matters only to toolbar items, so it is the one property shown
				// exclusively in a toolbar.
				case "Priority":
					return this.IsIncludedInToolbar();
			}
			return true;
		}


		#endregion


		#region GetLayout

		#region Support Methods

		/// <summary>
		/// Builds the controlName of the template button in the layout definition. For example,
		/// ButtonType Level2 and Variant HighPriority give "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return string.Concat("Action_", this.ButtonType.ToString(), "_", this.Variant.ToString());
		}

		/// <summary>
		/// Every image action uses the same template controlName, whatever its ButtonType or
		/// Variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		#endregion

		#region ISDLayoutGenerator Members
		/// <summary>
		/// A toolbar parent takes precedence over Type: in that case the loop body returns toolbar
		/// markup on its first pass. Otherwise Type selects the button or image path.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actions;
			while ((actions = this.Parent as ActionsNode)!=null && actions.Render==ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			var type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				// When the GenerateLevel1ActionsInLayout setting is off, Level1 buttons produce no
				// markup and null is returned. GetEstimatedHeight applies the same rule, so their
				// height counts as 0.
				if ((!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout) && (this.ButtonType == ButtonTypeEnum.Level1))
				{
					return null;
				}
				return this.GetLayoutForButtonAction(layoutRoot);
			}
			else if (type == ActionTypeEnum.Image)
			{
				return this.GetLayoutForImageAction(layoutRoot);
			}
			else
			{
				// Any Type other than Button or Image cannot be rendered and raises a designer
				// exception naming the node.
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Wraps the action element between begin and end action-bar markers that carry the toolbar
		/// Priority. The caption goes through GetCaption, so Android capitalization applies here as
		/// well.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layout = new StringBuilder();
			layout.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			layout.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			layout.Append(SDLayoutHelper.EndActionBarItem());
			return layout.ToString();
		}

		/// <summary>
		/// Uses the single "Action_Image" template and throws if layoutRoot does not contain it.
		/// The loop returns on its first successful lookup.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode node;
			while (true)
			{
				node = (XmlElement)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				if (node == null)
				{
					break;
				}
				// The attributes are set on a clone, so the template element inside layoutRoot
				// stays unchanged for later actions that use it.
				node = node.Clone();
				node.SetProperty("controlName", GetControlNameFromId("Action"));
				// Image actions carry an empty caption, and the rendered image comes from Image
				// and DisabledImage.
				node.SetProperty("caption", String.Empty);
				node.SetProperty("onClickEvent", this.GetEventNameFromId("Event"));
				node.SetProperty("image", this.Image);
				node.SetProperty("enabled", true);
				node.SetProperty("disabledImage", this.DisabledImage);
				node.SetProperty("imagePosition", this.ImagePosition);
				return node.OuterXml;
			}
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Level1–Level3 buttons are rendered from the template matching their ButtonType and
		/// Variant, and a missing template is an error. Custom buttons skip the template and use
		/// Width, Height, InvisibleMode and Class directly.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;
			XmlNode node = null;
			switch (buttonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					{
						node = (XmlElement)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
						if (node != null)
						{
							// Cloning keeps the shared template in layoutRoot untouched while its
							// attributes are replaced for this action.
							node = node.Clone();
							node.SetProperty("controlName", GetControlNameFromId("Action"));
							node.SetProperty("caption", GetCaption(layoutRoot));
							node.SetProperty("onClickEvent", this.GetEventNameFromId("Event"));
							node.SetProperty("image", this.Image);

							node.SetProperty("enabled", true);

							node.SetProperty("disabledImage", this.DisabledImage);
							node.SetProperty("imagePosition", this.ImagePosition);

							return node.OuterXml;
						}
						else
						{
							throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
						}

					}
				case ButtonTypeEnum.Custom:
					// Caption is passed as is here, so the Android capitalization done by
					// GetCaption does not affect custom buttons.
					return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
				default:
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Upper-cases the caption only when the layout targets Android and the
		/// CapitalizeAndroidActionDescriptions setting is on; otherwise the caption is returned
		/// unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
	
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
			{	
				return this.Caption.ToUpper();
			}

		return this.Caption;
		}
		#endregion

		#region ISDLayoutGenerator Members
		/// <summary>
		/// Toolbar items report 0, since they do not take part in the layout height. Otherwise the
		/// estimate is the height attribute of the template the action would copy.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actions = (this.Parent as ActionsNode);
			if (actions != null && actions.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			XmlNode node = null;
			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				// Mirrors the Level1 rule in GetLayout: when Level1 actions are not generated, no
				// template is looked up and the estimate stays 0.
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					node = (XmlElement)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				node = (XmlElement)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}
			if (node != null)
			{
				XmlAttribute attribute = node.Attributes["height"];
				if (attribute != null)
				{
					// A height attribute that is not an integer makes int.Parse throw, rather than
					// yielding 0.
					return int.Parse((string)attribute.Value);
				}
				else
				{
					return 0;
				}
			}
			else
			{
				// A missing template or a missing height attribute both give an estimate of 0.
				return 0;
			}
		}
		#endregion

		/// <summary>
		/// True only when the direct parent is an ActionsNode rendered as a toolbar; deeper
		/// ancestors are not checked.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width string, or null when none is known. A custom button yields its own Width
		/// with a unit, so 120 becomes "120dip". Template widths are returned as bare numbers, such
		/// as "80".
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
			{
				return string.Format("{0}dip", this.Width);
			}
			if (this.Type == ActionTypeEnum.Button)
			{
				XmlAttribute attribute;
				int width = 0;
				XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (node != null)
				{

					attribute = (XmlAttribute)node.Attributes["width"];
					// A missing, non-numeric or zero width attribute falls through to the final
					// null.
					if ((attribute != null) && int.TryParse((string)attribute.Value, out width) && width != 0)
					{
						return width.ToString();
					}
				}
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				XmlAttribute attribute;
				int width = 0;
				XmlNode node = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				if (node != null)
				{
					attribute = (XmlAttribute)node.Attributes["width"];
					if ((attribute != null) && int.TryParse((string)attribute.Value, out width) && width != 0)
					{
						return width.ToString();
					}

				}
			}
			// Null is also the result for any Type other than Button or Image.
			return null;
		}

		#endregion
	}
}
