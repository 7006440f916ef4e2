/*
 * Models one action in a panel layout designer. It stores its settings in a property bag, works
 * out default values and property visibility from its parent actions node and that node's layout
 * slot, and writes itself out as layout XML. Generation first checks whether the parent renders as
 * a toolbar. If not, it branches on Type and then on ButtonType. Leveled buttons and image actions
 * copy a template action element from the layout root, matched by controlName, and overwrite its
 * attributes. Custom buttons and toolbar items are built from the node's own properties through
 * SDLayoutHelper.Action. The estimated height and width methods read the same template elements.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml;
using System.Drawing.Design;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.MVCLayout;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using Artech.Common;
using GarmeLin.WorkWithDevices.LayoutRender;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition(
			"Action",
 false, "LanviRa.Resources.Icons, Action", typeof(Icons),
		InternalNameVisible=true,
		InternalNameDescription="ActionName",
		CaptionProperties="InternalName")]
	public partial class ActionNode :	BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		#region Constructor
		/// <summary>
		/// Passes both arguments to the base class and keeps no state of its own.
		/// </summary>
		public ActionNode(BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart) :
			base (parent, formDesignerPart)
		{
		}
		#endregion

		/// <summary>
		/// Shows the user-given InternalName when there is one, and falls back to the base caption
		/// when it is null or empty.
		/// </summary>
		public override string InternalCaption
        {
            get
            {
                if (String.IsNullOrEmpty(this.InternalName))
                {
                    return base.InternalCaption;
                }
                return this.InternalName;
            }
        }

        #region Public Properties

        /// <summary>
        /// Stored in the property bag under the key "Type". Its visibility and default are
        /// re-evaluated when the parent changes, and the default comes from GetDefaultValue below.
        /// </summary>
        [NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
        public ActionTypeEnum Type
		{
			set
			{
				SetPropertyValue("Type", value);
			}
			get
			{
				return GetPropertyValue<ActionTypeEnum>("Type");
			}
		}

		/// <summary>
		/// Shown only when the parent is not an ActionsNode (see IsVisibleProperty).
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		public bool NoSkip
		{
			set
			{
				SetPropertyValue("NoSkip", value);
			}
			get
			{
				return GetPropertyValue<bool>("NoSkip");
			}
		}

		/// <summary>
		/// Left is the declared default. Visibility is re-evaluated when the parent changes.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[NodePropertyDefinition()]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			set
			{
				SetPropertyValue("Region", value);
			}
			get
			{
				return GetPropertyValue<Region_Enum>("Region");
			}
		}

		/// <summary>
		/// Visibility depends on Type as well as the parent, so changing Type can show or hide this
		/// property. Together with Variant it picks the template element used for leveled buttons.
		/// </summary>
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinition()]		
		[Category("Appearance")]
		public ButtonTypeEnum ButtonType
		{
			set
			{
				SetPropertyValue("ButtonType", value);
			}
			get
			{
				return GetPropertyValue<ButtonTypeEnum>("ButtonType");
			}
		}

		/// <summary>
		/// Forms the last part of the template control id, so a Variant with no matching template
		/// element makes button generation throw.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Appearance")]
		public ButtonVariantEnum Variant
		{
			set
			{
				SetPropertyValue("Variant", value);
			}
			get
			{
				return GetPropertyValue<ButtonVariantEnum>("Variant");
			}
		}

		/// <summary>
		/// Only visible for image actions outside a toolbar, but it is also written into leveled,
		/// custom and toolbar output.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolverAttribute("Type:OnParentChange")]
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
		/// Visible for custom buttons, or for any action in a toolbar. It is passed to
		/// SDLayoutHelper.Action for both of those outputs.
		/// </summary>
		[BaseClassType(BaseClassTypesEnum.Control)]
		[NodePropertyDefinition()]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[Category("Appearance")]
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
		/// Used as given for custom buttons and toolbar items. GetEstimatedWidth reports it with a
		/// "dip" suffix for custom buttons.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[Category("Appearance")]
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

		/// <summary>
		/// Used only in SDLayoutHelper.Action output (custom buttons and toolbar items).
		/// GetEstimatedHeight reads the template instead.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[Category("Appearance")]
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

		/// <summary>
		/// Passed through only for custom buttons and toolbar items. Leveled buttons keep whatever
		/// the template defines.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[BaseDesignerNodeVisibleResolverAttribute("ButtonType:Type")]
		[Category("Appearance")]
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
		/// Opens the action bar item wrapper in toolbar output and is visible only when the parent
		/// renders as a toolbar.
		/// </summary>
		[NodePropertyDefinition()]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[BaseDesignerNodeVisibleResolverAttribute("OnParentChange")]
		[Category("Toolbar properties")]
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

		#endregion

		#region Public Methods

		public override bool IsIncluded()
		{
			return true;
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// Only Type, ButtonType and Variant are computed here. If the matching helper yields a
		/// non-null value it is returned with true. Otherwise the out value is reset and the base
		/// class decides.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
		{
			value = null;
			if (propertyName == "Type")
				value = GetTypeDefaultValue();
			else
			{
				// ButtonType prop default value depends on the Action nodes in the layout definition.
				if (propertyName == "ButtonType")
				{
					value = GetButtonTypeDefaultValue();
				}
				else
				{
					if (propertyName == "Variant")
					{
						value = GetVariantDefaultValue();
					}
				}
			}
		
			if (value != null)
				return true;
						
			return base.GetDefaultValue(propertyName, properties, out value);
		}
		/// <summary>
		/// Finds the enclosing LayoutContentNode's layout definition, takes the first actions node
		/// whose InternalName equals the parent's LayoutSlotName, and uses that slot's DefaultType.
		/// With no actions parent, an empty slot name or no matching slot, the result is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (this.Parent is ActionsNode && !String.IsNullOrEmpty(((ActionsNode)this.Parent).LayoutSlotName))
			{
				ActionsNode parent = this.Parent as ActionsNode; // Gets the parent's layoutSlotName			
				var layoutSlot = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				if (layoutSlot != null)
				{
					return layoutSlot.DefaultType;
				}
			}
			return ActionTypeEnum.Button;
		}
		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, but returns the slot's DefaultButtonType,
		/// falling back to Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			ActionsNode parent;

			// Gets the parent's layoutSlotName			
			if (this.Parent is ActionsNode && !String.IsNullOrEmpty(((ActionsNode)this.Parent).LayoutSlotName))
			{
				parent = this.Parent as ActionsNode; 
				var layoutSlot = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
				
				if (layoutSlot != null)
				{
					return layoutSlot.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning the slot's DefaultVariant, or HighPriority when no
		/// slot matches.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			ActionsNode parent;

			// Gets the parent's layoutSlotName			
			if (this.Parent is ActionsNode && !String.IsNullOrEmpty(((ActionsNode)this.Parent).LayoutSlotName))
			{
				parent = this.Parent as ActionsNode; 
				var layoutSlot = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);

				if (layoutSlot != null)
				{
					return layoutSlot.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}
		#endregion

		#region INodeIsVisibleProperty
		/// <summary>
		/// Toolbar membership overrides most rules. For example, in a toolbar Type, Variant and
		/// ButtonType are hidden, while Priority and Class are shown whatever the ButtonType.
		/// Outside a toolbar, Width, Height and InvisibleMode need a Button of ButtonType Custom.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
		{
			switch(propertyName)
			{
				case "Image":
					return Type == ActionTypeEnum.Image && !IsIncludedInToolbar();
				case "Type":
					return !this.IsIncludedInToolbar();
				case "Priority":
					return this.IsIncludedInToolbar();
				case "Variant":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
				case "Class":
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();
				case "ButtonType":
					return !IsIncludedInToolbar() && Type == ActionTypeEnum.Button;
				case "Height":
				case "Width":
				case "InvisibleMode":
					return (Type == ActionTypeEnum.Button) && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar();
				case "DisabledImage":
				case "ImagePosition":
					return Type == ActionTypeEnum.Image && !IsIncludedInToolbar();
				case "NoSkip":
					return !(this.Parent is ActionsNode);
			}
			// Every property not listed above stays visible.
			return true;
		}

		/// <summary>
		/// Builds the controlName the template is looked up by from the enum names. For example,
		/// ButtonType Level2 with Variant HighPriority gives "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType + "_" + Variant;
		}
		/// <summary>
		/// Image actions share one template, whatever their ButtonType or Variant.
		/// </summary>
		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}
		#endregion

		#region ISDLayoutGenerator
		/// <summary>
		/// The toolbar check comes first, so a toolbar action ignores Type and ButtonType. A null
		/// return means no markup for this action. That happens for Level1 buttons when
		/// GenerateLevel1ActionsInLayout is off.
		/// </summary>
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}
		
			ActionTypeEnum type = this.Type;

			if (type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ButtonTypeEnum.Level1 && !((SDPanelDesignerSettings)FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>()).GenerateLevel1ActionsInLayout)
				{
					return null;
				}
				return GetLayoutForButtonAction(layoutRoot);
			}
			if (type == ActionTypeEnum.Image)
				return GetLayoutForImageAction(layoutRoot);
			
			// Reached for any Type other than Button or Image.
			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedTypeAction, this.Name));
		}

		/// <summary>
		/// Wraps a single action in an action bar item opened with Priority. The caption goes
		/// through GetCaption, so Android upper-casing applies here too.
		/// </summary>
		private string GetLayoutForToolbarAction(System.Xml.XmlNode layoutRoot)
		{
			StringBuilder sb = new StringBuilder();
			sb.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			sb.Append(SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, Class));
			sb.Append(SDLayoutHelper.EndActionBarItem());
			return sb.ToString();
		}
		private string GetLayoutForImageAction(System.Xml.XmlNode layoutRoot)
		{
			// The XPath takes the first action element anywhere under layoutRoot whose controlName
			// matches. With no template the method throws.
			System.Xml.XmlNode result = (System.Xml.XmlNode)layoutRoot.SelectSingleNode(String.Format(@"//action[@controlName=""{0}""]", GetImageActionLayoutObjectControlId()));
			if (result == null)
				throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));

			// Cloning leaves the template in layoutRoot unchanged, so later actions that share it
			// start from the original attributes.
			result = (System.Xml.XmlNode)result.Clone();
			SDLayoutHelper.SetProperty(result, "controlName", this.GetControlNameFromId("Action"));
			// We want the caption attribute to appear explicitly
			SDLayoutHelper.SetProperty(result, "caption", String.Empty);
			SDLayoutHelper.SetProperty(result, "onClickEvent", this.GetEventNameFromId("Event"));
			SDLayoutHelper.SetProperty(result, "image", this.Image);
			//Action enabled
			SDLayoutHelper.SetProperty(result, "enabled", true);
			SDLayoutHelper.SetProperty(result, "disabledImage", this.DisabledImage);
			return result.OuterXml;
		}
		/// <summary>
		/// Level1 to Level3 copy the template chosen by ButtonType and Variant and overwrite its
		/// identity, event, caption and image attributes. Custom builds the element from the node's
		/// own Width, Height, InvisibleMode and Class, and uses Caption directly, without
		/// GetCaption.
		/// </summary>
		internal string GetLayoutForButtonAction(System.Xml.XmlNode layoutRoot)
		{
			switch (ButtonType)
			{
				case ButtonTypeEnum.Level1:
				case ButtonTypeEnum.Level2:
				case ButtonTypeEnum.Level3:
					XmlNode result = (XmlNode)layoutRoot.SelectSingleNode(String.Format(@"//action[@controlName=""{0}""]", GetButtonActionLayoutObjectControlId()));
					if (result == null)
						throw new SDPanelDesignerException(String.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));

					result = (XmlNode)result.Clone();
					SDLayoutHelper.SetProperty(result, "controlName", this.GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(result, "caption", this.GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(result, "onClickEvent", this.GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(result, "image", this.Image);
					SDLayoutHelper.SetProperty(result, "enabled", true);
					SDLayoutHelper.SetProperty(result, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(result, "imagePosition", this.ImagePosition);
					return result.OuterXml;
				case ButtonTypeEnum.Custom:
					return SDLayoutHelper.Action(this.GetControlNameFromId("Action"), this.GetEventNameFromId("Event"), this.Width, this.Height, this.Caption, true, this.InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, this.Class);
			}
			// Reached for any ButtonType value outside the four handled cases.
			throw new SDPanelDesignerException(String.Format(Messages.UnsupportedButtonTypeAction, this.Name));
		}
		/// <summary>
		/// Upper-cases the caption only when the layout's operating system is Android and the
		/// CapitalizeAndroidActionDescriptions setting is true. With no settings the caption is
		/// returned unchanged.
		/// </summary>
		private string GetCaption(System.Xml.XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			if (settings != null)
			{
				if (SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android && settings.CapitalizeAndroidActionDescriptions)
				{
					return Caption.ToUpper();
				}
			}
			return Caption;
		}

		/// <summary>
		/// Returns the height of the Action in the current layout being generated.
		/// </summary>
		/// <param name="layoutRoot">XmlNode to the layout being converted.</param>
		/// <returns>Returns an integer with the value of the ActionHeight or 0.</returns>
		/// 
		/// <remarks>
		/// KB 11638: SD - P&P - Add attributes Width & Height to Action bar buttons control and validate layout.
		/// </remarks>
		internal int GetEstimatedHeight(System.Xml.XmlNode layoutRoot)
		{
			// Toolbar actions report 0 because their height is not taken from a template.
			ActionsNode parent = this.Parent as ActionsNode;

			if (parent != null && parent.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return 0;
			}
			XmlNode layoutActionNode = null;
			ActionTypeEnum type = this.Type;
			if ((type == ActionTypeEnum.Button))
			{
				SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				// Level1 buttons are looked up only when they would be generated, which matches
				// the rule in GetLayout. Otherwise the result stays 0.
				if ((this.ButtonType != ButtonTypeEnum.Level1) || (settings.GenerateLevel1ActionsInLayout))
				{
					layoutActionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format(@"//action[@controlName=""{0}""]", GetButtonActionLayoutObjectControlId()));
				}
			}
			if (type == ActionTypeEnum.Image)
				layoutActionNode = (XmlNode)layoutRoot.SelectSingleNode(String.Format(@"//action[@controlName=""{0}""]", GetImageActionLayoutObjectControlId()));

			if (layoutActionNode != null)
			{
				// The height comes from the template's height attribute, read with int.Parse, so a
				// non-numeric value throws rather than returning 0. A missing template or
				// attribute gives 0.
				XmlAttribute attHeight = (XmlAttribute)layoutActionNode.Attributes["height"];
				if (attHeight != null)
					return int.Parse(attHeight.Value);
			}
			return 0;

		}

		/// <summary>
		/// Indicates if the Action is assigned as Toolbar Action.
		/// </summary>
		/// <returns>Returns a bool value. If the action is being assignaed to a toolbar render tab it will be TRUE, otherwhise it will be FALSE</returns>
		/// <remarks>KB 11638: SD - P&P - Add attributes Width & Height to Action bar buttons control and validate layout.</remarks>
		internal bool IsIncludedInToolbar()
		{
			// True only when the parent is an ActionsNode whose Render is Toolbar. Any other
			// parent, including none, gives false.
			return (this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns the width of the Action in the current layout being generated.
		/// </summary>
		/// <param name="layoutRoot">XmlNode to the layout being converted.</param>
		/// <returns>Returns a string with the value of the ActionWidth or NULL.</returns>
		/// <remarks>KB 11638: SD - P&P - Add attributes Width & Height to Action bar buttons control and validate layout.</remarks>
		internal string GetEstimatedWidth(System.Xml.XmlNode layoutRoot)
		{
			// Custom buttons report their own Width with a unit, for example Width 120 gives
			// "120dip". Template widths are returned as bare numbers, for example "48". A missing
			// template or attribute, an unparseable value or 0 gives null. Unlike
			// GetEstimatedHeight, there is no toolbar or Level1 check here.
			int layoutWidth = 0;
			XmlAttribute attWidth;
			int valueWidth;
			if (this.Type == ActionTypeEnum.Button)
			{
				if (this.ButtonType == ButtonTypeEnum.Custom)
					return this.Width.ToString() + "dip";

				object n = layoutRoot.SelectSingleNode(String.Format(@"//action[@controlName=""{0}""]", GetButtonActionLayoutObjectControlId()));
				if (n == null)
					return null;
				layoutWidth = 0;
				attWidth = (XmlAttribute)((XmlNode)n).Attributes["width"];
				if (attWidth != null)
				{
					if (attWidth.Value != null)
					{
						if (int.TryParse(attWidth.Value, out layoutWidth) == true)
						{
							if (layoutWidth != 0)
								return layoutWidth.ToString();
						}
					}
				}
			}

			// Image actions read the shared image template's width under the same rules as leveled
			// buttons.
			if (this.Type == ActionTypeEnum.Image)
			{
				object n = (XmlNode)layoutRoot.SelectSingleNode(String.Format(@"//action[@controlName=""{0}""]", GetImageActionLayoutObjectControlId()));
				if (n == null)
					return null;
				valueWidth = 0;
				XmlAttribute attValueWidth = (XmlAttribute)((XmlNode)n).Attributes["width"];
				if (attValueWidth != null)
				{
					if (attValueWidth.Value != null)
					{
						if (int.TryParse(attValueWidth.Value, out valueWidth) == true)
						{
							if (valueWidth != 0)
								return valueWidth.ToString();
						}
					}
				}
			}
			return null;
		}
		#endregion
	}
}
