/*
 * Describes one action (a button or an image) on a panel, and turns it into a layout fragment as
 * an XML string. Each property is stored and read by its name through GetPropertyValue and
 * SetPropertyValue. When the parent is an ActionsNode, the defaults for Type, ButtonType and
 * Variant come from the matching actions slot in the layout definition. Which properties are
 * visible depends on Type, on ButtonType, and on whether the parent ActionsNode renders as a
 * toolbar. GetLayout and the estimate methods look up a template action element in the layout root
 * by a control name built from the current properties. GetLayout clones that element or builds the
 * action directly, and the estimate methods read its size attributes.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System.Xml;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interactions;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Udm.Framework;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, @"LanviRa.Resources.Icons, Action", typeof (Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		/// <summary>
		/// Uses InternalName when it is set; a null or empty name falls back to the base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}

				return InternalName;
			}
		}

		/// <summary>
		/// When this property is not set, its value comes from GetDefaultValue below, and the
		/// resolvers re-evaluate it when the parent changes.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(OnParentChange = true)]
		[BaseDesignerNodeDefaultValueResolver(OnParentChange = true)]
		public ActionTypeEnum Type
		{
			get { return GetPropertyValue<ActionTypeEnum>("Type"); }
			set { SetPropertyValue("Type", value); }
		}

		/// <summary>
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[DefaultValue(false)]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(OnParentChange = true)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver(OnParentChange=true)]
		[DefaultValue(Region_Enum.Left)]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver(OnParentChange = true)]
		[BaseDesignerNodeVisibleResolver("Type", OnParentChange = true)]
		[NodePropertyDefinition]
		public ButtonTypeEnum ButtonType
		{
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type", OnParentChange = true)]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver(OnParentChange = true)]
		[NodePropertyDefinition]
		public ButtonVariantEnum Variant
		{
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[BaseDesignerNodeVisibleResolver("Type", OnParentChange = true)]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[NodePropertyDefinition]
		public ImagePositionEnum ImagePosition
		{
			get { return GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Visibility is keyed on both ButtonType and Type; IsVisibleProperty shows it for custom
		/// buttons and for toolbar actions.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseClassType(BaseClassTypesEnum.Control)]
		[NodePropertyDefinition]
		[DefaultResolver(typeof (ControlClassDefaultResolver))]
		public ObjectDesigner.Types.ClassType Class
		{
			get { return GetPropertyValue<ObjectDesigner.Types.ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Width and Height feed SDLayoutHelper.Action for toolbar and custom actions, and a custom
		/// button's estimated width; template-based layouts ignore them.
		/// </summary>
		[DefaultValue(0)]
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}
		
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[DefaultValue(0)]
		[NodePropertyDefinition]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[DefaultValue(InvisibleModeEnum.KeepSpace)]		
		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Only visible for toolbar actions, where it is passed to BeginActionBarItem.
		/// </summary>
		[BaseDesignerNodeVisibleResolver(OnParentChange = true)]
		[Category("Toolbar properties")]
		[DefaultValue(ToolbarActionPriority.Normal)]		
		[NodePropertyDefinition]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Each helper for Type, ButtonType and Variant returns a boxed enum and never null, so
		/// those three names always return true here; every other name goes to the base class.
		/// </summary>
		public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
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
				default:
					value = null;
					break;
			}

			if (value != null)
				return true;

			return base.GetDefaultValue(propertyName, properties, out value);
		}

		/// <summary>
		/// When the parent is an ActionsNode with a non-empty LayoutSlotName, this takes the first
		/// LayoutDefinitionActionsNode whose InternalName equals that slot name and uses its
		/// DefaultType. If there is no such slot or no match, the default is Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if ((Parent is ActionsNode))
			{
				ActionsNode parent = Parent as ActionsNode;

				if (!string.IsNullOrEmpty((string) parent.LayoutSlotName))
				{
					var layoutActions = ((LayoutContentNode) parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutActions != null)
						return layoutActions.DefaultType;
				}
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as GetTypeDefaultValue, using DefaultButtonType and falling back to
		/// Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if ((Parent is ActionsNode))
			{
				ActionsNode parent = Parent as ActionsNode;

				if (!string.IsNullOrEmpty((string) parent.LayoutSlotName))
				{
					var layoutActions = ((LayoutContentNode) parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutActions != null)
						return layoutActions.DefaultButtonType;
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, using DefaultVariant and falling back to HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if ((Parent is ActionsNode))
			{
				ActionsNode parent = Parent as ActionsNode;

				if (!string.IsNullOrEmpty((string) parent.LayoutSlotName))
				{
					var layoutActions = ((LayoutContentNode) parent.GetParent<LayoutContentNode>()).GetLayoutDefinitionUIElements().GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == parent.LayoutSlotName);
					if (layoutActions != null)
						return layoutActions.DefaultVariant;
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// For example, with Type Button, ButtonType Custom and a non-toolbar parent, Width,
		/// Height, InvisibleMode and Class are shown. Under a toolbar parent the first three are
		/// hidden, while Class and Priority are shown.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Type":
					return !IsIncludedInToolbar();

				case "ButtonType":
				case "Variant":
					if (IsIncludedInToolbar())
						return false;

					return Type == ActionTypeEnum.Button;

				case "Class":
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom)
						return true;

					return IsIncludedInToolbar();

				case "Priority":
					return IsIncludedInToolbar();

				case "InvisibleMode":					
				case "Height":					
				case "Width":	
					if (Type != ActionTypeEnum.Button || ButtonType != ButtonTypeEnum.Custom)
						return false;

					return !IsIncludedInToolbar();
				case "ImagePosition":
				case "Image":					
				case "DisabledImage":
					if (IsIncludedInToolbar())
						return false;

					return Type == ActionTypeEnum.Image;
				case "NoSkip":
					return !(Parent is ActionsNode);
				default:
					break;
			}
			// Names not listed in the switch are always visible.
			return true;
		}

		#region Layout Generation

		/// <summary>
		/// Gives the name of the template action element in the layout root, for example
		/// "Action_Level2_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return $"Action_{ButtonType.ToString()}_{Variant.ToString()}";
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return $"Action_Image";
		}

		/// <summary>
		/// The toolbar check runs first, so a toolbar action ignores Type. A Level1 button yields
		/// null, meaning no markup, unless GenerateLevel1ActionsInLayout is on. A type other than
		/// Button or Image throws.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			//responsible for generatig the layout for all the actions (buttons and images)

			ActionsNode parentActists = Parent as ActionsNode;
			if (parentActists != null && parentActists.Render == ActionsNode.ActionsRender_Enum.Toolbar)
			{
				return GetLayoutForToolbarAction(layoutRoot);
			}

			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
				{
					return GetLayoutForButtonAction(layoutRoot);
				}

				return null;
			}

			if (type == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}

			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
		}

		/// <summary>
		/// Wraps a directly built action in begin and end action bar item markup, so no template
		/// lookup is needed and Width, Height, Class and the rest apply as set.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder layoutToAdd = new StringBuilder();
			layoutToAdd.Append(SDLayoutHelper.BeginActionBarItem(Priority));

			layoutToAdd.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"),
				Width, Height, GetCaption(layoutRoot), true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class));

			layoutToAdd.Append(SDLayoutHelper.EndActionBarItem());
			return layoutToAdd.ToString();
		}

		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			//Get the basic layoutNode for image actions			
			XmlNode imageActionNode = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetImageActionLayoutObjectControlId()}\"]");

			//A copy is taken and its caption, state, images, controlName and event are replaced
			if (imageActionNode != null)
			{
				// The clone keeps the template element in layoutRoot unchanged. An image action
				// always gets an empty caption, whatever Caption holds.
				imageActionNode = imageActionNode.Clone();
				SDLayoutHelper.SetProperty(imageActionNode, "caption", string.Empty);
				SDLayoutHelper.SetProperty(imageActionNode, "enabled", true);

				SDLayoutHelper.SetProperty(imageActionNode, "image", Image);
				SDLayoutHelper.SetProperty(imageActionNode, "disabledImage", DisabledImage);
				SDLayoutHelper.SetProperty(imageActionNode, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(imageActionNode, "onClickEvent", GetEventNameFromId("Event"));

				return imageActionNode.OuterXml;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
			}
		}

		/// <summary>
		/// Button types are split by their underlying integer value: 0 through 2 use a template
		/// from the layout, Custom is built directly, and anything else throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			XmlNode buttonNode = null;
			ButtonTypeEnum buttonType = this.ButtonType;

			// Se busca una copia del nodo del button en el layout
			if ((int) buttonType <= 2 && (int) buttonType >= 0)
			{
				// A missing template for the current ButtonType and Variant pair throws instead of
				// returning null.
				buttonNode = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetButtonActionLayoutObjectControlId()}\"]");
				if (buttonNode != null)
				{
					//Hace falta hacer un clon del mismo porque puede ser que el control se utilice dos veces
					buttonNode = buttonNode.Clone();
					SDLayoutHelper.SetProperty(buttonNode, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(buttonNode, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(buttonNode, "enabled", true);
					SDLayoutHelper.SetProperty(buttonNode, "image", Image);
					SDLayoutHelper.SetProperty(buttonNode, "disabledImage", DisabledImage);
					SDLayoutHelper.SetProperty(buttonNode, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(buttonNode, "imagePosition", ImagePosition);

					return buttonNode.OuterXml;
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, buttonType.ToString(), Variant.ToString()));
				}
			}
			else if (buttonType == ButtonTypeEnum.Custom)
			{
				//el boton es dinamico super charlero => toma del propio que en levanta la imagen y todo lo medio genial
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"),
				Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			}

			throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
		}

		/// <summary>
		/// Capitalizes only when the setting is on and the layout targets Android. ToUpper follows
		/// the current culture.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings properties = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

			if (properties.CapitalizeAndroidActionDescriptions && SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android)
			{
				return Caption.ToUpper();
			}
			else
			{
				return Caption;
			}
		}

		#endregion

		/**
		 * Estimate the height of this control based on the layout passed as a parameter.
		 */
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			XmlNode node = null;
			ActionTypeEnum type;
			// A toolbar action takes no height in the panel body, so its estimate is 0.
			if (IsIncludedInToolbar())
			{
				return 0;
			}

			type = Type;
			if (type == ActionTypeEnum.Button)
			{
				// Same condition as GetLayout, so a Level1 button that is not generated leaves
				// node null and estimates 0.
				if (FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Level1)
				{
					node = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetButtonActionLayoutObjectControlId()}\"]");
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				node = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetImageActionLayoutObjectControlId()}\"]");
			}

			if (node != null)
			{
				// A missing template or a missing height attribute gives 0. A non-numeric value
				// makes int.Parse throw a FormatException.
				XmlAttribute attribute = node.Attributes["height"];

				if (attribute != null)
					return int.Parse(attribute.Value);
			}

			return 0;
		}

		/// <summary>
		/// True only when the parent is an ActionsNode whose Render is Toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (Parent is ActionsNode) && ((Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns a string. A custom button gives its own Width with a dip suffix, for example
		/// Width 120 gives "120dip". Other buttons and images give the template's raw width
		/// attribute.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			int width = 0;
			XmlNode node = null;
			ActionTypeEnum type = Type;
			if (type == ActionTypeEnum.Button)
			{
				if (ButtonType == ButtonTypeEnum.Custom)
				{
					return $"{Width}dip";
				}

				node = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetButtonActionLayoutObjectControlId()}\"]");
			}
			else if (type == ActionTypeEnum.Image)
			{
				//Then it is an image. Exactly the same with the image but you get the image action layoutObjectNode
				node = layoutRoot.SelectSingleNode($"//action[@controlName=\"{GetImageActionLayoutObjectControlId()}\"]");
			}

			if (node != null)
			{
				XmlAttribute attribute = node.Attributes["width"];
				if (attribute != null)
				{
					// A missing attribute, an unparsable value or a width of 0 all give null, so a
					// caller receives either a usable width or nothing.
					if (int.TryParse(attribute.Value, out width))
					{
						if (width != 0)
						{
							return width.ToString();
						}
					}
				}
			}
			return null;
		}
	}
}
