using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Common.Properties;
using Jalnora.Common.Util;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	/// <summary>
	/// Define un nodo SDTVar para SD panel.
	/// El nodo SDTVar se utiliza para referenciar una variable de un SD que puede ser una estructura o un atributo del mismo.
	/// Se puede agregar solo en la grilla y hace referencia a una estructura declarada en la grilla 
	/// o a un atributo de una estructura declarada en la grilla.
	/// </summary>
	[ControlDef("Variable", ControlType_Enum.Field, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{

		#region InternalName

		/// <summary>
		/// Caption del nodo
		/// </summary>
		public override String InternalCaption
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Falls back to the base caption until both the SDT name and the field specifier
				// resolve, so a partly configured node never shows a caption like "Name." or
				// ".Field".
				if (SDT == null || String.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || String.IsNullOrEmpty(FieldSpecifier))
					return base.InternalCaption;

				// For an SDT named "Order" and specifier "Items.Price" the caption is
				// "Order.Items.Price".
				return String.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
			}
		}

		#endregion

		#region Properties

		/// <summary>
		/// Estructura
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		public KBObjectReference SDT
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Campo de <see cref="SDT"/>.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<String>("Field"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Especificador del campo dentro de <see cref="SDT"/>.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<String>("FieldSpecifier"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Label del campo
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<String>("Description"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Layout del label del campo
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		/// <summary>
		/// Indica si el control aparece.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("Visible"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Visible", value); }
		}

		#region INoSkip implementation

		/// <summary>
		/// Indica si el control nunca hace Skip.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}

		#endregion

		/// <summary>
		/// Indica si el control debe ser por default readonly o no. Si bien es una propiedad de SDT el SD panel builder debe tenerla.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("Readonly"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Clase visual del control
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[Description("Class")]
		[Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassType(BaseClassTypesEnum.Class)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Determina el comportamiento de la invisibilidad si es que la propiedad 
		/// <see cref="Visible"/> es visible.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Texto que se desplegará en el control.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<String>("InviteMessage"); }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// El InviteMessage es visible siempre que DescriptionLayout != InviteMessage.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(String propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage has a visibility rule; every other property is always shown.
			if (propertyName != "InviteMessage")
				return true;

			// With DescriptionLayout set to InviteMessage the description itself becomes the
			// invite text (see GetInviteMessage), so the separate InviteMessage property is hidden
			// then.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
		}

		#endregion

		#region INodeGetDefaultValue Members

		/// <summary>
		/// Retorna los valores por default de las propiedad.
		/// </summary>
		/// <remarks>No esta implementado para todas las propiedades, solo para las que se necesitan en el codigo del nodo.</remarks>
		/// <param name="propertyName">Nombre de propiedad.</param>
		/// <param name="properties">Prop bag que contiene los valores actuales del nodo.</param>
		/// <param name="value">Valor por defecto.</param>
		/// <returns><c>true</c> si el valor por defecto se pudo resolver, <c>false</c> en caso contrario.</returns>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(String propertyName, IPropertyBag properties, out Object value)
		{
			value = null;

			if (propertyName == "SDT")
			{
				// Si lo estoy seteando directamente, ya existe el valor en el prop bag.
				KBObjectReference sdt;
				String fieldSpecifier;

				// Only the SDT reference is used; the specifier returned alongside it is ignored
				// for this property.
				SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldSpecifier);

				value = sdt;
			}
			else if (propertyName == "Description")
			{
				value = "";

				// Reads SDT from the supplied property bag rather than this node's property, so
				// the description follows the values being resolved, not the ones already stored.
				SDT theSDT = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (theSDT != null)
				{
					// FieldSpecifier puede ser null, pero la propiedad es not null, así que no me interesa;
					if (properties.GetPropertyValue<String>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem theField = (SDTItem)SDTHandlingHelper.GetSDTItem(theSDT, properties.GetPropertyValue<String>("FieldSpecifier"));

							if (theField != null)
							{
								value = theField.Description;
							}
						}
						catch (System.Exception)
						{
							// Any failure while resolving the field specifier is reported as
							// unresolved rather than propagated, so a stale or malformed specifier
							// does not break default resolution.
							value = null;
							return false;
						}
					}
				}

				// An SDT with no matching field, or a field with an empty description, leaves ""
				// here and reports false, so an empty label is never taken as a resolved default.
				return !String.IsNullOrEmpty((String)value);
			}
			else if (propertyName == "FieldSpecifier")
			{
				KBObjectReference sdt;
				String fieldSpecifier;

				SDTHandlingHelper.GetSDTReference(this, out sdt, out fieldSpecifier);

				if (!String.IsNullOrEmpty(fieldSpecifier))
				{
					// The field name is appended to the enclosing specifier: an enclosing
					// specifier "Items" with Field "Price" gives "Items.Price"; with no enclosing
					// specifier it is just "Price".
					value = fieldSpecifier + "." + properties.GetPropertyValue<String>("Field");
				}
				else
				{
					value = properties.GetPropertyValue<String>("Field");
				}
			}
			else if ((propertyName == "DescriptionLayout") && (value == null))
			{
				// Only reached when nothing earlier set value, so the "value == null" test always
				// holds; with no AttributesNode ancestor, value stays null and the default is
				// reported as unresolved.
				AttributesNode attrNode = GetParent<AttributesNode>();
				if (attrNode != null)
				{
					value = attrNode.DescriptionsLayout;
				}
			}
			else if (propertyName == "Enabled")
			{
				// Enabled is not declared on this node, yet a default of true is still supplied
				// whenever it is asked for.
				value = true;
			}

			return value != null;
		}


		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// Generador del SD.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Label position, invite message and variable name are all computed here, so an
			// unsupported layout or a missing SDT-defining ancestor throws out of GetLayout.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, this.Readonly, this.Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, this.FieldSpecifier), null);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private String GetInviteMessage()
		{
			// Must agree with IsVisibleProperty: when InviteMessage is hidden its value is ignored
			// here and Description is used instead.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;

			return InviteMessage;
		}

		/// <summary>
		/// Traduce la ubicación del label dentro del control a su representación interna.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// InviteMessage shares the None position because the label text is emitted as the
				// hint instead of a separate label.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
				default: break;
			}
			// Any DescriptionLayout value not listed above ends layout generation with a designer
			// exception naming the value and the node.
			throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
		}

		/// <summary>
		/// Indica cual es el nombre de la variable SDT dentro del SD.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSDTVariableName()
		{
			// The node must sit under a node that defines the SDT; without one no variable name
			// exists and layout generation stops with an exception.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}
		#endregion

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override Int32 GetHelpPageId()
		{
			return 20310;
		}


	}
}
