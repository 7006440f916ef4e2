/*
 * Models one field of an SDT variable placed on an SD panel form, and turns it into layout output.
 * Every property is held in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue supplies defaults: it takes the SDT reference and definer name from
 * SDTHandlingHelper, builds the field specifier from Field, and reads the description from the
 * matching SDT item. GetLayout then combines the stored values, a label position mapped from
 * DescriptionLayout, and the variable name computed from the definer node. Generation throws
 * SDPanelDesignerException when no definer node is found or the description layout has no mapping.
 */
using System;
using System.ComponentModel;
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Genexus.Common.CustomTypes;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
	[ControlDef("Variable", ControlType_Enum.ObjectReference, ControlVisibilityType_Enum.Visible, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Joins the SDT name and the field specifier with a dot, so an SDT named Customer with
		/// specifier Items.Name gives "Customer.Items.Name". If the reference is null or either
		/// part is empty, the base caption is used.
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if(SDT != null && ! string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)) && ! string.IsNullOrEmpty(FieldSpecifier))
				{
					return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
				}
				else
				{
					return base.InternalCaption;
				}
			}
		}

		[NodePropertyDefinition(NotNull = true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT
		{
			// Read-only in the grid; when unset, its value comes from the "SDT" case of
			// GetDefaultValue.
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Its default comes from the "FieldSpecifier" case of GetDefaultValue, which prefixes
		/// Field with the definer node name when there is one.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// IsVisibleProperty hides this when DescriptionLayout is InviteMessage, because
		/// GetInviteMessage then uses Description instead.
		/// </summary>
		[NodePropertyDefinition]
		[Category("Form")]
		[DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[BaseClassType(BaseClassTypesEnum.Theme)]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme
		{
			// Read through GetClassType rather than the plain bag accessor used by the other
			// properties.
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[NodePropertyDefinition]
		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;
			return true;
		}

		/// <summary>
		/// Sibling values are read from the passed bag, not from this node, so defaults follow the
		/// values currently being edited. Returning true means the value in the out parameter is a
		/// usable default.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			SDT sdt;
			string definerNodeName;
			KBObjectReference reference;
			AttributesNode attributesNode;
			switch (propertyName)
			{
				case "Enabled":
					value = true;
					return true;
				case "Description":
					// Starts empty, so a missing SDT or specifier gives false from the empty check
					// below.
					value = "";
					sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
					if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
					{
						try
						{
							SDTItem item = SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
							if (item != null)
							{
								value = item.Description;
							}
						}
						catch (System.Exception)
						{
							// Any failure while looking up the item means there is no default, not
							// an error.
							value = null;
							return false;
						}
					}
					// An item with an empty description also yields false.
					return !string.IsNullOrEmpty((string)value);
				case "SDT":
					// Only the reference is used here; the definer name is ignored.
					SDTHandlingHelper.GetSDTReference(this, out reference, out definerNodeName);
					value = reference;
					return value != null;
				case "FieldSpecifier":
					SDTHandlingHelper.GetSDTReference(this, out reference, out definerNodeName);
					// With definer name "Items" and Field "Name", the result is "Items.Name"; with
					// no definer name, Field alone is used.
					if (!string.IsNullOrEmpty(definerNodeName))
					{
						value = string.Concat(definerNodeName, ".", properties.GetPropertyValue<string>("Field"));
					}
					else
					{
						value = properties.GetPropertyValue<string>("Field");
					}
					return value != null;
				case "DescriptionLayout":
					value = null;
					// The default is inherited from the parent AttributesNode's
					// DescriptionsLayout; without such a parent, no default is returned.
					attributesNode = GetParent<AttributesNode>();
					if (attributesNode != null)
					{
						value = attributesNode.DescriptionsLayout;
					}
					return value != null;
			}
			value = null;
			return false;
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The field specifier is resolved again against the model, so the raw FieldSpecifier
			// property is not passed through as is.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier));
		}

		private string GetInviteMessage()
		{
			// In this layout the description becomes the invite text, and GetLabelPosition returns
			// None, so the text is not shown a second time as a label.
			if (DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return Description;
			return InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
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
					// Any DescriptionLayoutEnum value without a case above ends generation, so a
					// new enum member needs a mapping here.
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// Without a definer node there is no variable name to generate, so the exception names
			// Field to identify the node.
			BaseDesignerNode definer = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (definer == null)
			{
				throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			}
			return SDTHandlingHelper.GetSDTVariableName_recursive(definer);
		}

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20310;
		}
	}
}
