/*
 * Represents an action in a panel designer tree. It supplies defaults and property-grid visibility
 * for its settings and produces layout XML for it. The defaults for Type, ButtonType and Variant
 * come from the layout definition's actions element whose InternalName matches the parent
 * ActionsNode's LayoutSlotName. Which properties are visible depends on Type, ButtonType and
 * whether the parent ActionsNode renders as a toolbar. GetLayout and the size estimators locate
 * template action elements in layoutRoot by their controlName attribute. GetLayout emits a toolbar
 * item, a custom button, or an edited clone of a template.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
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

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons),
					InternalNameVisible = true,
					InternalNameDescription = "ActionName",
					CaptionProperties = "InternalName")]

	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		/// <summary>
		/// When InternalName is null or empty, the caption shown falls back to the base caption;
		/// otherwise InternalName is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
					return base.InternalCaption;

				return this.InternalName;
			}
		}

		#region Properties

		/// <summary>
		/// Type has no fixed DefaultValue attribute because its default depends on the parent's
		/// layout slot; GetDefaultValue computes it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[Category("Layout")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Like Type and Variant, ButtonType gets its default from GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			get { return base.GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType"); }
			set { this.SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionNode.ButtonVariantEnum Variant
		{
			get { return base.GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant"); }
			set { this.SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get { return base.GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { this.SetPropertyValue("ImagePosition", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.Container)]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Width defaults to 0. For custom buttons, GetEstimatedWidth reports it in dip, so 120
		/// gives "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get { return base.GetPropertyValue<int>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			get { return base.GetPropertyValue<int>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Priority is visible only when the parent ActionsNode renders as a toolbar. It is passed
		/// to the action bar item that wraps the action.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ToolbarActionPriority Priority
		{
			get { return base.GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { this.SetPropertyValue("Priority", value); }
		}

		#endregion

		/// <summary>
		/// Action nodes report themselves as included in every case, with no condition checked.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, Variant and ButtonType are computed here. A non-null result returns true at
		/// once. Any other property name, or a null result, is handed to the base implementation,
		/// which also sets the out value.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Type":
					value = this.GetTypeDefaultValue();
					break;
				case "Variant":
					value = this.GetVariantDefaultValue();
					break;
				case "ButtonType":
					value = this.GetButtonTypeDefaultValue();
					break;
			}

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Falls back to Button when the parent is not an ActionsNode, has no slot name, or no
		/// actions element in the layout definition matches that slot name. FirstOrDefault means
		/// the first matching element wins if several share the name.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			var parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ActionTypeEnum.Button;
			}

			//otherwise the default Type is the one defined at the <action> element in the layout
			var layoutActions = parent.GetParent<LayoutContentNode>()
									.GetLayoutDefinitionUIElements()
										.GetChildrenByType<LayoutDefinitionActionsNode>()
											.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (layoutActions != null)
			{
				return layoutActions.DefaultType;
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue, but reads DefaultButtonType. It falls
		/// back to Level2 in the same three cases.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			var parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ActionNode.ButtonTypeEnum.Level2;
			}

			//otherwise the ButtonType is the one defined at the <action> element in the layout
			var layoutActions = parent.GetParent<LayoutContentNode>()
									.GetLayoutDefinitionUIElements()
										.GetChildrenByType<LayoutDefinitionActionsNode>()
											.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (layoutActions != null)
			{
				return layoutActions.DefaultButtonType;
			}

			return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Uses the same slot lookup again, reading DefaultVariant. It falls back to HighPriority
		/// when no slot or matching element exists.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			var parent = this.Parent as ActionsNode;
			if (parent == null || string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				return ActionNode.ButtonVariantEnum.HighPriority;
			}

			//otherwise the Variant is the one defined at the <action> element in the layout
			var layoutActions = parent.GetParent<LayoutContentNode>()
									.GetLayoutDefinitionUIElements()
										.GetChildrenByType<LayoutDefinitionActionsNode>()
											.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (layoutActions != null)
			{
				return layoutActions.DefaultVariant;
			}

			return ActionNode.ButtonVariantEnum.HighPriority;
		} 

		#region INodeIsVisibleProperty implementation
		/// <summary>
		/// Toolbar membership overrides Type. Inside a toolbar, only Priority and Class among the
		/// listed properties are shown. Example: a Button of ButtonType Custom outside a toolbar
		/// shows Class, Width, Height and InvisibleMode. The same action in a toolbar shows Class
		/// and Priority but hides Width and Height.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Class":
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();
				case "Height":
				case "Width":
				case "InvisibleMode":
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();
				case "NoSkip":
					// NoSkip is hidden for any action whose parent is an ActionsNode, whether or
					// not it renders as a toolbar.
					return !(this.Parent is ActionsNode);
				case "ButtonType":
				case "Variant":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;
				case "Type":
					return !this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
				default:
					return true;
			}
		} 
		#endregion

		#region ISDLayoutGenerator
		/// <summary>
		/// Builds the template id from enum names. ButtonType Level2 with Variant HighPriority
		/// gives "Action_Level2_HighPriority", which must exist as a controlName in the layout
		/// definition.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Produces this action's layout markup. The toolbar check comes before the Type switch, so
		/// a toolbar action never reaches the button or image paths.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var parent = this.Parent as ActionsNode;				
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}

			var type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					// When the GenerateLevel1ActionsInLayout setting is off, Level1 buttons
					// produce no markup and null is returned. Callers must accept null here.
					if (!((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
					{
						if (this.ButtonType == ButtonTypeEnum.Level1)
						{
							return null;
						}
					}
					return this.GetLayoutForButtonAction(layoutRoot);
				case ActionTypeEnum.Image:
					return this.GetLayoutForImageAction(layoutRoot);
				default:
					// Types other than Button and Image cannot be laid out and raise a designer
					// exception naming the node.
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Wraps a single action between the begin and end action bar item markers. Width, Height,
		/// InvisibleMode and Class are passed even though the property grid hides most of them for
		/// toolbar actions.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			var builder = new StringBuilder();
			builder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			builder.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"),
							this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode,
							true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			builder.Append(SDLayoutHelper.EndActionBarItem());
			return builder.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The single Image template is shared by every image action; its controlName is always
			// "Action_Image".
			var action = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (null == action)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
			// The template is cloned so the shared element in layoutRoot stays unchanged when
			// several actions use it.
			action = (XmlNode)action.Clone();
			SDLayoutHelper.SetProperty(action, "controlName", this.GetControlNameFromId("Action"));
			// Image actions carry no caption text; only the image and disabled image are set.
			SDLayoutHelper.SetProperty(action, "caption", string.Empty);
			SDLayoutHelper.SetProperty(action, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(action, "image", this.Image);
			SDLayoutHelper.SetProperty(action, "enabled", true);
			SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
			return action.OuterXml;
		}

		/// <summary>
		/// Custom buttons are built directly from this node's properties with no template lookup.
		/// They use Caption as is, so the Android capitalization in GetCaption does not apply to
		/// them.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			var type = this.ButtonType;
			if (type == ButtonTypeEnum.Custom)
			{
				return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"),
							this.Width, this.Height, this.Caption, true, this.InvisibleMode,
							true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
			}

			// Non-custom buttons require a template whose controlName matches the ButtonType and
			// Variant pair; a missing template raises a designer exception.
			XmlNode action = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			if (null == action)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
			// The template is cloned before being overwritten, as in the image path, so the shared
			// template in layoutRoot is left as it was.
			action = (XmlNode)action.Clone();
			SDLayoutHelper.SetProperty(action, "controlName", this.GetControlNameFromId("Action"));
			SDLayoutHelper.SetProperty(action, "caption", this.GetCaption(layoutRoot));
			SDLayoutHelper.SetProperty(action, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(action, "image", this.Image);
			SDLayoutHelper.SetProperty(action, "enabled", true);
			SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
			SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);
			return action.OuterXml;
		}

		/// <summary>
		/// Upper-cases the caption only when the CapitalizeAndroidActionDescriptions setting is on
		/// and the layout targets Android. Both conditions must hold; otherwise Caption is returned
		/// unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			var settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			string sDOS;
			if (settings.CapitalizeAndroidActionDescriptions && SDLayoutHelper.GetSDOperatingSystem(layoutRoot, ((KBObjectPart)this.FormDesignerPart).Model) == SDOSEnum.Android)
			{
				sDOS = this.Caption.ToUpper();
				return sDOS;
			}
			return this.Caption;
		}

        /// <summary>
        /// Reads the height attribute from the same template that GetLayout would use. It returns 0
        /// for toolbar actions, unknown types, suppressed Level1 buttons, and missing templates or
        /// attributes.
        /// </summary>
        internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
            int defaultHeight = 0;
			var parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return defaultHeight;
			}

			XmlNode action = null;
			var type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					// This mirrors GetLayout's Level1 rule. A Level1 button that produces no
					// markup gets no template lookup and ends at height 0.
					if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
						|| this.ButtonType != ButtonTypeEnum.Level1)
					{
						action = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
					}
					break;

				case ActionTypeEnum.Image:
					action = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
					break;
				default:
					return defaultHeight;
			}

			if (action != null)
			{
				XmlAttribute attribute = action.Attributes["height"];
				if (attribute != null)
				{
					// int.Parse throws if the height attribute is not an integer. Only a missing
					// attribute falls back to 0.
					return int.Parse(attribute.Value);
				}
			}

			return defaultHeight;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is Toolbar. Any other parent
		/// gives false.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width string or null. Custom buttons give their Width with a dip suffix, while
		/// template widths are returned as bare numbers. Example: width="48" gives "48", while
		/// width="0", a non-numeric value or a missing attribute gives null. Unlike the height
		/// estimate, toolbar actions and Level1 buttons are not special-cased here.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode action;
			var type = this.Type;
			switch (type)
			{
				case ActionTypeEnum.Button:
					if (this.ButtonType == ButtonTypeEnum.Custom)
					{
						return string.Format("{0}dip", this.Width);
					}
					action = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					break;

				case ActionTypeEnum.Image:
					action = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					break;

				default:
					return null;
			}

			if (action == null)
			{
				return null;
			}

			int width;
			XmlAttribute attribute = action.Attributes["width"];
			if (attribute != null && int.TryParse(attribute.Value, out width) && width != 0)
			{
				return width.ToString();
			}
			return null;
		}

        #endregion
    }
}
