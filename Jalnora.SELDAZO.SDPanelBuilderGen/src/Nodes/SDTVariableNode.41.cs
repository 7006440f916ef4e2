/*
 * Represents a read-only variable in the SD panel designer, bound to one field of a structured
 * data type (SDT) reference. Every property is kept in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills in missing values: the SDT
 * reference and field path come from SDTHandlingHelper, the description comes from the SDT item,
 * and the description layout comes from the enclosing AttributesNode. GetLayout then turns these
 * values into layout text through SDLayoutHelper.Variable, mapping the description layout to a
 * label position and choosing which text becomes the invite message.
 */
using System.Xml;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.ReadOnlyControl, ControlVisibilityType_Enum.Always, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// The caption falls back to the base caption when the SDT reference is null, its
				// name is empty, or FieldSpecifier is empty. Otherwise it joins the two, so an SDT
				// named "A" with FieldSpecifier "B.C" gives "A.B.C".
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(this.FieldSpecifier))
					return base.InternalCaption;

				return string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);
			}
		}

		#region Node properties
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinition(NotNull=true)]
		public KBObjectReference SDT
		{
			// When no value is set, GetDefaultValue supplies one from
			// SDTHandlingHelper.GetSDTReference called on this node.
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			set { this.SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return base.GetPropertyValue<string>("Field"); }
			set { this.SetPropertyValue("Field", value); }
		}
		
		/// <summary>
		/// Indica el path del campo. Ej.: Seleccion.miCampo.
		/// </summary>
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("Field")]
		[NodePropertyDefinition(NotNull=true)]
		public string FieldSpecifier
		{
			// GetDefaultValue builds the default by joining the name from GetSDTReference with
			// Field. For example, name "Seleccion" and Field "miCampo" give "Seleccion.miCampo".
			// An empty name gives just Field.
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			set { this.SetPropertyValue("FieldSpecifier", value); }
		}

		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition]
		public string Description
		{
			get { return base.GetPropertyValue<string>("Description"); }
			set { this.SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver((string)null)]
		[Category("Form")]
		public DescriptionLayoutEnum DescriptionLayout
		{
			// The default is copied from the DescriptionsLayout of the enclosing AttributesNode.
			// GetLabelPosition throws for any value it does not map.
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { this.SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Visible
		{
			get { return base.GetPropertyValue<bool>("Visible"); }
			set { this.SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Category("Form")]
		public bool NoSkip
		{
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			set { this.SetPropertyValue("NoSkip", value); }
		}
		[NodePropertyDefinition]
		[DefaultValue(true)]
		[Category("Form")]
		public bool Readonly
		{
			get { return base.GetPropertyValue<bool>("Readonly"); }
			set { this.SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition]
		[DefaultValue("")]
		[Category("Form")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			// IsVisibleProperty hides this property while DescriptionLayout is InviteMessage,
			// because Description is then used as the invite text in GetLayout.
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			set { this.SetPropertyValue("InviteMessage", value); }
		}
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			// Read through BaseDesignerNode.GetClassType instead of GetPropertyValue, unlike the
			// other properties.
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			set { this.SetPropertyValue("Theme", value); }
		}
		[NodePropertyDefinition]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { this.SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region IsVisibleProperty
		/// <summary>
		/// Determina la visibilidad de "InviteMessage" de acuerdo al valor de "DescriptionLayout".
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			//// Solo controla la visibilidad de las siguientes propiedades en el Variable.
			if (propertyName == "InviteMessage")
				return this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
				
			//Cualquier otra propiedad sera siempre visible
			return true;	
		}	
		#endregion

		#region INodeGetDefaultValue

		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Enabled always has a default of true.
			if(propertyName == "Enabled"){
				value = true;
				return true;
			}

			if (propertyName == "Description")
			{
				value = "";
				// Both the SDT reference and the field path are read from the passed property bag,
				// not from this node's own properties. The description stays "" unless a
				// definition and a non-null FieldSpecifier exist.
				Jalnora.Genexus.Common.Objects.SDT Definition = (Jalnora.Genexus.Common.Objects.SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (Definition != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						Jalnora.Genexus.Common.Parts.SDT.SDTItem item = (Jalnora.Genexus.Common.Parts.SDT.SDTItem)SDTHandlingHelper.GetSDTItem(Definition, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (item != null)
						{
							value = item.Description;
						}
					}
					catch (System.Exception)
					{
						// Any exception while resolving the item is reported as no default, with a
						// null value.
						value = null;
						return false;
					}
				}

				// True only when a non-empty description was found. A missing definition, a null
				// FieldSpecifier, an item that was not found, or an empty item description all
				// return false.
				return !string.IsNullOrEmpty((string)value);
			}

			KBObjectReference SDT;
			string Name;
			if (propertyName == "SDT")
			{
				SDTHandlingHelper.GetSDTReference(this, out SDT, out Name);
				value = SDT;
				return value != null;
			}

			if (propertyName == "FieldSpecifier")
			{
				SDTHandlingHelper.GetSDTReference(this, out SDT, out Name);
				if(string.IsNullOrEmpty(Name))
				{
					Name = properties.GetPropertyValue<string>("Field");
				}
				else
				{
					Name = Name + "." + properties.GetPropertyValue<string>("Field");
				}
				value = Name;
				// False only when the reference name is empty and Field is also null. A non-empty
				// name always produces a non-null string.
				return value != null;
				
			}

			// Si la propiedad no viene se busca
			if (propertyName == "DescriptionLayout")
			{
				value = null;

				// Without an enclosing AttributesNode no layout default exists, so the method
				// returns false.
				AttributesNode attNode = this.GetParent<AttributesNode>();
				if (attNode != null)
				{
					value = attNode.DescriptionsLayout;
				}


				return value != null;
			}

			// Every other property has no computed default.
			value = null;
			return false;
		}

		#endregion

		#region ISDLayoutGenerator Members

		/// <summary>
		/// GetSDTVariableName throws when the node has no SDT definer ancestor, so layout
		/// generation fails for a variable placed outside an SDT grid or attributes node. The field
		/// specifier is resolved against the model from the SDT reference and FieldSpecifier.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{           
			// En SDPanels, la invitacion es parte de la propiedad "Description"
			// Pero a nivel de layout (GXLayout) va en la property "Invite Message"
			return SDLayoutHelper.Variable(this.GetSDTVariableName(),  this.GetLabelPosition() , this.Description, this.Readonly, this.Theme, Visible, this.InvisibleMode, true, this.GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier), null);
		}

		private string GetInviteMessage(){

			// With the InviteMessage layout, Description doubles as the invite text, and
			// GetLabelPosition hides the label. With any other layout, the separate InviteMessage
			// property is used.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
			{
				return this.Description;
			}
			else
			{
				return this.InviteMessage;
			}
			
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// InviteMessage and None both produce no label, since with InviteMessage the
				// description appears as the invite text instead.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					// An unmapped layout value aborts layout generation with a message naming the
					// value and the node's internal name.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		#endregion

		#region Public methods
		public string GetSDTVariableName()
		{
			// The node that defines the SDT variable is located by
			// SDTHandlingHelper.GetSDTDefinerNode. The variable name is then resolved recursively
			// from that node.
			BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node == null)
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(node);
		}
		#endregion
		#region Help

		public override int GetHelpPageId()
		{
			// The help page is a fixed identifier for this node type.
			return 20310;
		}
		#endregion
	}
}
