/*
 * Produces the generated web panel pieces for one designer node bound to a field of a structured
 * data type: grid column properties, variable definitions and initialization code lines. Grid
 * output starts in GetAbstractWebFormForGrid. It gathers column properties, adds a date-picker
 * flag and passes them, together with the SDT access expression from GetVariableSDT, to
 * WebLayoutHelper.SimpleGridVariable. GetVariableSDT and GetParentSDTAndLevel both walk up the
 * designer tree until a grid, attributes or layout-content node supplies an SDT reference.
 * AppendInitializationCode writes visibility, contextual help and control info lines into one
 * StringBuilder, and the two GetVariables overloads report the extra variables that the node's
 * control type and grid placement require.
 */
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    using Artech.Architecture.Common.Objects;
    using Artech.Common.Helpers;
    using Artech.Common.Helpers.Structure;
    using Artech.Genexus.Common;
    using Artech.Genexus.Common.Entities;
    using Artech.Genexus.Common.Objects;
    using Artech.Genexus.Common.Parts;
    using Artech.Genexus.Common.Types;
    using Jalnora.SELDAZO.Common;
    using Jalnora.SELDAZO.Common.CommonGenerationHelpers;
    using Jalnora.SELDAZO.Common.ControlInfoHelpers;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.CodeParseHelper;
    using Jalnora.SELDAZO.ObjectDesigner;
    using Jalnora.SELDAZO.ObjectDesigner.CommonGenerationHelpers;
    using Jalnora.SELDAZO.ObjectDesigner.CommonGenerationHelpers.CustomProperties;
    using Jalnora.SELDAZO.ObjectDesigner.CommonGenerationHelpers.UnknownParameters;
    using Jalnora.SELDAZO.ObjectDesigner.Generator;
    using Jalnora.SELDAZO.ObjectDesigner.Generator.ControlsAndVariables;
    using Jalnora.SELDAZO.ObjectDesigner.Helpers;
    using Jalnora.SELDAZO.ObjectDesigner.Interop;
    using Jalnora.SELDAZO.ObjectDesigner.UDM;
    using Jalnora.SELDAZO.Properties;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Helpers;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Resources;
    using Jalnora.SELDAZO.WebPanelBuilderGen.Wizard;
    using Artech.Udm.Framework;
    using Artech.Udm.Framework.References;

    using LanviRa.Resources;
    using LanviRa.Utils;
    using KBObjectGeneratorHelper = Jalnora.SELDAZO.WebPanelBuilderGen.Helpers.KBObjectGeneratorHelper;
    using Jalnora.SELDAZO.Common.Helpers;
    using Jalnora.SELDAZO.Common.ControlInfoHelpers.Grid;

    /// <summary>
    /// Represents a SDT item in a designer node.
    /// Can be contained within a custom section control or directly inside the main control too.
    /// </summary>
    [NodeDefinition("SDTVariable", false, "SDT", InternalNameVisible = true, InternalNameDescription = "Control Name", CaptionProperties = "Field", ImageProperties = "ElementRelativePosition:Visible:Required", ShowInternalNamePropertyAfter = "Field")]
    [ControlDef("Variable", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}", true, new string[] { "SDTVar_{InternalName}" })]
    [ControlDef("TableContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "Table_Container_{InternalName}", true)]
    [ControlDef("ContextHelpImage", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_ContextHelpImage", true)]
    [ControlDef("RequiredTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "TextBlock_var_Required_{InternalName}", true)]
    [ControlDef("Label", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "TextBlock_var_{InternalName}", true)]
    [ControlDef("RightText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_RightText", true)]
    [ControlDef("LeftText", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_var_LeftText", true)]
    [ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ControlDef("ColumnsFilterSection", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_ColumnsFilterSection", true)]
    [ControlDef("GridSettingsContainer", ControlType_Enum.WebControl, ControlVisibilityType_Enum.Internal, "{InternalName}_GridSettingsContainer", true)]
    [VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Internal, "S_{InternalName}", true)]
    [VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Internal, "SelectionSummary_{InternalName}", true)]
    [VariableDef("GridKeySDT", VariableVisibilityType_Enum.Internal, "GridKey_{InternalName}", true)]
    [VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Internal, "IsVisibleSDTVar_{InternalName}", true)]
    [VariableDef("MatchCount", VariableVisibilityType_Enum.Internal, "{InternalName}_MatchCount", true)]
    [VariableDef("Iterator", VariableVisibilityType_Enum.Internal, "{InternalName}_Iterator", true)]
    [VariableDef("SELDAZODynamicComboSourceDPItem", VariableVisibilityType_Enum.Internal, "{InternalName}_SourceDPItem", true)]
    [VariableDef("SELDAZODynamicComboValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValue", true)]
    [VariableDef("SELDAZODynamicComboValues", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboValues", true)]
    [VariableDef("SELDAZODynamicComboCategoryValue", VariableVisibilityType_Enum.Internal, "{InternalName}_DynamicComboCategoryValue", true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboSetValues", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Event, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "'{InternalName}_SetValues'",true)]
    [Jalnora.SELDAZO.Common.CodeParseHelper.MethodDef("LanviRaDynamicComboCreateItem", Jalnora.SELDAZO.Common.CodeParseHelper.MethodType_Enum.Subroutine, Jalnora.SELDAZO.Common.CodeParseHelper.MethodVisibilityType_Enum.Internal, "&{InternalName}.CreateItem", true)]
    [IconDef("SDTItemRequired")]
    [IconDef("InvisibleSDTItem")]
    [IconDef("SDT")]
    [IconDef("SDTItemSameRow")]
    [IconDef("SDTItemSameRowRequired")]
    public partial class SDTVariableNode : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue, IGridSDTVariableNode, Common.IStandardGridColumn, IGridItem, IGetAvailableConditionalColumnClasses, Common.CommonGenerationHelpers.ICustomizableColumn, IMethodsGenerator, IVariablesDefinitionGenerator, IVariablesGenerator, Common.IStandardGridDataColumn
    {
        #region Inherited methods

        #region IAbstractWebFormGenerator implementation

        /// <summary>
        /// Retrieves sentence representing this object that will be used inside a WebGrid control;
        /// returns <c>null</c> if it shouldn't be generated there.
        /// </summary>
        /// <returns>The object sentence, or <c>null</c>.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private string GetAbstractWebFormForGrid()
        {
            Dictionary<string, object> properties;
            string controlFQN;
            // GetPropertiesForGridVariable supplies the base property set and the control's fully
            // qualified name; the lines below override or add grid-specific entries on top of that
            // set.
            GetPropertiesForGridVariable(out properties, out controlFQN);
            // Responsive classes are computed against all sibling columns of the enclosing grid,
            // and a leading space is prepended so the value can follow other classes.
            // GetParent<GridNode>() is dereferenced directly, so this path expects the node to sit
            // inside a GridNode.
            properties["ColumnClass"] = " " + Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.GetResponsiveColumnClasses(GetParent<GridNode>().ChildNodes, false, ShowInExtraSmall, ShowInSmall, ShowInMedium, ShowInLarge);

            // ColVisible mirrors the node's Visible flag, so a hidden item still produces a column
            // entry, just marked not visible.
            properties["ColVisible"] = Visible;

            // An invite message is only set for editable cells, so read-only columns never get
            // invitemsg even when a message is configured.
            if (!Readonly && !string.IsNullOrEmpty(InviteMessage))
                properties["invitemsg"] = InviteMessage;

            // The tooltip becomes the cell's title property, and it is set only when non-empty.
            if (!string.IsNullOrEmpty(Tooltip))
                properties.Add("title", Tooltip);

            // Alternate text maps to the alt property, and it is likewise set only when present.
            if (!string.IsNullOrEmpty(AlternateText))
                properties["alt"] = AlternateText;

			// The date-related flag depends on the SDT field's type and the node's picker
			// settings; see AppendDatePickerProperties.
			AppendDatePickerProperties(properties);

			// The caption is the description plus " *" only for editable required columns. For
			// example, Description "Due date" with Required true and Readonly false gives "Due
			// date *", while the same column with Readonly true gives "Due date".
			return Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.SimpleGridVariable(GetVariableSDT(), controlFQN, string.Format("{0}{1}", Description, (!Readonly && Required) ? " *" : ""), null, properties);
        }

		// Adds exactly one date-picker entry to a grid column's property set, either
		// USE_DATEPICKER or FLAT_DATEPICKER, based on the field type and the DatePicker and
		// DisplayFlat settings. The entry is added with Dictionary.Add, so it must not already be
		// in the dictionary; calling this twice on the same dictionary throws ArgumentException.
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private void AppendDatePickerProperties(Dictionary<string, object> properties)
		{
			// The field type is resolved from StructureObject through FieldSpecifier, so both must
			// identify an existing field of the SDT.
			eDBType type = StructureObject.GetFieldType(FieldSpecifier).Type;
			// A date field with DatePicker off gets USE_DATEPICKER false. Every other case,
			// including non-date fields, gets FLAT_DATEPICKER carrying the DisplayFlat value.
			if (IsDateVariable(type) && !DatePicker)
			{
				if (!IsInsideParentType<GridColumnsNode>())
				{
					properties.Add("USE_DATEPICKER", false);
				}
				else
				{
					properties.Add("USE_DATEPICKER", false);
				}
			}
			else 
			{
				if (!IsInsideParentType<GridColumnsNode>()) 
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
				else
				{
					properties.Add("FLAT_DATEPICKER", DisplayFlat);
				}
			}
		}

		#endregion

		#region IVariablesDefinitionGenerator implementation
		/// <summary>
		/// Defines a <see cref="Variable"/> inside a known <see cref="Artech.Genexus.Common.Parts.VariablesPart"/>
		/// based on this SDT Item.
		/// </summary>
		/// <param name="var">The <see cref="Variable"/>.</param>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void DefineVariableBasedOnSDTITem(Jalnora.Genexus.Common.Variable var)
        {
            bool isCollection;

            // Finds whether the addressed SDT field is a collection. The flag is passed on so the
            // helper can define the variable either as a collection or as a single item.
            SDTItemIsCollection(FieldSpecifier, StructureObject, out isCollection);

            Jalnora.SELDAZO.Common.Helpers.SDTHandlingHelper.DefineVariableBasedOnSDTITem(var, TypeInfo, StructureObject, FieldSpecifier, isCollection);
        }

        // Returns the extra variable definitions needed when the control type is dynamic combo,
        // toggle or suggest. For any other control type the result is an empty sequence, not null.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<LanviRa.Utils.VariableDefinition> GetVariables()
        {
            IEnumerable<LanviRa.Utils.VariableDefinition> variableDefinitions = Enumerable.Empty<LanviRa.Utils.VariableDefinition>();
            Domain domain;
            // Only the out parameter is used here. The domain found for TypeInfo, if any, is
            // forwarded to the helper below.
            EDBTypeHelper.IsBasedOnEnumeratedDomain(TypeInfo, out domain);
            if (HasDynamicComboboxLanviRaControlType() || HasToggleLanviRaControlType() || HasSuggestLanviRaControlType())
            {
                // Most of the string arguments are logical keys from the VariableDef attributes on
                // this class, such as SELDAZODynamicComboValue, MatchCount and Iterator, whose
                // name patterns look like "{InternalName}_DynamicComboValue". The ControlInfoNode
                // child and its ItemCategory are dereferenced without checks, so these control
                // types need both to be present.
                variableDefinitions = variableDefinitions.Union(LanviRaExtendedControlsHelper.GetExtendedControlValuesVariableDefinitions(this.Model, GetChildByType<ControlInfoNode>(), "SELDAZODynamicComboValue", "SELDAZODynamicComboValues", "SELDAZODynamicComboCategoryValue", "SELDAZODynamicComboSourceDPItem", "DomainElement", GetChildByType<ControlInfoNode>().DataSourceFrom, ((KBObject)(GetChildByType<ControlInfoNode>().ItemCategory.GetKBObject(Model))).Name, domain, GetChildByType<ControlInfoNode>().DataProvider.GetKBObject(Model) as DataProvider, "MatchCount", "Iterator"));
            }
            return variableDefinitions;
        }
        #endregion

        #region IVariablesGenerator implementation

        /// <summary>
        /// Gets the variables generated by this node;
        /// returns <c>null</c> if it doesn't generate a variable.
        /// Return an enumeration for more variables, even though usually just the
        /// default one will be returned only.
        /// WatchOut: It will generate SDTVar_"InternalName" variable, only if the node is directly
        /// under a GridSDT.
        /// </summary>
        /// <param name="varPart">The variables part.</param>
        /// <returns>The variable as a collection of 
        /// <see cref="FormVariable"/>s or <c>null</c>.
        /// </returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // The grid SDT variable comes first. GetVariableGridSDT returns null when none
            // applies, and null is not yielded, so the sequence holds zero, one or two variables.
            var gridSDTVar = GetVariableGridSDT();
            if (gridSDTVar != null)
                yield return gridSDTVar;

            // The visibility variable is produced only for columns whose visibility can be chosen
            // at runtime, as decided by NeedsIsVisibleVariable.
            if((NeedsIsVisibleVariable()))
                yield return GetIsVisibleSDTVariable();
        }

        #endregion

        #region IWebFormGenerator members

        /// <summary>
        /// Appends the contextual help code to the load event.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public new void AppendLoadEventInitializationCode(BaseGridNode.GridType_Enum grid_type, BaseGridNode gridNode, StringBuilder sb)
        {
            // This method is declared with new, so it hides the inherited member, and calls made
            // through a base-class reference do not reach this version.
            AppendContextualHelpLoadEventInitializationCode(sb);
        }

        #endregion

        /// <summary>
        /// Generates the InitProperties code for this item.
        /// </summary>
        /// <param name="sb">The sb.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal void AppendInitializationCode(StringBuilder sb)
        {
            // The generated statements appear in this order: visibility, then contextual help,
            // then control info initialization.
            AppendVisibilityInitializationCode(sb);
            AppendContextualHelpInitializationCode(sb);
            AppendControlInfoInitialization(sb);
        }

        #region RuntimeSelector grid

        /// <summary>
        /// Determines if the Filter section is required for columns with <see cref="AllowRuntimeColumnSelection"/> to true.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool NeedsIsVisibleVariable()
        {
            // All four conditions must hold: the node is inside a GridNode, the table is shown
            // statically, runtime column selection is allowed, and the grid's table is shown on
            // demand. The first failing check returns false.
            GridNode gridNode = GetParent<GridNode>();
            if (gridNode == null)
            {
                return false;
            }

            if (!IsTableShowStatic())
            {
                return false;
            }

            if (!AllowRuntimeColumnSelection)
            {
                return false;
            }

            return IsTableShowOnDemand(gridNode);
        }

        /// <summary>
        /// Gets the control name for the column filter section that will be holding the runtime selector controls 
        /// which will be dragged and dropped on top of every grid cell whenever the available column filters section is visible
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetColumnFiltersSectionControlName()
        {
            // The name comes from the ColumnsFilterSection ControlDef on this class, whose pattern
            // is "{InternalName}_ColumnsFilterSection".
            return GetControlName("ColumnsFilterSection");
        }

        #endregion

        #region Table caption support

        /// <summary>
        /// If this Node is contained in a <see cref="Artech.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode"/>
        /// that lists it among its SDT variables, returns that grid; otherwise returns <c>null</c>.
        /// </summary>
        /// <returns>The containing <see cref="Artech.SELDAZO.WebPanelBuilderGen.Nodes.BaseGridNode"/>, or <c>null</c>.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public BaseGridNode GetBaseGridNodeIfInsideGrid()
        {
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            // Being under a grid is not enough: the grid must also list this node in
            // GridSDTVariables, or null is returned.
            if (gridNode != null && gridNode.GridSDTVariables.Contains(this))
            {
                return gridNode;
            }
            return null;
        }

        #endregion

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the parent SDT KBObjectReference and its sheet level as a string.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="levelSDT">The LevelSDT.</param>
        /// <returns>KBObjectReference</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        internal KBObjectReference GetParentSDTAndLevel(BaseDesignerNode node, out string levelSDT)
        {
            // Each call inspects one parent. The recursion at the end continues upward until a
            // node supplies an SDT reference; at the root, levelSDT is empty and the result is
            // null.
            BaseDesignerNode parent = node.GetParent<BaseDesignerNode>();
            if (parent == null)
            {
                levelSDT = string.Empty;
                return null;
            }

            // A column node carries no reference of its own, so the grid above it supplies both
            // the SDT reference and its level.
            if (parent is GridColumnsNode)
            {
                BaseGridNode gridNode = parent.GetParent<BaseDesignerNode>() as BaseGridNode;
                levelSDT = gridNode.LevelSDT;
                return gridNode.SDTReference;
            }

            if (parent is AttributesNode)
            {
                AttributesNode attributesNode = (AttributesNode)parent;
                // An attributes node that has its own SDT reference takes precedence over any
                // ancestor.
                if (attributesNode.SDTReference != null)
                {
                    levelSDT = attributesNode.LevelSDT;
                    return attributesNode.SDTReference;
                }

                // When the attributes node has no reference, its grandparent decides. A free-style
                // section defers to its grid, and a layout content node uses its own reference or,
                // if it has none, its grid's.
                BaseDesignerNode grandParent = parent.GetParent<BaseDesignerNode>();
                if (grandParent is FreeStyleSectionNode)
                {
                    BaseGridNode gridNode = grandParent.GetParent<BaseDesignerNode>() as BaseGridNode;
                    levelSDT = gridNode.LevelSDT;
                    return gridNode.SDTReference;
                }

                if (grandParent is LayoutContentNode)
                {
                    LayoutContentNode layoutContentNode = (LayoutContentNode)grandParent;
                    if (layoutContentNode.SDTReference == null)
                    {
                        BaseGridNode gridNode = grandParent.GetParent<BaseDesignerNode>() as BaseGridNode;
                        levelSDT = gridNode.LevelSDT;
                        return gridNode.SDTReference;
                    }
                    // A layout content node's own reference carries no level, so levelSDT is empty
                    // in this case.
                    levelSDT = string.Empty;
                    return layoutContentNode.SDTReference;
                }
            }

            // Any other parent, including an attributes node whose grandparent matches neither
            // case, continues the search one level higher from that parent.
            return GetParentSDTAndLevel(parent, out levelSDT);
        }

#endregion

        #region Internal Methods

        /// <summary>
        /// Gets the SDT object from its reference.
        /// </summary>
        /// <returns>Null, or the referenced SDT.</returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public KBObject GetSDTObjectFromReference(KBObjectReference objref)
        {
            // A null reference yields null without consulting Model.
            if (objref == null)
                return null;

            return objref.GetKBObject(Model);
        }

        /// <summary>
        /// Gets the variable SDT.
        /// </summary>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVariableSDT()
        {
            // Resolution starts from the direct parent. A node with no parent cannot be resolved
            // and throws WebPanelDesignerException with the Field value appended to the message.
            BaseDesignerNode parentDesignerObj = base.GetParent<BaseDesignerNode>();

            if (parentDesignerObj == null)
                throw new WebPanelDesignerException(Messages.SDTItem_UnknownReferenece + Field);
            return GetVariableSDT(parentDesignerObj);
        }

        /// <summary>
        /// Gets the variable SDT.
        /// </summary>
        /// <param name="baseDesignerNode">The base designer node.</param>
        /// <returns></returns>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public string GetVariableSDT(BaseDesignerNode baseDesignerNode)
        {
            // Resolution order is: a grid's access key; then an attributes node, which may
            // redirect to a parent SDT, use its own inner SDT name, or keep climbing; then a
            // layout content node with a reference. Anything else yields an empty string.
            BaseDesignerNode gridNodeCandidate = baseDesignerNode;
            if (gridNodeCandidate == null)
                return string.Empty;

            // Control inside a grid: use the "GridX.Something" expression.
            // For now, it has never returned a null for that "GetAccessKey()" -- not sure if it could return a null.
            BaseGridNode gridNode = gridNodeCandidate as BaseGridNode;
            if (gridNode != null)
            {
                return gridNode.GetAccessKey();
            }

            AttributesNode attributesNode = gridNodeCandidate as AttributesNode;
            if (attributesNode != null)
            {
                BaseDesignerNode subSDTparent;
                // MustUseParentSDT can redirect resolution to another node, returned in
                // subSDTparent, and that node is resolved recursively.
                if (SDTHandlingHelper.MustUseParentSDT(attributesNode, attributesNode.SDTReference, out subSDTparent))
                {
                    return GetVariableSDT(subSDTparent);
                }
                if (attributesNode.SDTReference != null)
                    return attributesNode.InnerSDTName;
                // An attributes node without a reference is passed through, and the search goes on
                // with its parent.
                return GetVariableSDT(baseDesignerNode.GetParent<BaseDesignerNode>());
            }

            LayoutContentNode layoutContentNode = gridNodeCandidate as LayoutContentNode;
            if (layoutContentNode != null)
            {
                // A layout content node without a reference does not climb further, unlike an
                // attributes node; the call ends with an empty string.
                if (layoutContentNode.SDTReference != null)
                    return layoutContentNode.InnerSDTName;
            }

            return string.Empty;
        }

        /// <summary>
        /// Appends the contextual help user control load code when a contextual help value is set.
        /// </summary>
        /// <param name="sb">The sb.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendContextualHelpLoadEventInitializationCode(StringBuilder sb)
        {
            // Without a contextual help value there is nothing to load.
            if (string.IsNullOrEmpty(ContextualHelpValue))
                return;

            // Load code is emitted only for the new dynamic form generator, and other generators
            // get nothing here. GetParent<WebPanelNode>() is dereferenced directly, so the node
            // must sit under a web panel.
            if (WebForms.IsNewDynamicForm(GetParent<WebPanelNode>().GeneratorToUse))
            {
                AppendContextHelpUserControlLoadCode(sb);
            }
        }

        /// <summary>
        /// Appends the code that hides the control when it is not visible.
        /// </summary>
        /// <param name="sb">The sb.</param>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void AppendVisibilityInitializationCode(StringBuilder sb)
        {
            // A visible node needs no hiding statement.
            if (Visible)
                return;

            // Direct children of a GridColumnsNode emit no visibility statement here.
            if (GetParent<BaseDesignerNode>() is GridColumnsNode)
                return;

            // For the new dynamic form and for the dynamic combo runtime case, the variable
            // control itself is hidden. Otherwise the surrounding table container control is
            // hidden instead.
            if (WebForms.IsNewDynamicForm(GetParent<WebPanelNode>().GeneratorToUse))
            {
                sb.AppendLine(GetControlName("Variable") + ".Visible = False");
            }
            else if (IsInsideDynamicComboRunTime())
            {
                sb.AppendLine(GetControlName("Variable") + ".Visible = False");
            }
            else
            {
                sb.AppendLine(GetTableContainerControlName() + ".Visible = False");
            }
        }
        #endregion

        #region IGetAvailableConditionalClasses Members

        // Reports whether the node sits under a GridColumnsNode or under a FreeStyleSectionNode.
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private bool ContextHelpIsInitializedInLoadEvent()
        {
            return IsInsideParentType<GridColumnsNode>() || IsInsideParentType<FreeStyleSectionNode>();
        }
        #endregion
    }
}
