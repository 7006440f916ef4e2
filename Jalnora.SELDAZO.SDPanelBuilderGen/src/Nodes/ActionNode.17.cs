/*
 * Defines a panel-designer action node: its designer properties, how their defaults and visibility
 * are resolved, and how the action is turned into layout XML. Property values are read and written
 * through GetPropertyValue/SetPropertyValue under string keys. Those keys must match the names
 * tested in GetDefaultValue and IsVisibleProperty. GetLayout chooses one of three outputs: an
 * action-bar item when the parent ActionsNode has a non-default Render, a button, or an image
 * action. Template-based buttons and image actions are cloned from an action element in the layout
 * root, matched by a controlName built from ButtonType and Variant or by a fixed image id.
 * GetEstimatedHeight and GetEstimatedWidth read the height and width attributes of those same
 * template elements.
 */
using System;
using System.ComponentModel;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Linq;
using System.Text;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Collections;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Node properties

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty; otherwise the
		/// internal name is shown.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return (string.IsNullOrEmpty(InternalName)) ? base.InternalCaption : InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			// The "Type" key is also answered by GetDefaultValue, so an unset Type takes the
			// default of the enclosing actions slot.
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

		/// <summary>
		/// Only visible outside a toolbar when Type is Button; its unset value comes from
		/// GetButtonTypeDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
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
		/// Visible for Custom buttons or for toolbar actions, the two paths that pass Class to
		/// SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseClassType(BaseClassTypesEnum.SD)]
		[DefaultValue("")]
		[Category("Appearance")]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used only by Custom buttons and toolbar items; GetEstimatedWidth formats it with a unit,
		/// so 120 becomes "120dip".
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

		/// <summary>
		/// Passed to SDLayoutHelper.BeginActionBarItem, and visible only when the parent renders as
		/// a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}
		#endregion

		#region Node constructor

		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

		#endregion

		#region Node public methods

		/// <summary>
		/// Every action node reports itself as included, whatever its parent or properties.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are computed here; all other names go to the base
		/// implementation.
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

			// The three helpers always return a boxed enum, never null, so those three names
			// always return true here.
			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Finds the nearest LayoutContentNode ancestor of the parent ActionsNode and searches its
		/// layout definition for the actions node whose InternalName equals the parent's
		/// LayoutSlotName. If the parent is not an ActionsNode, the slot name is empty, or no
		/// definition matches, the result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (!(this.Parent is ActionsNode))
				return ActionTypeEnum.Button;

			ActionsNode parent = this.Parent as ActionsNode;
			if (string.IsNullOrEmpty(parent.LayoutSlotName))
				return ActionTypeEnum.Button;

			LayoutDefinitionActionsNode layout = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (layout != null)
				return layout.DefaultType;
			else
				return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, but it returns the slot's DefaultButtonType,
		/// falling back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (!(this.Parent is ActionsNode))
				return ActionNode.ButtonTypeEnum.Level2;

			ActionsNode parent = this.Parent as ActionsNode;
			if (string.IsNullOrEmpty(parent.LayoutSlotName))
				return ActionNode.ButtonTypeEnum.Level2;

			LayoutDefinitionActionsNode layout = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (layout != null)
				return layout.DefaultButtonType;
			else
				return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's DefaultVariant, with HighPriority as the
		/// fallback.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (!(this.Parent is ActionsNode))
				return ActionNode.ButtonVariantEnum.HighPriority;

			ActionsNode parent = this.Parent as ActionsNode;
			if (string.IsNullOrEmpty(parent.LayoutSlotName))
				return ActionNode.ButtonVariantEnum.HighPriority;

			LayoutDefinitionActionsNode layout = ((LayoutContentNode)parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
			if (layout != null)
				return layout.DefaultVariant;
			else
				return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Visibility depends on Type, ButtonType and whether the parent renders as a toolbar. For
		/// example, inside a toolbar only Class and Priority among the listed names are shown.
		/// Outside a toolbar, a Button with ButtonType Custom shows Class, ButtonType, Variant,
		/// Width, Height and InvisibleMode. Names not listed are always visible.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Class":
					return (Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom) || IsIncludedInToolbar();
				case "ButtonType":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
				case "Variant":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
				case "Width":
				case "Height":
					return ((Type == ActionTypeEnum.Button) && (ButtonType == ActionNode.ButtonTypeEnum.Custom) && !IsIncludedInToolbar());
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Image;
				case "Priority":
					return IsIncludedInToolbar();
				case "NoSkip":
					// NoSkip is offered only when the action is not inside an ActionsNode.
					return !(this.Parent is ActionsNode);
				case "Type":
					return !IsIncludedInToolbar();
				case "InvisibleMode":
					return ((Type == ActionTypeEnum.Button) && (ButtonType == ActionNode.ButtonTypeEnum.Custom) && !IsIncludedInToolbar());
				default:
					return true;
			}
		}
		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// For ButtonType Level1 and Variant HighPriority this yields "Action_Level1_HighPriority".
		/// The layout template needs an action element with exactly that controlName.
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
		/// Here a toolbar is any non-default Render value, whereas IsIncludedInToolbar tests for
		/// Render == Toolbar specifically.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render != default(ActionsNode.ActionsRender_Enum))
				return GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				// Level0 buttons produce no layout, so null is returned unless the
				// GenerateLevel1ActionsInLayout setting is on; all other button types are
				// generated.
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ActionNode.ButtonTypeEnum.Level0)
					return GetLayoutForButtonAction(layoutRoot);
				else
					return null;
			}
			else if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);
			else
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps a directly built action between action-bar begin and end markers. Because it does
		/// not use a template, it needs no matching controlName in the layout root.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			// Priority, which is only visible for toolbar actions, decides how the item is placed
			// in the action bar.
			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));

			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"),
			Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));

			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// Looks up the shared image template by its fixed controlName; there is one template
			// for every image action.
			XmlNode layout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (layout != null)
			{
				// XmlNode.Clone is a deep copy, so the edits below leave the template in
				// layoutRoot untouched for the next action that uses it.
				XmlNode actionLayout = layout.Clone();
				SDLayoutHelper.SetProperty(actionLayout, "controlName", GetControlNameFromId("Action"));
				// Image actions are emitted with an empty caption and show only their image.
				SDLayoutHelper.SetProperty(actionLayout, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actionLayout, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionLayout, "image", this.Image);
				SDLayoutHelper.SetProperty(actionLayout, "enabled", true);
				SDLayoutHelper.SetProperty(actionLayout, "disabledImage", this.DisabledImage);
				return actionLayout.OuterXml;
			}
			else
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}

		/// <summary>
		/// Level0, Level1 and Level2 buttons clone a template chosen by ButtonType and Variant.
		/// Custom buttons are built from the node's own Width, Height, InvisibleMode and Class. The
		/// Custom path passes Caption directly instead of GetCaption, so Android capitalization
		/// does not apply there.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum buttonType = this.ButtonType;
			if (buttonType == ActionNode.ButtonTypeEnum.Level0 || buttonType == ActionNode.ButtonTypeEnum.Level1 || buttonType == ActionNode.ButtonTypeEnum.Level2)
			{
				// A missing template for the type and variant pair throws below instead of
				// returning null.
				XmlNode layout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (layout != null)
				{
					XmlNode actionLayout = layout.Clone();
					SDLayoutHelper.SetProperty(actionLayout, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(actionLayout, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(actionLayout, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(actionLayout, "image", this.Image);
					SDLayoutHelper.SetProperty(actionLayout, "enabled", true);
					SDLayoutHelper.SetProperty(actionLayout, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(actionLayout, "imagePosition", this.ImagePosition);
					return actionLayout.OuterXml;
				}
				else
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, buttonType.ToString(), this.Variant.ToString()));
			}
			else if (buttonType == ActionNode.ButtonTypeEnum.Custom)
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height,
					Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			// Reached for any ButtonType other than Level0, Level1, Level2 or Custom.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));

		}

		/// <summary>
		/// Uses the operating system that the layout root reports for the model; string.ToUpper
		/// follows the current culture.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			// Force android to listen to capitalization settings
			if (layoutRoot.GetSDOperatingSystem(((FormDesignerPart)this.FormDesignerPart).Model) == SDOSEnum.Android && ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions)
				return Caption.ToUpper();
			else
				return Caption;
		}

		/// <summary>
		/// Returns 0 when the parent uses a non-default Render, for Level0 buttons skipped by
		/// GetLayout, and when no template or height attribute is found. For example, height="48"
		/// yields 48; a non-numeric value makes int.Parse throw.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parent = this.Parent as ActionsNode;
			if (parent != null && parent.Render != default(ActionsNode.ActionsRender_Enum))
				return 0;

			ActionTypeEnum type = this.Type;
			XmlNode item = null;
			if (type == ActionTypeEnum.Button)
			{
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ActionNode.ButtonTypeEnum.Level0)
					item = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
				item = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (item != null)
			{
				XmlAttribute height = item.Attributes["height"];
				if (height != null)
					return int.Parse(height.Value);
			}
			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is exactly Toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && ((this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns a string rather than a number: Custom buttons get a "dip" suffix, while template
		/// widths are returned as bare integers such as "96". Null means no estimate.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int width = 0;
			XmlAttribute widthAttribute;
			if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
					return string.Format("{0}dip", this.Width);

				// SelectSingleNode returns null when the template lacks this button/variant pair,
				// which is treated as a missing width; GetLayoutForButtonAction reports
				// the same case with a designer exception instead.
				XmlNode buttonAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				width = 0;
				widthAttribute = buttonAction != null ? buttonAction.Attributes.GetNamedItem("width") as XmlAttribute : null;
				if (widthAttribute != null && widthAttribute.Value != null)
				{
					// A non-numeric width fails TryParse and falls through to null rather than
					// throwing, unlike the height estimate.
					if (int.TryParse(widthAttribute.Value, out width))
					{
						// A zero width is treated the same as an absent one.
						if (width != 0)
							return width.ToString();
					}
				}
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode imageAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				width = 0;
				widthAttribute = imageAction != null ? imageAction.Attributes.GetNamedItem("width") as XmlAttribute : null;
				if (widthAttribute != null && widthAttribute.Value != null)
				{
					if (int.TryParse(widthAttribute.Value, out width))
					{
						if (width != 0)
							return width.ToString();
					}
				}
			}
			// Also reached for any Type other than Button or Image.
			return null;
		}
		#endregion
	}
}
