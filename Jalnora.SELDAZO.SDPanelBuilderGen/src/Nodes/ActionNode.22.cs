/*
 * Represents one action in a panel designer and turns it into an XML layout fragment. Its designer
 * properties live in a property bag. Defaults for Type, ButtonType and Variant come from the
 * layout-definition actions slot that the parent ActionsNode names, and property visibility
 * depends on Type, ButtonType and whether the parent renders as a toolbar. Layout output comes
 * from one of two sources: a toolbar or custom button is built through SDLayoutHelper, and a
 * standard button or image clones a template action element found in the layout root. The
 * estimated height and width read that same template, so they stay in line with the generated
 * layout.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;

using Jalnora.Common;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("Action", false, @"LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible=true, InternalNameDescription="ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) {}

		#region properties

		/// <summary>
		/// A non-empty InternalName replaces the inherited caption, so a named action shows its own
		/// name in the designer.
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

		#endregion

		#region node properties

		/// <summary>
		/// This has no fixed DefaultValue attribute; GetDefaultValue computes the default from the
		/// parent's layout slot, and the default is resolved again when the parent changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}
		
		/// <summary>
		/// Shown only when the parent is not an ActionsNode (see IsVisibleProperty).
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The default comes from the parent's layout slot and otherwise falls back to Level2.
		/// Visibility is re-evaluated when Type or the parent changes.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		
		/// <summary>
		/// Variant is joined with ButtonType to form the template control id, so a change here
		/// selects a different template action in the layout root.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for a custom button or a toolbar action, the two paths that pass Class to
		/// SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[BaseClassTypeAttribute(BaseClassTypesEnum.Control)]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}
		
		/// <summary>
		/// For a custom button this value is emitted directly as the estimated width in dip; the
		/// default of 0 yields "0dip".
		/// </summary>
		[NodePropertyDefinition, DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		[NodePropertyDefinition, DefaultValue(0)]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}
		
		/// <summary>
		/// Used only where SDLayoutHelper.Action builds the element: toolbar and custom-button
		/// layouts.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get {return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");}
			set {SetPropertyValue("InvisibleMode", value);}
		}
		
		#region Toolbar Properties 

		/// <summary>Gets or sets the priority.</summary>
		/// <value>The priority.</value>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}
		#endregion

		#endregion

		#region BaseNode

		/// <summary>
		/// Actions are always included, whatever their settings or parent.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		#endregion

		/// <summary>
		/// Computed defaults apply only to Type, ButtonType and Variant. For any other property, or
		/// when the helper yields null, the call falls through to the base resolution with value
		/// reset by the out parameter.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Type")
			{
				value = GetTypeDefaultValue();
			}
			else if (propertyName == "ButtonType")
			{
				value = GetButtonTypeDefaultValue();
			}
			else if (propertyName == "Variant")
			{
				value = GetVariantDefaultValue();
			}

			if (value != null)
			{
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		#region Helper methods

		/// <summary>
		/// Looks for the LayoutDefinitionActionsNode whose InternalName equals the parent's
		/// LayoutSlotName, searching the UI elements of the enclosing LayoutContentNode's layout
		/// definition, and takes the first match. If the parent is not an ActionsNode, has no slot
		/// name, or the slot is not found, the default is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			object value;
			ActionsNode parent = Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var acts = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(a => a.InternalName == parent.LayoutSlotName);
				if (acts != null)
				{
					return acts.DefaultType;
				}
			}

			value = ActionTypeEnum.Button;
			return value;
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue, returning the slot's DefaultButtonType
		/// or falling back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			object value;
			ActionsNode parent = Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var acts = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(a => a.InternalName == parent.LayoutSlotName);
				if (acts != null)
				{
					return acts.DefaultButtonType;
				}
			}

			value = ButtonTypeEnum.Level2;
			return value;
		}


		/// <summary>
		/// Uses the same slot lookup again, returning the slot's DefaultVariant or falling back to
		/// HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			object value;
			ActionsNode parent = Parent as ActionsNode;
			if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
			{
				var acts = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(a => a.InternalName == parent.LayoutSlotName);
				if (acts != null)
				{
					return acts.DefaultVariant;
				}
			}

			value = ButtonVariantEnum.HighPriority;
			return value;
		}

		#endregion

		/// <summary>
		/// Visibility follows two axes: whether the action sits in a toolbar-rendered ActionsNode,
		/// and its Type/ButtonType combination. Toolbar actions expose Class and Priority but hide
		/// the type-specific appearance properties.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// This property only makes sense for actions at the first level, because the skip property implementation only works at that level. 
					// If btnSettings is true, the action will be displayed in the Settings area
					// If the action is in the panel area we can use this property.  
					bool btnSettings = Parent is ActionsNode;
					return !btnSettings;
				
				// A toolbar decides how the action renders, so Type is hidden there.
				case "Type":
					return !IsIncludedInToolbar();
				
				case "Class":
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;
					return IsIncludedInToolbar();

				// These sizing properties feed only the custom-button builder, so they appear just
				// for a custom button outside a toolbar.
				case "Width":
				case "Height":
				case "InvisibleMode":
					 return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();

				case "Priority":
					return IsIncludedInToolbar();

				case "ButtonType":
				case "Variant":
					return IsIncludedInToolbar() ? false : Type == ActionTypeEnum.Button;

				// The image properties matter only to image actions; they are hidden in a toolbar
				// even when Type is Image.
				case "ImagePosition":
				case "Image":
				case "DisabledImage":
					return IsIncludedInToolbar() ? false : Type == ActionTypeEnum.Image;

				default:
					return true;
			}
		}

		/// <summary>
		/// Builds the template id. For example, ButtonType Level1 with Variant HighPriority gives
		/// "Action_Level1_HighPriority", which must exist as an action controlName in the layout
		/// root.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType.ToString() + "_" + this.Variant.ToString();
		}

		/// <summary>
		/// Every image action shares this one template id, whatever its ButtonType or Variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// Any parent ActionsNode whose Render is not Settings takes the toolbar path, which is
		/// broader than IsIncludedInToolbar. Otherwise Type selects the button or image path, and
		/// any other type throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != ActionsNode.ActionsRender_Enum.Settings)
				return GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				// BKM 73157 - If user doesn't want level1 actions included in panel layout and the action is at that level, no layout is returned for the action.
				if (!FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Level1)
					return null;

				return GetLayoutForButtonAction(layoutRoot);
			}

			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Wraps a directly built action element in action-bar begin/end markers carrying Priority.
		/// The caption goes through GetCaption, so the Android capitalization applies here.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());

			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The leading "//" searches the whole layout document, and the first action element
			// with the shared image control id wins.
			XmlNode layoutButtonActionImage = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (layoutButtonActionImage != null)
			{
				// The template is cloned before editing, so the layout root keeps its original for
				// later actions that use the same id.
				layoutButtonActionImage = (XmlNode) layoutButtonActionImage.Clone();
				SDLayoutHelper.SetProperty(layoutButtonActionImage, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(layoutButtonActionImage, "caption", string.Empty);
				SDLayoutHelper.SetProperty(layoutButtonActionImage, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(layoutButtonActionImage, "image", Image);
				SDLayoutHelper.SetProperty(layoutButtonActionImage, "enabled", true);
				SDLayoutHelper.SetProperty(layoutButtonActionImage, "disabledImage", DisabledImage);
				return layoutButtonActionImage.OuterXml;
			}

			// The error message reports ButtonType and Variant even though the image lookup does
			// not use them.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
		}

		/// <summary>
		/// Levels 0–2 copy a template from the layout definition and override its per-action
		/// attributes. Custom builds the element entirely from this node's properties. Any other
		/// ButtonType throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ButtonTypeEnum actionButtonType = ButtonType;
			switch(actionButtonType)
			{
				case ButtonTypeEnum.Level0:
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
					XmlNode layoutComplexDataImage = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
					// A missing template for the ButtonType/Variant pair is an error, not a silent
					// skip.
					if (layoutComplexDataImage == null)
					{
						throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
					}

					layoutComplexDataImage = (XmlNode)layoutComplexDataImage.Clone();
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "image", Image);
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "enabled", true);
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "disabledImage", DisabledImage); 
					SDLayoutHelper.SetProperty(layoutComplexDataImage, "imagePosition", ImagePosition);

					return layoutComplexDataImage.OuterXml;
				case ButtonTypeEnum.Custom:
					// Custom buttons pass Caption as it is, so the Android capitalization in
					// GetCaption does not apply on this path.
					return SDLayoutHelper.Action(
						GetControlNameFromId("Action"),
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
						Class
					);
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, Name));
			}
		}

		/// <summary>
		/// Capitalizes only when both the designer setting is on and the operating system resolved
		/// from the layout root and model is Android; otherwise the caption is returned unchanged.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			// On Android, action captions are forced to capital case when the settings ask for it.
			SDPanelDesignerSettings sDPanelDesignerProperties = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (sDPanelDesignerProperties.CapitalizeAndroidActionDescriptions && (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android))
			{
				return this.Caption.ToUpper();
			}

			return this.Caption;
		}

		/// <summary>
		/// Follows the same branching as GetLayout and returns 0 for every case where no element is
		/// produced. An existing height attribute that is not an integer makes Int32.Parse throw,
		/// whereas GetEstimatedWidth tolerates that case.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode actionNode = Parent as ActionsNode;

			if (actionNode != null && actionNode.Render != ActionsNode.ActionsRender_Enum.Settings)
				return 0;

			XmlNode layoutAction = null;
			ActionTypeEnum type = Type;

			if (type == ActionTypeEnum.Button)
			{
				// BKM 73157 - If user doesn't want level1 actions included in panel layout and the action is at that level, we return height 0 for the action.
				SDPanelDesignerSettings designerSettings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				// When level-1 actions are excluded from the layout, layoutAction stays null and
				// the method returns 0, matching the null layout from GetLayout.
				if (designerSettings.GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
					layoutAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)
			{
				layoutAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}

			if (layoutAction == null)
				return 0;

			XmlAttribute attributeActionHeight = layoutAction.Attributes["height"];
			if (attributeActionHeight == null)
				return 0;

			return Int32.Parse(attributeActionHeight.Value);
		}

		/// <summary>
		/// True only for Render == Toolbar. Other non-Settings render modes still take the toolbar
		/// layout path in GetLayout but do not count here for visibility.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (Parent is ActionsNode && ((ActionsNode)Parent).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Unlike the height estimate, this does not check the parent's render mode. A custom
		/// button returns its own Width with a unit, e.g. 120 gives "120dip". Template-based
		/// actions return the bare integer text, e.g. "80". The result is null when the type is
		/// neither Button nor Image, or the template or its width is missing.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
			{
				return string.Format("{0}dip", Width);
			}

			XmlNode layoutAction;
			if (Type == ActionTypeEnum.Button)
			{
				layoutAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (Type == ActionTypeEnum.Image)
			{
				layoutAction = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			else
			{
				return null;
			}

			if (layoutAction == null)
				return null;

			XmlAttribute layoutButtonWidthAttribute = layoutAction.Attributes["width"];
			if (layoutButtonWidthAttribute == null || layoutButtonWidthAttribute.Value == null)
				return null;

			int parsedValue = 0;
			// A width such as "80dip" fails TryParse, and 0 is treated as no width; both give null
			// instead of a size.
			if (!int.TryParse(layoutButtonWidthAttribute.Value, out parsedValue) || parsedValue == 0)
				return null;

			return parsedValue.ToString();
		}
	}
}
