/*
 * Defines a designer node for one action that the generated panel layout shows as a button, an
 * image or a toolbar item. Property values live in a string-keyed store inherited from the base
 * node. Defaults for Type, ButtonType and Variant come from the layout-definition slot named by
 * the parent actions container. Whether a property shows in the property grid depends on Type,
 * ButtonType and whether the parent renders as a toolbar. GetLayout picks the output path: toolbar
 * items are built directly by SDLayoutHelper, while Button and Image actions clone a matching
 * action template from the layout library XML and overwrite its control name, caption, event and
 * images. GetEstimatedHeight and GetEstimatedWidth read the same templates to report sizes to
 * custom designer code.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using System.ComponentModel;
using LanviRa.Resources;

using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;

using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.SDPanelBuilderGen.LayoutNodes;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Artech.Genexus.Common.Resolvers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("Action", false, "LanviRa.Resources.Icons, Action", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ActionName", CaptionProperties = "InternalName")]
	public partial class ActionNode : BaseStandaloneAction, INodeIsVisibleProperty, ISDLayoutGenerator, INodeGetDefaultValue
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ActionNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart)
		{
		}

		public override string InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// An empty or null InternalName falls back to the base caption, so the node still
				// shows a caption before it is named.
				return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName;
			}
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Each property reads and writes the inherited store under a literal key equal to
				// the property name. GetDefaultValue and IsVisibleProperty match on the same
				// names, so renaming a property means changing all three places.
				return this.GetPropertyValue<ActionTypeEnum>("Type");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Type", value);
			}
		}

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(false)]
        public bool NoSkip
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<bool>("NoSkip");
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("NoSkip", value);
            }
        }

        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        [DefaultValue(Region_Enum.Left)]
        [Category("Layout")]
        public Region_Enum Region
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<Region_Enum>("Region");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Region", value);
            }
        }

        /// <summary>
        /// Type of Button: Level One, One or not defined 'Auto'
        /// </summary>
        [Category("Appearance")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionNode.ButtonTypeEnum ButtonType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActionNode.ButtonTypeEnum>("ButtonType");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ButtonType", value);
			}
		}

        [Category("Appearance")]
        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ActionNode.ButtonVariantEnum Variant
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ActionNode.ButtonVariantEnum>("Variant");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Variant", value);
			}
		}

        [NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Type:OnParentChange")]
        [DefaultValue(ImagePositionEnum.AboveText)]
		public ImagePositionEnum ImagePosition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ImagePositionEnum>("ImagePosition");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("ImagePosition", value);
			}
		}

        /// <summary>
        /// Clase del botón
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
		[Category("Appearance")]
		[NodePropertyDefinition]
		[BaseClassType(BaseClassTypesEnum.Button)]
		[DefaultValue("")]
		[DefaultResolver(typeof(ControlClassDefaultResolver))]
		public ClassType Class
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ClassType>("Class");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Class", value);
			}
		}

        /// <summary>
        /// Ancho del botón
        /// </summary>
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(0)]
        public int Width
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<int>("Width");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Width", value);
            }
        }

        /// <summary>
        /// Alto del botón
        /// </summary>
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [NodePropertyDefinition]
        [DefaultValue(0)]
        public int Height
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<int>("Height");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("Height", value);
            }
        }

        /// <summary>
        /// Cómo se invisibiliza
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeVisibleResolver("ButtonType:Type")]
        [DefaultValue(InvisibleModeEnum.KeepSpace)]
        public InvisibleModeEnum InvisibleMode
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return this.GetPropertyValue<InvisibleModeEnum>("InvisibleMode");
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                SetPropertyValue("InvisibleMode", value);
            }
        }

        /// <summary>
        /// Prioridad de la action en el toolbar
        /// </summary>
		[Category("Toolbar properties")]
        [NodePropertyDefinition]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
		[DefaultValue(ToolbarActionPriority.Normal)]
		public ToolbarActionPriority Priority
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.GetPropertyValue<ToolbarActionPriority>("Priority");
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				SetPropertyValue("Priority", value);
			}
		}

		/// <summary>
		/// Determina si el nodo se incluye en el layout generado.
		/// </summary>
		/// <returns>Siempre devuelve True</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public override bool IsIncluded()
		{
			return true;
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // Only Type, ButtonType and Variant get a computed default here. For these three the
            // value comes from the parent's layout slot or a fixed fallback.
            if (propertyName == nameof(Type))
            {
                value = GetTypeDefaultValue();
            }
            else if (propertyName == nameof(ButtonType))
            {
                value = GetButtonTypeDefaultValue();
            }
            else if (propertyName == nameof(Variant))
            {
                value = GetVariantDefaultValue();
            }
            else
            {
                value = null;
            }

            // A null value, which every other property name produces, hands the decision to the
            // base class, and its result and out value are returned unchanged.
            if (value == null)
            {
                return base.GetDefaultValue(propertyName, properties, out value);
            }

            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetTypeDefaultValue()
        {
            // The slot lookup applies only when the parent is an actions container that names a
            // layout slot. An action under any other parent, or under a container with an empty
            // slot name, gets the Button fallback.
            if (this.Parent is ActionsNode)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    // Searches the layout-definition UI elements of the LayoutContentNode returned
                    // by GetParent for the first actions definition whose InternalName equals the
                    // slot name. For example, slot "Bottom" matches the definition named "Bottom"
                    // and that definition's DefaultType is returned; with no match the code falls
                    // through to the fallback.
                    LayoutDefinitionActionsNode la = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
                            .GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(act => act.InternalName == parent.LayoutSlotName);

                    if (parent != null && la != null)
                    {
                        return la.DefaultType;
                    }
                }
            }

            return ActionTypeEnum.Button;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetButtonTypeDefaultValue()
        {
            if (this.Parent is ActionsNode)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    // Same slot lookup as GetTypeDefaultValue, returning the slot's
                    // DefaultButtonType, with Level2 as the fallback when no slot matches.
                    LayoutDefinitionActionsNode la = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
                            .GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(act => act.InternalName == parent.LayoutSlotName);

                    if (parent != null && la != null)
                    {
                        return la.DefaultButtonType;
                    }
                }
            }

            return ButtonTypeEnum.Level2;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private object GetVariantDefaultValue()
        {
            if (this.Parent is ActionsNode)
            {
                ActionsNode parent = this.Parent as ActionsNode;
                if (!string.IsNullOrEmpty(parent.LayoutSlotName))
                {
                    // Same slot lookup again, returning the slot's DefaultVariant, with
                    // HighPriority as the fallback.
                    LayoutDefinitionActionsNode la = this.Parent.GetParent<LayoutContentNode>().GetLayoutDefinitionUIElements()
                        .GetChildrenByType<LayoutDefinitionActionsNode>().FirstOrDefault(act => act.InternalName == parent.LayoutSlotName);

                    if (parent != null && la != null)
                    {
                        return la.DefaultVariant;
                    }
                }
            }

            return ButtonVariantEnum.HighPriority;
        }


        /// <summary>
        /// Metodo que indica las propiedades y descripciones que son visibles para la property grid
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad</param>
        /// <param name="propertyBag">El objeto a mostrar en la property grid</param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Property names not listed in the switch stay visible.
			bool visible = true;
			switch (propertyName)
			{
				// Image settings are hidden for toolbar actions and otherwise shown only when Type
				// is Image.
				case "Image":
				case "DisabledImage":
				case "ImagePosition":
                    if (this.IsIncludedInToolbar())
						return false;
					return Type == ActionTypeEnum.Image;
				case "Type":
					// Toolbar actions cannot change Type, so the selector is hidden for them.
					return !IsIncludedInToolbar();
				// Explicit size and invisible mode apply only to a Custom button outside a
				// toolbar. For example, Type Button with ButtonType Level1 hides Width, because
				// that button's markup comes from a library template.
				case "Width":
				case "Height":
                case "InvisibleMode":
					if (Type != ActionTypeEnum.Button) return false;
					if (ButtonType != ButtonTypeEnum.Custom) return false;
					return !IsIncludedInToolbar();
                case "Priority":
					// Priority is shown only for toolbar actions, matching its use in
					// GetLayoutForToolbarAction.
					return IsIncludedInToolbar();
				case "ButtonType":
				case "Variant":
					// ButtonType and Variant choose the library template, so they show only for
					// Button actions outside a toolbar.
					if (IsIncludedInToolbar()) return false;
                    return Type == ActionTypeEnum.Button;
				case "Class":
					// Class is shown for Custom buttons and for toolbar actions, the two paths
					// that pass Class to SDLayoutHelper.Action.
					if (Type == ActionTypeEnum.Button && ButtonType == ButtonTypeEnum.Custom) return true;
					return IsIncludedInToolbar();
                case "NoSkip":
                    // NoSkip is hidden whenever the parent is an actions container.
                    return !(this.Parent is ActionsNode);
				default:
					break;
			}
			return visible;
		}

        /// <summary>
        /// Obtener el ID del componente de la libreria de layout que define este botón
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetButtonActionLayoutObjectControlId()
        {
            // Builds the template id from enum member names: ButtonType Level1 with Variant
            // HighPriority gives "Action_Level1_HighPriority". The result must match the
            // controlName attribute of an action element in the layout library.
            return "Action_" + ButtonType.ToString() + "_" + Variant.ToString();
        }

        /// <summary>
        /// Obtener el ID del componente de la libreria de layout que define esta imagen
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetImageActionLayoutObjectControlId()
        {
            // Every Image action shares this one template id, whatever its ButtonType or Variant.
            return "Action_Image";
        }


        /// <summary>
        /// Obtiene la definicion del layout desde la libreria
        /// </summary>
        /// <returns>Elemento xml del layout, o null si no corresponde</returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
            ActionsNode parent = this.Parent as ActionsNode;
            // Any Render value other than the enum's default (zero) value makes the action a
            // toolbar item and skips the Type switch entirely.
            if (parent != null && parent.Render != default(ActionsNode.ActionsRender_Enum))
            {
                return GetLayoutForToolbarAction(layoutRoot);
            }

            ActionTypeEnum type = this.Type;

			switch (type)
			{
				case ActionTypeEnum.Button:
                    // With GenerateLevel1ActionsInLayout off, an Auto button produces no markup
                    // (null), so the caller gets nothing to insert for it.
                    if (!this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout && ButtonType == ButtonTypeEnum.Auto)
                    {
                        return null;
                    }
					return GetLayoutForButtonAction(layoutRoot);
				case ActionTypeEnum.Image:
					return GetLayoutForImageAction(layoutRoot);
				default:
					// Type values other than Button and Image stop generation with a designer
					// exception that names this node.
					throw new SDPanelDesignerException(string.Format(Messages.UnsupportedTypeAction, Name));
			}
		}
        
        /// <summary>
        /// Obtiene la definición del layout para el caso de ser un action de la toolbar
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForToolbarAction(XmlNode layoutRoot)
        {
            StringBuilder result = new StringBuilder();

            // The begin and end markers bracket the action, so the helper output forms one action
            // bar item carrying the Priority.
            result.Append(SDLayoutHelper.BeginActionBarItem(Priority));
			// Toolbar items are built entirely from this node's own properties, using the caption
			// as GetCaption returns it.
			result.Append(SDLayoutHelper.Action(
                GetControlNameFromId("Action"),
                GetEventNameFromId("Event"),
                Width,
                Height,
                GetCaption(layoutRoot),
                true,
                InvisibleMode,
                true,
                Image,
                DisabledImage,
                ImagePosition,
                Class
                ));
            result.Append(SDLayoutHelper.EndActionBarItem());

            return result.ToString();
        }

        /// <summary>
        /// Obtiene la definición del layout para el caso de ser un action de tipo imagen
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetLayoutForImageAction(XmlNode layoutRoot)
        {
            // The XPath searches the whole layout document for the first action element whose
            // controlName equals the image template id.
            XmlNode actionNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			if (actionNode != null)
			{
				// Cloning leaves the library template unchanged, so the same template can serve
				// every Image action in the layout.
				actionNode = (XmlNode)actionNode.Clone();
				SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
                // Image actions get an empty caption; only the image identifies them.
                SDLayoutHelper.SetProperty(actionNode, "caption", string.Empty);
                SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
                SDLayoutHelper.SetProperty(actionNode, "image", Image);
				SDLayoutHelper.SetProperty(actionNode, "enabled", true);
				SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
				return actionNode.OuterXml;
			}

            // A layout library without the image template stops generation with a designer
            // exception.
            throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
        }

        /// <summary>
        /// Obtiene la definición del layout para el caso de ser un action de tipo botón
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetLayoutForButtonAction(XmlNode layoutRoot)
        {
			XmlNode actionNode = null;

            // Auto, Level1 and Level2 all come from a library template chosen by ButtonType and
            // Variant. Custom is built from the node's own Width, Height, Class and related
            // properties.
            switch (ButtonType)
            {
                case ButtonTypeEnum.Auto:
                case ButtonTypeEnum.Level1:
                case ButtonTypeEnum.Level2:
                    actionNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                    // A missing template for the ButtonType/Variant pair is an error, not a silent
                    // skip.
                    if (actionNode == null)
                    {
                        throw new SDPanelDesignerException(string.Format(Messages.SDLayoutDefinitionDoesNotContainButton, ButtonType.ToString(), Variant.ToString()));
                    }
                    // Clone makes a deep copy of the template, so the overrides below do not
                    // change the library document that later lookups search.
                    actionNode = (XmlNode)actionNode.Clone();
                    SDLayoutHelper.SetProperty(actionNode, "controlName", GetControlNameFromId("Action"));
                    SDLayoutHelper.SetProperty(actionNode, "caption", GetCaption(layoutRoot));
                    SDLayoutHelper.SetProperty(actionNode, "onClickEvent", GetEventNameFromId("Event"));
                    SDLayoutHelper.SetProperty(actionNode, "image", Image);
                    SDLayoutHelper.SetProperty(actionNode, "enabled", true);
                    SDLayoutHelper.SetProperty(actionNode, "disabledImage", DisabledImage);
                    SDLayoutHelper.SetProperty(actionNode, "imagePosition", ImagePosition);
                    return actionNode.OuterXml;
                case ButtonTypeEnum.Custom:
                    // The Custom path passes Caption as it is, so the Android capitalization in
                    // GetCaption does not apply here.
                    return SDLayoutHelper.Action(GetControlNameFromId("Action"), GetEventNameFromId("Event"), Width, Height, Caption, true, InvisibleMode, true, Image, DisabledImage, ImagePosition, Class);
                default:
                    // Any other ButtonType value ends generation with a designer exception.
                    throw new SDPanelDesignerException(string.Format(Messages.UnsupportedButtonTypeAction, Name));
            }
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetCaption(XmlNode layoutRoot)
		{			
			// Captions are upper-cased only when the settings ask for it and the layout targets
			// Android. ToUpper follows the current culture's casing rules.
			if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().CapitalizeAndroidActionDescriptions &&
				SDLayoutHelper.GetSDOperatingSystem(layoutRoot, FormDesignerPart.Model) == SDOSEnum.Android)
			{
				return Caption.ToUpper();
			}
			return Caption;
		}

        #region Funciones invocadas desde el diseñador custom

        /// <summary>
        /// Devuelve el alto estimado del boton. Se utiliza para la generacion del código del punto de inserción
        /// del custom code. Si no se puede determinar entonces se devuelve 0.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal int GetEstimatedHeight(XmlNode layoutRoot)
		{
            ActionsNode parent = this.Parent as ActionsNode;
            XmlNode actionNode = null;

            // Actions under a non-default Render report 0; this is the same test that sends
            // GetLayout to the toolbar path.
            if (parent != null && parent.Render != default(ActionsNode.ActionsRender_Enum))
            {
                return 0;
            }

            ActionTypeEnum type = Type;

            if (type == ActionTypeEnum.Button)
			{
				// Mirrors GetLayout: an Auto button with GenerateLevel1ActionsInLayout off
				// produces no markup, so no template is looked up and the result is 0. A Custom
				// button searches the same id pattern, for example "Action_Custom_HighPriority",
				// so its Height property is not used here.
				if (this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>().GenerateLevel1ActionsInLayout || ButtonType != ButtonTypeEnum.Auto)
                {
                    actionNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
				}
			}
			else if (type == ActionTypeEnum.Image)
			{
                actionNode = (XmlNode)layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
			}

            XmlAttribute height = null;
            if (actionNode != null)
            {
                height = actionNode.Attributes["height"] as XmlAttribute;
                if (height != null)
                {
                    // The height attribute must be an integer string. int.Parse throws
                    // FormatException on a value such as "48dip", while "48" yields 48.
                    return int.Parse(height.Value);
                }
            }

            // no se pudo determinar. devolver un 0.
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal bool IsIncludedInToolbar()
        {
            // True only when the parent actions container's Render is exactly Toolbar.
            // IsVisibleProperty uses this test, while GetLayout and GetEstimatedHeight check for
            // any non-default Render.
            return (this.Parent is ActionsNode && (this.Parent as ActionsNode).Render == ActionsNode.ActionsRender_Enum.Toolbar);
        }

        /// <summary>
        /// Devuelve el ancho estimado del boton. Si no se puede determinar entonces se devuelve null.
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetEstimatedWidth(XmlNode layoutRoot)
        {
            XmlAttribute width = null;
            // Unlike GetEstimatedHeight, this method does not check for a toolbar parent; it goes
            // by Type alone.
            ActionTypeEnum type = Type;

            if (type == ActionTypeEnum.Button)
            {
                if (ButtonType == ButtonTypeEnum.Custom)
                {
                    // Custom buttons report their own Width with a dip suffix: Width 120 gives
                    // "120dip", and Width 0 gives "0dip".
                    return string.Format("{0}dip", Width);
                }
                XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetButtonActionLayoutObjectControlId()));
                // A missing template leaves width null through the null-conditional access, which
                // leads to a null result below.
                width = action?.Attributes["width"] as XmlAttribute;
            }
            else if (type == ActionTypeEnum.Image)
			{
                XmlNode action = layoutRoot.SelectSingleNode(string.Format("//action[@controlName=\"{0}\"]", GetImageActionLayoutObjectControlId()));
				width = action?.Attributes["width"] as XmlAttribute;
			}

            // no se pudo determinar
            if (width == null || width.Value == null)
            {
                return null;
            }

            int currentWidth;
            // Template widths must parse as a non-zero integer. "0", "auto" or "48dip" all give
            // null, while "48" returns "48" with no unit suffix, unlike the Custom branch.
            if (!int.TryParse(width.Value, out currentWidth) || currentWidth == 0)
            {
                // si no se puede parsear o es cero, no se pudo determinar
                return null;
            }

            // retorno el valor parseado
            return currentWidth.ToString();
        }

        #endregion Funciones invocadas desde el diseñador custom
    }
}
