/*
 * ActionNode is a designer node for one action on a panel. Its properties are stored through
 * GetPropertyValue and SetPropertyValue. Defaults for Type, ButtonType and Variant come from the
 * parent's layout slot definition, and which properties are visible depends on whether the parent
 * ActionsNode renders as a toolbar and on Type and ButtonType. GetLayout turns the node into
 * layout XML in one of three ways: as a toolbar item, as a copy of a template action element found
 * in the layout root, or as a custom action built from its own size and class. GetEstimatedHeight
 * and GetEstimatedWidth read those same template elements to size the action.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.ComponentModel;
using System.Xml.XPath;

using Jalnora.Common.Framework.Cache;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Properties;
using Jalnora.Packages.Common;
using Jalnora.Udm.Framework;

using Jalnora.Architecture.Common.Helpers;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.Common.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Controls;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Nodes;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.ControlDefinitionNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes.DefinitionObjects;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Base;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
    InternalNameVisible = true, InternalNameDescription = "ActionName",
	CaptionProperties = "InternalName")]
	public class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, INodeGetDefaultValue, ISDLayoutGenerator
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so an unnamed action
		/// still shows a caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}
        public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart) { }

		#region Properties
		
		/// <summary>
		/// Type has no DefaultValue attribute. Its default is computed in GetDefaultValue from the
		/// parent's layout slot, and its visibility is decided in IsVisibleProperty.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public ActionTypeEnum Type
        {
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
        }

        /// <summary>
        /// NoSkip defaults to false and is shown only when the parent is not an ActionsNode (see
        /// IsVisibleProperty).
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            get { return GetPropertyValue<bool>("NoSkip"); }
            set { SetPropertyValue("NoSkip", value); }
        }
		
        #region Layout properties
        
        /// <summary>
        /// Region defaults to Left; IsVisibleProperty has no case for it, so it is always visible.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Layout")]
        [DefaultValue(Region_Enum.Left)]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}
        #endregion
        #region Appearance properties
        
        /// <summary>
        /// Like Type, ButtonType gets its default from the slot definition in GetDefaultValue. It
        /// is shown only for Button actions outside a toolbar.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        public ActionNode.ButtonTypeEnum ButtonType
        {
            get { return GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType"); }
            set { SetPropertyValue("ButtonType", value); }
        }

        /// <summary>
        /// Variant is combined with ButtonType to build the controlName used to find the button
        /// template in the layout XML.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [BaseDesignerNodeDefaultValueResolver("OnParentChange")]
        public ActionNode.ButtonVariantEnum Variant
        {
            get { return GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant"); }
            set { SetPropertyValue("Variant", value); }
        }

        /// <summary>
        /// ImagePosition is copied onto template-based buttons and passed to toolbar and custom
        /// actions. It is shown only for Image actions outside a toolbar.
        /// </summary>
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
        public ImagePositionEnum ImagePosition
        {
            get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
            set { SetPropertyValue("ImagePosition", value); }
        }

        /// <summary>
        /// Class is shown for custom buttons and for toolbar actions; its default comes from
        /// ControlClassDefaultResolver.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseClassType(BaseClassTypesEnum.Button)]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultResolver(typeof(ControlClassDefaultResolver))]
        [DefaultValue("")]
        public ClassType Class
        {
            get { return GetPropertyValue<ClassType>("Class"); }
            set { SetPropertyValue("Class", value); }
        }

        /// <summary>
        /// Width is used only by toolbar and custom layouts. GetEstimatedWidth reports it in dip
        /// for custom buttons, and 0 is the default.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        public int Width
        {
            get { return GetPropertyValue<int>("Width"); }
            set { SetPropertyValue("Width", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(0)]
        public int Height
        {
            get { return GetPropertyValue<int>("Height"); }
            set { SetPropertyValue("Height", value); }
        }
		
        /// <summary>
        /// InvisibleMode defaults to KeepSpace and is passed only to the toolbar and custom action
        /// builders.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
            set { SetPropertyValue("InvisibleMode", value); }
        }

        #endregion
        #region Toolbar properties

        /// <summary>
        /// Priority is used only when the parent renders as a toolbar, where it is passed to the
        /// action bar item.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Toolbar properties")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(ToolbarActionPriority.Normal)]
        public ToolbarActionPriority Priority
        {
            get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
            set { SetPropertyValue("Priority", value); }
        }
        #endregion
		#endregion

		/// <summary>
		/// Every ActionNode counts as included, whatever its properties.
		/// </summary>
		public override bool IsIncluded()
		{
			return true;
		}

        #region INodeGetDefaultValue methods
        /// <summary>
        /// Only Type, ButtonType and Variant are computed here. A non-null result from their helper
        /// ends the lookup, and every other property, or a null helper result, falls through to the
        /// base class.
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

			if (value != null)
				return true;
			
			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// Gets the default value for Type property.
		/// </summary>
		/// <returns>Default Type value.</returns>
		private object GetTypeDefaultValue()
		{
			// When the parent is an ActionsNode with a LayoutSlotName, this finds the first
			// LayoutDefinitionActionsNode among the enclosing LayoutContentNode's layout
			// definition elements whose InternalName equals that slot name. The slot's DefaultType
			// is then used; with no parent slot or no match, the default is Button.
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!(string.IsNullOrEmpty(parent.LayoutSlotName)))
				{
					var actionSlots = ((LayoutContentNode)this.Parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>();
					var actions = actionSlots.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (actions != null)
						return actions.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Gets the default value for ButtonType property.
		/// </summary>
		/// <returns>Default ButtonType value.</returns>
		private object GetButtonTypeDefaultValue()
		{
			// Uses the same slot lookup as GetTypeDefaultValue but takes DefaultButtonType,
			// falling back to Level2.
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!(string.IsNullOrEmpty(parent.LayoutSlotName)))
				{
					var actionSlots = ((LayoutContentNode)this.Parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>();
					var actions = actionSlots.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (actions != null)
						return actions.DefaultButtonType;
				}
			}
			return ActionNode.ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Gets the default value for Variant property.
		/// </summary>
		/// <returns>Default Variant value.</returns>
		private object GetVariantDefaultValue()
		{
			// Uses the same slot lookup again for DefaultVariant, falling back to HighPriority.
			if (this.Parent is ActionsNode)
			{
				ActionsNode parent = this.Parent as ActionsNode;
				if (!(string.IsNullOrEmpty(parent.LayoutSlotName)))
				{
					var actionSlots = ((LayoutContentNode)this.Parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>();
					var actions = actionSlots.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (actions != null)
						return actions.DefaultVariant;
				}
			}
			return ActionNode.ButtonVariantEnum.HighPriority;
		}
		#endregion

		#region INodeIsVisibleProperty methods
		/// <summary>
		/// Visibility depends on three things: toolbar membership, Type and ButtonType. For
		/// example, a Button whose ButtonType is Custom and which is not in a toolbar shows Width,
		/// Height, InvisibleMode and Class. The same node inside a toolbar hides those and shows
		/// Priority and Class instead.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
            switch (propertyName)
            {
				case "Type":
				{
					return !IsIncludedInToolbar();
				}
                case "ButtonType":
                case "Variant":
				{
					if (IsIncludedInToolbar())
					{
						return false;
					}
					return Type == ActionTypeEnum.Button;
				}
                case "Priority":
				{
					return IsIncludedInToolbar();
				}
                case "NoSkip":
				{
					// The test is the parent's type only, so NoSkip is hidden even when the
					// ActionsNode does not render as a toolbar.
					return !(this.Parent is ActionsNode);
				}
                case "Width":
                case "Height":
                case "InvisibleMode":
				{
					if (Type != ActionTypeEnum.Button)
					{
						return false;
					}
					if (ButtonType != ActionNode.ButtonTypeEnum.Custom)
					{
						return false;
					}
					return !IsIncludedInToolbar();
				}
                case "Class":
				{
					// Class stays visible for custom buttons even in a toolbar, because the
					// toolbar case returns true as well.
					if (Type == ActionTypeEnum.Button)
					{
						if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
						{
							return true;
						}
					}
					return IsIncludedInToolbar();
				}
                case "DisabledImage":
                case "Image":
                case "ImagePosition":
				{
					if (IsIncludedInToolbar())
					{
						return false;
					}
					return Type == ActionTypeEnum.Image;
				}
            }
			
			// Any property not listed above, including Region, is always visible.
			return true;
		}

		#endregion

		/// <summary>
		/// Builds the controlName of the template button in the layout XML. For example, ButtonType
		/// Level2 with Variant HighPriority gives "Action_Level2_HighPriority".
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
		/// The toolbar check comes first, so Type is ignored inside a toolbar. For a Button, the
		/// GenerateLevel1ActionsInLayout setting emits every button level; without it, Level1
		/// buttons return null and produce no layout. Types other than Button and Image throw.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			ActionsNode actionsNode = Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return GetLayoutForToolbarAction(layoutRoot);

			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
	            {
	                return GetLayoutForButtonAction(layoutRoot);
	            }
				if (ButtonType == ActionNode.ButtonTypeEnum.Level1)
					return null;
				return GetLayoutForButtonAction(layoutRoot);
			}
			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);

			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Wraps a single action element between the begin and end action bar item markup. It uses
		/// GetCaption, so Android capitalization applies here too.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			// The XPath matches the first action element anywhere under layoutRoot whose
			// controlName is "Action_Image".
			XmlNode imageActionControlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (imageActionControlNode != null)
			{
				// The template is cloned so that setting properties does not change the element in
				// layoutRoot, which other actions may copy later.
				imageActionControlNode = imageActionControlNode.Clone();
				SDLayoutHelper.SetProperty(imageActionControlNode, "controlName", GetControlNameFromId("Action"));
                // Image actions always get an empty caption; only the image and the event matter
                // here.
                SDLayoutHelper.SetProperty(imageActionControlNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(imageActionControlNode, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(imageActionControlNode, "image", Image);
				SDLayoutHelper.SetProperty(imageActionControlNode, "enabled", true);
                SDLayoutHelper.SetProperty(imageActionControlNode, "disabledImage", DisabledImage);
				return imageActionControlNode.OuterXml;
			}
			// This error message reports ButtonType and Variant even though the lookup was for the
			// image template.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
		}

		/// <summary>
		/// Level1 to Level3 buttons copy the matching template from the layout and overwrite its
		/// name, caption, event, images and enabled state. Custom buttons are built from Width,
		/// Height, InvisibleMode and Class, and they pass Caption unchanged instead of going
		/// through GetCaption.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			// If there is a layout, we can copy it and change the action event and caption.
			switch (ButtonType)
			{
				case ActionNode.ButtonTypeEnum.Level1:
				case ActionNode.ButtonTypeEnum.Level2:
				case ActionNode.ButtonTypeEnum.Level3:
				{
					// The template is found by the controlName from
					// GetButtonActionLayoutObjectControlId, so each ButtonType and Variant pair
					// needs its own action element in the layout.
					XmlNode actionControlNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					if (actionControlNode != null)
					{
						actionControlNode = actionControlNode.Clone();
						SDLayoutHelper.SetProperty(actionControlNode, "controlName", GetControlNameFromId("Action"));
						SDLayoutHelper.SetProperty(actionControlNode, "caption", GetCaption(layoutRoot));
						SDLayoutHelper.SetProperty(actionControlNode, "onClickEvent", GetEventNameFromId("Event"));
						SDLayoutHelper.SetProperty(actionControlNode, "image", Image);
						SDLayoutHelper.SetProperty(actionControlNode, "enabled", true);
						SDLayoutHelper.SetProperty(actionControlNode, "disabledImage", DisabledImage);
						SDLayoutHelper.SetProperty(actionControlNode, "imagePosition", ImagePosition);
						return actionControlNode.OuterXml;
					}
					else
						throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
				}
				case ActionNode.ButtonTypeEnum.Custom:
				{
					return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
				}
			}
			// Reached only for a ButtonType value not handled by the switch above.
			throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, this.Name));
		}

		/// <summary>
		/// The caption is upper-cased only when the CapitalizeAndroidActionDescriptions setting is
		/// on and the layout resolves to Android. Otherwise Caption is returned as is.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (settings.CapitalizeAndroidActionDescriptions && 
				SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model) == SDOSEnum.Android)
			{
				return Caption.ToUpper();
			}
			return Caption;
		}

		/// <summary>
		/// Returns 0 when the parent is an ActionsNode that does not render as a toolbar. In every
		/// other case the height is read from the template element that GetLayout would copy.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			XmlNode matchingActionNode = null;
			ActionsNode actionsNode = this.Parent as ActionsNode;
			if (actionsNode != null && actionsNode.Render != ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;

			ActionTypeEnum type = this.Type;
			if (type == ActionTypeEnum.Button)
			{
				SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				// This mirrors GetLayout: a Level1 button without GenerateLevel1ActionsInLayout
				// produces no layout, so it has no matching node and its height stays 0.
				if (settings.GenerateLevel1ActionsInLayout || ButtonType != ActionNode.ButtonTypeEnum.Level1)
					matchingActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
			}
			else if (type == ActionTypeEnum.Image)	
				matchingActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (matchingActionNode != null)
			{
				// int.Parse throws if the height attribute is not an integer. A missing attribute
				// or a missing template gives 0.
				XmlAttribute height = (XmlAttribute)matchingActionNode.Attributes["height"];
				if (height != null)
					return int.Parse(height.Value);
			}			
			return 0;
		}

        /// <summary>
        /// True only when the parent is an ActionsNode whose Render is Toolbar; any other parent
        /// gives false.
        /// </summary>
        internal bool IsIncludedInToolbar()
        {
            if (this.Parent is ActionsNode && ((ActionsNode)(this.Parent)).Render == ActionsNode.ActionsRender_Enum.Toolbar)
                return true;

            return false;
        }

        /// <summary>
        /// For a custom button, the result is Width with a "dip" suffix, for example 120 gives
        /// "120dip". For template-based buttons and images, it is the template's width attribute as
        /// a bare number, such as "80". A missing template, a missing or unparseable width, a width
        /// of 0, or a Type other than Button or Image all give null.
        /// </summary>
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            if (Type != ActionTypeEnum.Image)
            {
                if (Type == ActionTypeEnum.Button)
                {
                    if (ButtonType == ActionNode.ButtonTypeEnum.Custom)
                    {
                        return Width + "dip";
                    }
                    else
                    {
                        XmlNode matchingActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                        if (matchingActionNode == null)
                            return null;
                        int res;
                        XmlAttribute width = (XmlAttribute)matchingActionNode.Attributes["width"];
                        if (width != null && width.Value != null)
                        {
                            if (int.TryParse(width.Value, out res))
                            {
                                // A zero width is treated as unknown, so null is returned rather
                                // than "0".
                                if (res != 0)
                                    return res.ToString();
                            }
                        }
                    }
                }
            }
            else
            {
                // Image actions are sized from the shared "Action_Image" template, whatever the
                // ButtonType.
                XmlNode matchingActionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
                if (matchingActionNode == null)
                    return null;
                int res;
                XmlAttribute width = (XmlAttribute)matchingActionNode.Attributes["width"];
                if (width != null && width.Value != null)
                {
                    if (int.TryParse(width.Value, out res))
                    {
                        if (res != 0)
                            return res.ToString();
                    }
                }
            }

            return null;
        }
	}
}
