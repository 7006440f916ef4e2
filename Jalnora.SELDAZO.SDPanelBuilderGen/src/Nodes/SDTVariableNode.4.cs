/*
 * Represents a form variable bound to one field of an SDT object in the panel designer. Each
 * property is stored in the node's property bag. GetDefaultValue fills in the SDT reference, field
 * path, description and label layout from the ancestor node that defines the SDT variable.
 * InternalValidateData reports an error when that SDT has no item at the field path. GetLayout
 * turns the node's settings, plus any ControlInfoNode child, into layout output through
 * SDLayoutHelper.Variable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Common.Helpers.Structure;
using Artech.Common.Location;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Extensions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Parts.LayoutPart;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "InternalName:Field")]
	[ControlDef("Variable", ControlType_Enum.TextControl, ControlVisibilityType_Enum.NotReadOnlyWhenVisible, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		/// <summary>
		/// Falls back to the base caption when there is no SDT reference, its name is empty, or
		/// FieldSpecifier is empty. Otherwise it joins the two, so an SDT named Customer with
		/// specifier "Items.Name" shows as "Customer.Items.Name".
		/// </summary>
		public override string InternalCaption
		{
			get
			{
				if (SDT == null || string.IsNullOrEmpty(SDT.GetName(FormDesignerPart.Model)))
					return base.InternalCaption;

				if (string.IsNullOrEmpty(FieldSpecifier))
					return base.InternalCaption;
				else
					return string.Format("{0}.{1}", SDT.GetName(FormDesignerPart.Model), FieldSpecifier);
			}
		}

		/// <summary>
		/// The user cannot edit this property. Its default comes from GetDefaultValue, which reads
		/// the reference from the ancestor node that defines the SDT variable.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[KBObjectReferenceSettings(typeof(SDT))]
		[ReadOnly(true)]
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
		/// The default is derived from Field by GetDefaultValue. With variable name "Items" and
		/// Field "Name" it becomes "Items.Name". With an empty variable name it is just "Name".
		/// </summary>
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		[ReadOnly(true)]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}


		/// <summary>
		/// The default is the matching SDT item's own description, looked up through SDT and
		/// FieldSpecifier in GetDefaultValue.
		/// </summary>
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}


		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}


		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}


		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}


		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}


		/// <summary>
		/// This property is hidden by IsVisibleProperty when DescriptionLayout is InviteMessage,
		/// because GetInviteMessage then uses Description instead.
		/// </summary>
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}


		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.Panel)]
		[Category("Appearance")]
		[Description("Class")]
		public ClassType Theme
		{
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[Category("Appearance")]
		[DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}

		/// <summary>
		/// Only InviteMessage can be hidden, and only under the InviteMessage description layout.
		/// Every other property stays visible.
		/// </summary>
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			if (propertyName == "InviteMessage" && DescriptionLayout == DescriptionLayoutEnum.InviteMessage)
				return false;
			return true;
		}

		/// <summary>
		/// Returns true only when a default was produced. For every branch except Description, that
		/// means a non-null value. Description also needs a non-empty string, so an item with no
		/// description gives no default. Property names not handled here give null and false.
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "SDT")
			{
				KBObjectReference sdtReference;
				string varName;
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out varName);
				value = sdtReference;
			}
			else if (propertyName == "FieldSpecifier")
			{
				KBObjectReference sdtReference;
				string varName;
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out varName);
				if (String.IsNullOrEmpty(varName))
					value = Field;
				else
					value = String.Concat(varName,".",Field);
			}
			else if (propertyName == "Description")
			{
				value = "";
				// Reads SDT and FieldSpecifier from the supplied property bag rather than this
				// node's accessors. This way defaults resolve against the values currently being
				// edited.
				SDT curSDT = (SDT)SDTHandlingHelper.GetSDTFromReference(FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if ((curSDT != null) && (properties.GetPropertyValue<string>("FieldSpecifier")) != null)
				{
					// A failed item lookup is swallowed. Description then gets no default instead
					// of raising an exception in the designer.
					try
					{
						SDTItem sdtItem = (SDTItem)SDTHandlingHelper.GetSDTItem(curSDT, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (sdtItem != null)
							value = sdtItem.Description;
					}
					catch (System.Exception)
					{
						value = null;
						return false;
					}
				}
				return !String.IsNullOrEmpty((string)value);
			}
			else if (propertyName == "DescriptionLayout")
			{
				// Takes the layout from the nearest AttributesNode ancestor. Nodes outside one get
				// no default for this property.
				AttributesNode attrNode = this.GetParent<AttributesNode>(); 
				if (attrNode != null)
					value = attrNode.DescriptionsLayout;
				else
					value = null;
			}
			else
			{
				value = null;
				return false;
			}
			return (value != null);
		}

		/// <summary>
		/// Adds one error when the SDT object cannot be loaded or has no item at FieldSpecifier.
		/// Both cases produce the same message and mark the node invalid, on top of the base
		/// validation result.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = base.InternalValidateData(output);
			SDT curSDT = SDT.GetKBObject(Model) as SDT;
			object sdtItem = curSDT != null ? SDTHandlingHelper.GetSDTItem(curSDT, FieldSpecifier) : null;
			if (sdtItem == null) {
				output.Add(new OutputError(string.Format(Messages.SDTUsedInVariableDoestNotContainItem, SDT.GetName (Model), FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}

		public string GetLayout(Jalnora.SELDAZO.ObjectDesigner.Interop.LayoutSize s, XmlNode layoutRoot)
		{
			// Control-specific settings from a ControlInfoNode child are passed to the layout
			// helper as an extra property dictionary.
			Dictionary<string, object> props = new Dictionary<string, object>();
			AddControlInfoToProperties(props);

			// GetSDTVariableName and GetLabelPosition can throw SDPanelDesignerException, so
			// layout generation stops for a misplaced node or an unknown layout value.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme,
															Visible, InvisibleMode, true, GetInviteMessage(), SDTHandlingHelper.GetFieldSpecifier(FormDesignerPart.Model, SDT, FieldSpecifier), props);
		}

		private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfo = base.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		/// <summary>
		/// Under the InviteMessage layout, the Description text becomes the invite message and
		/// GetLabelPosition shows no label. Otherwise the node's own InviteMessage property is
		/// used.
		/// </summary>
		private string GetInviteMessage()
		{
			if (DescriptionLayout != DescriptionLayoutEnum.InviteMessage)
				return InviteMessage;
			else
				return Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			switch (DescriptionLayout)
			{
				// InviteMessage and None both produce no label, since InviteMessage shows the
				// description inside the field instead.
				case DescriptionLayoutEnum.InviteMessage:
				case DescriptionLayoutEnum.None: return LabelPositionEnum.None;
				case DescriptionLayoutEnum.Bottom: return LabelPositionEnum.Bottom;
				case DescriptionLayoutEnum.Left: return LabelPositionEnum.Left;
				case DescriptionLayoutEnum.Right: return LabelPositionEnum.Right;
				case DescriptionLayoutEnum.Top: return LabelPositionEnum.Top;
				case DescriptionLayoutEnum.PlatformDefault: return LabelPositionEnum.PlatformDefault;
				// Any layout value not listed above is reported with the node's name rather than
				// mapped to a default.
				default: throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, DescriptionLayout, this.InternalName));
			}
		}


		public string GetSDTVariableName()
		{
			// Finds the ancestor node that defines the SDT variable. When none exists the node is
			// placed where no variable name can be resolved, and an error naming the field is
			// thrown.
			BaseDesignerNode varDefNode = (BaseDesignerNode)Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.SDTHandlingHelper.GetSDTDefinerNode(this);
			if (varDefNode == null)
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			// The variable name is built by the recursive helper starting from the definer node.
			return (string)SDTHandlingHelper.GetSDTVariableName_recursive(varDefNode);
		}

		/// <summary>
		/// A fixed help page number for this node type.
		/// </summary>
		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
