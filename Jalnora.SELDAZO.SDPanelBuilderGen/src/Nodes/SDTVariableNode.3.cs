/*
 * Defines a panel-designer node bound to one field of an SDT object. It stores its settings
 * through GetPropertyValue and SetPropertyValue. GetDefaultValue fills several of those settings
 * from the SDT reference and from the parent AttributesNode. InternalValidateData reports an error
 * when the referenced SDT does not resolve to an item for FieldSpecifier. GetLayout builds the
 * node's layout string in one SDLayoutHelper.Variable call. That call combines the label position,
 * the invite text, the variable name found through the SDT-defining ancestor, and any
 * ControlInfoNode child's properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml;

using Jalnora.Architecture.Common.Diagnostics;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.Common.Wizard;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.Common.Properties;
using Jalnora.Common.Exceptions;
using Jalnora.Common.Helpers.XPath;
using Jalnora.Common.Output;
using Jalnora.Common.Diagnostics;
using Jalnora.Common.Location;
using Jalnora.Common.Log; 

using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.References;
using Jalnora.Udm.Framework.Commands;
using Jalnora.Udm.Framework.Nodes.Interfaces;
using Jalnora.Udm.Framework.Expressions;
using Jalnora.Udm.Framework.Messages;
using Jalnora.Udm.Framework.UI;
using Jalnora.Udm.Framework.ViewAccessResolution;

using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Interfaces;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.ObjectTypes;
using Jalnora.Genexus.Common.Objects.SubTypes;
using Jalnora.Genexus.Common.Options;
using Jalnora.Genexus.Common.Options.RAD;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.Genexus.Common.Types;
using Jalnora.Genexus.Common.Types.Attributes;
using Jalnora.Genexus.Common.Types.Platform;
using Jalnora.Genexus.Common.Layout;


using Jalnora.SELDAZO.ObjectDesigner.UDM.Nodes.Interfaces;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Environment.HelperInterfaces;
using Jalnora.SELDAZO.ObjectDesigner.Patterns;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlCategoryConstants;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Environment.HelperInterfaces.Options;
using Jalnora.SELDAZO.ObjectDesigner.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;

using LanviRa.Utils;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = false, InternalNameDescription = "Name"
		, CaptionProperties="InternalName:Field"
	)]
	[ControlDef("Variable", ControlType_Enum.Input, ControlVisibilityType_Enum.Hidden, "SDTVar_{InternalName}", true)]
	public class SDTVariableNode : BaseDesignerNode, INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode
	{
		public override string InternalCaption
		{
			get
			{
				// A qualified caption is used only when the SDT reference resolves to a non-empty
				// name and FieldSpecifier is non-empty; for example, "Customer" and "Name" give
				// "Customer.Name". Otherwise the base caption is used.
				if (SDT != null && !string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) && !string.IsNullOrEmpty(FieldSpecifier))	// Fully qualified name
				{
					return SDT.GetName(this.FormDesignerPart.Model) + "." + FieldSpecifier;
				}
				return base.InternalCaption;
			}
		}

		/// <summary>
		/// Read-only in the property grid. GetDefaultValue can supply a value for it from
		/// SDTHandlingHelper.GetSDTReference.
		/// </summary>
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[NodePropertyDefinitionAttribute(NotNull = true)]
		[ReadOnly(true)]
		[KBObjectReferenceSettingsAttribute(typeof(SDT))]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinitionAttribute(NotNull = true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Read-only. GetDefaultValue derives it by combining the SDT name found by
		/// SDTHandlingHelper with Field.
		/// </summary>
		[NodePropertyDefinitionAttribute(NotNull = true)]
		[ReadOnly(true)]
		[BaseDesignerNodeDefaultValueResolverAttribute("Field")]
		public string FieldSpecifier
		{
			get { return GetPropertyValue<string>("FieldSpecifier"); }
			set { SetPropertyValue("FieldSpecifier", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolverAttribute("InternalName:OnParentChange:BasedOn")]
		public string Description
		{
			get { return GetPropertyValue<string>("Description"); }
			set { SetPropertyValue("Description", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolverAttribute(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[Category("Form")]
		[NodePropertyDefinition()]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[System.ComponentModel.DefaultValue(false)]
		[NodePropertyDefinition()]
		[Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		[System.ComponentModel.DefaultValue(true)]
		[NodePropertyDefinition()]
		[Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		/// <summary>
		/// Shown or hidden according to DescriptionLayout; see IsVisibleProperty.
		/// </summary>
		[System.ComponentModel.DefaultValue("")]
		[NodePropertyDefinition()]
		[BaseDesignerNodeVisibleResolverAttribute("DescriptionLayout")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition()]
		[BaseDesignerNodeDefaultValueResolverAttribute("OnParentChange")]
		[Category("Appearance")]
		[System.ComponentModel.Description("Class")]
		[BaseClassType(BaseClassTypesEnum.SDT)]
		public ClassType Theme
		{
			// Read through BaseDesignerNode.GetClassType rather than GetPropertyValue, so the
			// returned ClassType comes from that helper.
			get { return BaseDesignerNode.GetClassType(this, "Theme"); }
			set { SetPropertyValue("Theme", value); }
		}

		[System.ComponentModel.DefaultValue(InvisibleModeEnum.KeepSpace)]
		[NodePropertyDefinition()]
		[Category("Appearance")]
		public InvisibleModeEnum InvisibleMode
		{
			get { return GetPropertyValue<InvisibleModeEnum>("InvisibleMode"); }
			set { SetPropertyValue("InvisibleMode", value); }
		}
		
		#region INodeIsVisibleProperty
		public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{
			// Hidden when DescriptionLayout is InviteMessage, because GetInviteMessage then uses
			// Description and ignores this property.
			if (propertyName == "InviteMessage")
			{
				return DescriptionLayout != DescriptionLayoutEnum.InviteMessage;
			}
			return true;
		}
		#endregion

		#region INodeGetDefaultValue
		/// <summary>
		/// The return value says whether a usable default was produced. A false return can still
		/// leave value as "" (Description) or null (all other cases).
		/// </summary>
		public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			if (propertyName == "Description")
			{
				value = "";
				// SDT and FieldSpecifier are read from the passed property bag, not from this
				// node's getters, so the default follows the values being resolved.
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				if (sdt != null && properties.GetPropertyValue<String>("FieldSpecifier") != null)
				{
					try
					{
						// Any exception while looking up the item gives null and false, so a
						// failed lookup yields no default instead of propagating.
						SDTItem sdtItem = (SDTItem)SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<String>("FieldSpecifier"));
						if (sdtItem != null)
							value = sdtItem.Description;
					}
					catch (System.Exception)
					{
						value = null;
						return false;
					}
				}

				// An empty or missing item description counts as no default, even though value is
				// "".
				return !string.IsNullOrEmpty(value as string);
			}
			else if (propertyName == "SDT")
			{
				KBObjectReference sdtRef;
				String sdtName;
				// The SDT name returned here is not used in this branch; only the reference is
				// returned.
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
				value = sdtRef;
				return value != null;
			}
			else if (propertyName == "FieldSpecifier")
			{
				KBObjectReference sdtRef;
				String sdtName;
				SDTHandlingHelper.GetSDTReference(this, out sdtRef, out sdtName);
				// For example, SDT name "Cust" and Field "Name" give "Cust.Name"; an empty SDT
				// name gives just "Name".
				if (string.IsNullOrEmpty(sdtName))
					value = this.Field;
				else
					value = sdtName + "." + this.Field;
				return value != null;
			}
			else if (propertyName == "DescriptionLayout")
			{
				value = null;
				// The layout comes from the AttributesNode returned by GetParent. Without such a
				// parent there is no default.
				AttributesNode parentAttr = this.GetParent<AttributesNode>();
				if (parentAttr != null)
				{
					value = parentAttr.DescriptionsLayout;
				}
				return value != null;
			}
			else
			{
				value = null;
				return false;
			}
		}
		#endregion
	
		/// <summary>
		/// The base validation runs first. Its result is kept and only turned false here when the
		/// field check fails.
		/// </summary>
		protected override bool InternalValidateData(OutputMessages output)
		{
			bool ok = base.InternalValidateData(output);
			SDT sdt = SDT.GetKBObject(this.Model) as SDT;
			object sdtItem;
			if (sdt == null)
				sdtItem = null;
			else
				sdtItem = SDTHandlingHelper.GetSDTItem(sdt, FieldSpecifier);
			// A null item means either the SDT did not resolve or it has no item for
			// FieldSpecifier; both are reported as the same error, positioned at this node.
			if (sdtItem == null)
			{
				output.Add(new OutputError(
					string.Format(
						Messages.SDTUsedInVariableDoestNotContainItem,
						SDT.GetName(this.Model), FieldSpecifier),
					MessageLevel.Error, new IPosition[] {
						new FormDesignerPosition(this)
					}
				));
				ok = false;
			}
			return ok;
		}

		#region ISDLayoutGenerator Members
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<String, Object> layoutproperties = new Dictionary<String, Object>();
			// The dictionary stays empty when the node has no ControlInfoNode child.
			this.AddControlInfoToProperties(layoutproperties);

			// The field specifier passed on is recomputed by
			// KBObjectUtils.StructureObject.GetFieldSpecifier from the resolved SDT object, not
			// taken raw from the FieldSpecifier property.
			return SDLayoutHelper.Variable(GetSDTVariableName(), GetLabelPosition(), Description, Readonly, Theme, Visible, InvisibleMode, true, GetInviteMessage(), 
												KBObjectUtils.StructureObject.GetFieldSpecifier(
													SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, this.SDT), this.FieldSpecifier),
												layoutproperties);
		}
		#endregion
		private void AddControlInfoToProperties(Dictionary<String, Object> props)
		{
			ControlInfoNode controlInfo = this.GetChildByType<ControlInfoNode>();
			if (controlInfo != null)
				controlInfo.SetControlInfoProperties(props);
		}

		private string GetInviteMessage()
		{
			// With layout InviteMessage, the Description text becomes the invite text; with any
			// other layout, the InviteMessage property is used.
			return DescriptionLayout != DescriptionLayoutEnum.InviteMessage ? InviteMessage : Description;
		}

		private LabelPositionEnum GetLabelPosition()
		{
			// None and InviteMessage both give no label, since in those layouts the description is
			// not shown as a label. Any value without a case here throws SDPanelDesignerException
			// naming the layout and InternalName.
			switch (DescriptionLayout)
			{
				case DescriptionLayoutEnum.None:
				case DescriptionLayoutEnum.InviteMessage:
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
					throw new SDPanelDesignerException(String.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}

		public string GetSDTVariableName()
		{
			// The node must sit under an ancestor that SDTHandlingHelper recognizes as defining
			// the SDT. Without one, an exception naming Field is thrown. With one, the name is
			// built recursively from that ancestor.
			BaseDesignerNode parentSDT = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (parentSDT == null)
				throw new SDPanelDesignerException(String.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, this.Field));
			return SDTHandlingHelper.GetSDTVariableName_recursive(parentSDT);
		}

		public override int GetHelpPageId()
		{
			return 20310;
		}
	}
}
