/*
 * Defines the web panel designer node for an SDT variable. Its class attributes declare the
 * optional placeholder controls and variables the generator may create for the node, each named
 * from the node's InternalName. After association, GenerateSDTNode finds the matching SDT item and
 * stores a formatted copy of it in AttributeInfo. It looks for that item in the SDT root, in a
 * child AttributesNode, in a parent SDT node or through the enclosing grid. During generation,
 * GetFormVariables yields the extra variables the node needs and types them through
 * DefineVariableBasedOnSDTITem, while GetLabel and GetGridControlStateLockControlCondition build
 * header text and a lock expression from the enclosing grid's settings. Almost every branch
 * depends on whether the node sits under a grid, which is found through GetGridNode or
 * GetParent<BaseGridNode>.
 */
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Properties.ATT;
using Artech.Genexus.Common.Types;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WGModels.Interfaces;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Helpers;
using Artech.Udm.Framework;
using System;
using System.Collections.Generic;
using System.Linq;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
#pragma warning disable CS0612
    // The VariableDef keys declared below (IsVisibleSDTVariable, GridKeySDT, RowSelectionVariable,
    // SelectionSummaryVariable) are the same strings GetFormVariables passes to each FormVariable,
    // so renaming one side breaks the link between a generated variable and its declaration.
    [NodeDefinition("SDTVariable", false, "LanviRa.Resources.Icons, SDT", typeof(LanviRa.Resources.Icons),
	    InternalNameVisible = false, InternalNameDescription = "Name", CaptionProperties = "SDT:Field")]
    [ObjectDesigner.Generator.ControlDef("ContextHelpImage", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "{InternalName}_var_ContextHelpImage", true)]
    [ObjectDesigner.Generator.ControlDef("TableContainer", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "Table_Container_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("RequiredTextBlock", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "TextBlock_var_Required_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("ColumnsFilterSection", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "{InternalName}_ColumnsFilterSection", true)]
    [ObjectDesigner.Generator.ControlDef("RunTimeSelectorTextBlock", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "RunTimeSelector_TextBlock_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("RightText", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "{InternalName}_var_RightText", true)]
    [ObjectDesigner.Generator.VariableDef("IsVisibleSDTVariable", VariableVisibilityType_Enum.Optional,
        "IsVisibleSDTVar_{InternalName}", true)]
    [ObjectDesigner.Generator.VariableDef("RowSelectionVariable", VariableVisibilityType_Enum.Optional,
        "S_{InternalName}", true)]
    [ObjectDesigner.Generator.VariableDef("GridKeySDT", VariableVisibilityType_Enum.Optional,
        "GridKey_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("Label", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "TextBlock_var_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("LeftText", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "{InternalName}_var_LeftText", true)]
    [ObjectDesigner.Generator.VariableDef("SelectionSummaryVariable", VariableVisibilityType_Enum.Optional,
        "SelectionSummary_{InternalName}", true)]
    [ObjectDesigner.Generator.ControlDef("Variable", ControlType_Enum.PlaceholdedControl, ControlVisibilityType_Enum.Optional,
        "SDTVar_{InternalName}", true)]
#pragma warning restore CS0612
        public class SDTVariableNode : BaseDesignerNode, INoSkip,
        IWebFormGenerator, IAbstractWebFormGenerator, INodeIsVisibleProperty, INodeGetDefaultValue,
        IVariablesGenerator, IGridSDTVariableNode, IGridItem,
        IGetAvailableConditionalColumnClasses
    {

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="SDTVariableNode"/> class.
        /// </summary>
        public SDTVariableNode()
            : base()
        {
            // The generator is bound to this node at construction, and IsStyleClassNormal reads
            // its GenerateControlTheme, so FormGenerator must stay non-null for the node's
            // lifetime.
            FormGenerator = new WebFormSDTVariableGenerator(this);
        }

        /// <summary>
        /// Handles the AfterAssociation event of the SDTVariableNode control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Artech.Architecture.Common.Events.AssociatedEventArgs" /> instance containing the event data.</param>
        protected virtual void SDTVariableNode_AfterAssociation(object sender, Jalnora.Architecture.Common.Events.AssociatedEventArgs e)
        {
            // The handler acts only on content nodes in a qualified designer that have no controls
            // yet, so a node that already has controls is left untouched on re-association.
            if (!(this is INoContent)
                && NodeHelpers.IsQualifiedDesigner(this.ModelPart)
                && this.Controls.Count() == 0)
            {
                // BasedOn counts as empty when either its own object key or its model part's key
                // is the null object, so both must be set before any SDT lookup is tried.
                bool basedOnIsEmpty = this.BasedOn.ObjKey.IsNullObject || this.BasedOn.ModelPart.ObjectKey.IsNullObject;

                if (!basedOnIsEmpty)
                {
                    // Nothing is generated when the based-on part's parent is an SD object;
                    // otherwise the referenced object is loaded from the model.
                    if (((KBObjectReference)this.BasedOn.ModelPart.KBParentKey).Type != eObjectTypes.SD)
                    {
                        KBObject mdm = this.KBModel.GetKBObject(this.BasedOn.ObjKey);

                        // Only an SDT triggers node generation; a key that resolves to any other
                        // kind of object leaves the node unchanged.
                        if (mdm is SDT)
                        {
                            GenerateSDTNode((SDT)mdm);
                        }
                    }
                }
                else
                {
                    // With no BasedOn, an association error is raised only if the node already
                    // carries errors; a clean node with an empty BasedOn stays silent.
                    if (HasError())
                    {
                        SetAfterAssociationException(this);
                    }
                }
            }
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// Gets a value indicating whether this instance is in grid.
        /// </summary>
        /// <returns>True if is in grid, else false</returns>
        public bool IsInGrid()
        {
            // True whenever GetGridNode returns a node, whatever the grid type is. This differs
            // from NeedGenerateGridKey, which checks only a direct GridNode parent.
            BaseDesignerNode grid = GetGridNode(this);
            return grid != null;
        }

        #region Properties for generation

        /// <summary>
        /// Gets a value indicating whether [need generate grid key].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [need generate grid key]; otherwise, <c>false</c>.
        /// </value>
        public bool NeedGenerateGridKey
        {
            get
            {
                // Only a direct GridNode parent counts, so a node nested deeper, or under another
                // kind of grid node, returns false even if that grid generates keys.
                return Parent is GridNode && (Parent as GridNode).NeedGenerateGridKey;
            }
        }

        /// <summary>
        /// Gets the text for the Label node.
        /// </summary>
        public string Label
        {
            get
            {
                    // This raw BasedOn description is the fallback header text GetLabel passes to
                    // GetBasedOnSDTHeader.
                    return BasedOn.Description;
            }
        }

        /// <summary>
        /// Gets the information of the SDT Item, SD Local SDT node attribute.
        /// </summary>
        public AttributeInformation Attribute
        {
            get
            {
                // The getter repeats every model lookup on each access. The SDT item must be based
                // on an attribute, because the explicit cast throws an InvalidCastException for
                // any other object.
                SDTItem SDTItem = SDTHelper.GetSDTItemItAttribute(this, BasedOn);
                AttributeInformation info = ((Jalnora.Genexus.Common.Objects.Attribute)KBModel.GetKBObject(SDTItem.BasedOn.ObjKey)).FormatObject();

                // When the item's parent structure belongs to an attribute, the item's description
                // is written onto the nested BasedOn information instead of the top level. If that
                // nested information is null, the code falls back to the top-level Description.
                bool isBC = (SDTItem.ParentStructure.ParentKBObject != null && SDTItem.ParentStructure.ParentKBObject.Type == eObjectTypes.Attribute);
                if (isBC && info.BasedOn != null)
                {
                    info.BasedOn.Description = SDTItem.Description;
                }
                else
                {
                    info.Description = SDTItem.Description;
                }
                return info;
            }
        }

        #endregion

        #endregion Properties

        #region Generator Methods

        /// <summary>
        /// Gets the text for the label.
        /// </summary>
        /// <param name="isInGrid">Is it the label of a SDT in the grid or not</param>
        /// <returns>The text for the label</returns>
        public string GetLabel(bool isInGrid)
        {
            string resultLabel = string.Empty;
            GridNode gridNode = null;
            BaseDesignerNode node = this.Parent;

            // Grid settings matter only when the direct parent is a Grid node and the caller asks
            // for the label outside the grid. Every other path builds the header from this node's
            // own Label.
            if (node != null && node.Type == NodeType.Grid)
            {
                gridNode = node as GridNode;

                if (!isInGrid)
                {
                    // A non-empty grid label replaces the node's label as header source; for
                    // example, a grid labelled Orders gives GetBasedOnSDTHeader(UnqualifiedName,
                    // "Orders").
                    if (gridNode.Label != null && gridNode.Label != string.Empty)
                    {
                        resultLabel = SDTVariableGeneratorHelper.GetBasedOnSDTHeader(UnqualifiedName, gridNode.Label);
                    }
                    else if (string.IsNullOrEmpty(gridNode.Label) && gridNode.LabelType.ToLower() == "empty")
                    {
                        // An empty grid label together with a LabelType of "empty", compared
                        // case-insensitively, suppresses the header completely instead of falling
                        // back to the node's label.
                        resultLabel = string.Empty;
                    }
                    else
                    {
                        resultLabel = SDTVariableGeneratorHelper.GetBasedOnSDTHeader(UnqualifiedName, Label);
                    }
                }
                else
                {
                    resultLabel = SDTVariableGeneratorHelper.GetBasedOnSDTHeader(UnqualifiedName, Label);
                }
            }
            else
            {
                resultLabel = SDTVariableGeneratorHelper.GetBasedOnSDTHeader(UnqualifiedName, Label);
            }

            return resultLabel;
        }

        /// <summary>
        /// Gets the variables the form needs for this node.
        /// </summary>
        /// <returns>The form variables of this node.</returns>
        public IEnumerable<FormVariable> GetFormVariables()
        {
            // As an iterator, this method runs only when enumerated and builds new Variable
            // objects on every enumeration. It yields up to four variables in a fixed order, and
            // each condition is tested on its own. The Boolean visibility variable is produced
            // only for visible nodes with no BaseGridNode ancestor.
            if (Visible && NeedsIsVisibleVariable())
            {
                Variable isVisibleVariable = new Variable(varParts);
                isVisibleVariable.Type = eDBType.BOOLEAN;
                yield return new FormVariable(isVisibleVariable, "IsVisibleSDTVariable");
            }

            // The grid key variable needs the node to be marked as the selected key and a direct
            // GridNode parent that generates grid keys; it takes its type from the SDT item.
            if (SelectedKey && NeedShowGridKey)
            {
                Variable gridKeyVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(gridKeyVariable);
                yield return new FormVariable(gridKeyVariable, "GridKeySDT");
            }

            // The row selection variable is typed the same way as the grid key variable, so it
            // follows whichever source DefineVariableBasedOnSDTITem resolves.
            if (GenerateRowSelectionVariable)
            {
                Variable rowSelectionVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(rowSelectionVariable);
                yield return new FormVariable(rowSelectionVariable, "RowSelectionVariable");
            }

            // The nearest BaseGridNode ancestor decides whether this node needs a selection
            // summary. A node outside any grid never gets one.
            BaseGridNode gridNode = GetParent<BaseGridNode>();
            if (gridNode != null && gridNode.NeedsSelectionSummary(this))
            {
                Variable selectionSummaryVariable = new Variable(varParts);
                DefineVariableBasedOnSDTITem(selectionSummaryVariable);
                yield return new FormVariable(selectionSummaryVariable, "SelectionSummaryVariable");
            }
        }

        /// <summary>
        /// Gets the field for call to editor.
        /// </summary>
        /// <returns>Name of att/var for call to editor.</returns>
        public string GetFieldForCallToEditor()
        {
            // Each call rebuilds the Attribute information, so the name comes from a fresh model
            // lookup and carries the same attribute-cast precondition as that getter.
            return Attribute.Name;
        }

        /// <summary>
        /// Get Row nodes to generate en caso de Repetitive/Light grid
        /// </summary>
        /// <returns></returns>
        public IEnumerable<SDTVariableNode> GetRowNodes()
        {
            // Returns null rather than an empty sequence, so callers must check for null before
            // they enumerate.
            return null;
        }

        #endregion Generator Methods

        #region Interface Implementations

        /// <summary>
        /// Ensures that there are no duplicate nodes after association
        /// </summary>
        /// <param name="container">KBObject container</param>
        /// <returns>False, doesn't delete duplicates</returns>
        public virtual bool DeleteIfDuplicated(Object container)
        {
            // Always false, so association never removes this node as a duplicate.
            return false;
        }

        /// <summary>
        /// Verify if the Condition IsVisible is satisfied
        /// </summary>
        /// <param name="parent">Parent node</param>
        /// <param name="isVert">Vertical Layout</param>
        /// <returns>True is visible, otherwise is dynamically hidden</returns>
        public bool EvaluateIsVisible(BaseDesignerNode parent, bool isVert)
        {
            return WebLayoutHelper.EvaluateIsVisible(parent, isVert, AutoGeneratedNode, false);
        }

        /// <summary>
        /// Evaluates Condition Value set in Designer for IsVisible Property.
        /// </summary>
        /// <returns>Object Value of the condition set for IsVisible Property</returns>
        public object EvaluateDefaultConditionOfIsVisibleProperty()
        {
            // Always throws, so callers must not ask this node type to resolve a conditional
            // IsVisible value.
            throw new Exception(Messages.PELRETECNoVisibleResolverImplemented);
        }

        /// <summary>
        /// Evaluates Condition Value set in Designer for Conditional Default Value.
        /// </summary>
        /// <returns>Object Value of the Condition Default Value</returns>
        public object EvaluateDefaultConditionOfDefaultValueProperty()
        {
            // Always throws, for the same reason, when a conditional default value is requested.
            throw new Exception(Messages.PELRETECNoDefaultResolverImplemented);
        }
        #endregion Interface Implementations

        #region Virtual method implementation

        /// <summary>
        /// Gets the child nodes to Validate
        /// </summary>
        /// <returns>The child nodes to validate.</returns>
        public virtual BaseDesignerNodeCollection GetChildrenForValidation()
        {
            // Returns null rather than an empty collection, so validation callers must handle
            // null.
            return null;
        }
        #endregion Virtual methods implementation

        #region Generation methods

        // True only when BasedOn exists and its object key is of type SDT; a missing BasedOn gives
        // false instead of an exception.
        internal bool BeforeGenerateSDT()
        {
            if (BasedOn != null)
                return (BasedOn.ObjKey.Type == eObjectTypes.SDT);
            return false;
        }

        private void GenerateSDTNode(SDT sdt)
        {
            // The "SDT item not defined" error and any stored description are cleared first, so
            // results from an earlier association cannot survive a new one.
            ErrorMessages.RemoveErrors(Messages.SDTItemIsNotDefined, this);
            if ((AttributeInfo != null) && !string.IsNullOrEmpty(AttributeInfo.Description))
            {
                AttributeInfo.Description = string.Empty;
            }

            // Inside a grid the node resolves no item itself. It only checks that the grid defines
            // an SDT, records the same error on both this node and the grid when it does not, and
            // then returns either way.
            BaseDesignerNode grid = GetGridNode(this);
            if ((grid != null))
            {
                BaseGridNode gridNode = (BaseGridNode)grid;
                if (gridNode.GridSDT == null)
                {
                    string message = Messages.WPDSDTVariableMustBeInSDTGridOrAttributes;
                    ErrorMessages.AddError(message, this);
                    gridNode.ErrorMessages.AddError(message, gridNode);
                }

                return;
            }

            // This is the standalone case, with no grid-defined SDT and no parent SDT node, so the
            // item is searched in the given SDT by InternalName.
            if (!GridDefinesSDT() && CommonHelpers.GetParentSDTNode(this) == null)
            {
                AttributesNode attributesNode;

                    // A collection level is formatted as CollectionInformation; a plain item or a
                    // non-collection level takes the other branch.
                    SDTLevel levelVariable = sdt.Root.GetItemByName(InternalName) as SDTLevel;
                    if (levelVariable != null && levelVariable.IsCollection)
                    {
                        CollectionInformation info = levelVariable.FormatObject();
                        // Here the description is replaced only when the node already has a
                        // non-empty one that differs. For example, node text Lines and info text
                        // "Items " compare as Items against Lines, so Description becomes "Items "
                        // with its space kept.
                        if (!string.IsNullOrEmpty(Description) && info.Description.Trim() != Description)
                        {
                            Description = info.Description;
                        }

                        if (BasedOnDetail != Jalnora.Architecture.Common.Helpers.HtmlParsingHelpers.RemoveHtml(info.BasedOn.DictionaryItemInformation.Description))
                        {
                            info.BasedOnDetail = string.Empty;
                        }

                        info.BasedOnDetail = BasedOnDetail;
                        AttributeInfo = info;
                    }
                    else
                    {
                        // If the name is not found at the root, child AttributesNodes that are
                        // based on an SDT level are searched by their variable path.
                        SDTItem item = sdt.Root.GetItemByName(InternalName);
                        if (item == null)
                        {
                            //Se busca aca dentro de Attributes :(
                            foreach (BaseDesignerNode childNode in Children)
                            {
                                if (childNode is AttributesNode)
                                {
                                    attributesNode = (AttributesNode)childNode;
                                    if (!attributesNode.BasedOnSDTLevel.IsNullObject)
                                    {
                                        // Only the first path match is used, and the as-cast keeps
                                        // it only if it is an SDTLevel, so any other item lets the
                                        // loop go on to the next child.
                                        item = sdt.Root.GetItemsByPath(attributesNode.BasedOnSDTVariableName())[0] as SDTLevel;
                                        if (item != null)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }

                            // With no item found anywhere, AttributeInfo keeps the cleared state
                            // set at the start of the method.
                            if (item == null)
                                return;
                        }

                        AttributeInformation info = item.FormatObject();
                        // Unlike the collection branch, a non-empty item description is copied
                        // even when the node's own Description is empty.
                        if (!String.IsNullOrEmpty(info.Description) && !info.Description.Equals(Description))
                        {
                            Description = info.Description;
                        }

                        if (info.BasedOnDetail != Jalnora.Architecture.Common.Helpers.HtmlParsingHelpers.RemoveHtml(info.BasedOn.DictionaryItemInformation.Description))
                        {
                            info.BasedOnDetail = string.Empty;
                        }

                        info.BasedOnDetail = BasedOnDetail;
                        AttributeInfo = info;
                    }
            }
            else
            {
                // The item comes either from the SDT of the parent SDT node or from the grid, and
                // in both cases it is looked up by Name rather than InternalName.
                var parentSDTNode = CommonHelpers.GetParentSDTNode(this);

                SDT levelVariable = null;
                SDTItem item = null;
                if (parentSDTNode != null)
                {
                    // The SDT is loaded from the parent SDT node's BasedOn key through the model.
                    levelVariable = ((KBObject)(((Jalnora.Architecture.Common.Objects.KBObjectReference)(parentSDTNode.BasedOn.ObjKey)).GetKBObject(KBModel))) as SDT;
                    item = levelVariable.Root.GetItemByName(Name);
                }
                else if (this.GetParent<BaseGridNode>() != null)
                {
                    // When the grid defines an SDT, its level SDT is preferred over the grid SDT;
                    // the item itself is still read from the UDPRuleObject of this node's BasedOn
                    // model part.
                    if (GridDefinesSDT())
                    {
                        BaseGridNode baseGridNodeAux = this.GetParent<BaseGridNode>();
                        baseGridNodeAux.GridSDT.FormatObject();
                        levelVariable = baseGridNodeAux.LevelGridSDT == null ? baseGridNodeAux.GridSDT : (SDT)baseGridNodeAux.LevelGridSDT;
                    }
                    item = ((SDT)(BasedOn.ModelPart.UDPRuleObject)).Root.GetItemByName(Name);
                }

                // If neither source yields an item, AttributeInfo stays as cleared at the start of
                // the method.
                if (item != null)
                {
                    AttributeInformation info = item.FormatObject();
                    if (!String.IsNullOrEmpty(info.Description) && !info.Description.Equals(Description))
                    {
                        Description = info.Description;
                    }

                    // This branch also requires a non-null description before it compares
                    // BasedOnDetail with the HTML-stripped dictionary description.
                    if (info.Description != null && BasedOnDetail != Jalnora.Architecture.Common.Helpers.HtmlParsingHelpers.RemoveHtml(info.BasedOn.DictionaryItemInformation.Description))
                    {
                        info.BasedOnDetail = string.Empty;
                    }

                    info.BasedOnDetail = BasedOnDetail;
                    AttributeInfo = info;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [needs is visible variable].
        /// </summary>
        /// <returns>
        /// true if [needs is visible variable]; otherwise, false.
        /// </returns>
        public bool NeedsIsVisibleVariable()
        {
            // Any BaseGridNode ancestor, not only a direct parent, suppresses the visibility
            // variable.
            if (this.GetParent<BaseGridNode>() != null)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Defines the variable based on SDT IItem.
        /// </summary>
        /// <param name="variable">The variable.</param>
        internal void DefineVariableBasedOnSDTITem(Variable variable)
        {
            // The variable's type comes from the first source that applies. First is this node's
            // own SDT variable whose item reference resolves. Next is the enclosing grid's SDT,
            // and last is the parent SDT node's SDT. If none applies, the variable is left as
            // created.
            ErrorMessages.RemoveErrors(Messages.SDTItemIsNotDefined, this);
            Jalnora.Genexus.Common.Variable variableBase = BasedOnAttVariableObject as Jalnora.Genexus.Common.Variable;
            Jalnora.Genexus.Common.Parts.SDT.SDTItem item;
            if ((variableBase != null) && (variableBase.IsSDT)
                && ((item = (variableBase.BasedOn.Key as SDTVariableBasedOnReference).SDTItemReference.GetItemDefinition(Model) as SDTItem) != null)
                && (item != null))
            {
                EDBTypeHelper.DefineVariableBasedOnSDTITem(variable, item);
                return;
            }

            BaseDesignerNode grid;
            if ((grid = GetGridNode(this)) != null)
            {
                BaseGridNode gridNode = (BaseGridNode)grid;
                // A grid without an SDT returns here and does not fall through to the parent SDT
                // node lookup below.
                if (gridNode.GridSDT == null)
                {
                    return;
                }
                // The grid SDT maps this node's InternalName to a based-on path, so the variable
                // matches the grid column's type.
                variable.KBObjectBasedOnPath = gridNode.GridSDT.BasedOnKBObject(this.InternalName);
                return;
            }

            SDTVariableNode sdtNode = CommonHelpers.GetParentSDTNode(this);
            if (sdtNode != null)
            {
                variable.KBObjectBasedOnPath = sdtNode.GridSDT.BasedOnKBObject(this.InternalName);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [need show grid key].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [need show grid key]; otherwise, <c>false</c>.
        /// </value>
        public bool NeedShowGridKey
        {
            get
            {
                // This is the same test as NeedGenerateGridKey, and it is the one GetFormVariables
                // checks before it yields the grid key variable.
                return Parent is GridNode && (Parent as GridNode).NeedGenerateGridKey;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is SDT collection.
        /// </summary>
        public bool IsSDTCollection
        {
            get
            {
                // The result is true only inside a grid and only when the item is a collection
                // level; outside a grid a collection still gives false.
                SDTItem SDTItem = SDTHelper.GetSDTItemItAttribute(this, BasedOn);
                if (IsInGrid() && SDTItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel)
                {
                    return (SDTItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel).IsCollection;
                }

                return false;
            }
        }

        internal string GetGridControlStateLockControlCondition()
        {
            // The result is an empty string when there is no grid, when the grid's access type is
            // Fill, or when its formatted SDT has no defined item reference.
            BaseGridNode grid = (BaseGridNode)GetGridNode(this);
            string lockAttribute = string.Empty;
            if (grid != null && grid.AccessType != AccessType.Fill && grid.FormatedGridSDT().SDTItemReference.IsDefined())
            {
                // The item at this node's FormatedColumnPath decides whether the lock comes from
                // the grid's columns or from control properties.
                Jalnora.Genexus.Common.Parts.SDT.SDTItem sdtItem = grid.FormatedGridSDT().GetItem(FormatedColumnPath) as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
                if (sdtItem is Jalnora.Genexus.Common.Parts.SDT.SDTLevel && (sdtItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel).IsCollection)
                {
                    // For a collection, the grid SDT's entity keys are scanned in order, and
                    // EntityInstance is indexed in step with EntityKeyList. The scan stops at the
                    // first LockOrAllow column whose Lock property is non-empty.
                    for (int i = 0; i < grid.GridSDT.EntityKeyList.Count; i++)
                    {
                        string wpItem = Jalnora.Architecture.Common.Objects.BasedOnAttribute.GetBasedOnString((Jalnora.Udm.Framework.EntityKey)grid.GridSDT.EntityKeyList[i], grid.GridSDT.EntityInstance[i]);
                        GridColumn gridColumn = (GridColumn)grid.GetColumnByWpItem(wpItem);

                        if (gridColumn != null && gridColumn.LockOrAllow)
                        {
                            lockAttribute = gridColumn.ControlInfo.GetPropertiesObject().GetPropertyValue<string>("Lock");

                            if (!string.IsNullOrEmpty(lockAttribute))
                            {
                                break;
                            }
                        }
                    }
                }
                else if (string.IsNullOrEmpty(lockAttribute) && (grid.ControlInfo is ControlInfoNode))
                {
                    // Otherwise the grid control's Lock property is used, and the node's own
                    // control is tried only when the grid's value is empty.
                    lockAttribute = grid.ControlInfo.GetPropertiesObject().GetPropertyValue<string>("Lock");

                    if (string.IsNullOrEmpty(lockAttribute))
                    {
                        lockAttribute = (this as Node).ControlInfo.GetPropertiesObject().GetPropertyValue<string>("Lock");
                    }
                }

                if (!string.IsNullOrEmpty(lockAttribute))
                {
                    // The level name, or the grid variable when there is no level, is joined to
                    // the lock name; the level branches below rely on that result.
                    lockAttribute = (grid.LevelGridSDT != null ? grid.LevelGridSDT.Name : grid.VariableName()) + "." + lockAttribute;

                    // For example, a Lock value of Locked with a level named Lines arrives here as
                    // Lines.Locked; with no level SDT it stays as the grid variable name joined to
                    // Locked.
                    if (grid.LevelGridSDT != null)
                    {
                        EntityKey wpKey = null;
                        EntityInstance instance;
                        if (grid.TableBasedOn is SDTLevelBasedOnReference)
                        {
                            sdtItem = ((SDTLevelBasedOnReference)grid.TableBasedOn).SDTItemReference.GetItem() as Jalnora.Genexus.Common.Parts.SDT.SDTItem;
                            (sdtItem as Jalnora.Genexus.Common.Parts.SDT.SDTLevel).BasedOn.ToLevelAttribute(out wpKey, out instance);
                            // Joins the current value, " ? ", the level name and the current value
                            // again.
                            lockAttribute = lockAttribute + " ? " + grid.LevelGridSDT.Name + "." + lockAttribute;
                        }
                        else if (grid.TableBasedOn is BasicBasedOnReference)
                        {
                            // When the table is based on an SDT level, the same conditional form
                            // is built. For example, Lines.Locked becomes Lines.Locked ?
                            // Lines.Lines.Locked.
                            if ((grid.TableBasedOn as BasicBasedOnReference).SDTItemReference.GetItem() is SDTLevel)
                            {
                                SDTLevel itemSDTLevel = (SDTLevel)(grid.TableBasedOn as BasicBasedOnReference).SDTItemReference.GetItem();
                                BasedOnAttribute.FromString(itemSDTLevel.BasedOn.ToString(), out wpKey, out instance);
                                lockAttribute = lockAttribute + " ? " + grid.LevelGridSDT.Name + "." + lockAttribute;
                            }
                            else
                            {
                                // A key is taken from the table's object key only when the table
                                // has a defined attribute reference; otherwise wpKey stays null.
                                string wpString = grid.TableBasedOn != null && grid.TableBasedOn.AttributeReference.IsDefined() ? grid.TableBasedOn.ObjKey.ToString() : null;
                                wpKey = string.IsNullOrEmpty(wpString) ? null : Jalnora.Architecture.Common.Objects.BasedOnAttribute.GetEntityKeyFromWPItem(wpString);
                                if (wpKey != null)
                                {
                                    // When the table key matches this node's WPKey, the expression
                                    // is negated, for example Not Lines.Locked. A different key
                                    // leaves the expression unchanged.
                                    if (wpKey.ToString() == WPKey.ToString())
                                    {
                                        lockAttribute = "Not " + lockAttribute;
                                    }
                                }
                                else
                                {
                                    // Without a key, the expression takes the same conditional
                                    // form as in the level-based cases.
                                    lockAttribute = lockAttribute + " ? " + grid.LevelGridSDT.Name + "." + lockAttribute;
                                }
                            }
                        }
                    }
                }
            }
            return lockAttribute;
        }

        /// <summary>
        /// Gets the already defined variable definition.
        /// </summary>
        /// <returns></returns>
        public virtual FormVariableDefinition GetAlreadyDefinedVariableDefinition()
        {
            // The base node reports no predefined variable definition; subclasses can override
            // this to supply one.
            return null;
        }

        /// <summary>
        /// Gets the Default Value for SDT Varibale Control
        /// </summary>
        /// <returns></returns>
        internal string GetDefaultValue()
        {
            // The default value is worked out from this node, its parent and its DefaultValue
            // setting for the form-create initialisation stage.
            BaseDesignerNode parent = NodeHelpers.GetParent(this);
            NodeInfo nodeInfo = new NodeInfo(this, parent, DefaultValue, false);
            string defaultValue = new CompleteDefaultValueHelper().GetCompleteDefaultValue(nodeInfo, InitValues.FormCreate, 0);
            return defaultValue;
        }

        /// <summary>
        /// Gets a value indicating whether [can be default].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [can be default]; otherwise, <c>false</c>.
        /// </value>
        public bool CanBeDefault
        {
            get
            {
                // The result depends only on BasedOn being set, not on whether it resolves to an
                // SDT item.
                return (BasedOn != null);
            }
        }

        /// <summary>
        /// Gets a value indicating whether [is style class normal].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [is style class normal]; otherwise, <c>false</c>.
        /// </value>
        public bool IsStyleClassNormal
        {
            // True only when the theme returns null, so an empty class name still counts as not
            // normal.
            get { return null == FormGenerator.GenerateControlTheme.TableNonVisibleAttributeClassName(); }
        }

        /// <summary>
        /// Gets the level SDT grid variable.
        /// </summary>
        /// <returns></returns>
        public string GetLevelSDTGridVariable()
        {
            // Only direct children whose exact runtime type is LevelPathNode match, so subclasses
            // are skipped. The first match wins, and null is returned when none is found.
            BaseDesignerNode grid = GetGridNode(this);
            for (int i = 0; i < grid.Children.Count; i++)
            {
                if ((grid.Children[i].GetType() == typeof(LevelPathNode)))
                {
                    LevelPathNode n = ((LevelPathNode)(grid.Children[i]));
                    return WebLayoutHelper.ParseQuotesInText(n.VariableName());
                }
            }
            return null;
        }

        /// <summary>
        /// Regenerate SDT with the fake validations included
        /// </summary>
        public void RegenerateSDTWithFakeAttributes()
        {
            // Nothing happens outside a grid, under a grid that is not a BaseGridNode, or when the
            // grid has no SDT. The regeneration itself is done by the grid's SDT.
            BaseDesignerNode grid = GetGridNode(this);
            if (grid != null)
            {
                if (grid is BaseGridNode)
                {
                    BaseGridNode gridNode = (BaseGridNode)grid;
                    if (gridNode.GridSDT != null)
                    {
                        gridNode.GridSDT.RegenerateSDTWithFakeAttributes();
                    }
                }
            }
        }
        #endregion

        #region INoSkip Members
        /// <summary>
        /// Descartar generacion
        /// </summary>
        /// <param name="context"></param>
        /// <returns></returns>
        public bool NoSkip(object context)
        {
            // The context argument is ignored; the decision rests entirely on SDTNodeHelper's view
            // of this node.
            return SDTNodeHelper.NoSkip(this);
        }

        #endregion

        /// <summary>
        /// Gets the constraint context for KnowBasedColumn.
        /// </summary>
        /// <returns></returns>
        public Constraint GetKnowBasedColumnConstraintContext()
        {
            // The constraint holds a single equality condition between the AttGetTypeCondState
            // variable and a quoted literal.
            Constraint ctx = new Constraint();
            ctx.Add(new ConditionEqual("&AttGetTypeCondState", "'AttributeOrBC'"));
            return ctx;
        }

        #region IGridItem Members

        public string GetFQN()
        {
            // The unqualified name is returned as is, with no grid or level prefix added.
            return UnqualifiedName;
        }

        #endregion

        /// <summary>
        /// Gets a list of available conditional classes on this node.
        /// </summary>
        /// <returns>List of conditional classes available on this node.</returns>
        public List<ConditionalClass> GetAvailableConditionalClasses()
        {
            List<ConditionalClass> CompleteList = new List<ConditionalClass>();
            // A node whose model part is not an SDT returns the conditional classes configured for
            // its containing web panel.
            if (!(this.ModelPart is SDT))
            {
                return WebPanelDesignerSettings.Get(WebPanelHelper.GetWebPanel(this).ModelPart).AvailableConditionalClasses;
            }

            WebPanelDesignerSettings wpSettings = WebPanelDesignerSettings.Get(this.ModelPart);
            // When a required symbol is configured, its theme class is added first, ahead of the
            // field classes.
            if (wpSettings.RequiredSymbol != null)
            {
                CompleteList.Add(new ConditionalClass() { Class = wpSettings.RequiredSymbolTheme.Name, Layout = Messages.PELRETECSymbolClass });
            }

            // Each SDT item and level adds three classes built from its column name C: C,
            // Is-Empty-C and Is-Filled-C. So n items give 3n entries, plus one if the required
            // symbol class was added.
            foreach (SDTItem sdtItem in ((SDT)this.ModelPart).GetAllNodes().GetAllSDTItemsAndLevels())
            {
                CompleteList.Add(new ConditionalClass() { Class = SDTAttributesFormatter.GetColumnName(sdtItem, ((SDT)this.ModelPart).Root), Layout = Messages.PELRETECFieldClass });
                CompleteList.Add(new ConditionalClass() { Class = "Is-Empty-" + SDTAttributesFormatter.GetColumnName(sdtItem, ((SDT)this.ModelPart).Root), Layout = string.Format(Messages.PELRETECFieldIsEmptyClass, sdtItem.Name) });
                CompleteList.Add(new ConditionalClass() { Class = "Is-Filled-" + SDTAttributesFormatter.GetColumnName(sdtItem, ((SDT)this.ModelPart).Root), Layout = string.Format(Messages.PELRETECFieldIsFilledClass, sdtItem.Name) });
            }
            return CompleteList;
        }
    }
}
