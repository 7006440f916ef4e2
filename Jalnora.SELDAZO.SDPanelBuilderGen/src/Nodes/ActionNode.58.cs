/*
 * Models one action in a panel designer. It keeps the action's settings in the node's property
 * bag, and it takes the default values and which properties are visible from the parent actions
 * node. It also writes the action's XML layout text. Type, ButtonType and Variant take their
 * defaults from the layout slot named by the parent ActionsNode. Whether the parent renders as a
 * toolbar decides both which properties are visible and how the layout is generated. Non-toolbar
 * actions copy a template action element from the layout definition XML. The estimate methods read
 * sizes from those same templates.
 */
using Artech.Architecture.Common.Entities;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Generators.Util;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinitionAttribute("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		/// <summary>
		/// Falls back to the base caption only when InternalName is null or empty, so a named
		/// action shows its own name.
		/// </summary>
		public override string InternalCaption
		{
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		/// <summary>
		/// The default comes from GetDefaultValue, which asks GetTypeDefaultValue.
		/// IsVisibleProperty hides this property for actions inside a toolbar.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return this.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[System.ComponentModel.DefaultValue(false)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public bool NoSkip
		{
			get { return this.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public Region_Enum Region
		{
			get { return this.GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// The resolver names Type, matching IsVisibleProperty: this shows only for Button actions
		/// outside a toolbar.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			get { return this.GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType"); }
			set { this.SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		public ActionNode.ButtonVariantEnum Variant
		{
			get { return this.GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant"); }
			set { this.SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinitionAttribute]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get { return this.GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { this.SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Visible for Custom buttons and for toolbar actions. Those are the two paths that pass
		/// Class to SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[BaseClassTypeAttribute(BaseClassTypesEnum.ButtonBaseClass)]
		[DefaultResolverAttribute(typeof(Jalnora.Genexus.Common.Resolvers.ControlClassDefaultResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return this.GetPropertyValue<Jalnora.SELDAZO.ObjectDesigner.Types.ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Visible only for Custom buttons outside a toolbar. GetEstimatedWidth turns it into a dip
		/// string, so 120 becomes "120dip".
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue(0)]
		public int Width
		{
			get { return this.GetPropertyValue<int>("Width"); }
			set { this.SetPropertyValue("Width", value); }
		}
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue(0)]
		public int Height
		{
			get { return this.GetPropertyValue<int>("Height"); }
			set { this.SetPropertyValue("Height", value); }
		}

		/// <summary>
		/// Passed to SDLayoutHelper.Action in the Custom and toolbar paths. Template-based buttons
		/// never read it.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}

		#region Toolbar Properties

		/// <summary>
		/// Read only by GetLayoutForToolbarAction, where it opens the action bar item, and visible
		/// only when the parent renders as a toolbar.
		/// </summary>
		[NodePropertyDefinitionAttribute]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public ToolbarActionPriority Priority
		{
			get { return this.GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { this.SetPropertyValue("Priority", value); }
		}

		#endregion

		public ActionNode(Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{ }

		#region IsVisible, IsIncluded

		/// <summary>
		/// Always included.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are computed here. For those three, a non-null value
		/// short-circuits the return to true without asking base. Any other name, such as "Width",
		/// sets value to null and leaves both the result and value to the base implementation.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			switch (propertyName)
			{
				case "Type":
					value = this.GetTypeDefaultValue();
					break;
				case "ButtonType":
					value = this.GetButtonTypeDefaultValue();
					break;
				case "Variant":
					value = this.GetVariantDefaultValue();
					break;
				default:
					value = null;
					break;
			}

			return value != null || base.GetDefaultValue(propertyName, properties, out value);
		}
		private object GetTypeDefaultValue()
		{
			// The three default getters share this lookup. It takes the enclosing
			// LayoutContentNode's layout definition and returns the first
			// LayoutDefinitionActionsNode whose InternalName equals the parent's LayoutSlotName.
			// If the parent is not an ActionsNode, the slot name is empty, or no slot matches, the
			// getter uses its fixed fallback.
			ActionsNode ancestor = this.Parent as ActionsNode;
			if (ancestor != null && !string.IsNullOrEmpty(ancestor.LayoutSlotName))
			{
				var acts = ancestor.GetParent<LayoutContentNode>()
					 .GetLayoutDefinitionUIElements()
					 .GetChildrenByType<LayoutDefinitionActionsNode>()
					 .FirstOrDefault(slot => slot.InternalName == ancestor.LayoutSlotName);

				if (acts != null)
					return acts.DefaultType;
			}

			// Fixed fallback when no layout slot supplies a default type.
			return ActionTypeEnum.Button;
		}
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode ancestor = this.Parent as ActionsNode;
			if (ancestor != null && !string.IsNullOrEmpty(ancestor.LayoutSlotName))
			{
				var acts = ancestor.GetParent<LayoutContentNode>()
					 .GetLayoutDefinitionUIElements()
					 .GetChildrenByType<LayoutDefinitionActionsNode>()
					 .FirstOrDefault(slot => slot.InternalName == ancestor.LayoutSlotName);

				if (acts != null)
					return acts.DefaultButtonType;
			}

			// Fixed fallback when no layout slot supplies a default button type.
			return ActionNode.ButtonTypeEnum.Level2;
		}
		private object GetVariantDefaultValue()
		{
			ActionsNode ancestor = this.Parent as ActionsNode;
			if (ancestor != null && !string.IsNullOrEmpty(ancestor.LayoutSlotName))
			{
				var acts = ancestor.GetParent<LayoutContentNode>()
					 .GetLayoutDefinitionUIElements()
					 .GetChildrenByType<LayoutDefinitionActionsNode>()
					 .FirstOrDefault(slot => slot.InternalName == ancestor.LayoutSlotName);

				if (acts != null)
					return acts.DefaultVariant;
			}

			// Fixed fallback when no layout slot supplies a default variant.
			return ActionNode.ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Determines whether a property is visible for the current action configuration
		/// </summary>
		/// <param name="propertyName">string with the name of the property</param>
		/// <param name="propertyBag">the entire set of properties</param>
		/// <returns>true if it has to be visible, false if not</returns>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Toolbar actions show only Priority, Class and the properties that reach the default
			// case. Image properties show only for Image actions, button styling only for Button
			// actions, and size properties only for Custom buttons.
			switch (propertyName)
			{
				case "ButtonType":
				case "Variant":
					if (this.IsIncludedInToolbar())
						return false;
					else
						return this.Type == ActionTypeEnum.Button;
				case "Priority":
					return this.IsIncludedInToolbar();

				case "Class":
					// A Custom Button shows Class even outside a toolbar. Every other
					// configuration shows it only inside a toolbar.
					if (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom)
						return true;
					else
						return this.IsIncludedInToolbar();
				case "Height":
				case "Width":
				case "InvisibleMode":
					// All three conditions must hold. For example, a Level2 button, or a Custom
					// button inside a toolbar, hides Height, Width and InvisibleMode.
					return this.Type == ActionTypeEnum.Button
						&& this.ButtonType == ActionNode.ButtonTypeEnum.Custom
						&& !this.IsIncludedInToolbar();
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					if (this.IsIncludedInToolbar())
						return false;
					else
						return this.Type == ActionTypeEnum.Image;
				case "Type":
					return !this.IsIncludedInToolbar();

				case "NoSkip":
					// Any ActionsNode parent hides NoSkip, whatever its render mode.
					return !(this.Parent is ActionsNode);
				default:
					return true;
			}
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// The control id is identified for each type of button.
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			// Builds the controlName of the template element in the layout definition. For
			// example, ButtonType Level2 with Variant HighPriority gives
			// "Action_Level2_HighPriority". The layout XML must contain an action with exactly
			// that controlName.
			return "Action_" + this.ButtonType.ToString() + "_" + this.Variant.ToString();
		}
		private string GetImageActionLayoutObjectControlId()
		{
			// Every image action uses this one template, whatever its ButtonType or Variant.
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check comes first, so a toolbar action ignores Type. A Level1 button returns
		/// null, meaning no layout, unless the GenerateLevel1ActionsInLayout setting is on. Other
		/// button types always produce layout. Any Type other than Button or Image throws.
		/// </summary>
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			ActionsNode ancestor = this.Parent as ActionsNode;
			if (ancestor != null && ancestor.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return this.GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum actionType = this.Type;
			if (actionType == ActionTypeEnum.Button)
			{
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
					|| this.ButtonType != ActionNode.ButtonTypeEnum.Level1)
					return this.GetLayoutForButtonAction(layoutRoot);

				return null;
			}
			else
				if (actionType == ActionTypeEnum.Image)
					return this.GetLayoutForImageAction(layoutRoot);

			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// The layout for an action included in the Toolbar definition. 
		/// It is a simple node with no subproperties to override.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder output = new StringBuilder();

			// Wraps the action in an action bar item opened with the action's Priority. It is
			// built directly by SDLayoutHelper.Action rather than copied from a template in
			// layoutRoot.
			output.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			output.Append(SDLayoutHelper.Action(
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
			output.Append(SDLayoutHelper.EndActionBarItem());

			return output.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole layout document for the shared image template. If it is
			// missing, an SDPanelDesignerException is thrown.
			XmlNode buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (buttonNode == null)
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));

			// Works on a clone so the template in layoutRoot stays unchanged for the next action
			// that reads it.
			buttonNode = buttonNode.Clone();
			SDLayoutHelper.SetProperty(buttonNode, "controlName", this.GetControlNameFromId("Action"));
			// Image actions always get an empty caption, so only the image is shown.
			SDLayoutHelper.SetProperty(buttonNode, "caption", string.Empty);
			SDLayoutHelper.SetProperty(buttonNode, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(buttonNode, "image", this.Image);
			SDLayoutHelper.SetProperty(buttonNode, "enabled", true);
			SDLayoutHelper.SetProperty(buttonNode, "disabledImage", this.DisabledImage);
			return buttonNode.OuterXml;
		}

		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			string layout;

			ActionNode.ButtonTypeEnum buttonType = this.ButtonType;
			// Level1 to Level3 buttons copy their styled template from the layout definition.
			// Custom buttons are built from the node's own Width, Height, Class and InvisibleMode.
			// Any other ButtonType throws.
			if (buttonType == ActionNode.ButtonTypeEnum.Level1
				|| buttonType == ActionNode.ButtonTypeEnum.Level2
				|| buttonType == ActionNode.ButtonTypeEnum.Level3)
			{
				// The lookup key combines ButtonType and Variant, so every pair in use needs its
				// own template. A missing pair throws instead of falling back.
				XmlNode buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (buttonNode == null)
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));

				buttonNode = buttonNode.Clone();
				SDLayoutHelper.SetProperty(buttonNode, "controlName", this.GetControlNameFromId("Action"));
				// Template buttons take their caption through GetCaption, which may capitalize it.
				// The Custom branch below passes Caption unchanged.
				SDLayoutHelper.SetProperty(buttonNode, "caption", this.GetCaption(layoutRoot));
				SDLayoutHelper.SetProperty(buttonNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(buttonNode, "image", this.Image);
				SDLayoutHelper.SetProperty(buttonNode, "enabled", true);
				SDLayoutHelper.SetProperty(buttonNode, "disabledImage", this.DisabledImage);
				SDLayoutHelper.SetProperty(buttonNode, "imagePosition", this.ImagePosition);
				layout = buttonNode.OuterXml;
			}
			else if (buttonType == ActionNode.ButtonTypeEnum.Custom)
				layout = SDLayoutHelper.Action(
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
			else
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));

			return layout;
		}

		/// <summary>
		/// Upper-cases the caption only when CapitalizeAndroidActionDescriptions is on and the
		/// layout's target operating system is Android. For example, "Save" becomes "SAVE" on
		/// Android and stays "Save" elsewhere.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions 
				&& SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
				return this.Caption.ToUpper();
			else
				return this.Caption;
		}

		/// <summary>
		/// Returns the template's integer height attribute, so height="48" gives 48. It returns 0
		/// for toolbar actions and for Level1 buttons that GetLayout would skip. It also returns 0
		/// when the template, or its attribute, is missing or not an integer. The checks mirror
		/// GetLayout, so skipped actions add no height.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			ActionsNode ancestor = this.Parent as ActionsNode;
			if (ancestor != null && ancestor.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;

			XmlNode buttonNode = null;
			ActionTypeEnum actionType = this.Type;
			if (actionType == ActionTypeEnum.Button)
			{
				// Same Level1 rule as GetLayout. When the setting is off, buttonNode stays null
				// and the estimate is 0.
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout
					|| this.ButtonType != ButtonTypeEnum.Level1)
					buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else
				if (actionType == ActionTypeEnum.Image)
					buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));

			if (buttonNode != null)
			{
				XmlAttribute height = buttonNode.Attributes["height"];
				if (height != null && Int32.TryParse(height.Value, out int value))
					return value;
			}

			return 0;
		}

		/// <summary>
		/// True only when the direct parent is an ActionsNode rendering as a toolbar.
		/// IsVisibleProperty uses this for most of its decisions.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode
				&& (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}
		/// <summary>
		/// Returns a string, not an int. A Custom button gives its Width plus "dip", while a
		/// template gives its width attribute as bare digits, for example "64". The result is null
		/// when no template is found, or when the width is missing, not an integer, or 0. It also
		/// checks neither the toolbar nor the Level1 setting.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			ActionTypeEnum actionType = this.Type;
			if (actionType == ActionTypeEnum.Image)
			{
				XmlNode buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				XmlAttribute width = buttonNode != null ? buttonNode.Attributes["width"] : null;
				// A zero width counts as unknown, so the method returns null rather than "0".
				if (width != null && Int32.TryParse(width.Value, out int value) && value != 0)
					return value.ToString();
			}
			else
				if (actionType == ActionTypeEnum.Button)
				{
					if (this.ButtonType == ButtonTypeEnum.Custom)
						return string.Format(@"{0}dip", this.Width);
					else
					{
						XmlNode buttonNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
						XmlAttribute width = buttonNode != null ? buttonNode.Attributes["width"] : null;
						if (width != null && Int32.TryParse(width.Value, out int value) && value != 0)
							return value.ToString();
					}
				}

			return null;
		}

		#endregion
	}
}
