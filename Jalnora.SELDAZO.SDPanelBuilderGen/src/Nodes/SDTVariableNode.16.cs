/*
 * Defines a designer node that shows one field of an SDT as a variable control on a panel. Its
 * settings live in the node's property bag through GetPropertyValue and SetPropertyValue.
 * GetDefaultValue fills in defaults for SDT, FieldSpecifier, Description and DescriptionLayout
 * from the enclosing nodes and the SDT definition. InternalValidateData checks that the SDT
 * contains the item named by FieldSpecifier. GetLayout turns the settings into layout text through
 * SDLayoutHelper.Variable, using the variable name taken from the nearest SDT-defining ancestor.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.CompilerServices;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Basic;
using Jalnora.Architecture.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM.Basic.PartDefinitions;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator.TypedCode;
using Jalnora.SELDAZO.SDPanelBuilderGen.Data.SDGridLayout;
using Jalnora.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.SDPanelBuilderGen.Data;
using Jalnora.SELDAZO.SDPanelBuilderGen.GridLayout;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.SDPanelBuilderGen.PropertyDescriptors;
using Jalnora.SELDAZO.ObjectDesigner.PropertyPageWidgets.EventBindings;
using Jalnora.SELDAZO.ObjectDesigner.PropertyDescriptors;
using System.Xml;
using LanviRa.Resources;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using System.Diagnostics.CodeAnalysis;
using Jalnora.Genexus.Common.Objects;
using System.ComponentModel;
using Jalnora.Common.Helpers.Attributes;
using Jalnora.Common.Properties;
using Jalnora.Common.Location;
using Jalnora.SELDAZO.ObjectDesigner.Location;
using Jalnora.Common.Diagnostics;


namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[ControlDef("Variable", ControlType_Enum.FixedDecorativeCtrl, ControlVisibilityType_Enum.Dynamical, "SDTVar_{InternalName}", true)]
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), InternalNameVisible=false, InternalNameDescription="Name", CaptionProperties = "InternalName:Field")]
	public class SDTVariableNode : BaseDesignerNode, Helpers.INoSkip, ISDLayoutGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode 
	{
		/// <summary>
		/// Uses the SDT name joined with FieldSpecifier when both are present, so SDT "Customer"
		/// with FieldSpecifier "Address.City" gives "Customer.Address.City"; otherwise it falls
		/// back to the base caption.
		/// </summary>
		public override string InternalCaption
		{ get { return (SDT == null || string.IsNullOrEmpty(SDT.GetName(this.FormDesignerPart.Model)) || string.IsNullOrEmpty(FieldSpecifier)) ? base.InternalCaption : SDT.GetName(this.FormDesignerPart.Model) + "." + FieldSpecifier; } }

		[KBObjectReferenceSettings(typeof(SDT))] [NodePropertyDefinition(NotNull=true)] [BaseDesignerNodeDefaultValueResolver("OnParentChange")][ReadOnly(true)]
		public KBObjectReference SDT
		{
			get { return GetPropertyValue<KBObjectReference>("SDT"); }
			set { SetPropertyValue("SDT", value); }
		}

		[NodePropertyDefinition(NotNull=true)]
		public string Field
		{
			get { return GetPropertyValue<string>("Field"); }
			set { SetPropertyValue("Field", value); }
		}

		/// <summary>
		/// Holds the item path inside the SDT, which can differ from Field; GetDefaultValue builds
		/// its default by putting the reference prefix in front of Field.
		/// </summary>
		[NodePropertyDefinition(NotNull = true)][BaseDesignerNodeDefaultValueResolver("Field")][ReadOnly(true)]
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

		[NodePropertyDefinition, Category("Form")]
		[BaseDesignerNodeDefaultValueResolver(null)]
		public DescriptionLayoutEnum DescriptionLayout
		{
			get { return GetPropertyValue<DescriptionLayoutEnum>("DescriptionLayout"); }
			set { SetPropertyValue("DescriptionLayout", value); }
		}

		[NodePropertyDefinition, DefaultValue(true), Category("Form")]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		[NodePropertyDefinition, DefaultValue(false), Category("Form")]
		public bool NoSkip
		{
			get { return GetPropertyValue<bool>("NoSkip"); }
			set { SetPropertyValue("NoSkip", value); }
		}

		/// <summary>
		/// Read-only by default, unlike most input controls; GetLayout passes the value straight
		/// through.
		/// </summary>
		[NodePropertyDefinition, DefaultValue(true), Category("Form")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[NodePropertyDefinition, BaseDesignerNodeVisibleResolver("DescriptionLayout")]
		[DefaultValue("")]
		[Category("Form")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		[NodePropertyDefinition]
		[Description("Class")]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		[BaseClassType(BaseClassTypesEnum.GridTheme)]
		[Category("Appearance")]
		public ClassType Theme
		{
			// Read through GetClassType rather than GetPropertyValue, while the setter writes the
			// raw value.
			get { return GetClassType(this, "Theme"); }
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

		#region INodeIsVisibleProperty Members
		/// <summary>
		/// Only InviteMessage can be hidden, and only while DescriptionLayout is InviteMessage;
		/// every other property is always reported visible.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
		{ return propertyName != "InviteMessage" || this.DescriptionLayout != Helpers.DescriptionLayoutEnum.InviteMessage; }
		#endregion

		#region INodeGetDefaultValue Members
		[MethodImpl(MethodImplOptions.NoInlining)]public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
		{
			// The Description default comes from the SDT item's own description; it counts as
			// found only when that text is not empty.
			if (propertyName == "Description")
			{
				value = "";
				SDT sdt = (SDT)SDTHandlingHelper.GetSDTFromReference(this.FormDesignerPart.Model, properties.GetPropertyValue<KBObjectReference>("SDT"));
				// With no SDT or no FieldSpecifier, value stays "" and the method returns false.
				if (sdt != null && properties.GetPropertyValue<string>("FieldSpecifier") != null)
				{
					try
					{ 
						// Any exception while looking up the item clears value and reports no
						// default, rather than throwing out of the property system.
						SDTItem sdtItem = (SDTItem) SDTHandlingHelper.GetSDTItem(sdt, properties.GetPropertyValue<string>("FieldSpecifier"));
						if (sdtItem != null) value = sdtItem.Description;
					}
					catch (System.Exception) {value = null; return false;}
				}
				return !string.IsNullOrEmpty((string)value);
			}
			if (propertyName == "DescriptionLayout") 
			{
				value = null;
				// Outside an AttributesNode ancestor there is no inherited layout, so value stays
				// null and false is returned.
				AttributesNode sdtsectionNode = base.GetParent<AttributesNode>();
				if (sdtsectionNode != null)
				{
					// Case in section
					value = sdtsectionNode.DescriptionsLayout; 
				}
				return value != null;
			}
			if (propertyName == "SDT") 
			{
				KBObjectReference sdtReference = null;
				string grid = string.Empty;

				// The grid name from the helper is not used here; only the SDT reference becomes
				// the default.
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out grid);
				value = sdtReference;
				return sdtReference != null;
			}
			if (propertyName == "FieldSpecifier") 
			{
				string dummy = string.Empty;
				KBObjectReference sdtReference = null;
				SDTHandlingHelper.GetSDTReference(this, out sdtReference, out dummy);
				// The helper's second output is used as a path prefix: prefix "Items" with Field
				// "Name" gives "Items.Name", and an empty prefix gives just "Name".
				value = !string.IsNullOrEmpty(dummy) ? dummy + "." + this.Field : this.Field;
				return value != null;
			}

			// Any other property name has no computed default.
			value = null;
			return false;
		}
		#endregion

		#region BaseGenerator Members
		[MethodImpl(MethodImplOptions.NoInlining)]protected override bool InternalValidateData(OutputMessages output)
		{
			// Starts from the base result so earlier validation failures are kept even when the
			// item check passes.
			bool result = base.InternalValidateData(output);
			SDT theSDT = this.SDT.GetKBObject(this.Model) as SDT;
			object sdtItem = (theSDT == null) ? null : SDTHandlingHelper.GetSDTItem(theSDT, this.FieldSpecifier);
			// Reports one error both when the SDT cannot be loaded and when it has no item
			// matching FieldSpecifier.
			if (sdtItem == null) 
			{
				output.Add(new OutputError(string.Format(LanviRa.Resources.Messages.SDTUsedInVariableDoestNotContainItem, this.SDT.GetName(this.Model), this.FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}
		#endregion

		#region ISDLayoutGenerator Members
		[MethodImpl(MethodImplOptions.NoInlining)]public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// Collects extra control settings from an optional ControlInfoNode child; the
			// dictionary stays empty when there is none.
			Dictionary<string, object> controlInfoProperties = new Dictionary<string, object>();
			AddControlInfoToProperties(controlInfoProperties);
			// Label position and invite text are derived from DescriptionLayout, and the field
			// path is resolved again through the model, not passed as stored.
			return SDLayoutHelper.Variable(GetSDTVariableName(), 
				                           GetLabelPosition(),
										   Description, 
										   this.Readonly, 
										   this.Theme, 
										   this.Visible, 
										   this.InvisibleMode, 
										   true, 
										   GetInviteMessage(), 
										   SDTHandlingHelper.GetFieldSpecifier(this.FormDesignerPart.Model, SDT, FieldSpecifier),
				                           controlInfoProperties);
		}
		/// <summary>
		/// Lets the child ControlInfoNode write its entries into the shared dictionary before it is
		/// handed to the layout helper.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private void AddControlInfoToProperties(Dictionary<string, object> props)
		{
			ControlInfoNode controlInfoNode = GetChildByType<ControlInfoNode>();
			if (controlInfoNode != null) controlInfoNode.SetControlInfoProperties(props);
		}
		/// <summary>
		/// In InviteMessage layout the Description is used as the invite text, while
		/// GetLabelPosition returns None so it is not also shown as a label; other layouts use the
		/// InviteMessage property.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]private string GetInviteMessage()
		{
			return (this.DescriptionLayout != DescriptionLayoutEnum.InviteMessage) ? this.InviteMessage : this.Description;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]private LabelPositionEnum GetLabelPosition()
		{
			// Maps each supported description layout one-to-one to a label position, except
			// InviteMessage, which shares None.
			switch (this.DescriptionLayout)
			{
				case Helpers.DescriptionLayoutEnum.InviteMessage:
				case Helpers.DescriptionLayoutEnum.None: 
					return LabelPositionEnum.None;
				case Helpers.DescriptionLayoutEnum.Bottom: 
					return LabelPositionEnum.Bottom;
				case Helpers.DescriptionLayoutEnum.Left: 
					return LabelPositionEnum.Left;
				case Helpers.DescriptionLayoutEnum.Right: 
					return LabelPositionEnum.Right;
				case Helpers.DescriptionLayoutEnum.Top: 
					return LabelPositionEnum.Top;
				case Helpers.DescriptionLayoutEnum.PlatformDefault:
					return LabelPositionEnum.PlatformDefault;
				// Any layout value not listed stops generation with an exception naming the layout
				// and the node.
				default: 
					throw new SDPanelDesignerException(string.Format(Messages.SDUnsupportedDescriptionLayout, this.DescriptionLayout, this.InternalName));
			}
		}
		#region IGridSDTVariableNode Members
		/// <summary>
		/// Requires an ancestor that defines the SDT; without one it throws instead of producing a
		/// name.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public string GetSDTVariableName()
		{
			BaseDesignerNode nearstSDT = SDTHandlingHelper.GetSDTDefinerNode(this);
			if (nearstSDT == null) throw new SDPanelDesignerException(string.Format(Messages.WPDSDTVariableMustBeInSDTGridOrAttributes, Field));
			// The name is built from the defining node, not from this node's own SDT or Field
			// properties.
			return SDTHandlingHelper.GetSDTVariableName_recursive(nearstSDT);
		}
		#endregion
		#endregion
		
		#region HelpBasedOnProperty Members
		/// <summary>
		/// Returns a fixed help page identifier that does not depend on any property of the node.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]public override int GetHelpPageId() 
		{
			return 20310;
		}
		#endregion
	}
}
