/*
 * Represents one action in a panel designer and turns it into layout markup. Its properties live
 * in the node's property bag under keys matching their names. Defaults for Type, ButtonType and
 * Variant come from the layout definition's actions slot whose name matches the parent
 * ActionsNode's LayoutSlotName. Which properties are visible depends on Type, ButtonType and
 * whether the parent renders as a toolbar. GetLayout writes a toolbar item, copies a template
 * action element from the layout definition XML, or builds a custom action from the node's own
 * properties; the estimate methods read height and width from those same templates.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using System.ComponentModel;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using Jalnora.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action",
		false,
		"LanviRa.Resources.Icons, Action",
		typeof(Icons),
		InternalNameVisible=true,
		InternalNameDescription="ActionName", 
		CaptionProperties="InternalName"
		)]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			:base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows a caption in the designer.
		/// </summary>
		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get 
			{ 
				if (String.IsNullOrEmpty(InternalName))
					return base.InternalCaption;
				else
					return InternalName;
			}
		}

		/// <summary>
		/// Stored under the key "Type"; that string must match the names tested in GetDefaultValue
		/// and IsVisibleProperty, or the default and visibility logic will not apply to it.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Type", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[System.ComponentModel.Category("Layout")]
		public Region_Enum Region
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<Region_Enum>("Region"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Region", value); }
		}
		/// <summary>
		/// The resolver names Type, and IsVisibleProperty shows this property only when Type is
		/// Button outside a toolbar, so its visibility changes with Type.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ButtonType", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Variant", value); }
		}
		/// <summary>
		/// Used only by the image and button layouts, and visible only for Image actions outside a
		/// toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("ImagePosition", value); }
		}
		/// <summary>
		/// The resolver names ButtonType and Type, the two values IsVisibleProperty reads for
		/// Class.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultResolver(typeof(Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.ControlClass)]
		public ClassType Class
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ClassType>("Class");}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Used directly only for Custom buttons, both in the custom layout and in
		/// GetEstimatedWidth, where a value of 120 becomes "120dip" and the default 0 becomes
		/// "0dip".
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Width
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("Width"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Width", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[Category("Appearance")]
		public int Height
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<int>("Height"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Height", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InvisibleMode", value); }
		}
		/// <summary>
		/// Visible only inside a toolbar, where GetLayoutForToolbarAction passes it to
		/// BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Priority", value); }
		}
		/// <summary>
		/// Unconditionally true, with no check of parent or type.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles only ButtonType, Type and Variant; any other name leaves value null and is
		/// passed to the base class.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else
				if (propertyName == "Type")
					value = GetTypeDefaultValue();
				else
					if (propertyName == "Variant")
						value = GetVariantDefaultValue();
					else
						value = null;
			// A null from one of the three helpers also falls back to the base class rather than
			// reporting a null default.
			if (value == null)
				return base.GetDefaultValue(propertyName, properties, out value);
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			// The default comes from the layout definition only when the parent is an ActionsNode
			// with a non-empty LayoutSlotName; otherwise Button is used.
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!String.IsNullOrEmpty(parent.LayoutSlotName))
				{
					// Walks up to the enclosing LayoutContentNode, takes its layout definition
					// elements, and picks the first LayoutDefinitionActionsNode whose InternalName
					// equals the slot name. For example, slot "Toolbar1" uses the DefaultType of
					// the definition named "Toolbar1"; later nodes with the same name are ignored.
					LayoutDefinitionActionsNode actionsNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault((acts) => { return acts.InternalName == parent.LayoutSlotName; });
					if (actionsNode != null)
						return actionsNode.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}
		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue but returns DefaultButtonType; a change
		/// to how slots are matched has to be made in all three default helpers.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			//Si se puede determinar que estoy ante una definición DLU de toolbar,
			//le asigno como valor por defecto el definido en la definición.
			LayoutDefinitionActionsNode actionsNode;
			if ((this.Parent is ActionsNode))
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!String.IsNullOrEmpty(parent.LayoutSlotName))
				{
					actionsNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault((acts) => { return acts.InternalName == parent.LayoutSlotName; });
					if (actionsNode != null)
						return actionsNode.DefaultButtonType;
				}
			}
			// Fallback when there is no matching slot definition.
			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same lookup again, returning DefaultVariant from the slot definition.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			//Si se puede determinar que estoy ante una definición DLU de toolbar,
			//le asigno como valor por defecto el definido en la definición.
			LayoutDefinitionActionsNode actionsNode;
		    if ((this.Parent is ActionsNode))
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!String.IsNullOrEmpty(parent.LayoutSlotName))
				{
					actionsNode = ((Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode)parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()).GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault((acts) => { return acts.InternalName == parent.LayoutSlotName; });
					if (actionsNode != null)
						return actionsNode.DefaultVariant;
				}
			}
			// Fallback when there is no matching slot definition.
			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Each case depends on IsIncludedInToolbar, which re-reads the parent, so moving the node
		/// under a toolbar or out of one changes the visible set without any stored state.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Type":
					// In a toolbar the action type is not offered, and GetLayout ignores it there.
					return (this.IsIncludedInToolbar() == false);
				case "ButtonType":
				case "Variant":
					// Button styling is shown only for Button actions outside a toolbar.
					if (IsIncludedInToolbar())
						return false;
					return (this.Type == ActionTypeEnum.Button);
				case "InvisibleMode":
				case "Width":
				case "Height":
					// Size and invisible mode apply only to Custom buttons, and only outside a
					// toolbar; every other combination hides them.
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
					{
						return (IsIncludedInToolbar() == false);
					}
					return false;
				case "Priority":
					return IsIncludedInToolbar();
				case "Class":
					// A Custom button shows Class even in a toolbar; any other action shows it
					// only when it is in a toolbar.
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();
				case "NoSkip":
					// Hidden whenever the parent is an ActionsNode, whatever its render mode.
					return !(this.Parent is ActionsNode);
				
				case "Image":
				case "ImagePosition":
				case "DisabledImage":
					// Image properties are shown only for Image actions outside a toolbar.
					if (Type == ActionTypeEnum.Image)
						return (IsIncludedInToolbar() == false);
					return false;
			}
			// Properties not listed above are always visible.
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			// Builds the controlName of the template action in the layout definition. For example,
			// ButtonType Level2 with Variant HighPriority gives "Action_Level2_HighPriority".
			return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			// Image actions share one template, whatever their button type or variant.
			return "Action_Image";
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string  GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The toolbar check comes first, so Type and ButtonType play no part in how toolbar
			// actions are generated.
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return this.GetLayoutForToolbarAction(layoutRoot);
			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				// With the setting off, a Level1 button returns null, so it produces no layout
				// markup at all.
				if ((this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout == false)
					&& (ButtonType == ButtonTypeEnum.Level1))
					return null;
				return this.GetLayoutForButtonAction(layoutRoot);
			}
			else
				if (type == ActionTypeEnum.Image)
					return GetLayoutForImageAction(layoutRoot);
				else
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			// The toolbar item is the Action markup between BeginActionBarItem and
			// EndActionBarItem; the caption goes through GetCaption, so Android capitalization
			// applies.
			StringBuilder sb = new StringBuilder();
			
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			sb.Append(SDLayoutHelper.Action(
				GetControlNameFromId("Action"),
				GetEventNameFromId("Event"),
				Width,
				Height,
				GetCaption(layoutRoot),
				true,
				InvisibleMode,
				true,
				Image,
				DisabledImage,
				ImagePosition,
				Class
				));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath finds the first action element anywhere in the layout definition whose
			// controlName is "Action_Image".
			XmlNode node = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (node != null)
			{
				// The template is cloned so that setting properties does not change the shared
				// layout definition; each call returns an independent copy.
				node = (XmlNode)node.Clone();
				SDLayoutHelper.SetProperty(node, "controlName", GetControlNameFromId("Action"));
				// Image actions get an empty caption, whatever Caption holds.
				SDLayoutHelper.SetProperty(node, "caption", string.Empty);
				SDLayoutHelper.SetProperty(node, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(node, "image", Image);
				SDLayoutHelper.SetProperty(node, "enabled", true);
				SDLayoutHelper.SetProperty(node, "disabledImage", DisabledImage);
				return node.OuterXml;
			}
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(),Variant.ToString()));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode button;
			// Level1, Level2 and Alert copy a template from the layout definition, Custom is built
			// from this node's properties, and any other value falls through to the exception
			// after the switch.
			switch (ButtonType)
			{
				//Button
				case ActionNode.ButtonTypeEnum.Level1:
				case ActionNode.ButtonTypeEnum.Level2:
				case ActionNode.ButtonTypeEnum.Alert:
					// The template is looked up by the ButtonType and Variant pair; if no template
					// exists for that pair, the exception below reports both values.
					button = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					if (button != null)
					{
						// Cloned for the same reason as in the image layout, so the layout
						// definition is left unchanged.
						button = (XmlNode)button.Clone();
						SDLayoutHelper.SetProperty(button, "controlName", GetControlNameFromId("Action"));
						SDLayoutHelper.SetProperty(button, "caption", GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(button, "onClickEvent", GetEventNameFromId("Event"));
						SDLayoutHelper.SetProperty(button, "image", Image);
						SDLayoutHelper.SetProperty(button, "enabled", true);
						SDLayoutHelper.SetProperty(button, "disabledImage", DisabledImage);
						// Unlike the image layout, the button layout also sets imagePosition on
						// the copy.
						SDLayoutHelper.SetProperty(button, "imagePosition", ImagePosition);
						return button.OuterXml;
					}
					object buttonType;
					object variant;
					buttonType= ButtonType;
					variant = this.Variant;
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, buttonType.ToString(), variant.ToString()));
				//Custom
				case ActionNode.ButtonTypeEnum.Custom:
					// The custom layout takes Width, Height, InvisibleMode and Class from the node
					// and passes Caption as it is, so the Android capitalization in GetCaption is
					// not applied here.
					return SDLayoutHelper.Action(GetControlNameFromId("Action"),
						GetEventNameFromId("Event"),
						Width,
						Height,
						Caption,
						true,
						InvisibleMode,
						true,
						Image,
						DisabledImage,
						ImagePosition,
						Class);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));

		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			// Uppercases only when the layout's operating system is Android and the
			// CapitalizeAndroidActionDescriptions setting is on; for example "Save" becomes
			// "SAVE". Otherwise the caption is returned unchanged.
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions)
			{
				return Caption.ToUpper();
			}
			return Caption;
		}
		
		/// <summary>
		/// Returns 0 for toolbar actions, for Level1 buttons that GetLayout would skip, when no
		/// template is found, and when the template has no height attribute.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionsNode = Parent as ActionsNode;
			XmlNode layoutXml = null;
			XmlAttribute attr = null;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;
			ActionTypeEnum type = Type;
				
			if (type == ActionTypeEnum.Image)
				layoutXml = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			else if (type == ActionTypeEnum.Button)
			{
				// Same Level1 rule as GetLayout, so the estimate stays in line with what is
				// actually generated.
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
					layoutXml = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			if (layoutXml==null)
				return 0;
			attr = layoutXml.Attributes["height"];
			// A height attribute of "48" gives 48; int.Parse throws on text that is not an
			// integer.
			if (attr != null)
				return int.Parse((string)attr.Value);
			return 0;
		}
		/// <summary>
		/// Return true if the action is a standalone action included in a toolBar.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			// True only when the parent is an ActionsNode rendered as Toolbar; a parent of any
			// other node type gives false.
			return (this.Parent is ActionsNode && ((ActionsNode)this.Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns a width string or null. A Custom button gives its own Width with a "dip" suffix;
		/// template buttons and images give the template's width digits with no unit.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int buttonWidth = 0;
			XmlAttribute buttonWidthAttr = null;
			int imageWidth = 0;
			XmlAttribute imageWidthAttr = null;

			if (Type == ActionTypeEnum.Button)
			{
				if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
					return (string.Format("{0}dip", Width));
				// Unlike GetEstimatedHeight, this lookup does not check the Level1 setting.
				XmlNode buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (buttonNode == null)
					return null;
				buttonWidth = 0;
				buttonWidthAttr = buttonNode.Attributes["width"];
				// A missing width attribute means there is no estimate, so null is returned rather
				// than 0.
				if (buttonWidthAttr == null || buttonWidthAttr.Value == null)
					return null;
				// A width that does not parse, such as "auto", also yields null.
				if (!int.TryParse((string)buttonWidthAttr.Value, out buttonWidth))
					return null;
				// A parsed width of "100" returns "100", while a width of 0 falls through to null.
				if (buttonWidth != 0)
					return buttonWidth.ToString();
			}
			else if (Type == ActionTypeEnum.Image)
			{
				XmlNode imageNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				if (imageNode == null)
					return null;
				imageWidth = 0;
				imageWidthAttr = imageNode.Attributes["width"];
				if (imageWidthAttr == null || imageWidthAttr.Value == null)
					return null;
				// The image path follows the same rules as the button path: missing, non-numeric
				// or zero widths give null.
				if (!int.TryParse((string)imageWidthAttr.Value, out imageWidth))
					return null;
				if (imageWidth != 0)
					return imageWidth.ToString();
			}
			
			return null;
		}
	}
}
