/*
 * Represents one action in a panel designer. It keeps its settings in the node's property bag and
 * decides, from its parent ActionsNode and that parent's render mode, which settings are shown and
 * what defaults they take. It also turns the action into a layout XML fragment. Button and image
 * fragments are cloned from template action elements in layoutRoot, found by controlName. The
 * height and width estimates read those same templates, so they follow the same type and
 * ButtonType choices as GetLayout.
 */
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	using System;
	using System.ComponentModel;
	using System.Xml;
	using System.Windows.Forms;
	using System.Linq;
	using System.Text;
	using Artech.Common;
	using Artech.Common.Properties;
	using Artech.Common.Helpers.Reflection;
	using Artech.Common.Helpers.Strings;
	using Artech.Common.Helpers.Structure;
	using Artech.Architecture.Common.Descriptors;
	using Artech.Architecture.Common.Types;
	using Artech.Architecture.Common.Objects;
	using Jalnora.SELDAZO.Common.Designers;
	using LanviRa.WinForms.UserControls.ListSelector.Queries;
	using LanviRa.WinForms.UserControls.ListSelector.Common;
	using Artech.Architecture.BL.Framework.Services;
	using Artech.Architecture.UI.Framework.Helpers;
	using Artech.Architecture.UI.Framework.Services;
	using LanviRa.Resources;
	using Artech.Packages.Patterns.WorkWithDevices;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Artech.Architecture.Common.Properties;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.UiTypes;
	using Artech.Genexus.Common.Resolvers;
	using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
	using Jalnora.SELDAZO.ObjectDesigner.Types;
	using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty, so an unnamed
				// action still shows a caption.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		/// <summary>
		/// The default comes from GetDefaultValue, read from the matching layout slot.
		/// IsVisibleProperty hides Type for actions rendered in a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			set
			{
				SetPropertyValue("Type", value);
			}
		}
		
		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			set
			{
				SetPropertyValue("NoSkip", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			set
			{
				SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Defaults to the slot's DefaultButtonType, or Level2. It is visible only when Type is
		/// Button and the action is not in a toolbar. Together with Variant it selects the template
		/// that GetLayoutForButtonAction clones.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get
			{
				return GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}
		
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get
			{
				return GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Shown only for Image actions outside a toolbar, but it is also written into cloned
		/// button templates and passed to SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get
			{
				return GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			set
			{
				SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Visible for a Custom button or for any toolbar action. It reaches the output only
		/// through SDLayoutHelper.Action, on the toolbar and Custom paths.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.Action)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[DefaultValue("")]
		public ClassType Class
		{
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			set
			{
				SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// For a Custom button, GetEstimatedWidth returns this with a "dip" suffix; for example,
		/// 120 gives "120dip".
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Width
		{
			get
			{
				return GetPropertyValue<int>("Width");
			}
			set
			{
				SetPropertyValue("Width", value);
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
				return GetPropertyValue<int>("Height");
			}
			set
			{
				SetPropertyValue("Height", value);
			}
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			set
			{
				SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Visible only when the parent renders as Toolbar. It is passed to BeginActionBarItem.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			get
			{
				return GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			set
			{
				SetPropertyValue("Priority", value);
			}
		}

		#region Nodes overrides
		
		/// <summary>
		/// Every action node counts as included, whatever its settings.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}
		
		#endregion

		#region INodeGetPropertyDefaultValue Members

		/// <summary>
		/// Only Type, ButtonType and Variant are resolved here. For any other name, value stays
		/// null and the base class supplies the default through the same out parameter.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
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
			}
			return value != null ? true : base.GetDefaultValue(propertyName, properties, out value);
		}
		
		/// <summary>
		/// Resolves the default Type. When the parent ActionsNode has a LayoutSlotName, say "Main",
		/// the enclosing LayoutContentNode's layout definition is searched for the first
		/// LayoutDefinitionActionsNode whose InternalName is "Main", and its DefaultType is used.
		/// With no slot name, no match or a different parent, the result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode actionsContainer = this.Parent as ActionsNode;
				if(!string.IsNullOrEmpty(actionsContainer.LayoutSlotName))
				{
					var actions = actionsContainer.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == actionsContainer.LayoutSlotName);
					if(actions != null)
						return actions.DefaultType;
				}
				return ActionTypeEnum.Button;
			}
			return ActionTypeEnum.Button;
		}
		
		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue but returns DefaultButtonType, falling
		/// back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode actionsContainer = this.Parent as ActionsNode;
				if(!string.IsNullOrEmpty(actionsContainer.LayoutSlotName))
				{
					var actions = actionsContainer.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == actionsContainer.LayoutSlotName);
					if(actions != null)
						return actions.DefaultButtonType;
				}
				return ButtonTypeEnum.Level2;
			}
			return ButtonTypeEnum.Level2;
		}
		
		/// <summary>
		/// Uses the same slot lookup again, returning DefaultVariant and falling back to
		/// HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (Parent is ActionsNode)
			{
				ActionsNode actionsContainer = this.Parent as ActionsNode;
				if(!string.IsNullOrEmpty(actionsContainer.LayoutSlotName))
				{
					var actions = actionsContainer.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == actionsContainer.LayoutSlotName);
					if(actions != null)
						return actions.DefaultVariant;
				}
				return ButtonVariantEnum.HighPriority;
			}
			return ButtonVariantEnum.HighPriority;
		}
		
		#endregion

		#region INodeIsVisibleProperty Members
		
		/// <summary>
		/// Property names not listed below are always visible. Priority and Type are exact
		/// opposites, since both depend only on IsIncludedInToolbar.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Priority":
					return IsIncludedInToolbar();
				case "NoSkip":
					return !(Parent is ActionsNode);
				case "Type":
					return !IsIncludedInToolbar();
				case "ButtonType":
					if (IsIncludedInToolbar())
						return false;
					if (Type == ActionTypeEnum.Button)
						return true;
					return false;
				case "Variant":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Button;
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
				case "Class":
					// A Custom button shows Class even outside a toolbar. Otherwise Class is
					// visible exactly when the action sits in a toolbar, whatever its Type.
					if(Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();
				// Size and invisible mode apply only to a Custom button outside a toolbar,
				// matching the Custom branch of GetLayoutForButtonAction, which uses them.
				case "Width":
				case "Height":
				case "InvisibleMode":
					if (Type != ActionTypeEnum.Button)
						return false;
					if (ButtonType != ButtonTypeEnum.Custom)
						return false;
					return !IsIncludedInToolbar();
			}
		
			return true;
		}

		#endregion
		
		/// <summary>
		/// Names the template action to clone. For example, ButtonType Level2 with Variant
		/// HighPriority gives "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}
		
		/// <summary>
		/// All image actions share one template, whatever their ButtonType or Variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}
		
		/// <summary>
		/// Builds this action's layout fragment, or returns null when it produces none.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode parentActions = this.Parent as ActionsNode;
			ActionTypeEnum type = this.Type;
			// Any ActionsNode parent whose render is not Bottombar takes the toolbar path, not
			// just Toolbar. Actions under any other parent fall through to the type checks. A
			// Level1 button gets markup only when GenerateLevel1ActionsInLayout is on; otherwise
			// it yields null. Types other than Button or Image throw.
			if (parentActions != null && parentActions.Render != ActionsNode.ActionsRender_Enum.Bottombar)
				return GetLayoutForToolbarAction(layoutRoot);
			else
				if (type == ActionTypeEnum.Button && this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
					return GetLayoutForButtonAction(layoutRoot);
				else if (type == ActionTypeEnum.Button && this.ButtonType != ButtonTypeEnum.Level1)
					return GetLayoutForButtonAction(layoutRoot);
				else if (type == ActionTypeEnum.Button)
					return null;
				else if (type == ActionTypeEnum.Image)
					return GetLayoutForImageAction(layoutRoot);
				else
					throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, this.Name));
		}
		
		/// <summary>
		/// Wraps the SDLayoutHelper.Action markup between BeginActionBarItem and EndActionBarItem.
		/// The caption goes through GetCaption, so Android capitalization applies here.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder context = new StringBuilder();
			context.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			context.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			context.Append(SDLayoutHelper.EndActionBarItem());
			return context.ToString();
		}
		
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// A missing template throws an error whose message is formatted with ButtonType and
			// Variant, even though the image template does not depend on either.
			XmlNode actionNode = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (actionNode != null)
			{
				// The template is cloned before the SetProperty calls, so the element in
				// layoutRoot stays unchanged for the next action that reads it. The image fragment
				// always gets an empty caption.
				actionNode = (XmlNode)actionNode.Clone();
				SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
				SDLayoutHelper.SetProperty(actionNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionNode, "disabledImage", this.DisabledImage);
				return actionNode.OuterXml;
			}
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
		}
		
		/// <summary>
		/// ButtonType values whose underlying number is at most 2 are cloned from their template.
		/// If the template is missing, the call throws. Custom builds the markup directly from
		/// Width, Height, Class and the other properties. Any other value throws
		/// UnsupportedButtonTypeAction.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum type = this.ButtonType;
			XmlNode actionNode=null;
			if ((int)type <= 2)
			{
				actionNode = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				if (actionNode != null)
				{
					actionNode = (XmlNode)actionNode.Clone();
					SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(actionNode, "caption", this.GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(actionNode, "image", this.Image);
					SDLayoutHelper.SetProperty(actionNode, "enabled", true);
					SDLayoutHelper.SetProperty(actionNode, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(actionNode, "imagePosition", this.ImagePosition);
					return actionNode.OuterXml;
				}
				throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
			if (type == ButtonTypeEnum.Custom)
			{
				// This path passes Caption unchanged, so the Android uppercase rule in GetCaption
				// does not apply to Custom buttons.
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
			}
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
		}
		
		
		/// <summary>
		/// Upper-cases the caption only when layoutRoot targets Android and
		/// CapitalizeAndroidActionDescriptions is on; for example, "Save" becomes "SAVE". Otherwise
		/// the caption is returned as is.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if(SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions)
				return this.Caption.ToUpper();
			
			return this.Caption;
		}
		
		/// <summary>
		/// Returns 0 for actions rendered under a non-Bottombar ActionsNode and for Level1 buttons
		/// when Level1 generation is off, matching the cases where GetLayout emits no standalone
		/// markup. The template is looked up by ButtonType and Variant even for Custom buttons.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode parentActions = this.Parent as ActionsNode;
			if (parentActions != null && parentActions.Render != ActionsNode.ActionsRender_Enum.Bottombar)
				return 0;
			XmlNode actionNode = null;
			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout ||
				    this.ButtonType != ButtonTypeEnum.Level1)
					actionNode = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
			{
				actionNode = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}
			// A missing template or height attribute gives 0. A height that is not an integer
			// makes int.Parse throw.
			if (actionNode != null && actionNode.Attributes["height"] != null)
				return int.Parse(actionNode.Attributes["height"].Value);
			return 0;
		}

		/// <summary>
		/// True only for the Toolbar render. Other non-Bottombar renders still take the toolbar
		/// path in GetLayout but count as outside a toolbar when deciding property visibility.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width string, or null when no estimate is available. A Custom button gives its
		/// own Width plus "dip". Button and Image actions give the template's width attribute as a
		/// bare number, for example "48".
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
				return (this.Width)+"dip";
			else
			{
				ActionTypeEnum type = this.Type;
				if (type == ActionTypeEnum.Button)
				{
					// A missing template gives null.
					XmlNode actionNode = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					int width = 0;
					XmlAttribute widthAttribute = actionNode != null ? actionNode.Attributes["width"] : null;
					if (widthAttribute != null)
					{
						// A value that fails to parse leaves width at 0, and a zero width is
						// treated like a missing one, so both end in null.
						if (int.TryParse((string)widthAttribute.Value, out width))
						{
							if(width!=0)
								return width.ToString();
						}
					}
				}
				else if(type == ActionTypeEnum.Image)
				{
					XmlNode actionNode = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					int width = 0;
					XmlAttribute widthAttribute = actionNode.Attributes["width"];
					if (widthAttribute != null)
					{
						if (int.TryParse((string)widthAttribute.Value, out width))
						{
							if(width!=0)
								return width.ToString();
						}
					}
				}
			}
			return null;
		}
	}
}
