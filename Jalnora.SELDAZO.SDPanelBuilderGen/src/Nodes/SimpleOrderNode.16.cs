/*
 * Defines a designer node that sorts by one attribute in ascending order, descending order or
 * both, and reports that sort as order options. The caption properties are shown or hidden based
 * on Direction. Their default text comes from designer settings, picked by the attribute's
 * database type, with the attribute's description put in. The option list holds one entry for each
 * enabled direction; when both are enabled, DefaultDirection decides which comes first. Captions,
 * defaults and options all resolve the attribute through Attribute and FormDesignerPart.Model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [ NodeDefinition( "SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof( LanviRa.Resources.Icons ), InternalNameVisible = false, CaptionProperties = "Attribute:Direction" ) ]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {
        public override string InternalCaption
        {
            get
            {
                // With no attribute chosen the caption is just "Simple Order". Otherwise it reads
                // like "Simple Order (Att:Price, Direction:Both)".
                if ( Attribute != null )
                    return string.Format( "Simple Order (Att:{0}, Direction:{1})", Attribute.GetName( FormDesignerPart.Model ), Direction );
                else
                    return "Simple Order";
            }
        }

        /// <summary>
        /// This is required, and the reference settings allow neither none nor a missing object.
        /// Every caption default and order option depends on it resolving to an attribute.
        /// </summary>
        [NodePropertyDefinition( NotNull = true )]
        [KBObjectReferenceSettings( typeof( Jalnora.Genexus.Common.Objects.Attribute ), AllowNone = false, AllowMissingObject = false )]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>( "Attribute" ); }
            set { SetPropertyValue( "Attribute", value ); }
        }

        /// <summary>
        /// Defaults to Both, so a new node offers two options and shows both caption properties.
        /// </summary>
        [NodePropertyDefinition( NotNull = true ), DefaultValue( OrderDirection_Enum.Both )]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>( "Direction" ); }
            set { SetPropertyValue( "Direction", value ); }
        }

        /// <summary>
        /// The resolver attributes name Attribute and Direction. GetDefaultValue and
        /// IsVisibleProperty below handle this property by name.
        /// </summary>
        [NodePropertyDefinition( NotNull = true )]
        [BaseDesignerNodeDefaultValueResolver( nameof( Attribute ) )]
        [BaseDesignerNodeVisibleResolver( nameof( Direction ) )]
        public String AscendingCaption
        {
            get { return GetPropertyValue<string>( "AscendingCaption" ); }
            set { SetPropertyValue( "AscendingCaption", value ); }
        }

        [NodePropertyDefinition( NotNull = true )]
        [BaseDesignerNodeDefaultValueResolver( nameof( Attribute ) )]
        [BaseDesignerNodeVisibleResolver( nameof( Direction ) )]
        public String DescendingCaption
        {
            get { return GetPropertyValue<string>( "DescendingCaption" ); }
            set { SetPropertyValue( "DescendingCaption", value ); }
        }

        /// <summary>
        /// Only visible when Direction is Both. It then decides which of the two order options is
        /// yielded first.
        /// </summary>
        [NodePropertyDefinition( NotNull = true ), DefaultValue (OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver( nameof( Direction ) )]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>( "DefaultDirection" ); }
            set { SetPropertyValue( "DefaultDirection", value ); }

        }


        /// <summary>
        /// The settings are read once and passed to whichever caption helper matches the property
        /// name. Any other name throws, so a new property tagged with a default-value resolver
        /// needs its own branch here.
        /// </summary>
        public bool GetDefaultValue( string propertyName, IPropertyBag properties, out object value )
        {
            SDPanelDesignerSettings settings = FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();

            if ( propertyName == nameof( AscendingCaption ) )
                return GetDefaultValueForAscendingCaption( out value, settings );
            else if ( propertyName == nameof( DescendingCaption ) )
                return GetDefaultValueForDescendingCaption( out value, settings );

            throw new SDPanelDesignerException( string.Format( Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path ) );
        }

        /// <summary>
        /// Chooses a settings template by the attribute's database type. NUMERIC uses the numeric
        /// template. CHARACTER, LONGVARCHAR and VARCHAR share the character template. DATE and
        /// DATETIME share the date template. Every other type uses the other-type template.
        /// </summary>
        private bool GetDefaultValueForDescendingCaption( out object value, SDPanelDesignerSettings settings )
        {
            string format = null;        

            // The reference is resolved again further down to read Description, so the type and
            // the description come from two separate lookups.
            switch ( ( Attribute.GetKBObject( FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute ).Type )
            {
                case eDBType.NUMERIC:
                    format = settings.NumericDescendingOrderCaption;
                    break;

                case eDBType.CHARACTER:
                case eDBType.LONGVARCHAR:
                case eDBType.VARCHAR:
                    format = settings.CharacterDescendingOrderCaption;
                    break;

                case eDBType.DATE:
                case eDBType.DATETIME:
                    format = settings.DateDescendingOrderCaption;
                    break;

                default:
                    format = settings.OtherTypeDescendingOrderCaption;
                    break;
            }

            // Replace swaps every "<AttDescription>" occurrence. For example, the template
            // "<AttDescription> (desc)" with description "Price" gives "Price (desc)". A template
            // without the placeholder is returned as is.
            value = format.Replace( "<AttDescription>", Attribute.GetKBObject( FormDesignerPart.Model ).Description );

            return true;
        }

        /// <summary>
        /// Mirrors the descending helper, but reads the ascending templates from the same type
        /// groups.
        /// </summary>
        private bool GetDefaultValueForAscendingCaption( out object value, SDPanelDesignerSettings settings )
        {
            string format = null;        

            switch ( ( Attribute.GetKBObject( FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute ).Type )
            {
                case eDBType.NUMERIC:
                    format = settings.NumericAscendingOrderCaption;
                    break;

                case eDBType.CHARACTER:
                case eDBType.LONGVARCHAR:
                case eDBType.VARCHAR:
                    format = settings.CharacterAscendingOrderCaption;
                    break;

                case eDBType.DATE:
                case eDBType.DATETIME:
                    format = settings.DateAscendingOrderCaption;
                    break;

                default:
                    format = settings.OtherTypeAscendingOrderCaption;
                    break;
            }

            value = format.Replace( "<AttDescription>", Attribute.GetKBObject( FormDesignerPart.Model ).Description );

            return true;
        }
        /// <summary>
        /// DescendingCaption is visible for Descending or Both, AscendingCaption for Ascending or
        /// Both, and DefaultDirection only for Both.
        /// </summary>
        public bool IsVisibleProperty( string propertyName, IPropertyBag propertyBag )
        {
            if ( propertyName == nameof( DescendingCaption ) )
                return Direction == OrderDirection_Enum.Descending || Direction == OrderDirection_Enum.Both;
            else if ( propertyName == nameof( AscendingCaption ) )
                return Direction == OrderDirection_Enum.Ascending || Direction == OrderDirection_Enum.Both;
            else if ( propertyName == nameof( DefaultDirection ) )
                return Direction == OrderDirection_Enum.Both;
            
            // Any property name not handled above throws, just as in GetDefaultValue.
            throw new SDPanelDesignerException( string.Format( Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path ) );            
        }

        /// <summary>
        /// This is an iterator, so the attribute is resolved and each option is built only as the
        /// caller enumerates. A Direction outside the three cases yields nothing.
        /// </summary>
        IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            switch ( Direction )
            {
                case OrderDirection_Enum.Ascending:
                    yield return AddAscendingOrderToResult();
                    break;

                case OrderDirection_Enum.Descending:
                    yield return AddDescendingOrderToResult();
                    break;

                case OrderDirection_Enum.Both:
                    // Any DefaultDirection other than Ascending puts descending first. For
                    // example, Both with Ascending yields ascending then descending; Both with any
                    // other value yields descending then ascending.
                    if ( DefaultDirection != OrderDefaultDirection_Enum.Ascending )
                    {
                        yield return AddDescendingOrderToResult();
                        yield return AddAscendingOrderToResult();
                    }
                    else
                    {
                        yield return AddAscendingOrderToResult();
                        yield return AddDescendingOrderToResult();
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds one option whose caption is DescendingCaption and whose single sort pair is
        /// (attr, false). The ascending helper uses true in the same place.
        /// </summary>
        private OrderOption AddDescendingOrderToResult()
        {
            Jalnora.Genexus.Common.Objects.Attribute attr = Attribute.GetKBObject( FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute;

            return new OrderOption( DescendingCaption, new ( Jalnora.Genexus.Common.Objects.Attribute, bool )[] { ( attr, false ) } );
        }

        private OrderOption AddAscendingOrderToResult()
        {
            // Resolved again on each call, so an option built for Both makes two separate lookups.
            Jalnora.Genexus.Common.Objects.Attribute attr = Attribute.GetKBObject( FormDesignerPart.Model ) as Jalnora.Genexus.Common.Objects.Attribute;

            return new OrderOption( AscendingCaption, new ( Jalnora.Genexus.Common.Objects.Attribute, bool )[] { ( attr, true ) } );
        }

        /// <summary>
        /// Returns a fixed help page id for this node type.
        /// </summary>
        public override int GetHelpPageId()
        {
            return 21037;
        }

    }
}
