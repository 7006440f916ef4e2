/*
 * Represents a designer variable bound to one item of an SDT, with every property value kept in
 * the base node's property bag. The SDT, FieldSpecifier, Description and DescriptionLayout
 * properties get their defaults from GetDefaultValue, which asks SDTHandlingHelper and the nearest
 * AttributesNode ancestor. FieldSpecifier is built from the path the helper reports plus Field.
 * Validation warns when the referenced SDT has no item at that specifier. GetLayout gathers the
 * control-info properties, label position, invite message and variable name, and hands them to
 * SDLayoutHelper.Variable.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Common;
using Artech.Common.Diagnostics;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Common.Properties;
using System.ComponentModel;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Artech.Architecture.Common.Entities;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.Common.Objects.Part;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Artech.Common.Location;
using System.Xml.Serialization;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.Control, ControlVisibilityType_Enum.VisibleWhenCreated, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		#region NodeProperties

		/// <summary>
		/// Gets the Node InternalCaption
		/// </summary>
		public override string InternalCaption {
			// Falls back to the base caption unless the SDT reference, its name and FieldSpecifier
			// are all non-empty. For an SDT named Customer and specifier Address.City, the caption
			// is "Customer.Address.City".
			[DebuggerStepThrough]
			get { return (this.SDT == null || String.IsNullOrEmpty(this.SDT.GetName(this.FormDesignerPart.Model)) || String.IsNullOrEmpty(this.FieldSpecifier)) ? base.InternalCaption : String.Format("{0}.{1}", this.SDT.GetName(this.FormDesignerPart.Model), this.FieldSpecifier); }
		}

		/// <summary>
		/// Gets or sets the Node SDT
		/// </summary>
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public KBObjectReference SDT {
			// The property is read-only and not null, so its value normally comes from the "SDT"
			// branch of GetDefaultValue and is not typed in.
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<KBObjectReference>("SDT"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("SDT", value); }
		}

		/// <summary>
		/// Gets or sets the Node Field
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		public string Field {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<string>("Field"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Gets or sets the Node FieldSpecifier
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier {
			// This is read-only, and its default is resolved from Field. GetDefaultValue prefixes
			// Field with the path the helper reports.
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<string>("FieldSpecifier"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Gets or sets the Node Description
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<string>("Description"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("Description", value); }
		}

		/// <summary>
		/// Gets or sets the Node DescriptionLayout
		/// </summary>
		[NodePropertyDefinition(), Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("DescriptionLayout", value); }
		}

		/// <summary>
		/// Gets or sets the Node Visible
		/// </summary>
		[NodePropertyDefinition(), Category("Form"), DefaultValue(true)]
		public bool Visible {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<bool>("Visible"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("Visible", value); }
		}

		/// <summary>
		/// Gets or sets the Node NoSkip
		/// </summary>
		[NodePropertyDefinition(), Category("Form"), DefaultValue(false)]
		public bool NoSkip {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<bool>("NoSkip"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Gets or sets the Node Readonly
		/// </summary>
		[NodePropertyDefinition(), Category("Form"), DefaultValue(true)]
		public bool Readonly {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<bool>("Readonly"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Gets or sets the Node InviteMessage
		/// </summary>
		[NodePropertyDefinition(), Category("Form"), DefaultValue("")]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		public string InviteMessage {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<string>("InviteMessage"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("InviteMessage", value); }
		}

		/// <summary>
		/// Gets or sets the Node Theme
		/// </summary>
		[NodePropertyDefinition, Description("Class"), Category("Appearance"), BaseClassType(BaseClassTypesEnum.DataPanel)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public ClassType Theme {
			// The getter resolves through BaseDesignerNode.GetClassType, while the setter writes
			// straight to the property bag.
			[DebuggerStepThrough]
			get { return (ClassType)BaseDesignerNode.GetClassType(this, "Theme"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("Theme", value); }
		}

		/// <summary>
		/// Gets or sets the Node InvisibleMode
		/// </summary>
		[NodePropertyDefinition(), Category("Appearance"), DefaultValue(InvisibleModeEnum.KeepSpace)]
		public InvisibleModeEnum InvisibleMode {
			[DebuggerStepThrough]
			get { return base.GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			[DebuggerStepThrough]
			set { base.SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Allows to change the visibility of a property at interop designer level.
		/// </summary>
		[DebuggerStepThrough]
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Only InviteMessage is ever hidden, and only when DescriptionLayout is InviteMessage.
			// In that case GetInviteMessage uses Description instead, so a separate value would be
			// ignored.
			bool propertyVisible = true;
			if (propertyName == "InviteMessage" && this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				propertyVisible = false;
			return propertyVisible;
		}

		[DebuggerStepThrough]
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The default description is the SDT item's own description. SDT and FieldSpecifier
			// are read from the supplied bag, not from this node's properties.
			if (propertyName == "Description")
			{
				value = String.Empty;
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				// When the SDT doesn't resolve or FieldSpecifier is null, value stays empty and
				// the method returns false.
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						SDTItem descriptionItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (descriptionItem != null)
						{
							value = descriptionItem.Description;
						}
					}
					catch (System.Exception)
					{
						// A failed item lookup counts as having no default, with value set to
						// null.
						value = null;
						return false;
					}
				}
				// An item found with an empty description also returns false.
				return !String.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "SDT")
			{
				string fieldSpecifier = String.Empty;
				KBObjectReference sdtReference = null;
				// Only the reference output is used here. The helper works it out from this node's
				// position in the tree.
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
				value = sdtReference;
				return value != null;
			}
			else if (propertyName == "FieldSpecifier")
			{
				string fieldSpecifier = String.Empty;
				KBObjectReference sdtReference = null;
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out fieldSpecifier);
				// A helper path "Items" with Field "Name" gives "Items.Name". An empty path gives
				// just "Name". The method returns false only when the path is empty and Field is
				// null.
				if (!String.IsNullOrEmpty(fieldSpecifier))
					value = fieldSpecifier + "." + this.Field;
				else
					value = this.Field;
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				// The value is taken from the nearest AttributesNode ancestor. With no such
				// ancestor, or a null layout, there is no default.
				value = this.GetParent<AttributesNode>()?.DescriptionsLayout;
				return value != null;
			}
			// Any other property name has no default supplied by this node.
			value = null;
			return false;
		}
		#endregion NodeProperties


		#region Validation

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ret = base.InternalValidateData(output);

			// The item is looked up only when the reference resolves to an SDT. A missing SDT and
			// a missing item both end in the same warning, placed at this node, and make the
			// validation return false.
			SDT sdt = this.SDT.GetKBObject(this.Model) as SDT;
			object item = null;
			if (sdt != null)
				item = SDTHandlingHelper.GetSDTItem(sdt, this.FieldSpecifier);
			if (item == null)
			{
				output.Add(new OutputError(String.Format(Messages.SDTUsedInVariableDoestNotContainItem, this.SDT.GetName(this.Model), this.FieldSpecifier), MessageLevel.Warning, new FormDesignerPosition(this)));
				ret = false;
			}
			return ret;
		}
		#endregion Validation

		#region ISDLayoutGenerator Members

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			// When there is no ControlInfoNode child, the dictionary stays empty and the layout
			// gets no extra control properties.
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		[DebuggerStepThrough]
		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// The specifier passed to the layout is resolved by the helper from the model, the SDT
			// reference and FieldSpecifier, not passed raw. GetLabelPosition and
			// GetSDTVariableName can throw, so generation stops for an unsupported layout or a
			// node with no SDT definer above it.
			return SDLayoutHelper.Variable(this.GetSDTVariableName(), this.GetLabelPosition(), this.Description, this.Readonly, this.Theme, this.Visible, this.InvisibleMode, true, this.GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, this.SDT, this.FieldSpecifier), props);
		}

		private string GetInviteMessage()
		{
			// With the InviteMessage layout, the description text serves as the invite message and
			// no label is shown.
			if (this.DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return this.Description;
			else
				return this.InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// InviteMessage and None both map to no label. Any value not listed throws, naming the
			// layout and this node's InternalName.
			switch (this.DescriptionLayout)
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
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout.ToString(), this.InternalName));
			}
		}		

		public string GetSDTVariableName()
		{

			// The variable name comes from the node the helper finds as defining the SDT, not from
			// this node. Without such a node, no name can be built.
			BaseDesignerNode parent = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parent == null)
			{
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			}

			return SDTHandlingHelper.GetSDTVariableName_recursive(parent);
		}
		#endregion

		public override int GetHelpPageId()
		{
			// Fixed help page identifier for this node type.
			return 20310;
		}

	}
}
