/*
 * Represents one action in a panel designer tree and turns it into layout markup. Each editable
 * property is stored through GetPropertyValue and SetPropertyValue. Type, ButtonType and Variant
 * take their defaults from a layout-definition actions slot whose name matches the parent's
 * LayoutSlotName. Which properties are shown depends on the Type, the ButtonType and whether the
 * parent actions node renders as a toolbar. GetLayout and the estimate methods follow the same
 * branching: toolbar actions are built by SDLayoutHelper, and button or image actions copy a
 * template action element found in the layout root and overwrite its attributes.
 */
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.Common.Properties;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Linq;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Text;
using Jalnora.Genexus.Common.Properties;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameDescription = "ActionName",
		CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{

		}

		/// <summary>
		/// Uses InternalName when it is non-empty; a null or empty InternalName falls back to the
		/// base caption.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (!string.IsNullOrEmpty(InternalName))
				{
					return InternalName;
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		#region Properties



		/// <summary>
		/// Has no DefaultValue attribute. Its default is computed by GetDefaultValue from the
		/// parent's layout slot and is Button when no slot matches.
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
		/// IsVisibleProperty shows this only when the parent is not an ActionsNode.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(Region_Enum.Left)]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[Category("Layout")]
		public Region_Enum Region
		{
			get { return GetPropertyValue<Region_Enum>("Region"); }
			set { SetPropertyValue("Region", value); }
		}

		// *** Appearance Category ***

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonTypeEnum ButtonType
		{
			// With Variant, this picks the template element used for button layout. The fallback
			// default is Level2.
			get { return GetPropertyValue<ButtonTypeEnum>("ButtonType"); }
			set { SetPropertyValue("ButtonType", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ButtonVariantEnum Variant
		{
			// The fallback default is HighPriority. For example, ButtonType Level2 with this value
			// looks up the template "Action_Level2_HighPriority".
			get { return GetPropertyValue<ButtonVariantEnum>("Variant"); }
			set { SetPropertyValue("Variant", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(ImagePositionEnum.AboveText)]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		public ImagePositionEnum ImagePosition
		{
			get { return this.GetPropertyValue<ImagePositionEnum>("ImagePosition"); }
			set { this.SetPropertyValue("ImagePosition", value); }
		}

		/// <summary>
		/// Shown for custom buttons and for every toolbar action. It is passed to
		/// SDLayoutHelper.Action in the toolbar path and the custom-button path.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		[Category("Appearance")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[BaseClassType(BaseClassTypesEnum.BaseForm)]
		public ClassType Class
		{
			get { return GetPropertyValue<ClassType>("Class"); }
			set { SetPropertyValue("Class", value); }
		}

		/// <summary>
		/// Shown only for custom buttons outside a toolbar. GetEstimatedWidth turns it into a dip
		/// string, so 0 gives "0dip".
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Width
		{
			get { return GetPropertyValue<int>("Width"); }
			set { SetPropertyValue("Width", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(0)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public int Height
		{
			get { return GetPropertyValue<int>("Height"); }
			set { SetPropertyValue("Height", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		[BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Visible only inside a toolbar, where it is passed to the action bar item opener.
		/// </summary>
		[NodePropertyDefinition]
		[DefaultValue(ToolbarActionPriority.Normal)]
		[Category("Toolbar properties")]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		public ToolbarActionPriority Priority
		{
			get { return GetPropertyValue<ToolbarActionPriority>("Priority"); }
			set { SetPropertyValue("Priority", value); }
		}

		#endregion

		public override bool IsIncluded()
		{
			return true;
		}

		/// <summary>
		/// Computes defaults for three property names and reports true with the computed value. Any
		/// other name is passed to the base, and the base's return value and out value are returned
		/// unchanged. The out value is set to null first because C# requires it to be assigned on
		/// every path.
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
				default:
					return base.GetDefaultValue(propertyName, properties, out value);
			}

			return true;
		}

		/// <summary>
		/// Climbs from a parent ActionsNode that has a LayoutSlotName to the enclosing
		/// LayoutContentNode. It then searches that node's layout-definition UI elements for the
		/// actions definition with the same InternalName and returns its DefaultType. If the parent
		/// is not an ActionsNode, the slot name is empty or nothing matches, it returns Button.
		/// </summary>
		private object GetTypeDefaultValue()
		{
			if (Parent is ActionsNode parent)
			{
				ActionsNode actionsInLayoutDefinition = parent;

				if (!string.IsNullOrEmpty(actionsInLayoutDefinition.LayoutSlotName))
				{
					// FirstOrDefault takes the first definition when names repeat and returns null
					// when none match.
					LayoutDefinitionActionsNode layoutSlotName = ((LayoutContentNode)actionsInLayoutDefinition.GetParent<LayoutContentNode>())
						.GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == actionsInLayoutDefinition.LayoutSlotName);

					if (layoutSlotName != null)
					{
						return layoutSlotName.DefaultType;
					}
				}
			}

			return ActionTypeEnum.Button;
		}

		/// <summary>
		/// Same slot lookup as for Type, returning DefaultButtonType. The fallback is Level2.
		/// </summary>
		private object GetButtonTypeDefaultValue()
		{
			if (Parent is ActionsNode parent)
			{
				ActionsNode actionsInLayoutDefinition = parent;

				if (!string.IsNullOrEmpty(actionsInLayoutDefinition.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutSlotName = ((LayoutContentNode)actionsInLayoutDefinition.GetParent<LayoutContentNode>())
						.GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == actionsInLayoutDefinition.LayoutSlotName);

					if (layoutSlotName != null)
					{
						return layoutSlotName.DefaultButtonType;
					}
				}
			}

			return ButtonTypeEnum.Level2;
		}

		/// <summary>
		/// Same slot lookup again, returning DefaultVariant. The fallback is HighPriority.
		/// </summary>
		private object GetVariantDefaultValue()
		{
			if (Parent is ActionsNode parent)
			{
				ActionsNode actionsInLayoutDefinition = parent;

				if (!string.IsNullOrEmpty(actionsInLayoutDefinition.LayoutSlotName))
				{
					LayoutDefinitionActionsNode layoutSlotName = ((LayoutContentNode)actionsInLayoutDefinition.GetParent<LayoutContentNode>())
						.GetLayoutDefinitionUIElements()
						.GetChildrenByType<LayoutDefinitionActionsNode>()
						.FirstOrDefault(acts => acts.InternalName == actionsInLayoutDefinition.LayoutSlotName);

					if (layoutSlotName != null)
					{
						return layoutSlotName.DefaultVariant;
					}
				}
			}

			return ButtonVariantEnum.HighPriority;
		}

		/// <summary>
		/// Property names not listed here stay visible. Most listed rules depend on
		/// IsIncludedInToolbar, so moving the node under a toolbar-rendered parent changes which
		/// properties are shown.
		/// </summary>
		public override bool IsVisibleProperty(string propertyName, Common.Properties.IPropertyBag propertyBag)
		{
			switch (propertyName)
			{
				case "Width":
				case "Height":
				case "InvisibleMode":
					// Size and invisible mode apply only to custom buttons outside a toolbar,
					// which matches the only non-toolbar path that reads them.
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom && !IsIncludedInToolbar());

				case "Type":
					return (!IsIncludedInToolbar());

				case "ButtonType":
				case "Variant":
					return (!IsIncludedInToolbar() && Type == ActionTypeEnum.Button);

				case "Class":
					// Inside a toolbar, Class is shown whatever the Type is.
					return (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) || IsIncludedInToolbar();

				case "Image":
				case "DisabledImage":
				case "ImagePosition":
					// Image properties are shown only for image actions outside a toolbar, even
					// though the toolbar and button paths also pass them along.
					return !IsIncludedInToolbar() && (Type == ActionTypeEnum.Image);
				case "Priority":
					return (IsIncludedInToolbar());
				case "NoSkip":
					return !(Parent is ActionsNode);
				default:
					return true;
			}
		}




		#region SDPanelDesigner related methods
		/// <summary>
		/// Enum ToString gives member names, so ButtonType Level1 with Variant HighPriority gives
		/// "Action_Level1_HighPriority".
		/// </summary>
		private string GetButtonActionLayoutObjectControlId()
		{
			return "Action_" + ButtonType + "_" + Variant;
		}

		private string GetImageActionLayoutObjectControlId()
		{
			return "Action_Image";
		}

		/// <summary>
		/// The toolbar check comes first, so a toolbar action ignores Type entirely. Outside a
		/// toolbar, a Level1 button returns null when the settings turn off Level1 generation, and
		/// the caller gets no fragment. A Type that is neither Button nor Image throws.
		/// </summary>
		public string GetLayout(LayoutSize size, XmlNode layoutRoot)
		{
			ActionsNode actionSectionNode = this.Parent as ActionsNode;

			if (actionSectionNode != null)
			{
				bool slotInToolbar = (actionSectionNode.Render == ActionsNode.ActionsRender_Enum.Toolbar);

				if (slotInToolbar)
				{
					return GetLayoutForToolbarAction(layoutRoot);
				}
			}

			ActionTypeEnum type = this.Type;

			if (type == ActionTypeEnum.Button)
			{
				SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				if (!settings.GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Level1)
				{
					return null;
				}
				else
				{
					return GetLayoutForButtonAction(layoutRoot);
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				return GetLayoutForImageAction(layoutRoot);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Wraps one SDLayoutHelper.Action fragment between the action bar item begin and end
		/// markers. The begin marker carries Priority.
		/// </summary>
		private string GetLayoutForToolbarAction(XmlNode layoutRoot)
		{
			StringBuilder builder = new StringBuilder();
			builder.Append(SDLayoutHelper.BeginActionBarItem(this.Priority));
			builder.Append(SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), this.Width, this.Height, this.GetCaption(layoutRoot), true, InvisibleMode, true, this.Image, this.DisabledImage, this.ImagePosition, Class));
			builder.Append(SDLayoutHelper.EndActionBarItem());

			return builder.ToString();
		}

		/// <summary>
		/// Searches the whole layout document for the single image template and clones it so the
		/// template itself is left unchanged. It then overwrites the control name, event, images
		/// and enabled flag, and clears the caption. If the template is missing, it throws with a
		/// message formatted from ButtonType and Variant.
		/// </summary>
		private string GetLayoutForImageAction(XmlNode layoutRoot)
		{
			XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));

			if (action != null)
			{
				action = action.Clone();
				SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
				SDLayoutHelper.SetProperty(action, "caption", string.Empty);
				SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
				SDLayoutHelper.SetProperty(action, "image", this.Image);
				SDLayoutHelper.SetProperty(action, "enabled", true);
				SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);

				return action.OuterXml;
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
			}
		}

		/// <summary>
		/// The comparison with Glass relies on enum ordering: every member whose value is at or
		/// below Glass is built from a template. Custom is built from the node's own properties,
		/// and any other value throws.
		/// </summary>
		internal string GetLayoutForButtonAction(XmlNode layoutRoot)
		{
			ActionNode.ButtonTypeEnum btype = this.ButtonType;
			if (btype <= ActionNode.ButtonTypeEnum.Glass)
			{
				XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));

				if (action != null)
				{
					// Cloning keeps repeated calls from changing the shared template in
					// layoutRoot.
					action = action.Clone();
					SDLayoutHelper.SetProperty(action, "controlName", GetControlNameFromId("Action"));
					SDLayoutHelper.SetProperty(action, "caption", GetCaption(layoutRoot));
					SDLayoutHelper.SetProperty(action, "onClickEvent", GetEventNameFromId("Event"));
					SDLayoutHelper.SetProperty(action, "image", this.Image);
					SDLayoutHelper.SetProperty(action, "enabled", true);
					SDLayoutHelper.SetProperty(action, "disabledImage", this.DisabledImage);
					SDLayoutHelper.SetProperty(action, "imagePosition", this.ImagePosition);

					return action.OuterXml;
				}
				else
				{
					throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, this.ButtonType.ToString(), this.Variant.ToString()));
				}
			}
			else if (btype == ActionNode.ButtonTypeEnum.Custom)
			{
				// Passes Caption directly instead of GetCaption, so Android capitalization does
				// not apply to custom buttons.
				return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
			}
			else
			{
				throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, this.Name));
			}
		}

		/// <summary>
		/// Upper-cases the caption only when the layout root resolves to Android and the
		/// capitalization setting is on. ToUpper uses the current culture.
		/// </summary>
		private string GetCaption(XmlNode layoutRoot)
		{
			SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
			SDOSEnum os = SDLayoutHelper.GetSDOperatingSystem(layoutRoot, this.FormDesignerPart.Model);
			if (os == SDOSEnum.Android)
			{
				if (settings.CapitalizeAndroidActionDescriptions)
				{
					return this.Caption.ToUpper();
				}
			}
			return this.Caption;
		}

		/// <summary>
		/// Follows the same branching as GetLayout. A toolbar action and a suppressed Level1 button
		/// give 0. Otherwise it reads the "height" attribute of the matching template and returns 0
		/// when the template or attribute is missing. int.Parse throws if the attribute text is not
		/// an integer.
		/// </summary>
		internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
			XmlNode sdlayout = null;

			ActionsNode actionSectionNode = this.Parent as ActionsNode;

			if (actionSectionNode != null)
			{
				bool slotInToolbar = (actionSectionNode.Render == ActionsNode.ActionsRender_Enum.Toolbar);

				if (slotInToolbar)
				{
					return 0;
				}
			}

			ActionTypeEnum type = this.Type;

			if (type == ActionTypeEnum.Button)
			{
				SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
				if (settings.GenerateLevel1ActionsInLayout || this.ButtonType != ButtonTypeEnum.Level1)
				{
					// A custom button also looks up a template id of the form
					// "Action_Custom_<Variant>" here, and it gets 0 when no such element exists.
					sdlayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
				sdlayout = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

			if (sdlayout != null)
			{
				XmlAttribute heightNode = sdlayout.Attributes["height"];

				if (heightNode != null)
				{
					return int.Parse(heightNode.Value);
				}
			}

			return 0;
		}

		/// <summary>
		/// True only when the direct parent is an ActionsNode rendered as a toolbar.
		/// </summary>
		internal bool IsIncludedInToolbar()
		{
			return (this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
		}

		/// <summary>
		/// Returns a width as text, or null so the control is sized by its content. Image actions
		/// and non-custom buttons read the template's "width" attribute. Custom buttons return
		/// Width with a dip suffix, so 120 gives "120dip". Toolbar rendering is not checked here.
		/// </summary>
		internal string GetEstimatedWidth(XmlNode layoutRoot)
		{
			if (this.Type == ActionTypeEnum.Image)
			{
				XmlNode actionSectionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				XmlAttribute widthNode = actionSectionNode.Attributes["width"];
				int width = 0;

				// The conditions short-circuit, so TryParse runs only when the attribute exists. A
				// width of "0" or text that does not parse falls through to null, the same as a
				// missing attribute.
				if (widthNode != null && widthNode.Value != null && int.TryParse(widthNode.Value, out width) && width != 0)
				{
					return width.ToString();
				}
			}

			else if (this.Type == ActionTypeEnum.Button && this.ButtonType != ButtonTypeEnum.Custom)
			{
				// Uses the same "Action_<ButtonType>_<Variant>" id that GetLayoutForButtonAction
				// clones from.
				XmlNode actionSectionNode = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				XmlAttribute widthNode = actionSectionNode.Attributes["width"];
				int width = 0;

				if (widthNode != null && widthNode.Value != null && int.TryParse(widthNode.Value, out width) && width != 0)
				{
					return width.ToString();
				}
			}

			else if (this.Type == ActionTypeEnum.Button)
			{
				// Reached only for custom buttons, because the branch above takes every other
				// button type.
				return string.Format("{0}dip", this.Width);
			}

			// Do not return the width so the control is resized based on its contents.
			return null;
		}
		#endregion

	}
}
