/*
 * Represents one action inside a panel-designer node tree and turns it into layout markup. Its
 * properties are stored in the base property bag. `GetDefaultValue` and `IsVisibleProperty` decide
 * their defaults and which of them are shown, based on `Type`, `ButtonType` and the parent
 * `ActionsNode`. `GetLayout` either wraps an action in a toolbar item or clones a template
 * `action` element from `layoutRoot` and overrides its attributes. The template is found by a
 * control-name key built from `ButtonType` and `Variant`, or a fixed image key.
 * `GetEstimatedHeight` and `GetEstimatedWidth` read size attributes from those same templates, so
 * the templates and the keys must stay in step.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DisplayProperties;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Extensions;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Objects;
using LanviRa.Resources;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DisplayProperties.UICommon;
using Jalnora.SELDAZO.ObjectDesigner.UDM.DisplayProperties.Common;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.Common;
using Jalnora.Genexus.Common.Helpers;
using System.Drawing;
using Jalnora.SELDAZO.ObjectDesigner.Types.Documentation;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Constructor
		/// <summary>
		/// The node keeps no fields of its own; all state lives in the base class's property bag,
		/// so construction is left entirely to the base.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
			// Nothing here!
		}
		#endregion

		#region Custom Name Y Caption Y Business Conduits

        /// <summary>
        /// Falls back to the base caption when `InternalName` is null or empty; for example, an
        /// `InternalName` of "Save" makes the caption "Save".
        /// </summary>
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return string.IsNullOrEmpty(this.InternalName) ? base.InternalCaption : this.InternalName; }
        }

		#endregion

		#region Properties

		/// <summary>
		/// The string passed to `GetPropertyValue` and `SetPropertyValue` must match the case names
		/// in `GetDefaultValue` and `IsVisibleProperty`, or the default and visibility rules for
		/// this property stop applying. Its default comes from the parent slot, falling back to
		/// `Button`.
		/// </summary>
		[NodePropertyDefinition]
		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type { get { return GetPropertyValue<ActionTypeEnum>("Type"); } set { SetPropertyValue("Type", value); } }

		/// <summary>
		/// Shown only when the parent is not an `ActionsNode`; `IsVisibleProperty` has no other
		/// rule for it.
		/// </summary>
		[NodePropertyDefinition]
		
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip { get { return GetPropertyValue<bool>("NoSkip"); } set { SetPropertyValue("NoSkip", value); } }

		/// <summary>
		/// `IsVisibleProperty` has no case for `Region`, so it falls to the final `return true` and
		/// is always visible.
		/// </summary>
		[Category("Layout")]
		[NodePropertyDefinition]
		
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(Region_Enum.Left)]
		public Region_Enum Region { get { return GetPropertyValue<Region_Enum>("Region"); } set { SetPropertyValue("Region", value); } }

		/// <summary>
		/// Together with `Variant`, it forms the template key "Action_{ButtonType}_{Variant}", so
		/// changing either one changes which template element the layout and size methods look up.
		/// </summary>
		[Category("Appearance")]
		[NodePropertyDefinition]
		
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonTypeEnum ButtonType { get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); } set { SetPropertyValue("ButtonType", value); } }

		/// <summary>
		/// Defaults to the parent slot's `DefaultVariant`, falling back to `HighPriority`.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ButtonVariantEnum Variant { get { return GetPropertyValue<ButtonVariantEnum>("Variant"); } set { SetPropertyValue("Variant", value); } }

		/// <summary>
		/// Visible only for `Image` actions outside a toolbar, yet it is also written into
		/// `Level1`-`Level3` button templates and into `Custom` and toolbar markup.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[NodePropertyDefinition]
		public ImagePositionEnum ImagePosition { get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); } set { SetPropertyValue("ImagePosition", value); } }
		
		/// <summary>
		/// Visible for `Custom` buttons and for toolbar actions; it is passed to
		/// `SDLayoutHelper.Action` on those two paths only.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class { get { return GetPropertyValue<ClassType>("Class"); } set { SetPropertyValue("Class", value); } }

		/// <summary>
		/// Used only by `Custom` and toolbar markup. `GetEstimatedWidth` formats it for `Custom`
		/// buttons, so a width of 120 gives "120dip".
		/// </summary>
		[DefaultValue(0)]
		[NodePropertyDefinition]
		
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width { get { return GetPropertyValue<int>("Width"); } set { SetPropertyValue("Width", value); } }
		
		/// <summary>
		/// Passed to `SDLayoutHelper.Action` for `Custom` and toolbar actions; template-based
		/// actions take their height from the template instead.
		/// </summary>
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		public int Height { get { return GetPropertyValue<int>("Height"); } set { SetPropertyValue("Height", value); } }

		/// <summary>
		/// Visible under the same condition as `Width` and `Height`: a `Custom` button outside a
		/// toolbar.
		/// </summary>
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode { get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); } set { SetPropertyValue("InvisibleMode", value); } }

		/// <summary>
		/// Visible only when `IsIncludedInToolbar` is true; `GetLayoutForToolbarAction` passes it
		/// to `BeginActionBarItem`.
		/// </summary>
		[DefaultValue(ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Toolbar properties")]
		
		public ToolbarActionPriority Priority { get { return GetPropertyValue<ToolbarActionPriority>("Priority"); } set { SetPropertyValue("Priority", value); } }
		#endregion

		#region Business methods
		/// <summary>
		/// Unconditionally reports the action as included, whatever its properties or parent.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Handles three property names itself and defers any other name, or a null result, to the
		/// base implementation. The three helpers share the same slot lookup and differ only in
		/// which default they read and in their fallback value.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;

			switch (propertyName)
			{
				case "Type":
				{
                    value = GetTypeDefaultValue();
				}
				break;

				case "ButtonType":
				{
                    value = GetButtonTypeDefaultValue();
				}
				break;

				case "Variant":
				{
                    value = GetVariantDefaultValue();
				}
				break;
			}

			// A null value here means either an unhandled property name or a helper that produced
			// null; both cases defer to the base implementation.
			if (value != null)
			{
				return true;
			}

			return base.GetDefaultValue(propertyName, properties, out value);
		}


        /// <summary>
        /// Reads a default only when the parent is an `ActionsNode` with a non-empty
        /// `LayoutSlotName`. Otherwise, or when no matching slot exists, it returns `Button`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
        {
            Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode parent = this.Parent as Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode;

            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                // Searches the layout definition UI elements of the enclosing `LayoutContentNode`
                // for the first `LayoutDefinitionActionsNode` whose `InternalName` equals the slot
                // name. The comparison is ordinal and case-sensitive, and with duplicate names the
                // first one found wins.
                LayoutDefinitionActionsNode actionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

                if (actionsNode != null)
                {
                    return actionsNode.DefaultType;
                }
            }

            return ActionTypeEnum.Button;
        }

        /// <summary>
        /// Uses the same slot lookup as `GetTypeDefaultValue`, returning the slot's
        /// `DefaultButtonType` or, when there is no slot, `Level2`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
        {
            Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode parent = this.Parent as Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode;

            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

                if (actionsNode != null)
                {
                    return actionsNode.DefaultButtonType;
                }
            }

            return ButtonTypeEnum.Level2;
        }

        /// <summary>
        /// Uses the same slot lookup again, returning the slot's `DefaultVariant` or, when there is
        /// no slot, `HighPriority`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
        {
            Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode parent = this.Parent as Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode;

            if (parent != null && !string.IsNullOrEmpty(parent.LayoutSlotName))
            {
                LayoutDefinitionActionsNode actionsNode = parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

                if (actionsNode != null)
                {
                    return actionsNode.DefaultVariant;
                }
            }

            return ButtonVariantEnum.HighPriority;
        }

        /// <summary>
        /// Any name without a case is visible. For example, a `Custom` button whose parent is not a
        /// toolbar shows `Width`, `Height`, `InvisibleMode`, `ButtonType`, `Variant`, `Type` and
        /// `Class`, but hides the image properties and `Priority`. Inside a toolbar, only
        /// `Priority`, `Class` and the properties without a case remain.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Image":
				case "DisabledImage": 
				case "ImagePosition":
				// Image properties apply only to `Image` actions, and toolbar actions hide them.
				return !IsIncludedInToolbar() && Type == ActionTypeEnum.Image;

				case "Width":
				case "Height":
				case "InvisibleMode":
				// Explicit sizing applies only to `Custom` buttons; `Level1`-`Level3` buttons take
				// their size from their template.
				return Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();

				case "ButtonType":
                case "Variant":
                return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;

                case "Priority":
                return IsIncludedInToolbar();

                case "Type":
                return !IsIncludedInToolbar();

                case "Class":
				// Unlike most cases, this one does not require being outside a toolbar: it is true
				// for a `Custom` button anywhere and for any toolbar action.
				return (this.Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();

				case "NoSkip":
                    return !(this.Parent is ActionsNode);
            }
			return true;
		}

		/// <summary>
		/// Builds the template key. For example, `ButtonType` `Level2` with `Variant`
		/// `HighPriority` gives "Action_Level2_HighPriority", which must match a `controlName`
		/// attribute in `layoutRoot`.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			return string.Format("Action_{0}_{1}", this.ButtonType.ToString(), this.Variant.ToString());
		}

		/// <summary>
		/// Every image action shares a single template key, whatever its other properties.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// A parent `ActionsNode` with any non-default `Render` value sends the action down the
		/// toolbar path regardless of `Type`. Otherwise a `Button` or `Image` action picks its own
		/// builder, and any other `Type` value throws a designer exception.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			if (this.Parent is Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode parentActionsNode && parentActionsNode.Render != default(ActionsNode.ActionsRender_Enum))
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}

			switch (Type)
			{
				case ActionTypeEnum.Button:
				// When the setting is off, `Level1` buttons return null, meaning this action
				// contributes no markup to the layout.
				if (!((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Level1)
				{
					return null;
				}
				return GetLayoutForButtonAction(layoutRoot);

				case ActionTypeEnum.Image:
				return GetLayoutForImageAction(layoutRoot);

				default:
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}
        
        /// <summary>
        /// Wraps the `SDLayoutHelper.Action` markup between begin and end action-bar items. The
        /// order of the three appends matters because they form one bracketed item. The caption
        /// goes through `GetCaption`.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			stringBuilder.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot),
				true, InvisibleMode, true, Image, DisabledImage,ImagePosition, Class));
			stringBuilder.Append(SDLayoutHelper.EndActionBarItem());
            return stringBuilder.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath searches the whole document and takes the first `action` element whose
			// `controlName` equals the image key; if none exists, this method throws.
			XmlNode actionNode = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetImageActionLayoutObjectControlId()));
			if (actionNode != null)
			{
				// `XmlNode.Clone` makes a deep copy, so overriding attributes below leaves the
				// template in `layoutRoot` untouched for later actions and lookups.
				actionNode = actionNode.Clone();
				SDLayoutHelper.SetProperty(actionNode, "controlName", this.GetControlNameFromId("Action"));
				// Image actions always get an empty caption, whatever `Caption` holds.
				SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(actionNode, "onClickEvent", this.GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(actionNode, "image", Image);
				SDLayoutHelper.SetProperty(actionNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
				return actionNode.OuterXml;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		/// <summary>
		/// `Level1`-`Level3` buttons clone their template by key and throw if it is missing.
		/// `Custom` buttons are built directly from the node's properties, and any other
		/// `ButtonType` throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
            if (ButtonType == ButtonTypeEnum.Level1 || ButtonType == ButtonTypeEnum.Level2 || ButtonType == ButtonTypeEnum.Level3)
            {
                XmlNode buttonActionNode = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetButtonActionLayoutObjectControlId()));
                if (buttonActionNode != null)
                {
                    buttonActionNode = buttonActionNode.Clone();
                    SDLayoutHelper.SetProperty(buttonActionNode, "controlName", this.GetControlNameFromId("Action"));
                    SDLayoutHelper.SetProperty(buttonActionNode, "caption", GetCaption(layoutRoot));
                    SDLayoutHelper.SetProperty(buttonActionNode, "onClickEvent", this.GetEventNameFromId("Event"));
                    SDLayoutHelper.SetProperty(buttonActionNode, "image", Image);
                    SDLayoutHelper.SetProperty(buttonActionNode, "enabled", true);
                    SDLayoutHelper.SetProperty(buttonActionNode, "disabledImage", DisabledImage);
                    SDLayoutHelper.SetProperty(buttonActionNode, "imagePosition", ImagePosition);
                    return buttonActionNode.OuterXml;
                }
                else
                {
                    throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
                }
            }
            else if (ButtonType == ButtonTypeEnum.Custom)
            {
                // Here `Caption` is passed as is, so the Android uppercasing in `GetCaption` does
                // not reach `Custom` buttons built on this path.
                return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), Width, Height, Caption,
                                                    true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
            }
            throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
        }

		/// <summary>
		/// Returns caption either with android uppercase or as marked.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{
			// Uppercases only when the operating system resolved from `layoutRoot` and the model
			// is Android and the capitalize setting is on; for example, "Save" becomes "SAVE".
			// `ToUpper` uses the current culture.
			SDPanelDesignerSettings settings = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>();

            return (Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android && 
                settings.CapitalizeAndroidActionDescriptions) ? Caption.ToUpper() : Caption;
		}


		/// <summary>
		/// Returns the template's `height` attribute as an integer. It returns 0 for a non-default
		/// `Render` parent, a skipped `Level1` button, a missing template or a missing attribute. A
		/// non-numeric height makes `int.Parse` throw a `FormatException`.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			XmlNode node = null;

            var actionsNode = this.Parent as ActionsNode;

            if (actionsNode != null && actionsNode.Render != default(ActionsNode.ActionsRender_Enum))
            {
                // We are in Toolbar
                return 0;
            }

			if (this.Type == ActionTypeEnum.Button)
			{
                bool generateLevel1ActionsInLayout = ((FormDesignerPart)this.FormDesignerPart).GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout;

                // This mirrors the `Level1` skip in `GetLayout`, so a button that produces no
                // markup also adds no estimated height.
                if (generateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
                {
                    node = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetButtonActionLayoutObjectControlId()));
                }
			}
            else if (this.Type == ActionTypeEnum.Image)
            {
				node = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetImageActionLayoutObjectControlId()));
            }

            if (node != null)
            {
                XmlAttribute heightAttr = node.Attributes["height"];

                if (heightAttr != null)
                {
                    return int.Parse(heightAttr.Value);
                }
            }
			return 0;
		}

        /// <summary>
        /// True only for `Render` equal to `Toolbar`, whereas `GetLayout` and `GetEstimatedHeight`
        /// test for any non-default `Render`. The visibility rules use this narrower test.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsIncludedInToolbar()
		{
			return this.Parent is Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.ActionsNode parentActionsNode && parentActionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar;
		}

		/// <summary>
		/// Returns a width string or null. A `Custom` button yields "{Width}dip". A template
		/// `width` attribute yields the bare number, so "88" gives "88" with no suffix. A zero or
		/// non-numeric width yields null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
            if (this.Type == ActionTypeEnum.Button)
			{
                if (ButtonType == ButtonTypeEnum.Custom)
                {
                    return string.Format("{0}dip", Width);
                }

                // For non-Custom buttons a missing template gives no estimate, unlike
                // GetLayoutForButtonAction, which throws a designer exception.
                XmlNode buttonActionNode = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetButtonActionLayoutObjectControlId()));

                XmlAttribute buttonActionEstimatedWidthAttr = buttonActionNode?.Attributes["width"];

                if (buttonActionEstimatedWidthAttr != null && buttonActionEstimatedWidthAttr.Value != null)
                {
                    if (int.TryParse(buttonActionEstimatedWidthAttr.Value, out int width) && width != 0)
                    {
                        return width.ToString();
                    }
                }
            }
			else if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode imageActionNode = layoutRoot.SelectSingleNode(string.Format(@"//action[@controlName=""{0}""]", this.GetImageActionLayoutObjectControlId()));

				XmlAttribute imageActionEstimatedWidthAttr = imageActionNode.Attributes["width"];

				if (imageActionEstimatedWidthAttr != null && imageActionEstimatedWidthAttr.Value != null)
				{
					if (int.TryParse(imageActionEstimatedWidthAttr.Value, out int imageWidth) && imageWidth != 0)
					{
						return imageWidth.ToString();
					}
				}
			}

            // Null is returned for any `Type` other than `Button` or `Image`, and whenever no
            // usable width was found.
            return null;
		}
		#endregion
	}
}
