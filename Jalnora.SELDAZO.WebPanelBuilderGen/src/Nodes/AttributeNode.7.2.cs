/*
 * Represents an attribute placed in a web panel designer, either in a grid or on the form. It
 * answers grid-column and data-item questions by reading the node's Attribute reference and the
 * form designer part. The class attributes declare the controls, local variables and icons tied to
 * this node, each with a name template built on {InternalName}. The private predicates compare
 * this node's attribute name with transaction attributes, variable nodes and order nodes.
 */
using System;
using Artech.Common.Framework.Storage;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Dependencies;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen.PropertyDefinitions;
using Jalnora.SELDAZO.Common.PropertyDefinitions;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.SDT.Generators;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Entities;
using LanviRa.Resources;
using Artech.Common.Helpers.Errors;
using Artech.Common.Diagnostics;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Entities.Actions;
using Artech.Genexus.Common.ExtensionMethods;
using Jalnora.SELDAZO.Common.Report;
using Artech.Common.Helpers.Language;
using Artech.Common.Controls.MultiLanguageEditor;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.Common.Report.Columns;
using LanviRa.GridEmbedding;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	// Each ControlDef and VariableDef key, such as "IsVisibleVariable" or "GridSettingsContainer",
	// is the key later used to index GetFormDesignerPart() and read the generated name.
	[NodeDefinition("Attribute", false
		, "LanviRa.Resources.Icons, Attribute", typeof(LanviRa.Resources.Icons),
		InternalNameVisible = true, InternalNameReadonly = true,
		CaptionProperties = "Attribute",
		ImageProperties = "ElementRelativePosition: Visible:Required")]

	[ControlDef("Label", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "TextBlock_var_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "{InternalName}_GridSettingsContainer", true)]
	[ControlDef("ColumnsFilterSection", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "{InternalName}_ColumnsFilterSection", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "{InternalName}_att_ContextHelpImage", true)]
	[ControlDef("RunTimeSelectionTextBlock", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "RunTimeSelection_TextBlock_{InternalName}", true)]
	[ControlDef("RightText", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "{InternalName}_var_RightText", true)]
	[ControlDef("LeftText", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "{InternalName}_var_LeftText", true)]
	[ControlDef("TableContainer", ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "Table_Container_{InternalName}", true)]
	[ControlDef("RequiredTextBlock",ControlType_Enum.Other, ControlVisibilityType_Enum.Usable, "TextBlock_var_Required_{InternalName}", true)]
	[VariableDef("AggregationVariable", VariableVisibilityType_Enum.Local, "Aggregation_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Local, "S_{InternalName}", true)]
	[VariableDef("GridKey", VariableVisibilityType_Enum.Local, "GridKey_{InternalName}", true)]
	[VariableDef("IsVisibleVariable", VariableVisibilityType_Enum.Local, "IsVisible_{InternalName}", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Local, "SelectionSummary_{InternalName}", true)]
	[IconDef("NoSkipAttribute", "LanviRa.Resources.Icons, NoSkipAtt", typeof(LanviRa.Resources.Icons))]
	[IconDef("InvisibleAttribute", "LanviRa.Resources.Icons, InvisibleAtt", typeof(LanviRa.Resources.Icons))]
	public partial class AttributeNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty,
		INodeGetDefaultValue, IVariablesGenerator, IGridAttributeNode, IGridItem, IGetAvailableConditionalColumnClasses, IGetCommands, IDataItem, ICustomizableColumn, IStandardGridDataColumn, IStandardGridColumn
	{
		// CompleteName and FieldName both return the resolved attribute's name, with no prefix or
		// qualifier.
		public string CompleteName { get { return GetAttribute().Name; } }
		public string FieldName { get { return GetAttribute().Name; } }
		// Always false, because this node is backed by an attribute and not by a variable.
		public bool IsVariable { get { return false; } }
		public ITypedObject GetTypeInfo()
		{
			return GetAttribute();
		}
		// Reads the name stored under the "IsVisibleVariable" key declared above and casts it to
		// string.
		public string IsVisibleColumnVariableName { get { return (string)GetFormDesignerPart()["IsVisibleVariable"]; } }
		public string GridSettingsAttributeContainerControlName { get { return (string)GetFormDesignerPart()["GridSettingsContainer"]; } }

		// True only when the node has a ControlInfoNode child, which means a control type was
		// chosen for this attribute.
		public bool HasDefinedControlType
		{
			get
			{
				return GetChildByType<ControlInfoNode>() != null;
			}
		}

		// Call this only when HasDefinedControlType is true. Without a ControlInfoNode child, the
		// null result is dereferenced and throws.
		public LanviRaControlType_Enum DefinedControlType
		{
			get
			{
				return GetChildByType<ControlInfoNode>().ControlType;
			}
		}
		// The help page depends on where the node sits: 20007 when its parent is a
		// GridColumnsNode, otherwise 19988.
		public override int GetHelpPageId()
		{
			if (Parent is GridColumnsNode)
			{
				return 20007;
			}
			else
			{
				return 19988;
			}
		}

		public bool IsBasedOnAttribute()
		{
			return true;
		}

		// Returns null when no attribute is referenced. Otherwise it converts the reference
		// explicitly to an EntityKey.
		public EntityKey AttributeBasedOn()
		{
			KBObjectReference theAtt = Attribute;
			if (theAtt == null)
				return null;

			return (EntityKey)theAtt;
		}

		public string GetName()
		{
			return Attribute.GetName(Model);
		}

		public string GetColumnType()
		{
			return "att";
		}

		// Explicit interface member that forwards to the node's own InternalName.
		string IGridItem.InternalName { get { return this.InternalName; } }

		// Compares names within the form designer part's model. When Attribute is null, the ?.
		// yields null, so any non-null tAtt.Name gives false.
		private bool pu(TransactionAttribute tAtt)
		{
			return tAtt.Name == Attribute?.GetName(FormDesignerPart.Model);
		}

		// Resolves the reference to its KB object first. If that object is not an Attribute, the
		// as cast yields null and the match is false.
		private bool pv(TransactionAttribute trnAtt)
		{
			return trnAtt.Name == (Attribute?.GetKBObject(FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute)?.Name;
		}
		// Matches a variable node named like this attribute, but only when its filter position is
		// Ignore.
		private bool pw(VariableNode v)
		{
			return v.Variable.Name == Attribute.Name && (FilterDisplayIn_Enum)v.FilterPosition == FilterDisplayIn_Enum.Ignore;
		}
		// Same name test as pw, but it requires a Dynamic filter position. It accepts a
		// BaseDesignerNode and casts it with as, so callers must pass a VariableNode.
		private bool px(BaseDesignerNode v)
		{
			return (v as VariableNode).Variable.Name == Attribute.Name && (FilterDisplayIn_Enum)(v as VariableNode).FilterPosition == FilterDisplayIn_Enum.Dynamic;
		}
		// Matches an order entry that sorts by an attribute with the same name as this node's
		// attribute.
		private bool py(SimpleOrderNode s)
		{
			return s.Attribute.Name == Attribute.Name;
		}
	}
}
