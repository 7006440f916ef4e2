/*
 * Defines the designer node for a single action, which renders either as a button or as an image.
 * Several properties decide their own defaults and visibility from the parent: whether it is an
 * ActionsNode, its Render mode and its LayoutSlotName. GetLayout turns the node into an XML layout
 * fragment. Toolbar-rendered and Custom buttons are built through SDLayoutHelper, while
 * Level1–Level3 buttons and image actions clone a template action element from the layout
 * definition, looked up by a controlName built from ButtonType and Variant. GetEstimatedHeight and
 * GetEstimatedWidth read the height and width attributes of those same template elements.
 */
using System;
using System.Text;
using System.Xml;
using System.Linq;
using System.ComponentModel;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Genexus.Common.Nodes.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ActionName", CaptionProperties="InternalName")]
	public class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{

		}

		/// <summary>
		/// Shows InternalName when one is set, so differently named actions are told apart;
		/// otherwise it falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if ( string.IsNullOrEmpty(InternalName) )
					return (string)base.InternalCaption;
				return InternalName;
			}
		}

		/// <summary>
		/// When no explicit value is stored, the default is computed in GetDefaultValue from the
		/// parent's layout slot.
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
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Its default is computed in GetDefaultValue from the layout slot, the same way as Type.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionNode.ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant"); }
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

		[NodePropertyDefinition]
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.ControlWithoutUseDefaultParameter)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		[Category("Appearance")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
			set { SetPropertyValue("Class", (object)value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		/// <summary>
		/// Overrides the base so that every action node reports itself as included.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant get computed defaults; every other property name goes
		/// straight to the base class. A computed value that is null also falls back to the base.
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
					return base.GetDefaultValue(propertyName, properties, out value);
			}

			if (value != null)
				return true;
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Precedence: a parent that is not an ActionsNode gives Button, and so does a parent with
		/// no slot name. A slot whose name matches a LayoutDefinitionActionsNode gives that node's
		/// DefaultType. A slot name with no match also falls back to Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				var parent = Parent as ActionsNode;
				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ActionTypeEnum.Button;
				// Searches the layout definition of the enclosing LayoutContentNode for the
				// actions slot this parent is bound to. The string == comparison is exact and
				// case-sensitive, and the first match wins.
				LayoutDefinitionActionsNode currentAct = (parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (currentAct != null)
					return currentAct.DefaultType;
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Follows the same lookup as GetTypeDefaultValue, but reads DefaultButtonType and falls
		/// back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				var parent = Parent as ActionsNode;
				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonTypeEnum.Level2;
				LayoutDefinitionActionsNode currentAct = (parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (currentAct != null)
					return currentAct.DefaultButtonType;
			}
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Follows the same lookup, but reads DefaultVariant and falls back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				var parent = Parent as ActionsNode;
				if (string.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonVariantEnum.HighPriority;
				LayoutDefinitionActionsNode currentAct = (parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (currentAct != null)
					return currentAct.DefaultVariant;
			}
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility depends on other property values, so it changes as Type, ButtonType or the
		/// parent change. For example, with Type Button, ButtonType Custom and a non-toolbar
		/// parent, Width, Height and InvisibleMode are shown and Priority is hidden.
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
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;
				// Class is shown in three cases: for any action inside a toolbar, for a Custom
				// button, and for a non-button action only when it sits in a toolbar.
				case "Class":
					if (Type != ActionTypeEnum.Button)
						return IsIncludedInToolbar();
					if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();
				case "Width":
				case "Height":
				case "InvisibleMode":
					if (Type != ActionTypeEnum.Button)
						return false;
					if (ButtonType != ActionNode.ButtonTypeEnum.Custom)
						return false;
					return !IsIncludedInToolbar();
				case "Priority":
					return IsIncludedInToolbar();
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
				// NoSkip is offered only for actions that are not inside an ActionsNode.
				case "NoSkip":
					return !(Parent is ActionsNode);
				default:
					return true;
			}
		}

		/// <summary>
		/// Builds the controlName used to find the template action in the layout definition. For
		/// example, Level2 with HighPriority gives "Action_Level2_HighPriority".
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
		/// Any Render other than Regular takes the toolbar path here. IsIncludedInToolbar, by
		/// contrast, is true only for Toolbar.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode nodeInActions = Parent as ActionsNode;
			if (nodeInActions != null && nodeInActions.Render != ActionsNode.ActionsRender_Enum.Regular)
				return GetLayoutForToolbarAction(layoutRoot);
			switch (Type)
			{
				case ActionTypeEnum.Button:
					// Returns null when the settings disable Level1 actions in layouts, so no
					// fragment is emitted for such a button. GetEstimatedHeight applies the same
					// rule and reports 0 for it.
					if (!(FormDesignerPart as FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ActionNode.ButtonTypeEnum.Level1)
						return null;
					return GetLayoutForButtonAction(layoutRoot);
				case ActionTypeEnum.Image:
					return GetLayoutForImageAction(layoutRoot);
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Wraps the action between the begin and end action-bar item markup, carrying the toolbar
		/// Priority. The action itself is built from the node's own size, image and class values
		/// instead of a layout-definition template.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder actionLayout = new StringBuilder();
			actionLayout.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			actionLayout.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true,
							Image, DisabledImage, ImagePosition, Class));
			actionLayout.Append(SDLayoutHelper.EndActionBarItem());
			return actionLayout.ToString();
		}


		/// <summary>
		/// Clones the template so the shared layout definition is left unchanged. It then
		/// overwrites the per-instance attributes, and image actions get an empty caption.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode imageActionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (imageActionLayout != null)
			{
				imageActionLayout = imageActionLayout.Clone();
				SDLayoutHelper.SetProperty(imageActionLayout, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(imageActionLayout, "caption", string.Empty);
				SDLayoutHelper.SetProperty(imageActionLayout, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(imageActionLayout, "image", Image);
				SDLayoutHelper.SetProperty(imageActionLayout, "enabled", true);
				SDLayoutHelper.SetProperty(imageActionLayout, "disabledImage", DisabledImage);
				return imageActionLayout.OuterXml;
			}
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
		}

		/// <summary>
		/// Level1–Level3 buttons copy the styling of a template found by
		/// GetButtonActionLayoutObjectControlId. A missing template throws, naming the ButtonType
		/// and Variant that were sought.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode actionLayout;
			switch (ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					{
						actionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
						if (actionLayout != null)
						{
							// The template is cloned before SetProperty is applied, so several
							// actions can reuse the same template element without affecting each
							// other.
							actionLayout = actionLayout.Clone();
							SDLayoutHelper.SetProperty(actionLayout, "controlName", GetControlNameFromId("Action"));
							SDLayoutHelper.SetProperty(actionLayout, "caption", GetCaption(layoutRoot));
							SDLayoutHelper.SetProperty(actionLayout, "onClickEvent", GetEventNameFromId("Event"));
							SDLayoutHelper.SetProperty(actionLayout, "image", Image);
							SDLayoutHelper.SetProperty(actionLayout, "enabled", true);
							SDLayoutHelper.SetProperty(actionLayout, "disabledImage", DisabledImage);
							SDLayoutHelper.SetProperty(actionLayout, "imagePosition", ImagePosition);
							return actionLayout.OuterXml;
						}
						throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
					}
				// Custom buttons pass Caption directly rather than GetCaption, so the Android
				// upper-casing is not applied on this path.
				case ButtonTypeEnum.Custom:
					return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true,
						Image, DisabledImage, ImagePosition, Class);
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, Name));
			}
		}


		/// <summary>
		/// Upper-cases the caption only when the CapitalizeAndroidActionDescriptions setting is on
		/// and the layout's operating system resolves to Android; otherwise the caption is returned
		/// as is.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (settings.CapitalizeAndroidActionDescriptions && (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android))
				return Caption.ToUpper();
			return Caption;
		}

		/// <summary>
		/// Reports the height of the template element the layout would use. Non-regular renders,
		/// Level1 buttons that are not generated, missing templates and templates without a height
		/// attribute all yield 0.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode nodeInActions = Parent as ActionsNode;
			if (nodeInActions != null && nodeInActions.Render != ActionsNode.ActionsRender_Enum.Regular)
				return 0;
			XmlNode imageActionLayout = null;
			XmlAttribute heightAttribute;
			switch (Type)
			{
				case ActionTypeEnum.Button:
					SDPanelDesignerSettings settings = (this.FormDesignerPart as FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
					if (settings.GenerateLevel1ActionsInLayout || ButtonType != ActionNode.ButtonTypeEnum.Level1)
						imageActionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					break;
				case ActionTypeEnum.Image:
					imageActionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					break;
			}
			if (imageActionLayout != null)
			{
				heightAttribute = imageActionLayout.Attributes["height"];
				// int.Parse throws if the height attribute is not an integer. For example,
				// height="48" gives 48.
				if (heightAttribute != null)
					return int.Parse(heightAttribute.Value);
			}
			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is exactly Toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width string or null. Custom buttons use the node's own Width with a "dip"
		/// suffix, so 120 gives "120dip". Other buttons and image actions return the template's
		/// width as plain digits. Unlike the height estimate, the Render mode and the Level1
		/// setting are not checked here.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			XmlNode imageActionLayout;
			int layoutwidth;
			XmlAttribute widthActionLayoutAttribute;
			switch (Type)
			{
				case ActionTypeEnum.Button:
					if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return Width + "dip";
					imageActionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					break;
				case ActionTypeEnum.Image:
					imageActionLayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					break;
				default:
					return null;
			}
			if (imageActionLayout == null)
				return null;
			widthActionLayoutAttribute = imageActionLayout.Attributes["width"];
			if (widthActionLayoutAttribute != null)
			{
				// A width that is missing, not an integer or zero all give null, so callers must
				// treat null as having no estimate.
				if (int.TryParse(widthActionLayoutAttribute.Value, out layoutwidth) && layoutwidth != 0)
				{
					return layoutwidth.ToString();
				}
			}
			return null;
		}
	}
}
