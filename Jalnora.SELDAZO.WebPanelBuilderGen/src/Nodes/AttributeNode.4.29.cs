/*
 * Defines how an attribute column in the web panel designer produces its generated controls,
 * variables, commands and style options. The class attributes declare named controls and variables
 * with name patterns. GetVariables yields variables tagged with those same names when the node's
 * grid settings call for them. GetCommands offers order and filter commands only when no matching
 * one already exists among the sibling nodes. Most answers depend on the nearest BaseGridNode
 * parent, which GetParent finds, and on this node's Attribute reference, which is resolved against
 * the model each time it is needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Metadata;
using Artech.Architecture.Common.Properties;
using Artech.Architecture.Common.Objects;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Common.Helpers.Strings;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Genexus.Common.Properties;
using Jalnora.SELDAZO.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Artech.Udm.Framework;
using Artech.Udm.Framework.Properties;
using Artech.Genexus.Common.Objects.Generator.Rule;
using Artech.Architecture.UI.Framwork.Errors;
using Artech.Architecture.Common.Objects.Design;
using Artech.Architecture.UI.Framework.TypeDescriptors;
using System.Drawing.Design;
using Jalnora.SELDAZO.ObjectDesigner.TypeEditor;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Artech.Common.Forms;
using Artech.GXplorer.Common;
using Artech.Architecture.Common;
using Artech.Common.Framework.ThemeClass;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef pairs a key with a name template in which {InternalName} is
	// replaced per node; the keys "GridKey", "IsVisibleVariable", "RowSelectionVariable",
	// "SelectionSummaryVariable" and "AggregationVariable" are the tags GetVariables attaches to
	// the variables it builds.
	[Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("Attribute", false, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameReadonly=true, CaptionProperties = "Attribute", ImageProperties = "NoSkip: Visible:Required")]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("TableContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE, ControlVisibilityType_Enum.DynamicAndStatic, "Table_Container_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("Label", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.DynamicAndStatic, "TextBlock_var_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("LeftText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.DynamicAndStatic, "{InternalName}_var_LeftText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RightText", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.DynamicAndStatic, "{InternalName}_var_RightText", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RequiredTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.DynamicAndStatic, "TextBlock_var_Required_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("RunTimeSelectionTextBlock", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TEXTBLOCK, ControlVisibilityType_Enum.DynamicAndStatic, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ContextHelpImage", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.IMAGE, ControlVisibilityType_Enum.DynamicAndStatic, "{InternalName}_att_ContextHelpImage", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE, ControlVisibilityType_Enum.DynamicAndStatic, "{InternalName}_ColumnsFilterSection", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.ControlDef("GridSettingsContainer", Jalnora.SELDAZO.ObjectDesigner.Generator.ControlType_Enum.TABLE, ControlVisibilityType_Enum.DynamicAndStatic, "{InternalName}_GridSettingsContainer", true)]

	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.DynamicAndStatic, "S_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.DynamicAndStatic, "SelectionSummary_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("AggregationVariable", VariableVisibilityType_Enum.DynamicAndStatic, "Aggregation_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("GridKey", VariableVisibilityType_Enum.DynamicAndStatic, "GridKey_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.DynamicAndStatic, "IsVisible_{InternalName}", true)]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[Jalnora.SELDAZO.ObjectDesigner.Generator.IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]

	public partial class AttributeNode:Jalnora.SELDAZO.ObjectDesigner.UDM.BaseDesignerNode, INoSkip, IWebFormGenerator, IVariablesGenerator, IGridAttributeNode, IGetAvailableConditionalColumnClasses, IGetCommands, Jalnora.SELDAZO.Common.Report.IDataItem, ICustomizableColumn
	{

		// Lazy iterator that offers nothing outside a grid and otherwise up to three commands,
		// each left out when its effect is already present, so the same command is not offered
		// twice for one attribute.
		public IEnumerable<IBaseDesignerNodeCommand> GetCommands()
		{
			if (!this.IsInsideParentType<BaseGridNode>())
				yield break;

			if (!ShouldGenerateOrderOnColumnTitle())
			{
				yield return new AddOrderFromAttributeCommand();
			}
			if (!DetailedSectionFilterExistsForAttribute())
			{
				yield return new AddFilterFromAttributeCommand();
			}
			if (!ColumnFilterExistsForAttribute())
			{
				yield return new AddColumnFilterFromAttributeCommand();
			}
		}




		#region GenerateVariables

		// Lazy iterator, so each condition is evaluated only as the caller enumerates and reflects
		// the node's state at that moment; variables that need no grid come first, and the ones
		// that do come after the parent grid check.
		public IEnumerable<FormVariable> GetVariables(VariablesPart varParts)
		{
			KBObjectReference attributeReference = this.Attribute;

			if (this.NeedShowGridKey)
			{
				Variable gridKey = new Variable(varParts);
				gridKey.AttributeBasedOn = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(gridKey, "GridKey");
			}

			// NeedsIsVisibleVariable returns true whenever Visible is true, so this branch runs
			// exactly when Visible is true.
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVariable = new Variable(varParts);
				isVisibleVariable.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVariable, "IsVisibleVariable");
			}

			if (this.GenerateRowSelectionVariable)
			{
				Variable rowSelectionVariable = new Variable(varParts);
				rowSelectionVariable.AttributeBasedOn = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
			}

			// Without a parent grid there is no summary or aggregation to compute, so enumeration
			// ends here after the grid-independent variables.
			BaseGridNode grid = this.GetParent<BaseGridNode>();
			if (grid == null)
				yield break;

			if (grid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVariable = new Variable(varParts);
				selectionSummaryVariable.AttributeBasedOn = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
			}

			// The aggregation total takes its decimals, sign and thousand separator from the
			// attribute, but its length is the knowledge base's MAX_NUMERIC_LEN, which leaves room
			// for sums larger than any single value.
			if (this.GetEffectiveIncludeAggregation() != IncludeAggregation_Enum.NONE)
			{
				Jalnora.Genexus.Common.Objects.Attribute att = attributeReference.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute;
				Variable aggregationVariable = new Variable(varParts);
				aggregationVariable.Type = eDBType.NUMERIC;
				aggregationVariable.Decimals = att.Decimals;
				aggregationVariable.Signed = att.Signed;
				// The separator setting comes from the domain when the attribute is based on one,
				// otherwise from the attribute itself.
				if (att.DomainBasedOn != null)
					ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(att.DomainBasedOn));
				else
					ATT.SetThousandSeparator(aggregationVariable, ATT.GetThousandSeparator(att));
				aggregationVariable.Length = this.Model.KB.Properties.GetPropertyValue<int>("MAX_NUMERIC_LEN");
				yield return new FormVariable(aggregationVariable, "AggregationVariable");
			}
		}


		
		#endregion

		// Returns an empty array unless the attribute is part of the key, in which case the single
		// "Read only" option maps to the WWPAttribute theme class.
		public NodeItems[] AvailableConditionalColumnClasses
		{
			get
			{
				ITypeDescriptor attributeTabObj = TypeDescriptorProviderService.GetTypeDescriptor(new Jalnora.SELDAZO.ObjectDesigner.Commands.ThemeClassLocal(this, "WWPAttribute", "WWPAttribute"));
				ITypeDescriptor grayTextObj = TypeDescriptorProviderService.GetTypeDescriptor(new Jalnora.SELDAZO.ObjectDesigner.Commands.ThemeClassLocal(this, "GrayText", "GrayText"));

				List<NodeItems> items = new List<NodeItems>();

				if (this.SelectedKey)
				{
					items.Add(
						new NodeItems
						{
							ItemName = "Read only",
							ThemeClassName = "WWPAttribute",
						});
				}

				return items.ToArray();
			}
		}



		#region IGridAttributeNode Members

		// Resolves the attribute from the model and compares its Guid with the Guid of the
		// attribute of each key part; returns false when no part matches or the key has no parts.
		public bool SelectedKey
		{
			get
			{
				bool attributePartOfKey = false;
				foreach (KeyPart keyPart in this.Attribute.GetKBObject(this.Model).Key.Parts)
				{
					if (keyPart.Attribute.Guid.Equals(this.Attribute.GetKBObject(this.Model).Guid))
					{
						attributePartOfKey = true;
						break;
					}
				}
				return attributePartOfKey;
			}
		}

		// A grid key variable is needed only for a visible, non-key attribute inside a grid whose
		// SelectionColumns is not NONE; a key attribute needs no separate key variable.
		public bool NeedShowGridKey
		{
			get
			{
				return !this.SelectedKey && this.Visible && this.GetParent<BaseGridNode>() != null && this.GetParent<BaseGridNode>().SelectionColumns != GridSelectionColumItems.NONE;
			}
		}

		// Unlike the public GenerateRowSelectionVariable, this also requires a parent grid, so an
		// enabled row selection outside a grid yields false here.
		bool IGridAttributeNode.NeedGenerateRowSelectionVariable
		{
			get
			{
				BaseGridNode grid = this.GetParent<BaseGridNode>();
				return grid != null && this.GenerateRowSelectionVariable;
			}
		}
		#endregion
		#region IGridItem Members

		// Builds the name from "GridKey", the TableChild name (empty when there is none) and the
		// cleaned attribute name, for example "&GridKey_Customer_CustomerId" for table Customer
		// and attribute CustomerId when GenerateAsVariable is set; returns null when cleaning
		// leaves an empty name.
		public string GetGridKeyVariable(string tempName)
		{
			string variableName = VariableNameHelper.CleanVariableName(Attribute.Name);

			if (string.IsNullOrEmpty(variableName))
				return null;

			string[] parts =
				{
					"GridKey",
					(TableChild)?.Name ?? string.Empty,
					variableName
				};

			if (GenerateAsVariable)
				return "&" + String.Join("_", parts);

			// The parts array is passed by reference, so the colon-joined result below uses the
			// array as GetClassVariable leaves it.
			GetClassVariable(this, parts);

			return String.Join(":", parts);
		}


		// When TableChild is null, string.Format turns the null into an empty string and the
		// result is just "S_".
		public string GetSelectedVariable(string tempName)
		{
            return string.Format("S_{0}",(TableChild)?.Name);
		}

		// Row selection follows the effective setting, so it is true only when that resolves to
		// ENABLED.
		public bool GenerateRowSelectionVariable
		{
			get
			{
				return this.GetEffectiveRowSelection() == GridColumns_RowSelectionItems.ENABLED;
			}
		}
		bool IGridItem.GenerateGridKeyVariable
		{
			get
			{
				return this.NeedShowGridKey;
			}
		}
		bool IGridItem.GenerateSelectedVariable
		{
			get
			{
				return this.GenerateRowSelectionVariable;
			}
		}

		#endregion

		#region Report

		// Report data items are named after the underlying attribute.
		public string Name
		{
			get { return Attribute.Name; }
		}

		#endregion

		// Scans only the direct siblings under the same parent for a column filter whose DataItem
		// equals this node's Attribute; a filter with no DataItem never counts as a match.
		bool ColumnFilterExistsForAttribute()
		{
			return this.Parent.Nodes.Where(
				 n =>
					 n is BaseColumnFilterNode &&
					 (n as ColumnFilterDetailsBaseNode).DataItem != null &&
					 (n as ColumnFilterDetailsBaseNode).DataItem.Equals(this.Attribute)).Any();
		}

		// Same sibling scan as ColumnFilterExistsForAttribute, but for section filters, which
		// decides whether the add filter command is offered.
		bool DetailedSectionFilterExistsForAttribute()
		{
			return this.Parent.Nodes.Where(
				 n =>
					 n is BaseSectionFilterNode &&
					 (n as ColumnFilterDetailsBaseNode).DataItem != null &&
					 (n as ColumnFilterDetailsBaseNode).DataItem.Equals(this.Attribute)).Any();
		}

		// True when the node is visible or Invisible is explicitly false; when Visible is false
		// and Invisible is unset, no visibility variable is requested.
		public bool NeedsIsVisibleVariable()
		{
			if (this.Visible)
				return true;
			else if (this.Invisible.HasValue && this.Invisible.Value == false)
				return true;

			return false;
		}
	}
}
