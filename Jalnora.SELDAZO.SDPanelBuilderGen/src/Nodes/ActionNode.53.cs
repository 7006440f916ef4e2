/*
 * Models one action placed on a panel in the designer and turns it into a fragment of layout XML.
 * Every property is read from and written to the node's shared property store by name through
 * GetPropertyValue and SetPropertyValue. Defaults for Type, ButtonType and Variant come from the
 * layout slot of the parent ActionsNode, found by matching the slot name against the layout
 * definition's actions elements. Whether a property is shown depends on Type, ButtonType and
 * whether the parent renders as a toolbar. GetLayout either builds the element from the node's own
 * values or clones a template action element from the layout root and overwrites its attributes.
 * The estimate methods read height and width from those same templates.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Wires.ConnectorActions;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, @"LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties="InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region AutomaticCode

		/// <summary>
		/// The default is supplied by GetTypeDefaultValue through GetDefaultValue, and
		/// IsVisibleProperty hides this property when the action sits in a toolbar.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			get { return ((ActionTypeEnum)(GetPropertyValue("Type"))); }
			set { SetPropertyValue("Type", value); }
		}
		/// <summary>
		/// Shown in the property grid only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return ((bool)(GetPropertyValue("NoSkip"))); }
			set { SetPropertyValue("NoSkip", value); }
		}
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return ((Region_Enum)(GetPropertyValue("Region"))); }
			set { SetPropertyValue("Region", value); }
		}
		/// <summary>
		/// Defaults to the slot's DefaultButtonType, or Level2 when there is none. Together with
		/// Variant it names the template element that level buttons are cloned from.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			get { return ((ActionNode.ButtonTypeEnum)(GetPropertyValue("ButtonType"))); }
			set { SetPropertyValue("ButtonType", value); }
		}
		/// <summary>
		/// Defaults to the slot's DefaultVariant, or HighPriority when there is none. It is shown
		/// only for Button actions outside a toolbar.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ActionNode.ButtonVariantEnum Variant
		{
			get { return ((ActionNode.ButtonVariantEnum)(GetPropertyValue("Variant"))); }
			set { SetPropertyValue("Variant", value); }
		}
		/// <summary>
		/// Written into cloned level-button templates and passed to SDLayoutHelper.Action for
		/// custom and toolbar actions. The grid shows it only for Image actions outside a toolbar.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[NodePropertyDefinition]
		[DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ImagePositionEnum.AboveText)]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ImagePositionEnum ImagePosition
		{
			get { return ((Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ImagePositionEnum)(GetPropertyValue("ImagePosition"))); }
			set { SetPropertyValue("ImagePosition", value); }
		}
		/// <summary>
		/// Shown for custom buttons, and for any action in a toolbar whatever its Type.
		/// </summary>
		[BaseClassType(Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.ControlClass)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[DefaultValue("")]
		public Jalnora.SELDAZO.ObjectDesigner.Types.ClassType Class
		{
			get { return ((Jalnora.SELDAZO.ObjectDesigner.Types.ClassType)(GetPropertyValue("Class"))); }
			set { SetPropertyValue("Class", value); }
		}
		/// <summary>
		/// Used as given only by custom buttons and toolbar actions. For a custom button
		/// GetEstimatedWidth returns it with a unit, so 120 becomes "120dip".
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		public int Width
		{
			get { return ((int)(GetPropertyValue("Width"))); }
			set { SetPropertyValue("Width", value); }
		}
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[DefaultValue(0)]
		public int Height
		{
			get { return ((int)(GetPropertyValue("Height"))); }
			set { SetPropertyValue("Height", value); }
		}
		/// <summary>
		/// Passed only to SDLayoutHelper.Action, so it affects custom buttons and toolbar actions
		/// only. Cloned templates keep their own value.
		/// </summary>
		[DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum InvisibleMode
		{
			get { return ((Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum)(GetPropertyValue("InvisibleMode"))); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		/// <summary>
		/// Passed to BeginActionBarItem, so it has an effect only when the parent renders as a
		/// toolbar, which is also the only case in which it is shown.
		/// </summary>
		[DefaultValue(Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority.Normal)]
		[NodePropertyDefinition]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority Priority
		{
			get { return ((Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.ToolbarActionPriority)(GetPropertyValue("Priority"))); }
			set { SetPropertyValue("Priority", value); }
		}

		#endregion //AutomaticCode

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when InternalName is null or empty.
				return String.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Only Type, ButtonType and Variant are handled here. When a helper returns a non-null
		/// value, the base class is not consulted; any other property gets null and is passed on to
		/// the base.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			//On the New Action Dialog, set the default action type according to the layout slot the action is being inserted
			if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else if (propertyName == "ButtonType")
				value = GetButtonTypeDefaultValue();
			else if (propertyName == "Variant")
				value = GetVariantDefaultValue();
			else
				value = null;

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		//Gets the default Action Type when creating a new action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetTypeDefaultValue()
		{
			//If the parent layout definition actions slot is declared Image/Toolbar - default to Image/Toolbar
			if (Parent is ActionsNode)
			{
				//Store parent actions node object
				ActionsNode parent = Parent as ActionsNode;

				// With no slot name there is nothing to match, so the lookup is skipped.
				if (String.IsNullOrEmpty(parent.LayoutSlotName))
					return ActionTypeEnum.Button;
				
				// The query is lazy. Each FirstOrDefault call below runs it again, and when
				// several definitions share the slot name the first one found wins.
				var act = from layoutDefs in parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
					  where layoutDefs.InternalName == parent.LayoutSlotName
					  select layoutDefs;

				if (act.FirstOrDefault() != null)
					return act.FirstOrDefault().DefaultType;
			}

			// Also used when the parent is not an ActionsNode or no definition matches the slot
			// name.
			return ActionTypeEnum.Button;
		}

		//Gets the default Button Type when creating a new button action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetButtonTypeDefaultValue()
		{
			//If the parent layout definition actions slot is declared for Level1 or Level2 in DefaultButtonType - default it those values.
			if (Parent is ActionsNode)
			{
				//Store parent actions node object
				ActionsNode parent = Parent as ActionsNode;

				if (String.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonTypeEnum.Level2;

				// Same slot lookup as in GetTypeDefaultValue, but reads the definition's
				// DefaultButtonType.
				var act = from layoutDefs in parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						  where layoutDefs.InternalName == parent.LayoutSlotName
						  select layoutDefs;

				if (act.FirstOrDefault() != null)
					return act.FirstOrDefault().DefaultButtonType;
			}
			return ButtonTypeEnum.Level2;
		}

		//Gets the default Variant (LowPriority, MediumPriority, HighPriority) when creating or updating a standard button action.
		[MethodImpl(MethodImplOptions.NoInlining)]
		private object GetVariantDefaultValue()
		{
			//If the parent layout definition actions slot is declared for HighPriority or lower in DefaultVariant - default it those values.
			if (Parent is ActionsNode)
			{
				//Store parent actions node object
				ActionsNode parent = Parent as ActionsNode;

				if (String.IsNullOrEmpty(parent.LayoutSlotName))
					return ButtonVariantEnum.HighPriority;

				// Same slot lookup, reading DefaultVariant.
				var act = from layoutDefs in parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						  where layoutDefs.InternalName == parent.LayoutSlotName
						  select layoutDefs;

				if (act.FirstOrDefault() != null)
					return act.FirstOrDefault().DefaultVariant;
			}
			return ButtonVariantEnum.HighPriority;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			//Here we decide if a property appears or not in the Properties grid for a ActionNode. 
			//In general this approach is to hide properties that are not used (depending on Type property value)

			if (propertyName == "Type")
				return !IsIncludedInToolbar();
			// Toolbar actions never show these. For example, a Button in a non-toolbar container
			// shows them, while an Image action does not.
			if ((propertyName == "ButtonType") || (propertyName == "Variant"))
				return !IsIncludedInToolbar() && (Type == ActionTypeEnum.Button);
			// All three conditions must hold: an Image action, a level button, or any toolbar
			// action hides the sizing properties.
			if ((propertyName == "InvisibleMode") || (propertyName == "Height") || (propertyName == "Width"))
				return (Type == ActionTypeEnum.Button) && (ButtonType == ActionNode.ButtonTypeEnum.Custom) && !IsIncludedInToolbar();
			if (propertyName == "Class")
				return ((Type == ActionTypeEnum.Button) && (ButtonType == ActionNode.ButtonTypeEnum.Custom)) || IsIncludedInToolbar();
			// Image and DisabledImage are inherited properties. They share this rule because only
			// image actions outside a toolbar use them in the grid.
			if ((propertyName == "ImagePosition")
				 || (propertyName == "DisabledImage")
				 || (propertyName == "Image"))
				return !IsIncludedInToolbar() && (Type == ActionTypeEnum.Image);
			if (propertyName == "NoSkip")
				return !(Parent is ActionsNode);
			if (propertyName == "Priority")
				return IsIncludedInToolbar();

			// Properties not listed above, such as Region, are always shown.
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
		{
			// Relies on the enums' names. For example, Level2 with HighPriority gives
			// "Action_Level2_HighPriority", which must equal a controlName attribute in the layout
			// definition.
			return "Action_" + ButtonType + "_" + Variant;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetImageActionLayoutObjectControlId()
		{
			// All image actions share a single template whatever their ButtonType or Variant.
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check runs first, so toolbar actions ignore Type and ButtonType entirely.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			//Toolbar direct connected actions
			ActionsNode parent = Parent as ActionsNode;

			//Toolbar action layout
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return (GetLayoutForToolbarAction(layoutRoot));

			if (Type == ActionTypeEnum.Button)
			{
				//If GenerateLevel1ActionsInLayout is set generate level 1 actions in layout 
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout)
					return (GetLayoutForButtonAction(layoutRoot));

				// A Level1 button returns null, meaning it adds no element, unless
				// GenerateLevel1ActionsInLayout is set.
				if (ButtonType == ActionNode.ButtonTypeEnum.Level1)
					return null;

				return (GetLayoutForButtonAction(layoutRoot));
			}

			//Action kind Image
			if (Type == ActionTypeEnum.Image)
				return (GetLayoutForImageAction(layoutRoot));

			//Invalid configuration.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedTypeAction, Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForToolbarAction(System.Xml.XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();

			// Each toolbar action is wrapped in its own action bar item opened and closed here.
			// Unlike the custom button branch, it uses GetCaption, so Android capitalization
			// applies.
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));

			//General action definition
			sb.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"),
												Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage,
												ImagePosition, Class));

			sb.Append(SDLayoutHelper.EndActionBarItem());

			return sb.ToString();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLayoutForImageAction(System.Xml.XmlNode layoutRoot)
		{
			// The XPath searches the whole document and takes the first action element whose
			// controlName equals the template id.
			System.Xml.XmlNode layout = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (layout != null)
			{
				// Working on a clone leaves the template in layoutRoot unchanged, so later actions
				// can reuse it.
				layout = (System.Xml.XmlNode)layout.Clone();

				//Bind the data of the Action connected to the button to the layout element.
				SDLayoutHelper.SetProperty(layout, "controlName", GetControlNameFromId("Action"));
				// Image actions are emitted with an empty caption even if Caption is set.
				SDLayoutHelper.SetProperty(layout, "caption", string.Empty);
				SDLayoutHelper.SetProperty(layout, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(layout, "image", Image);
				SDLayoutHelper.SetProperty(layout, "enabled", true);
				SDLayoutHelper.SetProperty(layout, "disabledImage", DisabledImage);

				return layout.OuterXml;
			}

			// The message is formatted with ButtonType and Variant even though the lookup used the
			// image template id.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType, Variant));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetLayoutForButtonAction(System.Xml.XmlNode layoutRoot)
		{
			switch (ButtonType)
			{
				// Uses Caption directly rather than GetCaption, so the Android uppercasing does
				// not apply to custom buttons.
				case ButtonTypeEnum.Custom:
					//If ButtonType = Custom, build the action from its own properties.
					return SDLayoutHelper.Action(GetControlNameFromId("Action"),
												GetEventNameFromId("Event"),
												Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage,
												ImagePosition, Class);
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					// The lookup needs a template named by ButtonType and Variant. A layout
					// definition without it makes the build throw below.
					System.Xml.XmlNode layout = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

					if (layout == null)
						throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType, Variant));

					layout = (System.Xml.XmlNode)layout.Clone();

					SDLayoutHelper.SetProperty(layout, "controlName", GetControlNameFromId("Action"));
					//Get caption setting from DesignerSettings
					SDLayoutHelper.SetProperty(layout, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(layout, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(layout, "image", Image);
					SDLayoutHelper.SetProperty(layout, "enabled", true);
					SDLayoutHelper.SetProperty(layout, "disabledImage", DisabledImage);
					// Only this path writes imagePosition into the template. The image-action path
					// keeps the template's value.
					SDLayoutHelper.SetProperty(layout, "imagePosition", ImagePosition);

					return layout.OuterXml;
			}
			// Reached for any ButtonType value not handled by the cases above.
			throw new SDPanelDesignerException(String.Format(LanviRa.Resources.Messages.UnsupportedButtonTypeAction, Name));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(System.Xml.XmlNode layoutRoot)
		{
			//Adjust the caption if CapitalizeAndroidActionDescriptions is true and the target platform is Android.

			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			// Both conditions are needed. For example, "Save" becomes "SAVE" only for Android with
			// the setting on, and ToUpper uses the current culture.
			if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
				return (Caption.ToUpper());
			else
				return Caption;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal int GetEstimatedHeight(System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode layout = null;
			System.Xml.XmlAttribute heightAtt;
			ActionsNode parent = Parent as ActionsNode;

			//Toolbar actions have no estimated height
			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
				return 0;

			switch (Type)
			{
				case ActionTypeEnum.Button:
					//Get the estimated button height based on its support layout
					if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ActionNode.ButtonTypeEnum.Level1)
						layout = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					break;
				case ActionTypeEnum.Image:
					//Get the button height for the image button
					layout = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					break;
			}

			//Search in the XML layout if it has an action object and retrive the default height layout property
			if (layout != null)
			{
				heightAtt = (System.Xml.XmlAttribute)layout.Attributes["height"];
				if (heightAtt != null)
					return int.Parse(heightAtt.Value);
			}

			//If no layout fount return 0
			return 0;
		}

		//Gets if action is included as part of a toolbar.
		internal bool IsIncludedInToolbar()
		{
			// True only when the direct parent is an ActionsNode that renders as a toolbar. Deeper
			// ancestors are not checked.
			return (Parent is ActionsNode && (Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal string GetEstimatedWidth(System.Xml.XmlNode layoutRoot)
		{
			System.Xml.XmlNode layout = null;
			int estimatedWidth;
			System.Xml.XmlAttribute widthAtt;

			//Custom buttons take the width from the action
			if (Type == ActionTypeEnum.Button && ButtonType == ActionNode.ButtonTypeEnum.Custom)
				return (String.Format("{0}dip", Width));

			// Unlike GetEstimatedHeight, this does not exclude toolbar actions or ungenerated
			// Level1 buttons.
			switch (Type)
			{
				case ActionTypeEnum.Button:
					//Get the estimated button width based on its support layout
					layout = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
					break;
				case ActionTypeEnum.Image:
					layout = layoutRoot.SelectSingleNode(String.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
					break;
			}

			if (layout != null)
			{
				widthAtt = (System.Xml.XmlAttribute)layout.Attributes["width"];

				if (widthAtt != null)
				{
					if (widthAtt.Value != null)
					{
						// A value with a unit, such as "80dip", fails TryParse and leads to null.
						// A plain "80" is returned as "80".
						if (int.TryParse(widthAtt.Value, out estimatedWidth))
						{
							// A template width of 0 is treated the same as a missing one.
							if (estimatedWidth != 0)
							{
								return estimatedWidth.ToString();
							}
						}
					}
				}
			}

			// Null tells the caller that no width estimate exists: no template, no usable width
			// attribute, or a width of 0.
			return null;
		}
	}
}
