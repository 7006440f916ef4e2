/*
 * Models one field of a structured-data (SDT) variable as a designer node that becomes a variable
 * control in a generated panel layout. Every property is stored in the node's property bag through
 * GetPropertyValue and SetPropertyValue. GetDefaultValue fills in SDT, FieldSpecifier, Description
 * and DescriptionLayout from helper lookups and ancestor nodes. GetLayout gathers the node's state
 * into one SDLayoutHelper.Variable call, using GetLabelPosition, GetInviteMessage and
 * GetSDTVariableName to derive the label position, the hint text and the variable name.
 * GetSDTVariableName, and so GetLayout, throws SDPanelDesignerException when no SDT-defining
 * ancestor is found.
 */
using System;
using System.Xml;
using System.ComponentModel;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Common.Helpers.Reflection;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;

using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Packages.Patterns;
using Jalnora.SELDAZO.Common;
using Jalnora.Udm.Framework;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = false,
		InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable",
		ControlType_Enum.Panel,
		ControlVisibilityType_Enum.HasControls,
		"SDTVar_{InternalName}", 
		true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Shows "SDTName.FieldSpecifier" only when the SDT reference resolves to a non-empty name
		/// and FieldSpecifier is non-empty. For example, "Customer" and "Name" give
		/// "Customer.Name". In every other case the base caption is used.
		/// </summary>
		public override string InternalCaption
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get
			{
				if (this.SDT == null || string.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)))
					return base.InternalCaption;

				if (!string.IsNullOrEmpty(this.FieldSpecifier))
					return string.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier);

				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Read-only in the property grid, so its value comes from the "SDT" case of
		/// GetDefaultValue, which resolves the reference through SDTHandlingHelper.GetSDTReference.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[System.ComponentModel.ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		public KBObjectReference SDT
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<KBObjectReference>("SDT"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("SDT", value); }
		}
		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<string>("Field"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("Field", value); }
		}
		/// <summary>
		/// Read-only and derived from Field in GetDefaultValue. It is prefixed with the SDT name
		/// when one is found, and the combined path is what the SDT item lookup and the layout use.
		/// </summary>
		[System.ComponentModel.ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<string>("FieldSpecifier"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// The default is the matching SDT item's description. If the item lookup fails or yields
		/// an empty text, no default is supplied.
		/// </summary>
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<string>("Description"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// The default is inherited from the nearest AttributesNode ancestor's DescriptionsLayout.
		/// GetLabelPosition and GetInviteMessage both branch on this value.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("DescriptionLayout", value); }
		}

		[Category("Form")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public bool Visible
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<bool>("Visible"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("Visible", value); }
		}

		[Category("Form")]
		[DefaultValue(false)]
		[NodePropertyDefinition()]
		public bool NoSkip
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<bool>("NoSkip"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("NoSkip", value); }
		}

		[Category("Form")]
		[DefaultValue(true)]
		[NodePropertyDefinition()]
		public bool Readonly
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<bool>("Readonly"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Hidden by IsVisibleProperty when DescriptionLayout is InviteMessage, because in that
		/// layout Description is used as the invite text in its place.
		/// </summary>
		[Category("Form")]
		[DefaultValue("")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get	{ return GetPropertyValue<string>("InviteMessage"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set	{ SetPropertyValue("InviteMessage", value); }
		}

		[Category("Appearance")]
		[Description("Class"), BaseClassType(BaseClassTypesEnum.Variable)]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			// Read through GetClassType rather than a plain bag lookup, while the setter stores
			// the value like any other property.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetClassType(this, "Theme"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("Theme", value); }
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			set { SetPropertyValue("InvisibleMode", value); }
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Hides only InviteMessage, and only under the InviteMessage layout. Every other
			// property name, and InviteMessage under any other layout, reports visible.
			return !(propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage);
		}

		/// <summary>
		/// Returns true only when value holds a usable default for the named property. Any property
		/// not handled here gets false with a null value.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			string sdtName;
			KBObjectReference sdtReference;

			switch (propertyName)
			{
				case "Enabled":
					value = true;
					return true;
				case "Description":
					value = "";
					// Reads SDT and FieldSpecifier from the supplied property bag, not from this
					// node's own accessors.
					SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							// A lookup that throws is reported as "no default" (false, null)
							// instead of being passed on to the caller.
							SDTItem field = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (field != null)
								value = field.Description;
						}
						catch (System.Exception)
						{
							value = null;
							return false;
						}
					}
					// An item that is missing or has an empty description leaves value as "" or
					// empty, which counts as no default.
					return !string.IsNullOrEmpty((string)value);
				case "SDT":
					sdtName = string.Empty;
					sdtReference = null;
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
					value = sdtReference;
					return value != null;
				case "FieldSpecifier":
					sdtName = string.Empty;
					sdtReference = null;
					// When the definer has a name, it prefixes the field. For example, sdtName
					// "Order" and Field "Date" give "Order.Date". With no name the result is just
					// "Date". A null Field with no name yields false.
					SDTHandlingHelper.GetSDTReference(this, out sdtReference, out sdtName);
					if (!string.IsNullOrEmpty(sdtName))
						value = sdtName + "." + properties.GetPropertyValue<string>("Field");
					else
						value = properties.GetPropertyValue<string>("Field");
					return value != null;
				case "DescriptionLayout":
					value = null;
					// Takes the default from the nearest AttributesNode ancestor. If there is no
					// such ancestor, no default is supplied.
					AttributesNode attributesNode = GetParent<AttributesNode>();
					if (attributesNode != null)
						value = attributesNode.DescriptionsLayout;
					return value != null;
				default:
					value = null;
					return false;
			}
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// GetSDTVariableName and GetLabelPosition may throw SDPanelDesignerException, so a
			// misplaced node or an unmapped layout aborts generation here. The last argument
			// resolves the field path against the model using both SDT and FieldSpecifier.
			return SDLayoutHelper.Variable(
				GetSDTVariableName(), 
				GetLabelPosition(), 
				Description, 
				Readonly, 
				Theme, 
				Visible, 
				InvisibleMode, 
				true, 
				GetInviteMessage(), 
				SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, FieldSpecifier)
				);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private string GetInviteMessage()
		{
			// Under the InviteMessage layout, Description becomes the hint text, and
			// GetLabelPosition returns None so no separate label is emitted.
			if (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return InviteMessage;

			return Description;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private LabelPositionEnum GetLabelPosition()
		{
			switch (this.DescriptionLayout)
			{
				// The InviteMessage and None layouts both produce no label.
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

				// Any DescriptionLayout value without a mapping throws, and the message carries
				// the layout and the node's InternalName.
				default:
					throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}


		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public string GetSDTVariableName()
		{
			// The node must sit under an ancestor that defines the SDT. Otherwise generation stops
			// with an error naming this node's Field.
			BaseDesignerNode sdtDefinerNode = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (sdtDefinerNode == null)
				throw new SDPanelDesignerException(string.Format(LanviRa.Resources.Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));

			// The variable name is built by walking recursively from the definer node, not from
			// this node.
			return SDTHandlingHelper.GetSDTVariableName_recursive(sdtDefinerNode);
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public override int GetHelpPageId()
		{
			// Returns a fixed help page identifier for this node type.
			return 20310;
		}

	}
}
