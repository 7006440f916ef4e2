/*
 * Models a free-style grid in the web panel designer and turns it into web form markup. It exposes
 * a column count plus one override per screen size, and decides those properties' defaults and
 * visibility. The variable, SDT variable, attribute and in-row action collections are each built
 * by searching the FreeStyleSectionNode child, keeping only elements that are not inside a nested
 * Grid and whose FreeStyleGrid ancestor check points back to this node. The refresh, combo loading
 * and grid key code then read those collections. Both markup builders, classic and responsive,
 * start from GetPropertiesForGridControl, so drag/drop, base table, SDT collection and
 * check-variable decisions are shared.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// The designer registers the node as "FreeStyleGrid", shows its internal name under the label
    /// "Name", and builds its caption from InternalName, which InternalCaption below mirrors.
    /// </summary>
    [NodeDefinition("FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "Name", CaptionProperties = "InternalName")]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue, INodeIsVisibleProperty
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public FreeStyleGridNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart)
            : base(parent, formDesignerPart)
        { }

        #region Truco para q la caption salga del internalName 
        public override string InternalCaption
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Uses the internal name as the caption whenever one is set; only a null or empty
                // InternalName falls back to the base caption.
                if (String.IsNullOrEmpty((string)this.InternalName))
                    return (string)base.InternalCaption;
                else
                    return (string)this.InternalName;
            }
        }
        #endregion

        #region Properties

        /// <summary>
        /// Base column count; with no stored value the declared default is 1, and the four
        /// size-specific properties below inherit it through GetDefaultValue.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [DefaultValue(1)]
        public int Columns
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("Columns"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Columns", value); }
        }
        
        /// <summary>
        /// Per-size override of Columns; the default and visibility resolvers named here are
        /// answered by GetDefaultValue and IsVisibleProperty in this class.
        /// </summary>
        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsExtraSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("ColumnsExtraSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ColumnsExtraSmall", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsSmall
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("ColumnsSmall"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ColumnsSmall", value); }
        }


        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsMedium
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("ColumnsMedium"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ColumnsMedium", value); }
        }

        [NodePropertyDefinition]
        [Category("Appearance")]
        [BaseDesignerNodeDefaultValueResolver("Columns")]
        [BaseDesignerNodeVisibleResolver("OnParentChange")]
        public int ColumnsLarge
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return this.GetPropertyValue<int>("ColumnsLarge"); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("ColumnsLarge", value); }
        }

        /// <summary>
        /// The Theme class is fetched through GetClassType rather than a plain property read, and
        /// both markup builders fall back to an empty string when it is null.
        /// </summary>
        [Category("Appearance")]
        [Description("Class")]
        [DefaultValue("FreeStyleGrid_WPB")]
        [BaseClassType(BaseClassTypesEnum.NonSpecificTransactionProperties)]
        [NodePropertyDefinition]
        // Se agrega el visibleResolver porque cuando esta en true el Scroll y seteo la theme en autoresize = false, setea
        // la Theme a none y me tira error el build
        [BaseDesignerNodeVisibleResolver("Scroll")]
        public override ClassType Theme
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return (ClassType)GetClassType(this, "Theme"); }

            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this.SetPropertyValue("Theme", value); }
        }
        #endregion

        #region INodeGetDefaultValue Members

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            // The four size-specific column properties have no fixed default: they take the
            // current Columns value, so with Columns = 3 an unset ColumnsSmall reads as 3. Every
            // other property is delegated to the base class.
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":
                    value = base.GetPropertyValue<int>("Columns");
                    return true;
                default:
                    value = null;
                    // value is cleared first because the base call is what actually fills it for
                    // every property not handled above.
                    return base.GetDefaultValue(propertyName, properties, out value);
            }
        }
        #endregion

        #region INodeANameIsVisibleProperty Members
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            // The size-specific column properties are only shown when the root web form node uses
            // the Default web form generator; all other properties follow the base rules.
            switch (propertyName)
            {
                case "ColumnsExtraSmall":
                case "ColumnsSmall":
                case "ColumnsMedium":
                case "ColumnsLarge":

                    return (this.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.Default;

                default:
                    return base.IsVisibleProperty(propertyName, propertyBag);
            }
        }
        #endregion

        #region GenerateSelectionSummaryBasedOnContent
        /// <summary>
        /// Builds a selection summary whose name derives from this grid's name. It adds one summary
        /// field per grid item, in GridItems order, each pointing back to the item by its internal
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummaryNode;
            selectionSummaryNode = new SelectionSummaryNode(this, this.FormDesignerPart);
            selectionSummaryNode.CandidateInternalName = this.InternalName + "_SelectionSummary";
            // The candidate name is handed to the designer part to settle the final name, so the
            // summary does not simply keep "<name>_SelectionSummary" if that is taken.
            this.FormDesignerPart.SetNewInternalName(selectionSummaryNode);
            selectionSummaryNode.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            SelectionSummaryFieldNode field = null;
            foreach (IGridItem gridItem in GridItems)
            {
                field = new SelectionSummaryFieldNode(selectionSummaryNode, this.FormDesignerPart);
                field.GridFieldName = gridItem.InternalName;
                selectionSummaryNode.Children.Add(field);
            }
            return selectionSummaryNode;
        }
        #endregion

        #region GridVariables
        /// <summary>
        /// Collects the Variable nodes that belong directly to this free-style grid. The result is
        /// empty when the grid has no FreeStyleSectionNode child.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Starts as an empty list so the loop below runs zero times when no section
                // exists.
                IEnumerable<BaseDesignerNode> verifyVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> result = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    verifyVariables = section.SelectElements(".//Variable");
                }
                foreach (VariableNode clearVariable in verifyVariables)
                {
                    //Se asegura q no hayan variables en un grid en el freestyle
                    if (clearVariable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        //Se asegura q sean del freestyle en q se encuentran
                        IBaseCollection<BaseDesignerNode> freestylegrids = clearVariable.SelectElements("ancestor::FreeStyleGrid");
                        // A variable is kept only when the last entry of its FreeStyleGrid
                        // ancestor list is this node, which separates this grid's variables from
                        // those of another free-style grid around or inside it.
                        if (freestylegrids[freestylegrids.Count - 1] == this)
                        {
                            result.Add(clearVariable);
                        }
                    }
                }
                return result;
            }
        }
        #endregion

        #region Grid SDTVariables
        /// <summary>
        /// Same filtering as GridVariables, but applied to SDTVariable elements: it excludes
        /// anything under a Grid ancestor and keeps only items whose last FreeStyleGrid ancestor is
        /// this node.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> verifyVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> result = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    verifyVariables = section.SelectElements(".//SDTVariable");
                }
                foreach (SDTVariableNode clearVariable in verifyVariables)
                {
                    //Se asegura q no hayan variables en un grid en el freestyle
                    if (clearVariable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        //Se asegura q sean del freestyle en q se encuentran
                        IBaseCollection<BaseDesignerNode> freestylegrids = clearVariable.SelectElements("ancestor::FreeStyleGrid");
                        if (freestylegrids[freestylegrids.Count - 1] == this)
                        {
                            result.Add(clearVariable);
                        }
                    }
                }
                return result;
            }
        }
        #endregion

        #region Grid Attributes
        /// <summary>
        /// Same filtering as GridVariables, but applied to Attribute elements;
        /// AppendSpecificGridRefreshCode consumes the result.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                IEnumerable<BaseDesignerNode> verifyVariables = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> result = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    verifyVariables = section.SelectElements(".//Attribute");
                }
                foreach (AttributeNode clearVariable in verifyVariables)
                {
                    //Se asegura q no hayan variables en un grid en el freestyle
                    if (clearVariable.SelectSingleElement("ancestor::Grid") == null)
                    {
                        //Se asegura q sean del freestyle en q se encuentran
                        IBaseCollection<BaseDesignerNode> freestylegrids = clearVariable.SelectElements("ancestor::FreeStyleGrid");
                        if (freestylegrids[freestylegrids.Count - 1] == this)
                        {
                            result.Add(clearVariable);
                        }
                    }
                }
                return result;
            }
        }
        #endregion

        #region Grid In Grid Actions
        /// <summary>
        /// Shared ownership test used by NeedGenerateGridKey. A node qualifies only when it has no
        /// Grid ancestor and the last FreeStyleGrid in its ancestor list is this node.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if (node.SelectSingleElement("ancestor::Grid") == null)
            {
                //Se asegura q sean del freestyle en q se encuentran
                IBaseCollection<BaseDesignerNode> freestylegrids = node.SelectElements("ancestor::FreeStyleGrid");
                if (freestylegrids[freestylegrids.Count - 1] == this)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Gathers the actions and combos that act on a row of this grid. Membership is decided by
        /// each node's GetGridIfIsInRowGridAction, not by the ancestor test.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                BaseCollection<IInitialize> actions = new BaseCollection<IInitialize>();
                FreeStyleSectionNode section = this.GetChildByType<FreeStyleSectionNode>();
                if (section != null)
                {
                    // The union query returns Action and Combo elements together, so both kinds
                    // are handled in one pass.
                    foreach (IInitialize node in section.SelectElements(".//Action | .//Combo"))
                    {
                        //Agrego un pedacito para que no me ingrese en este if al combo q tenga actions
                        if (node is ActionNode)
                        {
                            // Actions nested inside a combo are skipped because the combo itself
                            // is collected in the else branch, and collecting both would duplicate
                            // work.
                            if (!(node.IParent is ComboNode))
                            {
                                ActionNode genericAction = (ActionNode)node;
                                if (this == genericAction.GetGridIfIsInRowGridAction)
                                {
                                    actions.Add(node);
                                }
                            }
                        }
                        else
                        {
                            ComboNode comboNode = (ComboNode)node;
                            if (this == comboNode.GetGridIfIsInRowGridAction)
                            {
                                actions.Add(node);
                            }
                        }
                    }
                }
                return actions;
            }
        }
        #endregion


        #region HandlesOrderSelectionInGrid
        /// <summary>
        /// Free-style grids never offer order selection, so callers skip that handling.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }
        #endregion
        #region Grid GeneratorCodeOverrides

        /// <summary>
        /// Free-style grids need no extra load code beyond what the base grid generates.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificLoadCode(StringBuilder sb)
        {

        }

        /// <summary>
        /// Adds per-row refresh code for this grid's own children: visibility setup for each owned
        /// variable, then free-style refresh code for each owned attribute, in that order.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void AppendSpecificGridRefreshCode(StringBuilder sb)
        {
            //Lo hago por si un hijo de freestyle tiene el refresqueo
            foreach (VariableNode variable in this.GridVariables)
            {
                variable.AppendVisibilityInitializationCode(sb);
            }
            foreach (AttributeNode attribute in this.GridAttributes)
            {
                attribute.AppendFreeStyleRefreshCode(sb);
            }
        }

        /// <summary>
        /// Free-style grids emit no check-all code; ShouldGenerateNewCheckAll also returns false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void GenerateCheckAllCode(StringBuilder sb)
        {
            //No genera info algunassss
        }
        #endregion

        #region Grid WebFormGeneration
        /// <summary>
        /// Runtime column selection does not apply to a free-style grid, so an empty string is
        /// emitted.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string getRuntimeColumnSelectionWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the classic markup. It opens a free-style grid, places an optional selection
        /// checkbox cell, then renders every IWebFormGenerator child of the section into one table
        /// cell before closing the grid.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GridWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb = new StringBuilder();
            Dictionary<string, object> props;
            bool addCheckVariable;

            // Must run before the begin tag so that props and the checkbox decision are available.
            GetPropertiesForGridControl(out props, out addCheckVariable);

            // Uses the single Columns value here; the per-size column counts are only passed in
            // the responsive abstract form.
            sb.Append(WebForm.BeginFreeStyleGrid(base.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : String.Empty, maxRows, this.Columns, conditions, orders, 1, 0, props));
            // When any multirow feature is active, the ItemSelected variable gets its own left
            // cell and a second cell is opened for the content. Otherwise the content takes a
            // single cell.
            if (addCheckVariable)
            {
                sb.Append("<TR><TD align=\"left\" valign=\"top\" >");
                sb.Append(WebForm.Variable(base.GetVariableNameFromId("ItemSelected")));
                sb.Append("</TD><TD>");
            }
            else
            {
                sb.Append("<TR><TD>");
            }
            // Children that do not implement IWebFormGenerator are silently skipped.
            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IWebFormGenerator)
                {
                    sb.Append(((IWebFormGenerator)node).GetWebForm(webFormPart));
                }
            }
            sb.Append("</TD></TR>");

            sb.Append(WebForm.EndFreeStyleGrid());
            return sb.ToString();
        }

        /// <summary>
        /// Builds the grid control properties shared by both markup builders and reports whether a
        /// per-row selection checkbox is needed.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void GetPropertiesForGridControl(out Dictionary<string, object> props, out bool addCheckVariable)
        {
            bool hasMultirow, hasMultirowActions, hasMultirowSelection;

            props = new Dictionary<string, object>();
            this.HasMultirrow(out hasMultirow, out hasMultirowActions, out hasMultirowSelection);

            #region AllowDrag / AllowDrop
            // Multiple-selection drag and drop forces both AllowDrag and AllowDrop on. Otherwise
            // each flag is added only when set, so absent keys mean false. Each key is added at
            // most once, so Add cannot throw on a duplicate.
            if (this.HasMultipleSelectionDragAndDrop())
            {
                props.Add("AllowDrag", true);
                props.Add("AllowDrop", true);
            }
            else
            {
                if (this.AllowDrag)
                    props.Add("AllowDrag", true);
                if (this.AllowDrop)
                    props.Add("AllowDrop", true);
            }
            #endregion

            #region IDE Base Table

            // The base table is passed only for grids that use a base table and have a base
            // transaction set.
            if (this.BaseTrn != null && this.GridType == GridType_Enum.WithBaseTable)
            {
                // Paso la tabla base del Grid como propiedad que va a servir pra mostrar los campos
                // del Grid en el IDE
                props.Add("ControlBaseTable", this.BaseTrn.GetFullQualifiedName(this.FormDesignerPart.Model));
            }
            #endregion
            if (this.GridType == GridType_Enum.SDTGrid)
            {
                // Paso la colección del SDT para el IDE
                props.Add("collection", GetSDTCollection());
            }
            // A checkbox is needed when any one of the three multirow flags returned by
            // HasMultirrow is true.
            addCheckVariable = hasMultirow | hasMultirowActions | hasMultirowSelection;
        }
        #endregion

        #region Grid Abstract WebFormGeneration

        /// <summary>
        /// No runtime column selection is generated in the abstract form either.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetRuntimeColumnSelectionAbstractWebForm(WebFormPart webFormPart)
        {
            return string.Empty;
        }

        /// <summary>
        /// Produces the responsive layout. The grid tag wraps a full-width table whose first row
        /// holds the optional checkbox cell and a responsive table with one row per
        /// abstract-renderable child. An optional second row holds the pop-over controls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetGridAbstractWebForm(WebFormPart webFormPart, string orders, string conditions, int maxRows)
        {
            StringBuilder sb;
            Dictionary<string, object> props;
            bool addCheckVariable;

            sb = new StringBuilder();

            GetPropertiesForGridControl(out props, out addCheckVariable);

            // Indexer assignment is used because these keys are added on top of the shared props;
            // unlike Add, it would not throw if a key were already present.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = this.Columns;
            props["multi_columns_xs"] = this.ColumnsExtraSmall;
            props["multi_columns_sm"] = this.ColumnsSmall;
            props["multi_columns_md"] = this.ColumnsMedium;
            props["multi_columns_lg"] = this.ColumnsLarge;

            // grid begin tag
            sb.Append(WebLayoutHelper.BeginGrid(base.GetControlNameFromId("Grid"), this.Theme != null ? this.Theme.ToString() : string.Empty, maxRows, conditions, orders, props));
            // The container table and the inner responsive table take names derived from this
            // grid's control id, so several free-style grids on one form get distinct names.
            sb.Append(WebLayoutHelper.BeginTable(base.GetControlNameFromId("FreeStyleContainerTable"), "LanviRaTable_FullWidth"));
            sb.Append(WebLayoutHelper.BeginTableRow());

            // check
            if (addCheckVariable)
            {
                // The checkbox cell class comes from the designer settings, and the label is
                // hidden so only the box renders.
                WebPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> adic_properties = new Dictionary<string, object>();
                adic_properties["labelPosition"] = "None";
                sb.Append(WebLayoutHelper.BeginTableCell("", settings.CheckBoxCellFreeStyleClass));
                sb.Append(WebLayoutHelper.Variable(base.GetVariableNameFromId("ItemSelected"), null, null, null, adic_properties));
                sb.Append(WebLayoutHelper.EndTableCell());
            }

            // Genero los render de cada contenedor o FreeStyle
            sb.Append(WebLayoutHelper.BeginTableCell());
            sb.Append(WebLayoutHelper.BeginResponsiveTable(null, base.GetControlNameFromId("MainFreeStyleResponsiveTable"), null));
            // Each child that supports abstract generation gets its own row and cell inside the
            // responsive table; other children are skipped.
            foreach (BaseDesignerNode node in this.GetChildByType<FreeStyleSectionNode>().Children)
            {
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append(WebLayoutHelper.BeginTableRow());
                    sb.Append(WebLayoutHelper.BeginTableCell());
                    sb.Append(((IAbstractWebFormGenerator)node).GetAbstractWebForm(webFormPart));
                    sb.Append(WebLayoutHelper.EndTableCell());
                    sb.Append(WebLayoutHelper.EndTableRow());
                }
            }
            sb.Append(WebLayoutHelper.EndResponsiveTable());
            sb.Append(WebLayoutHelper.EndTableCell());
            sb.Append(WebLayoutHelper.EndTableRow());

            // Pop-over controls are emitted only when the helper says this grid needs them. They
            // sit in their own row inside a section named PopOverControlsContainer.
            if (PopOverHelper.ShouldGeneratePopOverControls(this))
            {
                sb.Append(WebLayoutHelper.BeginTableRow());
                sb.Append(WebLayoutHelper.BeginTableCell("", ""));
                sb.AppendLine(WebLayoutHelper.BeginSection("PopOverControlsContainer", "LanviRaTable_Invisible"));
                sb.Append(PopOverHelper.GetAbstractPopOverControls(this, this.FormDesignerPart.Model));
                sb.AppendLine(WebLayoutHelper.EndSection());
                sb.Append(WebLayoutHelper.EndTableCell());
                sb.Append(WebLayoutHelper.EndTableRow());
            }
            sb.Append(WebLayoutHelper.EndTable());

            // grid end tag
            sb.Append(WebLayoutHelper.EndGrid());
            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// Free-style grids never use the newer check-all mechanism.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        /// <summary>
        /// Appends load-event initialization for the combos found by InGridActions; in-row actions
        /// that are not combos are left out here.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override void LoadComboActions(StringBuilder sb)
        {
            foreach (IInitialize item in InGridActions.Where(
                n =>
                n is ComboNode
                ))
            {
                sb.Append(item.Initialize(string.Empty, Event_Type.Load, null));
            }
        }

        /// <summary>
        /// Lazily yields the owned grid variables that are a selected key or must appear in the
        /// selected grid. Because it is an iterator, GridVariables is only evaluated when the
        /// result is enumerated.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach (IGridVariableNode node in this.GridVariables)
            {
                if (node.IsSelectedKey() || node.ShouldShowInSelectedGrid())
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// Decides whether a row key must be generated, checking in a fixed order where the first
        /// match wins.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Nested grids never get a key, even when ForceMultirow is set, because this check
                // comes first.
                if (IsNestedGrid)
                {
                    return false;
                }
                if (ForceMultirow)
                {
                    return true;
                }
                // An action with conditional confirmation needs a row key, but only when it
                // belongs to this grid and not to a nested grid or another free-style grid.
                foreach (ActionNode action in this.SelectElements(".//Action[@Confirm = \"Conditional\"]"))
                {
                    if (PertainsToThisFreestyle(action))
                    {
                        return true;
                    }
                }

                // Without forced multirow or a conditional action, the key depends only on whether
                // new row selection is generated.
                return this.ShouldGenerateNewRowSelection();
            }

        }
    }
}
