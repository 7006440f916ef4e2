/*
 * Defines the designer node for a free-style grid: five appearance and selection settings kept in
 * base property storage, plus the grid's layout output and the lists of variables, attributes and
 * SDT variables found beneath it. Each of these works through the FreeStyleSectionNode child.
 * Layout wraps that section's output between the grid's begin and end markup. The three lists
 * search that section, or the AttributesNode inside it, and return empty results when either is
 * absent. The class declares no fields, and every property reads and writes base storage under its
 * own name.
 */
using Artech.Genexus.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Text;
using Artech.Common.Collections;
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using System.Linq;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition( "FreeStyleGrid", false, "LanviRa.Resources.Icons, FreeStyleGrid", typeof( LanviRa.Resources.Icons ), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName" )]
    public class FreeStyleGridNode : BaseGridNode
    {
        [MethodImpl( MethodImplOptions.NoInlining )]
        public FreeStyleGridNode( BaseDesignerNode parent, FormDesignerPart formDesignerPart )
            : base( parent, formDesignerPart )
        {
        }

        #region Properties

        /// <summary>
        /// The DefaultResolver attribute, rather than a DefaultValue, supplies the value used when
        /// none has been set.
        /// </summary>
        [NodePropertyDefinition()]
        [Category( "Appearance" )]
        [BaseClassType( BaseClassTypesEnum.ControlsOnly )]
        [DefaultResolver( typeof( ControlClassDefaultResolver ) )]
        public ClassType Class
        {

            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return base.GetPropertyValue<ClassType>( "Class" );
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                base.SetPropertyValue( "Class", value );
            }
        }

        [NodePropertyDefinition()]
        [DefaultValue( false )]
        [Category( "Appearance" )]
        public bool AutoGrow
        {

            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return base.GetPropertyValue<bool>( "AutoGrow" );
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                base.SetPropertyValue( "AutoGrow", value );
            }

        }

        [NodePropertyDefinition()]
        [DefaultValue( Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum.KeepSpace )]
        [Category( "Appearance" )]
        public Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum InvisibleMode
        {

            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return base.GetPropertyValue<Jalnora.SELDAZO.SDPanelBuilderGen.Helpers.InvisibleModeEnum>( "InvisibleMode" );
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                base.SetPropertyValue( "InvisibleMode", value );
            }
        }

        /// <summary>
        /// The Values list gives the three display names offered for ShowSelectorEnum, and
        /// PlatformDefault is the starting value.
        /// </summary>
        [NodePropertyDefinition( Values = "{Always;On Action;Platform Default}" )]
        [DefaultValue( ShowSelectorEnum.PlatformDefault )]
        public ShowSelectorEnum ShowSelector
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return base.GetPropertyValue<ShowSelectorEnum>( "ShowSelector" );
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                base.SetPropertyValue( "ShowSelector", value );
            }

        }

        [NodePropertyDefinition( Values = "{Platform Default;Auto deselect;Keep selection while executing;Keep until new selection}" )]
        [DefaultValue( SelectionTypeEnum.PlatformDefault )]
        public SelectionTypeEnum SelectionType
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                return base.GetPropertyValue<SelectionTypeEnum>( "SelectionType" );
            }

            [MethodImpl( MethodImplOptions.NoInlining )]
            set
            {
                base.SetPropertyValue( "SelectionType", value );
            }

        }

        #endregion


        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override string GetGridContentLayout( LayoutSize s, XmlNode layoutRoot )
        {
            StringBuilder layoutsb = new StringBuilder();

            FreeStyleSectionNode atts = GetChildByType<FreeStyleSectionNode>();
            // Without a FreeStyleSectionNode child nothing is appended, so the method returns an
            // empty string rather than null.
            if ( atts != null )
            {
                Dictionary<string, object> gridProperties = new Dictionary<string, object>();
                // Only an SDT-based grid names a collection; for other grid types the key is
                // absent from the dictionary passed to BeginGrid.
                if ( GridType == GridType_Enum.SDTGrid )
                    gridProperties["collection"] = GetSDTCollection();

                // defaultAction is set only when the base class says a default action should be
                // generated, using the event name derived from the id "DefaultAction".
                if ( ShouldGenerateDefaultAction() )
                {
                    gridProperties["defaultAction"] = GetEventNameFromId( "DefaultAction" );
                }

                // Order matters: opening markup, then the section's content, then closing markup.
                // The grid takes the control name derived from the id "Grid" and passes the
                // current property values, including Page, to the helper.
                layoutsb.Append( SDLayoutHelper.BeginGrid( GetControlNameFromId( "Grid" ), AutoGrow, Class, true, InvisibleMode, true, Page, ShowSelector, SelectionType, gridProperties ) );
                // If the section has no AttributesNode, its GetLayout returns null, and
                // StringBuilder.Append of a null string adds nothing, so only the grid's begin and
                // end are output.
                layoutsb.Append( atts.GetLayout( s, layoutRoot ) );
                layoutsb.Append( SDLayoutHelper.EndGrid() );
            }


            return layoutsb.ToString();
        }

        /// <summary>
        /// No extra load code is needed for this grid type, so the builder is left unchanged.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        internal override void AppendSpecificLoadCode( StringBuilder sb ) { }


        internal override IEnumerable<IGridVariableNode> GridVariables
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                // Variables come from the AttributesNode's GetChildrenByType<VariableNode>,
                // whereas attributes below use a descendant search.
                FreeStyleSectionNode atts = GetChildByType<FreeStyleSectionNode>();
                if ( atts != null )
                {
                    AttributesNode ats = atts.GetChildByType<AttributesNode>();
                    if ( ats != null )
                        return ats.GetChildrenByType<VariableNode>().Select( v => v as IGridVariableNode );
                }

                return Enumerable.Empty<IGridVariableNode>();
            }
        }

        internal override IEnumerable<IGridAttributeNode> GridAttributes
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                FreeStyleSectionNode atts = GetChildByType<FreeStyleSectionNode>();
                if ( atts != null )
                {
                    AttributesNode ats = atts.GetChildByType<AttributesNode>();
                    // The ".//Attribute" query matches Attribute elements at any depth beneath the
                    // AttributesNode.
                    if ( ats != null )
                        return ats.SelectElements( ".//Attribute" ).Select( a => a as IGridAttributeNode );
                }
                return Enumerable.Empty<IGridAttributeNode>();
            }
        }

        internal override IEnumerable<IGridSDTVariableNode> GridSDTVariables
        {
            [MethodImpl( MethodImplOptions.NoInlining )]
            get
            {
                // Starting from an empty list makes the loop below run zero times, so an empty
                // collection is returned when there is no section.
                IEnumerable<BaseDesignerNode> allSDTVars = new List<BaseDesignerNode>();
                BaseCollection<IGridSDTVariableNode> finalSDTVars = new BaseCollection<IGridSDTVariableNode>();

                FreeStyleSectionNode atts = GetChildByType<FreeStyleSectionNode>();
                if ( atts != null )
                    allSDTVars = atts.SelectElements( ".//SDTVariable" );

                // The foreach casts each element found to SDTVariableNode.
                foreach ( SDTVariableNode node in allSDTVars )
                {
                    // A variable is kept only when it has no Grid ancestor and the last
                    // FreeStyleGrid ancestor in the query result is this node. Variables inside an
                    // ordinary grid, or assigned to a different FreeStyleGrid, are therefore not
                    // reported by this one.
                    if ( node.SelectSingleElement( "ancestor::Grid" ) == null &&
                         node.SelectElements( "ancestor::FreeStyleGrid" ).Last() == this )
                    {
                        finalSDTVars.Add( node );
                    }
                }


                return finalSDTVars;
            }
        }

        /// <summary>
        /// This grid type always reports that its layout holds no selection variable.
        /// </summary>
        [MethodImpl( MethodImplOptions.NoInlining )]
        protected override bool ContainsSelectionVariableInLayout()
        {
            return false;
        }
    }
}
