/*
 * Defines a designer node for one panel action: its editable properties, how their defaults and
 * visibility depend on the parent actions node and the layout definition, and how the action turns
 * into layout markup. Defaults for Type, ButtonType and Variant come from the
 * LayoutDefinitionActionsNode whose InternalName matches the parent ActionsNode's LayoutSlotName,
 * with fixed fallbacks. Property visibility and layout generation both branch first on whether the
 * parent renders as a toolbar, then on Type and ButtonType. Layout output either clones a template
 * action element from layoutRoot and rewrites its attributes, or builds new markup through
 * SDLayoutHelper.Action. The template is found by a control id built from ButtonType and Variant.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Helpers.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UI.ImageTypeEditor;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(ObjectDesigner.UDM.BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		/// <summary>
		/// Labels the node by its InternalName when one is set; with a null or empty name the base
		/// caption is used instead.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return this.InternalName;
			}
		}

		/// <summary>
		/// The default comes from GetTypeDefaultValue through GetDefaultValue, and
		/// IsVisibleProperty hides this property for toolbar actions.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { base.SetPropertyValue("Type", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { base.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set { base.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The default comes from GetButtonTypeDefaultValue. The property is shown only for
		/// non-toolbar actions of Type Button, and its value is part of the template control id.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return base.GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { base.SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// The default comes from GetVariantDefaultValue. Together with ButtonType it selects the
		/// layout template, so a combination missing from the layout definition makes generation
		/// throw.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return base.GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { base.SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return base.GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { base.SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for Custom buttons and for toolbar actions, the two paths that pass Class to
		/// SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[DefaultValue("")]
		[DefaultResolver(typeof(Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[Category("Appearance")]
		public ObjectDesigner.Types.ClassType Class
		{
			get { return base.GetPropertyValue<ObjectDesigner.Types.ClassType>("Class"); }
			set { base.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used only when markup is built from properties. For Custom buttons GetEstimatedWidth
		/// reports it with a dip suffix, e.g. 120 gives "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Width
		{
			get { return base.GetPropertyValue<int>("Width"); }
			set { base.SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Height
		{
			get { return base.GetPropertyValue<int>("Height"); }
			set { base.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { base.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Passed to BeginActionBarItem, so it only matters for actions in a toolbar, where
		/// IsVisibleProperty shows it.
		/// </summary>
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get { return base.GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { base.SetPropertyValue("Priority", value); }
		}

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Variant, Type and ButtonType get computed defaults. Any other name leaves value
		/// null and falls through to the base implementation, which then decides both the value and
		/// the return.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Variant":
					value = this.GetVariantDefaultValue();
					break;
				case "Type":
					value = this.GetTypeDefaultValue();
					break;
				case "ButtonType":
					value = this.GetButtonTypeDefaultValue();
					break;
				default:
					value = null;
					break;
			}

			if (value == null)
				return base.GetDefaultValue(propertyName, properties, out value);
			return true;
		}

		/// <summary>
		/// Uses the DefaultType of the layout definition's actions slot named by the parent's
		/// LayoutSlotName. With no ActionsNode parent, an empty slot name or no matching slot,
		/// Button is returned.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					// Walks up to the enclosing LayoutContentNode, takes its layout definition UI
					// elements and picks the first actions definition with the same name, so a
					// duplicated name resolves to the earlier child.
					LayoutDefinitionActionsNode layoutActions = ((ObjectDesigner.UDM.BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

					if (layoutActions != null)
						return layoutActions.DefaultType;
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
				ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutActions = ((ObjectDesigner.UDM.BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

					if (layoutActions != null)
						return layoutActions.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, but reads DefaultVariant and falls back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutActions = ((ObjectDesigner.UDM.BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

					if (layoutActions != null)
						return layoutActions.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Decides which properties are shown. For example, a Custom button outside a toolbar shows
		/// Class, Width, Height and InvisibleMode, while an Image action shows Image, DisabledImage
		/// and ImagePosition. Names not handled here stay visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !this.IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					if (this.IsIncludedInToolbar())
						return false;
					switch (this.Type)
					{
						case ActionTypeEnum.Button:
							return true;
						default:
							return false;
					}
				// Class is shown for a Custom button; otherwise it is shown only inside a toolbar,
				// whatever the Type.
				case "Class":
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
						return true;
					return this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
				// NoSkip is hidden under any ActionsNode parent, whatever its render mode.
				case "NoSkip":
					return !(this.Parent is ActionsNode);
				case "Width":
				case "Height":
				case "InvisibleMode":
					if (this.Type != ActionTypeEnum.Button)
						return false;
					if (this.ButtonType != ButtonTypeEnum.Custom)
						return false;
					return !this.IsIncludedInToolbar();
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (this.IsIncludedInToolbar())
						return false;
					return this.Type == ActionTypeEnum.Image;
			}
			return true;
		}

		/// <summary>Gets the button action layout object control id.</summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			// Builds the template key. For example, ButtonType Level2 with Variant HighPriority
			// gives "Action_Level2_HighPriority", which must equal a controlName in the layout
			// definition.
			return string.Concat("Action_", this.ButtonType.ToString(), "_", this.Variant.ToString());
		}

		/// <summary>Gets the image action layout object control id.</summary>
		private string GetImageActionLayoutObjectControlId()
		{
			// Image actions share one template, independent of ButtonType and Variant.
			return "Action_Image";
		}

		/// <summary>
		/// A toolbar parent takes precedence over Type. A Button action produces markup when
		/// GenerateLevel1ActionsInLayout is on, or otherwise only when ButtonType is not None; if
		/// neither holds it returns null and nothing is emitted. Types other than Button and Image
		/// raise SDPanelDesignerException.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = base.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			switch (Type)
			{
				case ActionTypeEnum.Button:
					if (((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
					{
						return this.GetLayoutForButtonAction(layoutRoot);
					}
					if (ButtonType != ButtonTypeEnum.None)
					{
						return this.GetLayoutForButtonAction(layoutRoot);
					}
					return null;
				case ActionTypeEnum.Image:
					return this.GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			// The item's markup is the Begin output, then the action, then the End output, in that
			// order. The Begin call carries the action's Priority.
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			// Toolbar actions are built from the node's own properties rather than from a
			// template, and use GetCaption so the capitalization setting applies.
			stringBuilder.Append(SDLayoutHelper.Action(
				base.GetControlNameFromId("Action"), 
				base.GetEventNameFromId("Event"),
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

			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
			return stringBuilder.ToString();
		}


		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The template lookup is an XPath search anywhere under layoutRoot for an action
			// element with the image control id.
			XmlNode xmlNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (xmlNode != null)
			{
				// Cloning leaves the template in layoutRoot unchanged, so every image action
				// rewrites its own copy.
				xmlNode = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode, "controlName", base.GetControlNameFromId("Action"));
				// Image actions always get an empty caption.
				SDLayoutHelper.SetProperty(xmlNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(xmlNode, "onClickEvent", base.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlNode, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode, "disabledImage", this.DisabledImage);
				return xmlNode.OuterXml;
			}
			// A missing template stops generation with an exception instead of emitting nothing.
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
		}

		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonTypeEnum = this.ButtonType;
			// Button types ordered at or below Level2 in ButtonTypeEnum come from a layout
			// template. Custom is built from properties, and any other value throws.
			if (buttonTypeEnum <= ButtonTypeEnum.Level2)
			{
				XmlNode xmlNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (xmlNode == null)
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				}
				// The clone keeps the shared template intact for other actions using the same
				// ButtonType and Variant.
				XmlNode xmlNode2 = xmlNode.Clone();
				SDLayoutHelper.SetProperty(xmlNode2, "controlName", base.GetControlNameFromId("Action"));
				// The caption goes through GetCaption, so it may be upper-cased.
				SDLayoutHelper.SetProperty(xmlNode2, "caption", this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(xmlNode2, "onClickEvent", base.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(xmlNode2, "image", this.Image);
				SDLayoutHelper.SetProperty(xmlNode2, "enabled", true);
				SDLayoutHelper.SetProperty(xmlNode2, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty(xmlNode2, "imagePosition", this.ImagePosition);
				return xmlNode2.OuterXml;
			}
			if (buttonTypeEnum == ButtonTypeEnum.Custom)
			{
				// Custom buttons pass Caption directly, so the capitalization done in GetCaption
				// does not apply here.
				return SDLayoutHelper.Action(
					base.GetControlNameFromId("Action"),
					base.GetEventNameFromId("Event"),
					this.Width,
					this.Height,
					this.Caption,
					true,
					this.InvisibleMode,
					true,
					this.Image,
					this.DisabledImage,
					this.ImagePosition,
					this.Class
				);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
		}
		/// <summary>Gets the caption.</summary>
		/// <param name="layoutRoot">The layout root.</param>
		/// <returns>The caption.</returns>
		private string GetCaption(XmlNode layoutRoot)
		{
			// Upper-cases the caption only when the layout's operating system resolves to
			// SDOSEnum.Android and CapitalizeAndroidActionDescriptions is on, e.g. "Save" becomes
			// "SAVE". Otherwise the caption is returned unchanged.
			SDPanelDesignerSettings settings = ((FormDesignerPart)FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((KBObjectPart)this.FormDesignerPart).Model) == SDOSEnum.Android)
			{
				if (settings.CapitalizeAndroidActionDescriptions)
				{
					return this.Caption.ToUpper();
				}
			}
			// Puts the action caption as default
			return this.Caption;
		}
		/// <summary>Gets the estimated height.</summary>
		/// <param name="layoutRoot">The layout root.</param>
		/// <returns>The estimated height.</returns>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			// Follows GetLayout's choice of template. Toolbar actions, and Button actions that
			// GetLayout would skip, report 0. Otherwise the result is the template's height
			// attribute, or 0 when the template or the attribute is missing. int.Parse throws on a
			// non-numeric height.
			XmlNode node;
			ActionTypeEnum type;
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if ((actionsNode != null) && (actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar))
			{
				return 0;
			}
			node = null;
			type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				if (((FormDesignerPart)base.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
					|| (this.ButtonType != ButtonTypeEnum.None))
				{
					node = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				node = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			if (node != null)
			{
				XmlAttribute attribute = node.Attributes["height"];
				if (attribute != null)
				{
					return int.Parse(attribute.Value);
				}
			}
			return 0;
		}

		/// <summary>Ises the included toolbar.</summary>
		/// <returns>True if included toolbar, false if not.</returns>
		internal bool IsIncludedInToolbar()
		{
			// True only when the parent is an ActionsNode rendered as Toolbar. IsVisibleProperty
			// uses this to swap between toolbar properties and layout properties.
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>Gets the estimated width.</summary>
		/// <param name="layoutRoot">The layout root.</param>
		/// <returns>The estimated width.</returns>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
		    // Custom buttons report their Width with a dip suffix. Template-based actions report
		    // the template's width attribute as a bare number, or null. Types other than Button
		    // and Image return null.
		    if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
		    {
		        return String.Format("{0}dip", this.Width);
		    }

		    if (this.Type == ActionTypeEnum.Button && this.ButtonType != ButtonTypeEnum.Custom)
		    {
		        // When the template is missing there is no width to read, so null is returned,
		        // as the height estimate does.
		        var button = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
		        var intWidth = 0;
		        var widthNode = button != null ? button.Attributes["width"] : null;
		        if (widthNode != null)
		        {
		            var widthValue = (string)widthNode.Value;
                    // A width of "0" or a non-numeric value counts as no width, so null is
                    // returned rather than "0".
                    if (int.TryParse(widthValue, out intWidth))
                        if (intWidth != 0)
                            return intWidth.ToString();
                }
		        return null;
            }

            if (this.Type == ActionTypeEnum.Image)
            {
                // Image actions read the width from the shared image template.
                var button = (XmlNode)layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
                var intWidth = 0;
                var widthNode = button.Attributes["width"];
                if (widthNode != null)
                {
                    var widthValue = (string)widthNode.Value;
                    if (int.TryParse(widthValue, out intWidth))
                        if (intWidth != 0)
                            return intWidth.ToString();
                }
                return null;
            }

            return null;
        }

    }
}
