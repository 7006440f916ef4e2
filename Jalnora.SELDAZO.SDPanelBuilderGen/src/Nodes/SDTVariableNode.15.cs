/*
 * Represents one field of a structured data type (SDT) variable as an editable node in the panel
 * designer. Every property is kept in the node's property bag through GetPropertyValue and
 * SetPropertyValue. GetDefaultValue fills in missing values: SDT and FieldSpecifier come from the
 * enclosing SDT definer node, Description from the matching SDT item, and DescriptionLayout from
 * an AttributesNode ancestor. InternalValidateData reports an error when the SDT does not contain
 * FieldSpecifier. GetLayout gathers the resolved values and control-info properties and passes
 * them to SDLayoutHelper.Variable to build the layout.
 */
using System;
using System.Collections.Generic;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Diagnostics;
using Artech.Common.Framework.AppLog;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Common.Helpers.Types;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.UI.Images;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Xml;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable",
		ControlType_Enum.Edit,
		ControlVisibilityType_Enum.Ancestor_or_descendants,
		"SDTVar_{InternalName}",
		true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(Icons), InternalNameVisible = false,
		InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IGridSDTVariableNode
	{
		#region Properties

		public override string InternalCaption
		{
			get
			{
				// The caption becomes "SdtName.FieldSpecifier" only when the SDT resolves to a
				// non-empty name and FieldSpecifier is non-empty. For example, SDT Customer with
				// FieldSpecifier "Address.City" gives "Customer.Address.City"; any other case
				// falls back to the base caption.
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)))
					return base.InternalCaption;
				else if (!string.IsNullOrEmpty(FieldSpecifier))
					return string.Format("{0}.{1}", SDT.GetName(this.FormDesignerPart.Model), FieldSpecifier);
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Read-only to the user; its default is resolved on the "OnParentChange" trigger through
		/// GetDefaultValue, which asks SDTHandlingHelper for the enclosing SDT reference.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[NodePropertyDefinition(NotNull = true), ReadOnly(true)]
		public KBObjectReference SDT
		{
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
		/// Read-only and resolved on the "Field" trigger, so editing Field recomputes it in
		/// GetDefaultValue as the parent path plus Field.
		/// </summary>
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[NodePropertyDefinition(NotNull = true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		/// <summary>
		/// Default is re-resolved on InternalName, OnParentChange and BasedOn, reading the
		/// description of the SDT item that FieldSpecifier names.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		[NodePropertyDefinition()]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue(true)]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Visibility depends on DescriptionLayout; IsVisibleProperty hides this property when the
		/// layout is InviteMessage, because Description is then used as the invite message.
		/// </summary>
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[NodePropertyDefinition()]
		[Category("Form")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[BaseClassType(BaseClassTypesEnum.Class)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, so the returned class is
			// whatever that base helper resolves for "Theme".
			get { return (ClassType)GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition()]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		#endregion

		#region Public methods

		/// <summary>
		/// Only InviteMessage under the InviteMessage layout is hidden; every other property, or
		/// any other layout, reports visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			//partial implementation, for the remaining cases use the default behavior
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;
			return true;
		}

		/// <summary>
		/// Calculates the default value
		/// </summary>
		/// <param name="propertyName">Property name</param>
		/// <param name="properties">IPropertyBag from the node (or property definer)</param>
		/// <param name="value">Default value, if exists</param>
		/// <returns>If exists returns true, false otherwise</returns>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// Description starts as empty and is replaced by the SDT item's description when both
			// the SDT and FieldSpecifier resolve. It counts as a default only when the result is
			// non-empty.
			if (propertyName == "Description")
			{
				value = "";
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{
						SDTItem sdtItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (sdtItem != null)
							value = sdtItem.Description;
					}
					catch (System.Exception)
					{
						// A failed item lookup is treated as having no default rather than
						// propagating the exception.
						value = null;
						return false;
					}
				}
				return !string.IsNullOrEmpty((string)value);
			}

			KBObjectReference sdtObjectReference = null;
			string parentName = string.Empty;
			if (propertyName == "SDT")
			{
				// The same helper call yields both the SDT reference and the parent path; only the
				// reference is used here.
				SDTHandlingHelper.GetSDTReference(this, out sdtObjectReference, out parentName);
				value = sdtObjectReference;
				return value != null;
			}

			if (propertyName == "FieldSpecifier")
			{
				SDTHandlingHelper.GetSDTReference(this, out sdtObjectReference, out parentName);
				// With no parent path the specifier is just Field; otherwise the parent path is
				// prefixed, e.g. parentName "Items" and Field "Price" give "Items.Price".
				if (string.IsNullOrEmpty(parentName))
					value = Field;
				else
					value = parentName + "." + Field;
				return value != null;
			}

			value = null;
			// The layout is inherited from the nearest AttributesNode ancestor. The boxed enum is
			// non-null whenever such an ancestor exists, so without one there is no default.
			if (propertyName == "DescriptionLayout")
			{
				AttributesNode attributes = GetParent<AttributesNode>();
				if (attributes != null)
					value = attributes.DescriptionsLayout;
				return value != null;
			}
			// Every other property has no computed default here.
			return false;
		}

		#endregion

		#region Protected methods

		/// <summary>
		/// The base validation result is kept; an error is added, and false returned, when the SDT
		/// reference is missing, does not resolve to an SDT, or lacks an item for FieldSpecifier.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool isValid = base.InternalValidateData(output);
			SDT sdt = SDT != null ? SDT.GetKBObject(this.Model) as SDT : null;
			if (sdt == null || SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier) == null)
			{
				output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT != null ? SDT.GetName(this.Model) : string.Empty, this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				isValid = false;
			}
			return isValid;
		}
		#endregion
		#region INodeGetLayout Members
		/// <summary>
		/// GetSDTVariableName and GetLabelPosition can throw SDPanelDesignerException, so layout
		/// generation fails for a node outside an SDT definer or with an unmapped
		/// DescriptionLayout.
		/// </summary>
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<string, object> props = new Dictionary<string, object>(); 
			AddControlInfoToProperties(props);

			return SDLayoutHelper.Variable(GetSDTVariableName(),
				GetLabelPosition(),
				Description,
				Readonly,
				Theme,
				Visible,
				InvisibleMode,
				true, /* isTableButtonsColumnVisible */
				GetInviteMessage(),
				SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier), props);
		}

		/// <summary>
		/// When no ControlInfoNode child exists, props stays empty and the layout gets no extra
		/// control properties.
		/// </summary>
		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = this.GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null)
				controlInfoNode.SetControlInfoProperties(props);
		}

		private string GetInviteMessage()
		{
			// Under the InviteMessage layout the Description text becomes the invite message. For
			// example, Description "City" yields "City" even if InviteMessage holds other text.
			return (DescriptionLayout == DescriptionLayoutEnum.InviteMessage) ? Description : InviteMessage;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// None and InviteMessage both map to no label, since with InviteMessage the
			// description appears inside the field instead of beside it.
			switch (this.DescriptionLayout)
			{
				case DescriptionLayoutEnum.Bottom:
					return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
					return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Left:
					return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right:
					return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top:
					return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				default:
					// Any layout value without a label mapping stops generation with an error
					// naming the layout and the node.
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout,this.InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The variable name is built recursively from the definer node; a node with no SDT
			// definer above it cannot be named, so an exception is raised.
			BaseDesignerNode node = (BaseDesignerNode)SDTHandlingHelper.GetSDTDefinerNode(this);
			if (node == null)
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(node);
		}


		#endregion

		#region Help
		public override int GetHelpPageId()
		{
			return 20310; //@SDTVariable
		}
		#endregion
	}
}
