/*
 * Represents one action inside an SD panel designer tree and turns it into layout XML. Every
 * property is stored through GetPropertyValue/SetPropertyValue under its own name. GetDefaultValue
 * and IsVisibleProperty decide defaults and which properties are shown, based on the parent node,
 * Type and ButtonType. GetLayout picks one of three outputs: a toolbar item built by
 * SDLayoutHelper, a copy of a template action element found in the layout root by a composed
 * controlName, or a custom button built from Width, Height and Class. GetEstimatedHeight and
 * GetEstimatedWidth read the height and width attributes of those same template elements.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Architecture.UI.Framework.Errors;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using System.ComponentModel;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Runtime.CompilerServices;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{

		#region Constructors

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Shows InternalName when it is set; a null or empty InternalName falls back to the base
		/// caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)] 
			get
			{
				if (string.IsNullOrEmpty(this.InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		/// <summary>
		/// Default comes from GetTypeDefaultValue through GetDefaultValue. IsVisibleProperty hides
		/// it when the action sits in a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Type", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("NoSkip", value);
			}
		}

		/// <summary>
		/// IsVisibleProperty has no case for "Region", so it falls through to the final return and
		/// is always visible.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Region", value);
			}
		}

		/// <summary>
		/// Default comes from GetButtonTypeDefaultValue. Together with Variant it forms the
		/// template id used by GetButtonActionLayoutObjectControlId.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		public ButtonTypeEnum ButtonType
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ButtonType", value);
			}
		}

		/// <summary>
		/// Default comes from GetVariantDefaultValue. It is the second part of the button template
		/// id, so changing it selects a different template element.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		public ButtonVariantEnum Variant
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Variant", value);
			}
		}

		/// <summary>
		/// Visible only for Image actions outside a toolbar. GetLayoutForButtonAction and the
		/// custom and toolbar paths still pass it on.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[NodePropertyDefinition]
		public ImagePositionEnum ImagePosition
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("ImagePosition", value);
			}
		}

		/// <summary>
		/// Visible for Custom buttons and for toolbar actions. It is passed to
		/// SDLayoutHelper.Action only on those two paths.
		/// </summary>
		[DefaultValue("")]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.SDPanel)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[NodePropertyDefinition]
		public ClassType Class
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Class", value);
			}
		}

		/// <summary>
		/// Used only by the Custom button and toolbar paths. GetEstimatedWidth reports it with a
		/// "dip" suffix, so 120 becomes "120dip".
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		public int Width
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("Width");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Width", value);
			}
		}

		/// <summary>
		/// Like Width, it only reaches the output through SDLayoutHelper.Action. GetEstimatedHeight
		/// never reads it.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		public int Height
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<int>("Height");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Height", value);
			}
		}

		/// <summary>
		/// Visible only for Custom buttons outside a toolbar. It is still passed on by the toolbar
		/// path.
		/// </summary>
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("InvisibleMode", value);
			}
		}

		/// <summary>
		/// Visible only in a toolbar, where it is handed to SDLayoutHelper.BeginActionBarItem.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		public ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.SetPropertyValue("Priority", value);
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Unconditionally reports the action as included.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{	
            return true;
		}

		/// <summary>
		/// Handles only "Type", "ButtonType" and "Variant". Any other name, or a helper that yields
		/// null, is passed to the base implementation.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			// Looks up the enclosing LayoutContentNode's layout definition. It takes the first
			// LayoutDefinitionActionsNode whose InternalName equals the parent's LayoutSlotName
			// and returns its DefaultType. With no parent ActionsNode, no slot name or no match,
			// it returns Button.
			if (this.Parent is ActionsNode)
			{
				var parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					var layoutDefinitionActionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultType;
					}
				}
			}
			// Fallback whenever no matching layout definition slot exists.
			return ActionTypeEnum.Button;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			// Uses the same slot lookup as GetTypeDefaultValue, but reads DefaultButtonType.
			if (this.Parent is ActionsNode)
			{
				var parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					// if layout slot name is not empty, check for explicit default button in layout definition
					var layoutDefinitionActionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultButtonType;
					}
				}
			}
			// Fallback when no layout definition slot matches, for example when the parent is not
			// an ActionsNode.
			return ButtonTypeEnum.Level2;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			if (this.Parent is ActionsNode)
			{
				// Uses the same slot lookup again, this time reading DefaultVariant.
				var parent = this.Parent as ActionsNode;
				if (!string.IsNullOrEmpty(parent.LayoutSlotName))
				{
					// if layout slot name is not empty, check for explicit default variant in layout definition
					var layoutDefinitionActionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutDefinitionActionsNode != null)
					{
						return layoutDefinitionActionsNode.DefaultVariant;
					}
				}
			}
			// Fallback when the slot lookup finds nothing.
			return ButtonVariantEnum.HighPriority;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// NoSkip is shown only for actions whose parent is not an ActionsNode.
					return !(this.Parent is ActionsNode);
				case "Width":
				case "Height":
				case "InvisibleMode":
					// All three conditions must hold, so these sizing properties appear only for
					// Custom buttons outside a toolbar.
					return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();
				case "Class":
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
					{
						return true;
					}
					return this.IsIncludedInToolbar();
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					// Toolbar actions hide image settings whatever their Type.
					if (this.IsIncludedInToolbar())
					{
						return false;
					}
					return Type == ActionTypeEnum.Image;
				case "ButtonType":
				case "Variant":
					// In a toolbar the button style comes from the toolbar item, so these are
					// hidden even for Button actions.
					if (this.IsIncludedInToolbar())
					{
						return false;
					}
					return Type == ActionTypeEnum.Button;
				case "Type":
					return !this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
			}
			return true;
		}
		/// <summary>
		/// Builds the controlName of the template action element to copy. For example, Level2 with
		/// HighPriority gives "Action_Level2_HighPriority".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}
		/// <summary>
		/// All image actions share one template element, whatever their button settings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}
		/// <summary>
		/// The toolbar check runs first, so Type is ignored for toolbar actions. A Level1 button
		/// returns null, meaning no layout, unless the GenerateLevel1ActionsInLayout setting is on.
		/// Any Type other than Button or Image throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			var actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				if (ButtonType == ButtonTypeEnum.Level1 && !this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
				{
					return null;
				}
				return GetLayoutForButtonAction(layoutRoot);
			}
			if (type == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}
			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			// Wraps the action markup in the begin and end action bar item fragments. The caption
			// goes through GetCaption, so Android capitalisation applies here too.
			StringBuilder result = new StringBuilder();
			result.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			result.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			result.Append(SDLayoutHelper.EndActionBarItem());
			return result.ToString();
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The "//" XPath searches the whole layout document, and the first matching action
			// element is used.
			XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			// A layout without the image template element cannot produce this action, so it
			// throws.
			if (actionNode == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
			}
			// Works on a clone so the template in layoutRoot stays unchanged and can be reused for
			// the next action.
			actionNode = (XmlNode)actionNode.Clone();
			SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
			// Image actions are written with an empty caption; only the image is rendered.
			SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
			SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(actionNode, "image", Image);
			SDLayoutHelper.SetProperty(actionNode, "enabled", true);
			SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
			return actionNode.OuterXml;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			var buttonType = ButtonType;
			// Compares by the enum's numeric order. Values up to Level3 are copied from a template
			// element; anything else must be Custom, or it throws.
			if (buttonType <= ButtonTypeEnum.Level3)
			{
				XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				// Throws when the layout has no template for this ButtonType and Variant pair.
				if (actionNode == null)
				{
					var message = Messages.SDLayoutDefinitionDoesNotContainButton;
					buttonType = ButtonType;
					throw new SDPanelDesignerException(string.Format(message, buttonType.ToString(), Variant.ToString()));
				}
				// Clones for the same reason as the image path: the shared template must stay
				// unchanged.
				actionNode = (XmlNode)actionNode.Clone();
				SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(actionNode, "caption", GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionNode, "image", Image);
				SDLayoutHelper.SetProperty(actionNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
				SDLayoutHelper.SetProperty(actionNode, "imagePosition", this.ImagePosition);
				return actionNode.OuterXml;
			}
			if (buttonType != ButtonTypeEnum.Custom)
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
			// Custom buttons use Caption directly rather than GetCaption, so no Android
			// uppercasing is applied on this path.
			return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), Width, Height, Caption, true, this.InvisibleMode, true, Image, DisabledImage, this.ImagePosition, Class);
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			var settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
			{
				return Caption.ToUpper();
			}
			return Caption;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			var actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			XmlNode controlNode = null;
			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				// Mirrors GetLayout: a Level1 button contributes height only when Level1 actions
				// are generated in the layout.
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
				{
					controlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				controlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			if (controlNode == null)
			{
				return 0;
			}
			var attr = controlNode.Attributes["height"];
			if (attr == null)
			{
				return 0;
			}
			// Int32.Parse throws on a non-numeric height attribute instead of returning 0.
			return Int32.Parse(attr.Value);
		}
		/// <summary>
		/// Uses the same test GetLayout and GetEstimatedHeight apply inline, and it drives most of
		/// IsVisibleProperty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			return this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (Type == ActionTypeEnum.Button)
			{
				if (ButtonType == ButtonTypeEnum.Custom)
				{
					return string.Format("{0}dip", Width);
				}
				// Looks up the same template element that GetLayoutForButtonAction would copy.
				XmlNode controlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				var width = 0;
				if (controlNode == null)
				{
					return null;
				}
				XmlAttribute widthAttr = controlNode.Attributes["width"];
				// TryParse turns a non-numeric or zero width into null rather than an exception,
				// unlike the height parse.
				if (widthAttr != null && widthAttr.Value != null && Int32.TryParse(widthAttr.Value, out width) && width != 0)
				{
					return width.ToString();
				}
				return null;
			}
			if (Type == ActionTypeEnum.Image)
			{
				// Image actions read their width from the single shared image template element.
				XmlNode controlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				int actionWidth = 0;
				XmlAttribute widthAttr = controlNode.Attributes["width"];
				if (widthAttr != null && widthAttr.Value != null && Int32.TryParse(widthAttr.Value, out actionWidth) && actionWidth != 0)
				{
					return actionWidth.ToString();
				}
				return null;
			}
			// Reached only when Type is neither Button nor Image.
			return null;
		}
		#endregion
	}
}
