/*
 * Represents an SDT-typed variable on a web panel form as a designer node, and uses attributes to
 * declare the controls, subroutines, events and variables it generates from name patterns built
 * around {InternalName}. Its SDT items come either from SetSDTItemsInfo, which marks them as set,
 * or from LoadChildNodes, which creates dynamic items when nothing has set them yet. The form
 * variables it contributes depend on visibility, key, row-selection and grid-summary settings.
 * Method and variable definitions are collected by flattening the items of every SDT section and
 * passing them to shared generation helpers, and the IStandardGridDataColumn members forward to
 * those same implementations.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Descriptors;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Parts;

using Artech.Udm.Framework;
using Artech.Udm.Framework.Extensions;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Core.Services;

using Artech.Architecture.UI.Framework.Services;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

using Artech.Architecture.UI.Framework;

using Artech.Common.Helpers.Structure;
using Artech.Genexus.Common.Parts.Dynamic;
using Jalnora.SELDAZO.SearchSelect.Common;

using Artech.Genexus.Common.Parts.SDT;

using Jalnora.SELDAZO.Common.StrHelpers;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common.Types;

using Jalnora.SELDAZO.Common.Services;

using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Extensions;

using Jalnora.SELDAZO.Common.Helpers;
using Artech.Common.Helpers.Logging;
using Artech.Common.Printing;

using Jalnora.SELDAZO.Common.Properties;

using CommonHelpers = Jalnora.SELDAZO.Common.CommonGenerationHelpers.Helper;

using CommonGridGenerationHelpers = Jalnora.SELDAZO.Common.CommonGenerationHelpers.Helper;

using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;

using Jalnora.SELDAZO.Common.MultipleEventsCall.Generator;
using GetValuesGenerator = Jalnora.SELDAZO.Common.CommonGenerationHelpers.GetValuesGenerator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	#region Attributes
	// Each name pattern embeds the {InternalName} placeholder, which keeps control, method and
	// variable names separate between SDT variable nodes on the same form; the logical names such
	// as IsVisibleSDTVariable are the keys that FormVariables below passes to FormVariable.
	[ControlDef("Variable", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "SDTVar_{InternalName}", true)]
	[ControlDef("LeftText", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_var_LeftText", true)]
	[ControlDef("RightText", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_var_RightText", true)]
	[ControlDef("Label", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "TextBlock_var_{InternalName}", true)]
	[ControlDef("RequiredTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "TextBlock_var_Required_{InternalName}", true)]
	[ControlDef("ContextHelpImage", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_var_ContextHelpImage", true)]
	[ControlDef("TableContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "Table_Container_{InternalName}", true)]
	[ControlDef("GridSettingsContainer", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_GridSettingsContainer", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.Panel, ControlVisibilityType_Enum.ReadWrite, "{InternalName}_ColumnsFilterSection", true)]

    [MethodDef("LanviRaDynamicComboSetValues", MethodType_Enum.SubRoutine, MethodVisibilityType_Enum.NotEditable, "'{InternalName}_SetValues'", true)]
	[MethodDef("LanviRaDynamicComboCreateItem", MethodType_Enum.Event, MethodVisibilityType_Enum.NotEditable, "&{InternalName}.CreateItem", true)]
	[VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.NotEditable, "{InternalName}_DynamicComboValue", true)]
	[VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.NotEditable, "{InternalName}_DynamicComboValues", true)]
	[VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.NotEditable, "{InternalName}_SourceDPItem", true)]
	[VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.NotEditable, "{InternalName}_DynamicComboCategoryValue", true)]
	[VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.NotEditable, "SelectionSummary_{InternalName}", true)]
	[VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.NotEditable, "S_{InternalName}", true)]
	[VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.NotEditable, "IsVisibleSDTVar_{InternalName}", true)]
	[VariableDef("GridKeySDT", VariableVisibilityType_Enum.NotEditable, "GridKey_{InternalName}", true)]

	[NodeDefinition("SDTVariable",
		 false, //hidden
		 "LanviRa.Resources.Icons, SDT",
		 typeof(LanviRa.Resources.Icons),
		 InternalNameVisible = false,
		 InternalNameDescription = "Name",
		 CaptionProperties = "SDT:Field"
	)]
	#endregion
	#region Class Declaration
	public partial class SDTVariableNode : BaseDesignerNode, 
									IElementRelativePosition, 
									IWebFormGenerator, 
									INodeIsVisibleProperty, 
									INodeGetDefaultValue, 
									IVariablesGenerator, 
									IGridSDTVariableNode,
									IGridItem,
									IGetAvailableConditionalColumnClasses,
									ICustomizableColumn,
									IMethodsGenerator,
									IVariablesDefinitionGenerator,
									IStandardGridDataColumn
	{
		// Starts false and is set to true only by SetSDTItemsInfo; LoadChildNodes reads it to
		// decide whether CreateDynamicSDTITems must run, so a node loaded without an explicit
		// SetSDTItemsInfo call builds its items dynamically.
		private bool AreItemsSet = false;

		#region Initialize SDTItems info

		// Resolves the SDT from the descriptor with the node as context, hands the descriptor, the
		// SDT and the section to SetSdtVariableNode, and only then raises the flag, so an
		// exception in SetSdtVariableNode leaves AreItemsSet false and the dynamic path in
		// LoadChildNodes still runs later.
		public void SetSDTItemsInfo(TypeDescriptor selectedSdtDescriptor, SDTSectionNode sdtSection)
		{
			SDT selectedSDT = SDTVariableNodeHelper.GetSDT(selectedSdtDescriptor, this);
			this.SetSdtVariableNode(selectedSdtDescriptor, selectedSDT, sdtSection);
			this.AreItemsSet = true;
		}
		#endregion
		#region Implementation
		#region IElementRelativePosition
		// Declared with new, so it hides the inherited member of the same name; it returns the raw
		// InternalName without any formatting.
		public new string GetInternalName()
		{
			return this.InternalName;
		}
		/// <summary>
		/// This element is relative to the parent node (no winner)
		/// </summary>
		/// <returns></returns>
		public bool IsElementRelativePositionRelativeToParentNode()
		{
			return true;
		}
		#endregion
		#region IWebFormGenerator

		// ReferenceSDT is re-resolved from TypeDescriptor on every load, including when
		// SetSDTItemsInfo already set the items, so it follows the current type descriptor.
		public void LoadChildNodes()
		{
			this.ReferenceSDT = SDTVariableNodeHelper.GetSDT(this.TypeDescriptor, this);
			
			if (!AreItemsSet)
			{
				this.CreateDynamicSDTITems();
			}
			//Make Internal Name Visible for root SDTVariable
			if(this.Parent is SDTSectionNode)
				SetPropertyValue(Properties.CONTROL.ID,this.InternalName);

		}

		// After the base handling, each direct son is told its caption changed, so captions that
		// depend on the child collection are recomputed.
		public override void OnChildCollectionChanged()
		{
			base.OnChildCollectionChanged();
			foreach (BaseDesignerNode designerNode in this.Sons)
			{
				designerNode.OnCaptionChanged();
			}
		}

		// Adds no checks of its own; the result is the base class's check.
		public override bool Check(CheckExceptionCollector checker)
		{
			bool baseResult = base.Check(checker);

			return baseResult;
		}

		/// <summary>
		/// Returns the grid Section available in the Webform where the node with the GUID 'element' is found.
		/// </summary>
		/// <param name="element">Node Guid</param>
		/// <returns></returns>
		Guid IWebFormGenerator.FindParentGridSection(Guid element)
		{
			NodeList sons = this.Sons;
			// Only direct sons are searched: a GUID found among them yields this node's own GUID
			// as the grid section, while a deeper descendant or an unknown GUID yields Guid.Empty.
			if (sons.IndexOf(element) != -1)
			{
				//the grid section is the parent node of this node
				return this.Data.Guid;
			}
			return Guid.Empty;
		}
		#endregion

		#region INodeIsVisibleProperty
		// Returns the local property groups of the "SDT" settings, the same list that
		// GetColumnProperties returns.
		public IList<Jalnora.SELDAZO.ObjectDesigner.Interop.PropertyGroup> GetIsVisibleVariableProperties()
		{
			return this.GetSettings("SDT").LocalProperties;
		}
		public bool IsVisibleVariable
		{
			get
			{
				return this.GetPropertyValue<bool>(Properties.SDT.ISVISIBLEVARIABLE);
			}
		}
		#endregion
		#region INodeGetDefaultValue
		// Only the control ID has a default, which is the node's InternalName, the same value
		// LoadChildNodes writes for a root node under an SDTSectionNode; any other property name
		// gets null.
		object INodeGetDefaultValue.GetDefaultValue(string propertyName)
		{
			if (propertyName == Properties.CONTROL.ID)
			{
				return this.InternalName;
			}
			return null;
		}
		#endregion

		#region IVariablesGenerator
		// Lazy iterator yielding zero to four variables, each checked independently when
		// enumerated. For example, a node with SelectedKey and NeedShowGridKey set, no
		// row-selection variable and no summary entry yields only GridKeySDT, plus
		// IsVisibleSDTVariable if it is visible and needs one. The key, row-selection and summary
		// variables take their type from DefineVariableBasedOnSDTITem; only the visibility
		// variable is fixed to BOOLEAN.
		IEnumerable<FormVariable> IVariablesGenerator.FormVariables(VariablesPart varParts)
		{
			if (this.Visible && this.NeedsIsVisibleVariable())
			{
				Variable isVisibleVar = new Variable(varParts);
				isVisibleVar.Type = eDBType.BOOLEAN;
				yield return new FormVariable(isVisibleVar, "IsVisibleSDTVariable");
			}
			if (this.SelectedKey && this.NeedShowGridKey)
			{
				Variable gridKeySDT = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(gridKeySDT);
				yield return new FormVariable(gridKeySDT, "GridKeySDT");
			}
			if (this.GenerateRowSelectionVariable)
			{
				Variable newVar = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(newVar);
				yield return new FormVariable(newVar, "RowSelectionVariable");
			}
			BaseGridNode parentGrid = this.GetParent<BaseGridNode>();
			// Uses the same grid-summary test as ShowInSummary, so the summary variable is
			// generated exactly when the item reports itself as shown in the summary.
			if (parentGrid != null && parentGrid.ContainsGridItemInSummary(this))
			{
				Variable selectionSummaryVar = new Variable(varParts);
				this.DefineVariableBasedOnSDTITem(selectionSummaryVar);
				yield return new FormVariable(selectionSummaryVar, "SelectionSummaryVariable");
			}
		}
		#endregion


		/// <summary>
		/// Parent grid
		/// </summary>
		private BaseGridNode ParentGrid
		{
			// Looks up the ancestor grid on every access without caching; the result is null when
			// the node is not inside a grid.
			get { return this.GetParent<BaseGridNode>(); }
		}

		#region IGridSDTVariableNode

		public bool Is1WinWeb
		{
			// True whenever a BaseGridNode ancestor exists.
			get { return this.ParentGrid != null; }
		}
		#endregion

		#region IGridItem
		public bool ShowInSummary
		{
			get
			{
				// Outside a grid the item is never in a summary, so this returns false without
				// asking any grid.
				BaseGridNode bgn = this.ParentGrid;
				if (bgn != null)
				{
					return bgn.ContainsGridItemInSummary(this);
				}
				else
				{
					return false;
				}
			}
		}
		#endregion

		#region IGetAvailableConditionalColumnClasses Members

		System.Collections.Generic.IEnumerable<System.Type> IGetAvailableConditionalColumnClasses.GetAvailableConditionalColumnClasses
		{
			// Lazy sequence: ControlInfoNode is always offered, and PopOverNode is offered only
			// while the node is Readonly, so the result changes when that property changes.
			get
			{
				// Return the list of types that can contain Column subtypes
				yield return typeof(ControlInfoNode);
				if (this.Readonly)
				{
					yield return typeof(PopOverNode);
				}
			}
		}

		#endregion

		#region ICustomizableColumn Members

		public IList<PropertyGroup> GetColumnProperties()
		{
			return this.GetSettings("SDT").LocalProperties;
		}

		public IList<ConditionalClass> GetAvailableConditionalClasses()
		{
			// Not node-specific; it returns the designer settings' list of conditional classes.
			return WebPanelDesignerSettings.AvailableConditionalClasses;
		}

		public IList<ConditionalThemeClass> ConditionalDesignTimeThemeClasses
		{
			get
			{
				return this.GetConditionalDesignTimeThemeClasses();
			}
		}
		#endregion

        #region IMethodsGenerator
        IList<MethodGenerator> IMethodsGenerator.Methods
        {
            // Builds a new list on each access, walking sections in order and items within each
            // section, and passes it to the shared method generator; with no sections the helper
            // receives an empty list.
            get
            {
                //Trigger the generation for each child
                List<SDTItemNode> items = new List<SDTItemNode>();

                foreach (SDTSectionNode sdtSection in this.SDTSections)
                {
                    foreach (SDTItemNode sdtItem in sdtSection.SDTItems)
                    {
                        items.Add(sdtItem);
                    }
                }

                return CommonGridGenerationHelpers.GenerateMethodsForFormItems(items);
            }
        }
        #endregion
        #region IVariablesDefinitionGenerator
        IList<FormVariable> IVariablesDefinitionGenerator.FormVariableDefinition
        {
            // Walks sections and items the same way as the Methods getter, so methods and variable
            // definitions are generated for the same set of items in the same order.
            get
            {
                //Trigger the generation for each child
                List<SDTItemNode> items = new List<SDTItemNode>();

                foreach (SDTSectionNode sdtSection in this.SDTSections)
                {
                    foreach (SDTItemNode sdtItem in sdtSection.SDTItems)
                    {
                        items.Add(sdtItem);
                    }
                }
                return CommonGridGenerationHelpers.GenerateVariableDefinitionsForFormItems(items);
            }
        }
        #endregion
        
        #region IStandardGridDataColumn Members

        IList<MethodGenerator> IStandardGridDataColumn.Methods
        {
            get
            {
                // Explicit interface members can be reached only through the interface, hence the
                // cast; both grid-column lists therefore come from the same implementation as the
                // form-level ones.
                return ((IMethodsGenerator)this).Methods;
            }
        }

        IList<FormVariable> IStandardGridDataColumn.FormVariableDefinition
        {
            get
            {
                return ((IVariablesDefinitionGenerator)this).FormVariableDefinition;
            }
        }

        #endregion
        #endregion
    }
	#endregion
}
