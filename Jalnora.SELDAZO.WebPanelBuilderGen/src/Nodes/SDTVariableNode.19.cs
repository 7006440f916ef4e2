/*
 * Defines a form-designer node that binds one field of an SDT to a generated web panel, where the
 * SDT property references the SDT and FieldSpecifier names the field. The class attributes declare
 * the controls, variables and methods the node owns, each with a name template in which
 * {InternalName} is replaced by the node's internal name, so a node named Customer gets a variable
 * control named SDTVar_Customer. Most designer properties read and write through GetPropertyValue
 * and SetPropertyValue under a string key equal to the property name. CalculatedDescription and
 * ElementRelativePosition go through shared K2BPropertyDef definitions instead. Captions and icons
 * are derived from these properties. InternalValidateData rejects a node that has a popover child
 * but is not Readonly, or whose field is missing from the SDT.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Core.UI;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Properties;
using LanviRa.Utils;
using Artech.Genexus.Common.Parts.SDT;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGrid;
using Jalnora.SELDAZO.WebPanelBuilderGen.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common;
using Artech.Common.Properties;
using Artech.Common.Framework.Core;
using Artech.Architecture.Common.Events;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.Common.AssociatedPropertiesHelper;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Artech.Common.Helpers.Structure;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	//Control
	[ControlDef("LeftText", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "{InternalName}_var_LeftText")]
	[ControlDef("RightText", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "{InternalName}_var_RightText")]
	[ControlDef("Label", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "TextBlock_var_{InternalName}")]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "TextBlock_var_Required_{InternalName}")]
	[ControlDef("Variable", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "SDTVar_{InternalName}")]
	[ControlDef("TableContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "Table_Container_{InternalName}")]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "{InternalName}_GridSettingsContainer")]
	[ControlDef("ContextHelpImage", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "{InternalName}_var_ContextHelpImage")]
	[ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "RunTimeSelector_TextBlock_{InternalName}")]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Label, ControlVisibilityType_Enum.WindowVisibility, "{InternalName}_ColumnsFilterSection")]
	//Icon
	[IconDef("SDT", "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemRequired", "LanviRa.Resources.Icons, SDTItemRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRow", "LanviRa.Resources.Icons, SDTItemSameRow", typeof(LanviRa.Resources.Icons))]
	[IconDef("SDTItemSameRowRequired", "LanviRa.Resources.Icons, SDTItemSameRowRequired", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleSDTItem", "LanviRa.Resources.Icons, InvisibleSDTItem", typeof(LanviRa.Resources.Icons))]
	//Variables
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.WindowVisibility, "SelectionSummary_{InternalName}")]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.WindowVisibility, "IsVisibleSDTVar_{InternalName}")]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.WindowVisibility, "GridKey_{InternalName}")]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.WindowVisibility, "S_{InternalName}")]
	//DynamicCombo
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.WindowVisibility, "&{InternalName}.CreateItem")]
	[MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.Subroutine, MethodVisibilityType_Enum.WindowVisibility, "'{InternalName}_SetValues'")]
	[VariableDef("K2BDynamicComboValues", VariableVisibilityType_Enum.WindowVisibility, "{InternalName}_DynamicComboValues")]
	[VariableDef("K2BDynamicComboValue", VariableVisibilityType_Enum.WindowVisibility, "{InternalName}_DynamicComboValue")]
	[VariableDef("K2BDynamicComboCategoryValue", VariableVisibilityType_Enum.WindowVisibility, "{InternalName}_DynamicComboCategoryValue")]
	[VariableDef("K2BDynamicComboSourceDPItem", VariableVisibilityType_Enum.WindowVisibility, "{InternalName}_SourceDPItem")]
	[VariableDef("Iterator", VariableVisibilityType_Enum.WindowVisibility, "{InternalName}_Iterator")]
	[VariableDef("MatchCount", VariableVisibilityType_Enum.WindowVisibility, "{InternalName}_MatchCount")]
#pragma warning disable 612
	[NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons), CaptionProperties = "SDT:Field",
		ImageProperties = "ElementRelativePosition:Visible:Required", InternalNameVisible = false, InternalNameDescription = "Name")]
#pragma warning restore 612
	public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IVariablesGenerator,
		IGridSDTVariableNode, IGetAvailableConditionalColumnClasses, ICustomizableColumn, IMethodsGenerator,
		IVariablesDefinitionGenerator, IStandardGridDataColumn
	{
		// When an SDT is set and Field is non-empty, the SDT name is prefixed unless the item is a
		// OneWayList, so SDT Customer with FieldSpecifier Name gives Customer.Name. In every other
		// case only FieldSpecifier is shown.
		public override string InternalCaption
		{
			get
			{
				if (this.SDT != null && !string.IsNullOrEmpty(this.Field))
				{
					Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = this.SDTItem;
					// A null item is not an error here; it falls through to the SDT-qualified
					// caption.
					if (sdtItem != null && sdtItem.Representation == Jalnora.Genexus.Common.Parts.SDT.SDTItemRepresentation.OneWayList)
						return this.FieldSpecifier;

					return string.Format("{0}.{1}", this.SDT.Name, this.FieldSpecifier);
				}

				return this.FieldSpecifier;
			}
		}

		// Inside a GridColumnsNode, and in any position other than SameRow, the variable icons are
		// used, while SameRow uses the SDT item icons. In each branch Visible is tested before
		// Required, so an invisible required item still gets the invisible icon.
		public override string ImageName
		{
			get
			{
				if (this.Parent is GridColumnsNode)
					return Visible ? Required ? ResourceTypeImage.VariableRequired : ResourceTypeImage.Variable : ResourceTypeImage.InvisibleVariable;

				else if (ElementRelativePosition == ElementRelativePositionEnum.SameRow)
					return Visible ? Required ? ResourceTypeImage.SDTItemSameRowRequired : ResourceTypeImage.SDTItemSameRow : ResourceTypeImage.InvisibleSDTItem;

				else
					return Visible ? Required ? ResourceTypeImage.VariableRequired : ResourceTypeImage.Variable : ResourceTypeImage.InvisibleVariable;
			}
		}

		// Gives the enum member name of ElementRelativePosition as text, for example SameRow.
		public string DescriptionLayout
		{
			get
			{
				return ElementRelativePosition.ToString();
			}
		}

		#region Node Definition

		// Read-only reference to the SDT object, marked NotNull, whose default value resolver
		// takes an empty argument.
		[NodePropertyDefinition(NotNull = true)]
		[ReadOnly(true)]
		[KBObjectReferenceSettings(typeof(SDT))]
		[BaseDesignerNodeDefaultValueResolver("")]
		public KBObjectReference SDT
		{
			get
			{
				return GetPropertyValue<KBObjectReference>("SDT");
			}
			set
			{
				SetPropertyValue("SDT", value);
			}
		}

		// InternalCaption checks this for emptiness before it qualifies the caption with the SDT
		// name.
		[NodePropertyDefinition(NotNull = true)]

		public string Field
		{
			get
			{
				return GetPropertyValue<string>("Field");
			}
			set
			{
				SetPropertyValue("Field", value);
			}
		}

		// The name used both to look the item up among the SDT items and to build captions; its
		// default value resolver is keyed on Field.
		[ReadOnly(true)]
		[NodePropertyDefinition(NotNull = true)]
		[BaseDesignerNodeDefaultValueResolver("Field")]
		public string FieldSpecifier
		{
			get
			{
				return GetPropertyValue<string>("FieldSpecifier");
			}
			set
			{
				SetPropertyValue("FieldSpecifier", value);
			}
		}

		[Category("Behaviour")]
		[NodePropertyDefinition]
		[DefaultValue(false)]
		[Description("Include In Selection Key")]
		public bool SelectedKey
		{
			get
			{
				return GetPropertyValue<bool>("SelectedKey");
			}
			set
			{
				SetPropertyValue("SelectedKey", value);
			}
		}
		// Its default value resolver is keyed on InternalName, parent changes, FieldSpecifier and
		// SDT.
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("InternalName:OnParentChange:FieldSpecifier:SDT")]
		public string Description
		{
			get
			{
				return GetPropertyValue<string>("Description");
			}
			set
			{
				SetPropertyValue("Description", value);
			}
		}

		// Stored through the shared K2BPropertyDef definition rather than a string key.
		public string CalculatedDescription
		{
			get
			{
				return K2BPropertyDef.CalculatedDescription.GetValue(this);
			}
			set
			{
				K2BPropertyDef.CalculatedDescription.SetValue(this, value);
			}
		}

		// Resolves the raw Description against the SDT object that the SDT reference points to.
		public string GetDescriptionValue()
		{
			return Description.Resolve(GetSDTFromReference(this.SDT));
		}

		// Resolves the GridKeySDT template declared on the class, giving GridKey_Customer for a
		// node named Customer.
		public string GridKeyVariableName
		{
			get { return GetResolvedString("GridKeySDT"); }
		}

		// Accepts every child type the base node allows plus PopOverNode; InternalValidateData
		// then requires Readonly whenever a PopOverNode child is present.
		protected override IEnumerable<Type> GetSupportChildsTypes()
		{
			foreach (Type item in base.GetSupportChildsTypes())
			{
				yield return item;
			}
			yield return typeof(PopOverNode);
		}

		#endregion
		#region Generation

		protected override bool InternalValidateData(OutputMessages output)
		{
			bool result = base.InternalValidateData(output);
			// The base validation result is combined with the rename check and the checks below;
			// any failure makes this method return false.
			result = InternalValidateRenameInline(output) && result;

			// A popover child is valid only on a read-only node, and the error message names the
			// field.
			if (GetChildByType<PopOverNode>() != null && !Readonly)
			{
				output.Add(new OutputError(string.Format(Resources.PopOverVariableMustBeReadonly, FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				result = false;
			}

			// The field must exist among the SDT items; the error reports the resolved SDT name
			// and the field name.
			if (GetSDTFromReference(SDT).Items.FindByName(FieldSpecifier) == null)
			{
				output.Add(new OutputError(string.Format(Resources.SDTItemWasNotFound, SDT.Resolve(Environment), FieldSpecifier), MessageLevel.Error, new FormDesignerPosition(this)));
				result = false;
			}
			return result;
		}

		// Only the property dictionary is returned; the string that GetPropertiesForGridVariable
		// also produces is discarded.
		public Dictionary<string, object> GetPropertiesForGridControl()
		{
			Dictionary<string, object> properties;
			string value;

			GetPropertiesForGridVariable(out properties, out value);

			return properties;
		}
		
		// True only when the node sits inside a grid with multiple row selection and the field is
		// found in the SDT and is not a structure. Outside a grid it returns false without looking
		// up the SDT at all.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = GetBaseGridNodeIfInsideGrid();
				if (grid == null)
					return false;
				SDTItem item = (SDTItem)GetSDTFromReference(SDT).Items.FindByName(FieldSpecifier);
				return grid.HasMultipleRowSelection && item != null && !item.IsStructure;
			}
		}

		// Resolves the RowSelectionVariable template, giving S_Customer for a node named Customer.
		public string GridRowSelectionVariableName
		{
			get { return GetResolvedString("RowSelectionVariable"); }
		}

		// Resolves the SelectionSummaryVariable template, giving SelectionSummary_Customer for a
		// node named Customer.
		public string SelectionSummaryVariableName
		{
			get { return GetResolvedString("SelectionSummaryVariable"); }
		}

		// Defaults to true; when false, ImageName picks the invisible icon whatever Required is.
		[Category("Form")]
		[NodePropertyDefinition]
		[DefaultValue(true)]
		public bool Visible
		{
			get { return GetPropertyValue<bool>("Visible"); }
			set { SetPropertyValue("Visible", value); }
		}

		// A value of SameRow makes ImageName switch to the same-row SDT item icons, unless the
		// parent is a GridColumnsNode.
		[NodePropertyDefinition(Definition = typeof(ElementRelativePositionProperty))]
		public ElementRelativePositionEnum ElementRelativePosition
		{
			get { return K2BPropertyDef.ElementRelativePosition.GetValue(this); }
			set { K2BPropertyDef.ElementRelativePosition.SetValue(this, value); }
		}

		// Its default is recomputed on parent change. It must be true when a PopOverNode child
		// exists, and the visibility of InviteMessage and MaxNumbersOfLines is keyed on it.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeDefaultValueResolver("OnParentChange")]
		public bool Readonly
		{
			get { return GetPropertyValue<bool>("Readonly"); }
			set { SetPropertyValue("Readonly", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		public string InviteMessage
		{
			get { return GetPropertyValue<string>("InviteMessage"); }
			set { SetPropertyValue("InviteMessage", value); }
		}

		// Tooltip, LeftText and RightText share a visibility resolver keyed on parent changes and
		// Visible.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string Tooltip
		{
			get { return GetPropertyValue<string>("Tooltip"); }
			set { SetPropertyValue("Tooltip", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string LeftText
		{
			get { return GetPropertyValue<string>("LeftText"); }
			set { SetPropertyValue("LeftText", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Visible")]
		public string RightText
		{
			get { return GetPropertyValue<string>("RightText"); }
			set { SetPropertyValue("RightText", value); }
		}

		// Visibility is keyed on both Visible and Readonly, unlike the other form texts.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("Visible:Readonly")]
		public string ContextualHelpValue
		{
			get { return GetPropertyValue<string>("ContextualHelpValue"); }
			set { SetPropertyValue("ContextualHelpValue", value); }
		}

		[Category("Form")]
		[NodePropertyDefinition]
		public Format_Enum Format
		{
			get { return GetPropertyValue<Format_Enum>("Format"); }
			set { SetPropertyValue("Format", value); }
		}

		// Defaults to 0, and its visibility is keyed on parent changes and Readonly.
		[DefaultValue(0)]
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("OnParentChange:Readonly")]
		public int MaxNumbersOfLines
		{
			get { return GetPropertyValue<int>("MaxNumbersOfLines"); }
			set { SetPropertyValue("MaxNumbersOfLines", value); }
		}

		// Visibility is keyed on BasedOn, and the default value resolver is keyed on Description.
		[Category("Form")]
		[NodePropertyDefinition]
		[BaseDesignerNodeVisibleResolver("BasedOn")]
		[BaseDesignerNodeDefaultValueResolver("Description")]
		public string AlternateText
		{
			get { return GetPropertyValue<string>("AlternateText"); }
			set { SetPropertyValue("AlternateText", value); }
		}


		#endregion
	}
}
