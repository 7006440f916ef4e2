/*
 * Represents one action in the panel designer and turns it into layout XML. Property values live
 * in the node's property bag, and Type, ButtonType and Variant get their defaults from the layout
 * definition slot named by the parent ActionsNode. Which properties the Properties window shows
 * depends on whether the parent renders as a toolbar, on Type and on ButtonType. GetLayout chooses
 * one of three paths: a toolbar item, a clone of a template action found in layoutRoot by
 * controlName, or a custom action built from the node's own properties. GetEstimatedHeight and
 * GetEstimatedWidth read size attributes from the same template actions.
 */
using System;
using System.Linq;
using System.Text;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Design;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using LanviRa.Resources;
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using System.Diagnostics.CodeAnalysis;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons),
		InternalNameVisible = true, InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
			: base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
		}

		/// <summary>
		/// The default comes from GetDefaultValue through GetTypeDefaultValue. IsVisibleProperty
		/// hides this property when the action sits in a toolbar.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return base.GetPropertyValue<ActionTypeEnum>("Type"); }
			set { this.SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// Shown only when the parent is not an ActionsNode.
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Layout")]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Region_Enum Region
		{
			get { return base.GetPropertyValue<Region_Enum>("Region"); }
			set { this.SetPropertyValue("Region", value); }
		}

		/// <summary>
		/// Defaults to the slot definition's DefaultButtonType, or Level2 when there is none. Shown
		/// only outside a toolbar and only when Type is Button.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			get { return base.GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { this.SetPropertyValue("ButtonType", value); }
		}

		/// <summary>
		/// Together with ButtonType, this forms the controlName of the template action that
		/// GetButtonActionLayoutObjectControlId looks for.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant
		{
			get { return base.GetPropertyValue<ButtonVariantEnum>("Variant"); }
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

		/// <summary>
		/// Shown for custom buttons, and for any action rendered in a toolbar, where it is passed
		/// to SDLayoutHelper.Action.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.controlTM)]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public ClassType Class
		{
			get { return base.GetPropertyValue<ClassType>("Class"); }
			set { this.SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Used only by custom buttons and toolbar items. GetEstimatedWidth also reports it with a
		/// "dip" suffix.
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
		/// Shown only inside a toolbar, where BeginActionBarItem receives it.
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

		#region Overrides
		/// <summary>
		/// Counts this node as included unconditionally.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Returns true with a computed default for Type, ButtonType and Variant. Every other
		/// property is passed to the base implementation, and its result and out value are returned
		/// unchanged.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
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
					return base.GetDefaultValue(propertyName, properties, out value);
			}
			return true;
		}

		/// <summary>
		/// When the parent is an ActionsNode with a LayoutSlotName, this finds the
		/// LayoutDefinitionActionsNode of that name among the layout definition UI elements of the
		/// enclosing LayoutContentNode and returns its DefaultType. If there is no parent slot or
		/// no matching definition, it returns Button.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			ActionsNode action = this.Parent as ActionsNode;
			if (action == null || string.IsNullOrEmpty(action.LayoutSlotName))
			{
				return ActionTypeEnum.Button;
			}
			else
			{
				// FirstOrDefault takes the first definition whose InternalName equals the slot
				// name, so when names repeat the earliest one wins.
				var acts = ((LayoutContentNode)action.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()
					.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(a => a.InternalName == action.LayoutSlotName);

				if (acts != null)
					return acts.DefaultType;
				else
					return ActionTypeEnum.Button;
			}
		}

		/// <summary>
		/// Uses the same slot lookup as GetTypeDefaultValue, but returns DefaultButtonType and
		/// falls back to Level2.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			var action = this.Parent as ActionsNode;
			if (action != null && !string.IsNullOrEmpty(action.LayoutSlotName))
			{
				var acts = ((LayoutContentNode)action.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()
					.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(a => a.InternalName == action.LayoutSlotName);

				if (acts != null)
					return acts.DefaultButtonType;
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Uses the same slot lookup again, returning DefaultVariant and falling back to
		/// HighPriority.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			var action = this.Parent as ActionsNode;
			if (action != null && !string.IsNullOrEmpty(action.LayoutSlotName))
			{
				var acts = ((LayoutContentNode)action.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements()
					.GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(a => a.InternalName == action.LayoutSlotName);

				if (acts != null)
					return acts.DefaultVariant;
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Evaluates wheter the specified property of this node is visible in the Properties window or not.
		/// </summary>
		/// <param name="propertyName">The name of the property to evaluate.</param>
		/// <param name="propertyBag">The IPropertyBag with the values dictionary with all the property definitions.</param>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "NoSkip":
					// NoSkip applies only to actions outside an ActionsNode container.
					return !(this.Parent is ActionsNode);

				case "Type":
					return !this.IsIncludedInToolbar();

				case "ButtonType":
				case "Variant":
					// The button style settings only make sense for a Button action that is not in
					// a toolbar.
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Button;

				case "Class":
					// In a toolbar, Class is shown whatever the Type, because
					// GetLayoutForToolbarAction always passes it.
					return (this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom) || this.IsIncludedInToolbar();

				case "Priority":
					return this.IsIncludedInToolbar();

				case "Width":
				case "Height":
				case "InvisibleMode":
					// Explicit sizing and invisible mode apply only to custom buttons outside a
					// toolbar. Template buttons take these values from the layout definition.
					return this.Type == ActionTypeEnum.Button && this.ButtonType == ActionNode.ButtonTypeEnum.Custom && !this.IsIncludedInToolbar();

				case "Image":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;

				// Uses the same rule as Image: only Image actions outside a toolbar.
				case "DisabledImage":
				case "ImagePosition":
					return !this.IsIncludedInToolbar() && this.Type == ActionTypeEnum.Image;

				default:
					// Any property not listed here stays visible.
					return true;
			}
		}
		#endregion

		#region Helpers

		#region Constants
		/// <summary>
		/// These are the controlName values, or controlName prefixes, of template actions searched
		/// for in the layout definition.
		/// </summary>
		private static class Layout
		{
			public const string BUTTON_ACTION = "Action_";
			public const string MASTER_IMAGE_ACTION = "Action_Image";
		}
		#endregion

		/// <summary>
		/// The enum values are concatenated by name. For example, ButtonType Level2 and Variant
		/// HighPriority give "Action_Level2_HighPriority".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			return Layout.BUTTON_ACTION + this.ButtonType + "_" + this.Variant;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return Layout.MASTER_IMAGE_ACTION;
		}

        /// <summary>
        /// Toolbar rendering is checked first and overrides Type. If the parent is not an
        /// ActionsNode, action?.Render is null and the toolbar branch is skipped. Image and Button
        /// actions use their own paths, and any other Type throws.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
			var action = this.Parent as ActionsNode;
			var actionType = this.Type;
			if (action?.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return this.GetLayoutForToolbarAction(layoutRoot);
			}
			else if (actionType == ActionTypeEnum.Image) //Image Action is not Pattern Button Action
			{
				return this.GetLayoutForImageAction(layoutRoot);
			}
			else if (actionType == ActionTypeEnum.Button)
			{
				// A Level1 button yields null, meaning no layout is emitted for it, unless the
				// GenerateLevel1ActionsInLayout setting is on.
				if (((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
					return this.GetLayoutForButtonAction(layoutRoot);
				else
					return null;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Wraps one action in an action bar item that carries Priority. Width, Height,
		/// InvisibleMode and Class are passed whatever the ButtonType, and the caption goes through
		/// GetCaption.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			builder.Append(SDLayoutHelper.Action(
				this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"),
				this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true,
				this.Image, this.DisabledImage, this.ImagePosition, this.Class));
			builder.Append(SDLayoutHelper.EndActionBarItem());
			return builder.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// Looks for the single image template action, "Action_Image", anywhere in layoutRoot.
			System.Xml.XmlNode actNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			if (actNode != null)
			{
				// XmlNode.Clone makes a deep copy, so the property changes below leave the shared
				// template untouched for later actions.
				actNode = actNode.Clone();
				SDLayoutHelper.SetProperty(actNode, "image", this.Image);
				SDLayoutHelper.SetProperty(actNode, "enabled", true);
				SDLayoutHelper.SetProperty(actNode, "disabledImage", this.DisabledImage);

				SDLayoutHelper.SetProperty(actNode, "controlName", this.GetControlNameFromId("Action"));
				// Image actions are emitted with an empty caption.
				SDLayoutHelper.SetProperty(actNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actNode, "onClickEvent", this.GetEventNameFromId("Event"));
				return actNode.OuterXml;
			}
			// The error message is formatted with ButtonType and Variant, even on this image path.
			throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType, this.Variant));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			var actionType = this.ButtonType;
			// This relies on the declared order of ButtonTypeEnum. Values up to Level3 are
			// template-based, Custom is built directly, and anything else throws.
			if (actionType <= ButtonTypeEnum.Level3)
			{
				//Action is cloned in order to modify its properties
				System.Xml.XmlNode actNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				if (actNode != null)
				{
					actNode = actNode.Clone();

					// The template's controlName is overwritten with this node's control name, so
					// the template id never appears in the output.
					SDLayoutHelper.SetProperty(actNode, "controlName", this.GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(actNode, "image", this.Image);
					SDLayoutHelper.SetProperty(actNode, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(actNode, "caption", this.GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(actNode, "onClickEvent", this.GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(actNode, "enabled", true);
					SDLayoutHelper.SetProperty(actNode, "imagePosition", this.ImagePosition);
					return actNode.OuterXml;
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType, this.Variant));
				}
			}
			else if (this.ButtonType == ButtonTypeEnum.Custom)
			{
				// A custom button is built from the node's own size and class. It uses Caption
				// directly rather than GetCaption, so the Android uppercasing is not applied here.
				return SDLayoutHelper.Action(
					this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"),
					this.Width, this.Height, this.Caption, true, this.InvisibleMode, true,
					this.Image, this.DisabledImage, this.ImagePosition, this.Class
				);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}
		
		/// <summary>
		/// Uppercases the caption only when CapitalizeAndroidActionDescriptions is set and the
		/// operating system resolved from layoutRoot and the model is Android. Otherwise Caption is
		/// returned as is.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();
			if (settings.CapitalizeAndroidActionDescriptions && (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android))
			{
				return this.Caption.ToUpper();
			}
			return this.Caption;
		}

		/// <summary>
		/// Toolbar actions add no height. Buttons that would be emitted, and Image actions, read
		/// the integer height attribute of their template. Everything else, including a suppressed
		/// Level1 button, a missing template or a template without a height attribute, gives 0.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			var action = this.Parent as ActionsNode;
			XmlNode actNode;
			if (action != null && action.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			else if (this.Type == ActionTypeEnum.Button &&
				(((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1))
			{
				actNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
			}
			else if (this.Type == ActionTypeEnum.Image)
			{
				actNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
			}
			else
			{
				actNode = null;
			}

			if (actNode != null)
			{
				XmlAttribute heightAttr = actNode.Attributes["height"];
				if (heightAttr != null)
				{
					// int.Parse throws if the attribute is not a valid integer. It is not guarded
					// the way GetEstimatedWidth guards its value.
					return int.Parse(heightAttr.Value);
				}
			}
			
			//If action does not exist, it is user-defined
			return 0;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool IsIncludedInToolbar()
		{
			// True only when the parent is an ActionsNode whose Render is Toolbar.
			return (((ActionNode)this).Parent is ActionsNode) && ((((ActionNode)this).Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns the width as a string. Template-based actions give the plain number from the
		/// template's width attribute, and custom buttons give Width with a "dip" suffix. Null
		/// means the width is unknown. Toolbar rendering is not checked here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int width;
			XmlAttribute widthAttr;

			if (this.Type == ActionTypeEnum.Image)
			{
				System.Xml.XmlNode actNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetImageActionLayoutObjectControlId()));
				width = 0;
				// A layout definition without the image template action gives null, which
				// means the width is not known.
				widthAttr = actNode?.Attributes["width"];
				if (widthAttr != null && widthAttr.Value != null)
				{
					// A width that does not parse as an integer, or parses to 0, counts as
					// unknown, and the method falls through to null.
					if (int.TryParse(widthAttr.Value, out width))
					{
						if (width != 0)
						{
							return width.ToString();
						}
					}
				}
			}
			else if (this.Type == ActionTypeEnum.Button && this.ButtonType == ButtonTypeEnum.Custom)
			{
				// For example, Width 120 gives "120dip". A Width of 0 still gives "0dip", not
				// null.
				return string.Format("{0}dip", this.Width);
			}
			else if (this.Type == ActionTypeEnum.Button)
			{
				// This runs even for a Level1 button that GetLayout would suppress. In that case
				// the width comes from the Level1 template if one exists.
				System.Xml.XmlNode actNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", this.GetButtonActionLayoutObjectControlId()));
				width = 0;
				widthAttr = actNode?.Attributes["width"];
				if (widthAttr != null && widthAttr.Value != null)
				{
					if (int.TryParse(widthAttr.Value, out width))
					{
						if (width != 0)
						{
							return width.ToString();
						}
					}
				}
			}
			// Null covers a missing template, a missing, unparsable or zero width, and Type values
			// other than Image and Button.
			return null;
		}
		#endregion
	}
}
