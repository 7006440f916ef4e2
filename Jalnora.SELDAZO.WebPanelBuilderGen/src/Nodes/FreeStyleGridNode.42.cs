/*
 * Defines the designer node for a free-style grid in a web panel. It stores the column counts and
 * theme as node properties, gathers the variables, SDT variables, attributes and in-row actions
 * that belong to the grid, and writes the grid's markup. Items are found by searching the child
 * free-style section. An item is kept only when it is not inside a Grid and its last FreeStyleGrid
 * ancestor is this node, so each nested free-style grid claims its own items. GridWebForm writes
 * classic table markup and GetGridAbstractWebForm writes the responsive layout; both take
 * drag-and-drop, base-table and collection settings from GetPropertiesForGridControl. Several
 * base-class hooks are overridden here to do nothing or to return false, null or empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using LanviRa.UITypeEditors;
using System.ComponentModel;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using LanviRa.Resources;
using Jalnora.Architecture.Common;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers.PopOver;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Registers the node under the name "FreeStyleGrid", the same name the ancestor::FreeStyleGrid
    /// searches below use. The caption is taken from InternalName, and the node manages its own
    /// children set.
    /// </summary>
    [NodeDefinition( "FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof( LanviRa.Resources.Icons ), 
        InternalNameDescription = "Name", InternalNameVisible = true, CaptionProperties = "InternalName", ManagesChildrenSet = true )]
    public class FreeStyleGridNode : BaseGridNode, INodeGetDefaultValue
    , INodeIsVisibleProperty
    {
        public FreeStyleGridNode( BaseDesignerNode parent, Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart )
            : base( parent, formDesignerPart )
        {
        }

        /// <summary>
        /// The actions container is the first ActionsNode child found by GetChildByType.
        /// </summary>
        public override ActionsNode IWebFormActionsContainer
        {
            get { return GetChildByType<ActionsNode>(); }
        }

        /// <summary>
        /// This grid produces no standard actions subroutine, and StandardActionSubroutineCode
        /// returns null to match, so callers should check this flag before using that code.
        /// </summary>
        public override bool GenerateStandardActionsSubroutine()
        {
            return false;
        }

        public override string StandardActionSubroutineCode()
        {
            return null;
        }

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when InternalName is null or empty. For example,
                // an unnamed grid shows the base caption, while one named "Products" shows
                // "Products".
                return ( (string.IsNullOrEmpty( InternalName )) ? (string)base.InternalCaption : (string)InternalName);
            }
        }

        /// <summary>
        /// Default for Columns. Through GetDefaultValue it is also where the four per-size counts
        /// start.
        /// </summary>
        const int DEFAULT_COLUMNS = 1;

        /// <summary>
        /// Columns is the column count passed to both markup writers: as the Columns argument in
        /// classic markup and as MaxCols in responsive markup.
        /// </summary>
        [Category( "Appearance" )]
        [DefaultValue( DEFAULT_COLUMNS )]
        [NodePropertyDefinition]
        public int Columns
        {
            get { return GetPropertyValue<int>( "Columns" ); }
            set { SetPropertyValue( "Columns", value ); }
        }

        /// <summary>
        /// Each per-size count names Columns in its default-value resolver, so until it is set it
        /// follows Columns; GetDefaultValue carries out that fallback. IsVisibleProperty hides all
        /// four unless the root form uses the SELDAZO generator, and the attribute asks for
        /// visibility to be resolved again on parent change.
        /// </summary>
        [Category( "Appearance" )]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver( "Columns" )]
        [BaseDesignerNodeVisibleResolver( BaseDesignerNodeVisibleResolverAttribute.BaseDesignerNodeVisibleResolverMethodAttributesEnum.OnParentChange )]
        public int ColumnsExtraSmall
        {
            get { return GetPropertyValue<int>( "ColumnsExtraSmall" ); }
            set { SetPropertyValue( "ColumnsExtraSmall", value ); }
        }

        /// <summary>
        /// Same default and visibility rules as ColumnsExtraSmall; written as multi_columns_sm in
        /// the responsive markup.
        /// </summary>
        [Category( "Appearance" )]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver( "Columns" )]
        [BaseDesignerNodeVisibleResolver( BaseDesignerNodeVisibleResolverAttribute.BaseDesignerNodeVisibleResolverMethodAttributesEnum.OnParentChange )]
        public int ColumnsSmall
        {
            get { return GetPropertyValue<int>( "ColumnsSmall" ); }
            set { SetPropertyValue( "ColumnsSmall", value ); }
        }

        /// <summary>
        /// Same rules again; written as multi_columns_md in the responsive markup.
        /// </summary>
        [Category( "Appearance" )]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver( "Columns" )]
        [BaseDesignerNodeVisibleResolver( BaseDesignerNodeVisibleResolverAttribute.BaseDesignerNodeVisibleResolverMethodAttributesEnum.OnParentChange )]
        public int ColumnsMedium
        {
            get { return GetPropertyValue<int>( "ColumnsMedium" ); }
            set { SetPropertyValue( "ColumnsMedium", value ); }
        }

        /// <summary>
        /// Same rules again; written as multi_columns_lg in the responsive markup.
        /// </summary>
        [Category( "Appearance" )]
        [NodePropertyDefinition]
        [BaseDesignerNodeDefaultValueResolver( "Columns" )]
        [BaseDesignerNodeVisibleResolver( BaseDesignerNodeVisibleResolverAttribute.BaseDesignerNodeVisibleResolverMethodAttributesEnum.OnParentChange )]
        public int ColumnsLarge
        {
            get { return GetPropertyValue<int>( "ColumnsLarge" ); }
            set { SetPropertyValue( "ColumnsLarge", value ); }
        }

        /// <summary>
        /// Default theme class name, applied to Theme through its DefaultValue attribute.
        /// </summary>
        const string DEFAULT_THEME = "FreeStyleGrid_WPB";

        /// <summary>
        /// Theme is read through GetClassType rather than GetPropertyValue. Both markup writers use
        /// its ToString, or an empty string when it is null.
        /// </summary>
        [Category( "Appearance" )]
        [DefaultValue( DEFAULT_THEME )]
        [NodePropertyDefinition]
        [Description( "Class" )]
        [BaseDesignerNodeVisibleResolver( BaseDesignerNodeVisibleResolverAttribute.BaseDesignerNodeVisibleResolverMethodAttributesEnum.OnLoadOrPropertySet, Properties = new string[] { "Scroll" } ) ]
        [BaseClassType( Jalnora.SELDAZO.ObjectDesigner.Types.Options.BaseClassTypesEnum.GridTableScroll )]
        public override ClassType Theme
        {
            get { return (ClassType)GetClassType( this, "Theme" ); }
            set { SetPropertyValue( "Theme", value ); }
        }

        #region INodeGetDefaultValue Members
        
        /// <summary>
        /// For the four per-size counts, the default is the current Columns value; for example,
        /// Columns 3 with ColumnsSmall never set gives 3. A boxed int is never null, so those names
        /// return true without asking the base class. Every other name leaves value null and is
        /// passed to base.GetDefaultValue.
        /// </summary>
        public override bool GetDefaultValue( string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value )
        {
            // Reset so the null check after the switch can tell whether a case matched.
            value = null;
            switch ( propertyName )
            {
                //ColumnsLarge, ColumnsMedium, ColumnsSmall and ColumnsExtraSmall
                case ( "ColumnsLarge" ):
                case ( "ColumnsMedium" ):
                case ( "ColumnsSmall" ):
                case ( "ColumnsExtraSmall" ):
                {
                    value = GetPropertyValue<int>( "Columns" );
                    break;
                }
            }
            if ( value == null )
            {
                return base.GetDefaultValue( propertyName, properties, out value );
            }
            return true;            
        }

        #endregion

        #region INodeIsVisibleProperty Members

        /// <summary>
        /// The per-screen-size column counts are shown only when the root web form uses the
        /// SELDAZO generator, because only the responsive markup reads them.
        /// </summary>
        public override bool IsVisibleProperty( string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag )
        {
            switch ( propertyName )
            {
                //ColumnsLarge, ColumnsMedium, ColumnsSmall and ColumnsExtraSmall
                case ( "ColumnsLarge" ):
                case ( "ColumnsMedium" ):
                case ( "ColumnsSmall" ):
                case ( "ColumnsExtraSmall" ):
                {
                    // Compares the root element, taken as a WebFormNode, with
                    // WebFormGenerators_Enum.SELDAZO. Every other property falls to the default
                    // branch and uses the base rule.
                    return ( FormDesignerPart.RootElement as WebFormNode ).WebFormGenerator == WebFormGenerators_Enum.SELDAZO;
                }
                default:
                {
                    return base.IsVisibleProperty( propertyName, propertyBag );
                }
            }
        }

        #endregion

        /// <summary>
        /// Builds a selection summary node rendered as a grid, with one SelectionSummaryFieldNode
        /// per grid item, in GridItems order, each pointing at the item's InternalName. The
        /// candidate name is this grid's name plus "_SelectionSummary" (for example "Products"
        /// gives "Products_SelectionSummary"). That name is handed to SetNewInternalName before any
        /// fields are added.
        /// </summary>
        internal override SelectionSummaryNode GenerateSelectionSummaryBasedOnContent()
        {
            SelectionSummaryNode selectionSummary = new SelectionSummaryNode( this, FormDesignerPart );
            selectionSummary.CandidateInternalName = ( (string)InternalName ) + "_SelectionSummary";
            FormDesignerPart.SetNewInternalName( selectionSummary );
            selectionSummary.GridSummaryRender = SelectionSummaryNode.GridSummaryRender_Enum.Grid;
            foreach (IGridItem item in GridItems) 
            {
                SelectionSummaryFieldNode field = new SelectionSummaryFieldNode( selectionSummary, FormDesignerPart );
                field.GridFieldName = item.InternalName;
                selectionSummary.Children.Add( field );
            }

            return selectionSummary;
        }

        #region GridVariables - GridSDTVariables - GridAttributes & InGridActions

        /// <summary>
        /// Rebuilt on every read. It collects each Variable under the FreeStyleSection child, drops
        /// any that sit inside a Grid, and keeps a variable only when the last entry in its
        /// FreeStyleGrid ancestor list is this node. As a result, a variable inside a nested
        /// free-style grid is claimed by one grid only.
        /// </summary>
        internal override BaseCollection<IGridVariableNode> GridVariables
        {
            get
            {
                // Starts as an empty list, so the loop runs zero times and an empty collection is
                // returned when there is no section.
                IEnumerable<BaseDesignerNode> tmp = new List<BaseDesignerNode>();
                BaseCollection<IGridVariableNode> ret = new BaseCollection<IGridVariableNode>();
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if ( freeStyleSection != null )
                    tmp = freeStyleSection.SelectElements( ".//Variable" );
                foreach ( VariableNode node in tmp )
                {
                    if ( node.SelectSingleElement( "ancestor::Grid" ) == null )
                    {
                        Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> tmpFreeStyleGridNodes = node.SelectElements( "ancestor::FreeStyleGrid" );
                        if ( tmpFreeStyleGridNodes[tmpFreeStyleGridNodes.Count - 1] == this )
                        {
                            ret.Add( node );
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Applies the same ownership rule as GridVariables, this time to SDTVariable elements, and
        /// is also rebuilt on every read.
        /// </summary>
        internal override BaseCollection<IGridSDTVariableNode> GridSDTVariables
        {
            get
            {
                IEnumerable<BaseDesignerNode> tmp = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> ret = new BaseCollection<IGridSDTVariableNode>();
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if ( freeStyleSection != null )
                    tmp = freeStyleSection.SelectElements( ".//SDTVariable" );
                foreach ( SDTVariableNode node in tmp )
                {
                    if ( node.SelectSingleElement( "ancestor::Grid" ) == null )
                    {
                        Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> tmpFreeStyleGridNodes = node.SelectElements( "ancestor::FreeStyleGrid" );
                        if ( tmpFreeStyleGridNodes[tmpFreeStyleGridNodes.Count - 1] == this )
                        {
                            ret.Add( node );
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Applies the same ownership rule to Attribute elements. AppendSpecificGridRefreshCode
        /// reads this result on each refresh.
        /// </summary>
        internal override BaseCollection<IGridAttributeNode> GridAttributes
        {
            get
            {
                IEnumerable<BaseDesignerNode> tmp = new List<BaseDesignerNode>();
                BaseCollection<IGridAttributeNode> ret = new BaseCollection<IGridAttributeNode>();
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if ( freeStyleSection != null )
                    tmp = freeStyleSection.SelectElements( ".//Attribute" );
                foreach ( AttributeNode node in tmp )
                {
                    if ( node.SelectSingleElement( "ancestor::Grid" ) == null )
                    {
                        Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> tmpFreeStyleGridNodes = node.SelectElements( "ancestor::FreeStyleGrid" );
                        if ( tmpFreeStyleGridNodes[tmpFreeStyleGridNodes.Count - 1] == this )
                        {
                            ret.Add( node );
                        }
                    }
                }
                return ret;
            }
        }

        /// <summary>
        /// Collects the Action and Combo elements under the section whose
        /// GetGridIfIsInRowGridAction is this grid. An action whose direct parent is a combo is
        /// skipped, so only the combo itself is listed for it. With no section the result is an
        /// empty collection.
        /// </summary>
        internal override BaseCollection<IInitialize> InGridActions
        {
            get
            {
                BaseCollection<IInitialize> items = new BaseCollection<IInitialize>();
                FreeStyleSectionNode freeStyleSection = GetChildByType<FreeStyleSectionNode>();
                if ( freeStyleSection != null )
                {
                    // The union query returns actions and combos from a single search. The else
                    // branch treats every element that is not an action as a ComboNode.
                    foreach ( IInitialize node in freeStyleSection.SelectElements( ".//Action | .//Combo" ) )
                    {
                        if ( node is ActionNode )
                        {
                            if ( !( node.IParent is ComboNode ) )
                            {
                                ActionNode actionNode = node as ActionNode;
                                if ( this == actionNode.GetGridIfIsInRowGridAction )
                                {
                                    items.Add( node );
                                }
                            }
                        }
                        else
                        {
                            ComboNode cmb = node as ComboNode;
                            if ( this == cmb.GetGridIfIsInRowGridAction )
                            {
                                items.Add( node );
                            }
                        }
                    }
                }
                return items;
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Order selection is not handled inside this grid.
        /// </summary>
        internal override bool HandlesOrderSelectionInGrid()
        {
            return false;
        }

        /// <summary>
        /// No grid-specific load code is added.
        /// </summary>
        internal override void AppendSpecificLoadCode( StringBuilder sb )
        {
        }

        /// <summary>
        /// On refresh, each owned variable writes its visibility initialization code and then each
        /// owned attribute writes its free-style refresh code. Both collections are rebuilt by
        /// their getters at this point.
        /// </summary>
        internal override void AppendSpecificGridRefreshCode( StringBuilder sb )
        {
            foreach ( VariableNode variable in GridVariables )
                variable.AppendVisibilityInitializationCode( sb );
            foreach ( AttributeNode grdAttribute in GridAttributes )
                grdAttribute.AppendFreeStyleRefreshCode( sb );
        }

        /// <summary>
        /// No check-all code is written; ShouldGenerateNewCheckAll also returns false.
        /// </summary>
        internal override void GenerateCheckAllCode( StringBuilder sb )
        {
        }        

        /// <summary>
        /// Runtime column selection produces no markup for this grid, in the classic form here and
        /// in the responsive form below.
        /// </summary>
        protected override string getRuntimeColumnSelectionWebForm( Jalnora.Genexus.Common.Parts.WebFormPart webFormPart )
        {
            return string.Empty;
        }

        /// <summary>
        /// Writes the classic markup. It opens the free-style grid with the "Grid" control name,
        /// theme, maxRows, Columns, conditions, orders and the shared props, then emits one table
        /// row. With row selection, the ItemSelected variable gets its own left-aligned cell before
        /// the content cell; otherwise the row holds only the content cell. Each child of the
        /// FreeStyleSection that implements IWebFormGenerator appends its markup, in child order,
        /// into that single cell.
        /// </summary>
        protected override string GridWebForm( Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows )
        {
            StringBuilder sb = new StringBuilder();
            bool addCheckVariable;
            Dictionary<string, object> props;
            GetPropertiesForGridControl( out props, out addCheckVariable );
            sb.Append( Jalnora.Genexus.Common.Helpers.WebForm.BeginFreeStyleGrid( (string)GetControlNameFromId( "Grid" ), 
                Theme!=null?Theme.ToString():string.Empty, maxRows, Columns, conditions, orders, 1, 0, props ) );
            if ( addCheckVariable )
            {
                sb.Append( "<TR><TD align=\"left\" valign=\"top\" >" );
                sb.Append( Jalnora.Genexus.Common.Helpers.WebForm.Variable( (string)GetVariableNameFromId( "ItemSelected" ) ) );
                sb.Append( "</TD><TD>" );
            }
            else
                sb.Append( "<TR><TD>" );

            // Children that do not implement IWebFormGenerator add nothing.
            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
                if (node is IWebFormGenerator)
                    sb.Append( ( node as IWebFormGenerator ).GetWebForm( webFormPart ) );
            sb.Append( "</TD></TR>" );

            sb.Append( Jalnora.Genexus.Common.Helpers.WebForm.EndFreeStyleGrid() );            

            return sb.ToString();
        }

        /// <summary>
        /// Shared by both markup writers. Multiple-selection drag and drop turns both AllowDrag and
        /// AllowDrop on; otherwise each key is added only when its own property is set, so a
        /// missing key means off. ControlBaseTable is added only for a base-table grid that has a
        /// BaseTrn, and collection only for an SDT grid. addCheckVariable reports whether the
        /// row-selection variable must be written.
        /// </summary>
        private void GetPropertiesForGridControl( out Dictionary<string, object> props, out bool addCheckVariable )
        {
            props = new Dictionary<string, object>();

            if ( HasMultipleSelectionDragAndDrop() )
            {
                props.Add( "AllowDrag", true );
                props.Add( "AllowDrop", true );
            }
            else
            {
                if ( AllowDrag )
                    props.Add( "AllowDrag", true );
                if ( AllowDrop )
                    props.Add( "AllowDrop", true );
            }

            if ( BaseTrn != null && GridType == GridType_Enum.WithBaseTable )
                props.Add( "ControlBaseTable", BaseTrn.GetFullQualifiedName( FormDesignerPart.Model ) );

            if ( GridType == GridType_Enum.SDTGrid )
                props.Add( "collection", GetSDTCollection() );

            addCheckVariable = ShouldIncludeRowSelection();
        }

        /// <summary>
        /// Responsive counterpart of getRuntimeColumnSelectionWebForm; also returns an empty
        /// string.
        /// </summary>
        protected override string GetRuntimeColumnSelectionAbstractWebForm( Jalnora.Genexus.Common.Parts.WebFormPart webFormPart )
        {
            return string.Empty;
        }

        /// <summary>
        /// Writes the responsive markup: a grid holding a full-width table with one main row. With
        /// row selection, the first cell holds the ItemSelected variable with its label hidden,
        /// styled by CheckBoxCellFreeStyleClass from the panel designer settings. The next cell
        /// holds a responsive table in which each child implementing IAbstractWebFormGenerator gets
        /// its own row and cell. An optional pop-over row follows, then the table and the grid are
        /// closed in reverse order of opening.
        /// </summary>
        protected override string GetGridAbstractWebForm( Jalnora.Genexus.Common.Parts.WebFormPart webFormPart, string orders, string conditions, int maxRows )
        {
            StringBuilder sb = new StringBuilder();
            // This dictionary is replaced by the out parameter on the next call.
            Dictionary<string, object> props = new Dictionary<string, object>();
            bool addCheckVariable;
            GetPropertiesForGridControl( out props, out addCheckVariable );

            // Indexer assignment rather than Add, so these keys are set whether or not the shared
            // props already hold them.
            props["RenderingMode"] = "Responsive";
            props["MaxCols"] = Columns;
            props["multi_columns_xs"] = ColumnsExtraSmall;
            props["multi_columns_sm"] = ColumnsSmall;
            props["multi_columns_md"] = ColumnsMedium;
            props["multi_columns_lg"] = ColumnsLarge;

            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginGrid( (string)GetControlNameFromId( "Grid" ), Theme != null ? Theme.ToString() : string.Empty, maxRows , conditions, orders, props ) );
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTable( (string)GetControlNameFromId( "FreeStyleContainerTable" ), "LanviRaTable_FullWidth" ) );
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow() );

            if ( addCheckVariable )
            {
                WebPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                Dictionary<string, object> variableProps = new Dictionary<string, object>();
                variableProps["labelPosition"] = "None";
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell( "", settings.CheckBoxCellFreeStyleClass ) );
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.Variable( (string)GetVariableNameFromId( "ItemSelected" ), null, null, null, variableProps ) );
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell() );
            }

            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell() );
            // A single responsive table holds all content rows; its control name comes from
            // "MainFreeStyleResponsiveTable".
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginResponsiveTable( null, (string)GetControlNameFromId( "MainFreeStyleResponsiveTable" ), null ) );

            foreach (BaseDesignerNode node in GetChildByType<FreeStyleSectionNode>().Children)
                if (node is IAbstractWebFormGenerator)
                {
                    sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow() );
                    sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell() );
                    sb.Append( ( node as IAbstractWebFormGenerator ).GetAbstractWebForm( webFormPart ) );
                    sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell() );
                    sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow() );
                }

            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndResponsiveTable() );
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell() );
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow() );

            // Pop-over controls go in an invisible section inside an extra row, written only when
            // PopOverHelper says this grid needs them.
            if ( PopOverHelper.ShouldGeneratePopOverControls( this ) )
            {
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableRow() );
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginTableCell( "", "" ) );
                sb.AppendLine( WebLayoutHelper.BeginSection( "PopOverControlsContainer", "LanviRaTable_Invisible" ) );
                sb.Append( PopOverHelper.GetAbstractPopOverControls( this, FormDesignerPart.Model ) );
                sb.AppendLine( WebLayoutHelper.EndSection() );
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableCell() );
                sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTableRow() );
            }
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndTable() );
            sb.Append( Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndGrid() );

            return sb.ToString();
        }
        #endregion
        
        public override bool ShouldGenerateNewCheckAll()
        {
            return false;
        }

        #region Load Abstract Web Methods
        /// <summary>
        /// Of the in-row items, only combos are initialized here. Each one is initialized for the
        /// Load event with empty and null arguments and appended in InGridActions order.
        /// </summary>
        internal override void LoadComboActions( StringBuilder sb )
        {
            foreach ( IInitialize items in InGridActions.Where( n => n is ComboNode ) )
            {
                sb.Append( items.Initialize( string.Empty, Event_Type.Load, null, null ) );
            }
        }
        #endregion

        /// <summary>
        /// Lazy iterator that yields owned variables which are selected keys or are shown in the
        /// selected grid. GridVariables is read once, when enumeration starts.
        /// </summary>
        internal override IEnumerable<IGridVariableNode> GetMultirowSDTVariables()
        {
            foreach ( IGridVariableNode node in GridVariables )
            {
                if ( node.IsSelectedKey() || node.ShouldShowInSelectedGrid() )
                {
                    yield return node;
                }
            }
        }

        /// <summary>
        /// The checks run in this order: a nested grid never generates a key; ForceMultirow always
        /// does; otherwise any action with Confirm "Conditional" that this grid owns requires one.
        /// If none of those apply, ShouldGenerateNewRowSelection decides.
        /// </summary>
        internal override bool NeedGenerateGridKey
        {
            get
            {
                if ( IsNestedGrid )//All nested grids should share the key generated in the grid that contains them.
                {
                    return false;
                }
                if ( ForceMultirow )
                {
                    return true;
                }                
                // The search covers this node's whole subtree, so PertainsToThisFreestyle filters
                // out actions that belong to a Grid or to another free-style grid.
                foreach ( ActionNode node in SelectElements( ".//Action[@Confirm = \"Conditional\"]" ) )
                {
                    if ( PertainsToThisFreestyle(node) )
                        return true;
                }
                return ShouldGenerateNewRowSelection();
            }
        }

        /// <summary>
        /// Uses the same ownership test as GridVariables: no Grid ancestor and this node as the
        /// last FreeStyleGrid ancestor. Anything else returns false.
        /// </summary>
        private bool PertainsToThisFreestyle(BaseDesignerNode node)
        {
            if ( node.SelectSingleElement( "ancestor::Grid" ) == null )
            {
                Jalnora.Common.Collections.IBaseCollection<BaseDesignerNode> tmpFreeStyleGridNodes = node.SelectElements( "ancestor::FreeStyleGrid" );
                if ( tmpFreeStyleGridNodes[tmpFreeStyleGridNodes.Count - 1] == this )
                {
                    return true;
                }
            }            
            return false;
        }        
    }
}
