using System.Collections.Generic;
using System.ComponentModel;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Exception;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
using Artech.Udm.Framework;
using LanviRa.Resources;
using LanviRa.Utils;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    /// <summary>
    /// Nodo que permite realizar un ordenamiento simple. El objeto clave es el atributo <see cref="Attribute"/>.
    /// Se pueden especificar 2 titulos (<see cref="AscendingCaption"/> y <see cref="DescendingCaption"/>)
    /// Se brinda la posibilidad de permitir los 2 ordenamientos (Ascendente y Descendente) o solo 1
    /// </summary>
    [NodeDefinitionAttribute("SimpleOrder", false, "LanviRa.Resources.Icons, Order", typeof(Icons), InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
    public class SimpleOrderNode : BaseDesignerNode, INodeGetDefaultValue, INodeIsVisibleProperty, IOrderOptionProvider
    {

        #region Properties

        /// <summary>
        /// Caption interno del nodo en el treeView.
        /// </summary>
        public override string InternalCaption
        {
            get
            {
                // Before an attribute is chosen the caption has no attribute name, so the name is
                // never looked up on a null reference.
                return Attribute == null
                    ? "Simple Order"
                    : string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(FormDesignerPart.Model), Direction);
            }
        }

        /// <summary>
        /// Atributo para armar el ordenamiento Simple.
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [KBObjectReferenceSettings(typeof(Attribute), AllowNone = false, AllowMissingObject = false)]
        public KBObjectReference Attribute
        {
            get { return GetPropertyValue<KBObjectReference>("Attribute"); }
            set { SetPropertyValue("Attribute", value); }
        }

        /// <summary>
        /// Dirección que tendrá el ordenamiento. De tipo <see cref="OrderDirection_Enum"/>
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDirection_Enum.Both)]
        public OrderDirection_Enum Direction
        {
            get { return GetPropertyValue<OrderDirection_Enum>("Direction"); }
            set { SetPropertyValue("Direction", value); }
        }

        /// <summary>
        /// Titulo que tendrá el ordenamiento Ascendente. 
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string AscendingCaption
        {
            get { return GetPropertyValue<string>("AscendingCaption"); }
            set { SetPropertyValue("AscendingCaption", value); }
        }

        /// <summary>
        /// Titulo que tendrá el ordenamiento Descendente. 
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [BaseDesignerNodeDefaultValueResolver("Attribute")]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public string DescendingCaption
        {
            get { return GetPropertyValue<string>("DescendingCaption"); }
            set { SetPropertyValue("DescendingCaption", value); }
        }

        /// <summary>
        /// Dirección del ordenamiento por default. De tipo <see cref="OrderDefaultDirection_Enum"/>
        /// </summary>
        [NodePropertyDefinition(NotNull = true)]
        [DefaultValue(OrderDefaultDirection_Enum.Ascending)]
        [BaseDesignerNodeVisibleResolver("Direction")]
        public OrderDefaultDirection_Enum DefaultDirection
        {
            get { return GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
            set { SetPropertyValue("DefaultDirection", value); }
        }

        #endregion


        #region Methods

        /// <summary>
        /// Obtiene el valor por default de una propiedad <paramref name="propertyName"/> del nodo
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad</param>
        /// <param name="properties">Propiedades <see cref="IPropertyBag"/> del nodo</param>
        /// <returns>True si hay un valor por default, false en caso contrario</returns>
        public bool GetDefaultValue(string propertyName, IPropertyBag properties, out object value)
        {
            WebPanelDesignerSettings settings;
            
            // Only the two caption properties have a default resolver; the settings are read per
            // call so the defaults reflect the current designer settings.
            switch (propertyName)
            {
                case "DescendingCaption":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    return GetDefaultValueForDescendingCaption(out value, settings);
                case "AscendingCaption":
                    settings = FormDesignerPart.GetSettingsProperties<WebPanelDesignerSettings>();
                    return GetDefaultValueForAscendingCaption(out value, settings);
            }
            // Any other property name reaching here means a property was marked with a default
            // resolver without a case here, and this throws instead of returning false.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, Path));
        }


        /// <summary>
        /// Obtiene el valor por default de la propiedad <see cref="DescendingCaption"/>
        /// </summary>
        private bool GetDefaultValueForDescendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string result = settings.OtherTypeDescendingOrderCaption;

            // The type lookup only runs when the reference has an entity key; with no attribute or
            // no key the caption for other types is kept.
            if (Attribute?.EntityKey != null)
            {
                // The caption depends on the attribute's database type: numeric, the three
                // character types, and date or datetime each have their own setting, and every
                // other type falls back to the other-type caption.
                eDBType attributeType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
                switch (attributeType)
                {
                    case eDBType.NUMERIC:
                        result = settings.NumericDescendingOrderCaption;
                        break;
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        result = settings.CharacterDescendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        result = settings.DateDescendingOrderCaption;
                        break;
                    default:
                        result = settings.OtherTypeDescendingOrderCaption;
                        break;
                }
            }
            value = result;
            // Returns false when the chosen setting is null, so a null setting yields no default
            // value.
            return value != null;
        }

        /// <summary>
        /// Obtiene el valor por default de la propiedad <see cref="AscendingCaption"/>
        /// </summary>
        private bool GetDefaultValueForAscendingCaption(out object value, WebPanelDesignerSettings settings)
        {
            string result = settings.OtherTypeAscendingOrderCaption;

            // The type lookup only runs when the reference has an entity key and resolves to an
            // Attribute object; otherwise the caption for other types is kept.
            if (Attribute?.EntityKey != null && AttributeObject != null)
            {
                eDBType attributeType = (Attribute.GetKBObject(FormDesignerPart.Model) as Attribute).Type;
                switch (attributeType)
                {
                    case eDBType.NUMERIC:
                        result = settings.NumericAscendingOrderCaption;
                        break;
                    case eDBType.CHARACTER:
                    case eDBType.VARCHAR:
                    case eDBType.LONGVARCHAR:
                        result = settings.CharacterAscendingOrderCaption;
                        break;
                    case eDBType.DATE:
                    case eDBType.DATETIME:
                        result = settings.DateAscendingOrderCaption;
                        break;
                    default:
                        result = settings.OtherTypeAscendingOrderCaption;
                        break;
                }
            }
            value = result;
            // Returns false when the chosen setting is null, so a null setting yields no default
            // value.
            return value != null;
        }


        /// <summary>
        /// Verifica si la propiedad <paramref name="propertyName"/> es visible dentro del nodo.
        /// </summary>
        /// <param name="propertyName">Nombre de la propiedad</param>
        /// <param name="propertyBag">Propiedades <see cref="IPropertyBag"/> del nodo</param>
        /// <returns>True si es visible, false en caso contrario</returns>
        public bool IsVisibleProperty(string propertyName, IPropertyBag propertyBag)
        {
            switch (propertyName)
            {
                case "DescendingCaption":
                    // The descending caption is shown when Direction is Both or Descending.
                    if (Direction == OrderDirection_Enum.Both)
                        return true;
                    return Direction == OrderDirection_Enum.Descending;
                case "AscendingCaption":
                    // The ascending caption is shown when Direction is Both or Ascending.
                    if (Direction == OrderDirection_Enum.Both)
                        return true;
                    return Direction == OrderDirection_Enum.Ascending;
                case "DefaultDirection":
                    // A default direction only applies when both orders exist, so it is hidden for
                    // a single direction.
                    return Direction == OrderDirection_Enum.Both;
            }

            // Each property that has a visibility resolver needs a case above, or this throws.
            throw new WebPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, Path));
        }
    
        /// <summary>
        /// Obtiene los ordenamienos de un nodo <see cref="SimpleOrderNode"/>. 
        /// </summary>
        /// <returns>Lista de ordeamientos</returns>
        List<OrderOption> IOrderOptionProvider.GecyviLorptions()
        {
            List<OrderOption> result = new List<OrderOption>();
            // The list order follows the default direction: with Both and DefaultDirection
            // Ascending the result is [ascending, descending], otherwise [descending, ascending].
            // A Direction value outside the three cases yields an empty list.
            switch (this.Direction)
            {
                case OrderDirection_Enum.Both:
                    // Only the Ascending default is tested, so every other DefaultDirection value
                    // puts the descending option first.
                    if (this.DefaultDirection == OrderDefaultDirection_Enum.Ascending)
                    {
                        this.AddAscendingOrderToResult(result);
                        this.AddDescendingOrderToResult(result);
                        break;
                    }
                    this.AddDescendingOrderToResult(result);
                    this.AddAscendingOrderToResult(result);
                    break;
                case OrderDirection_Enum.Ascending:
                    this.AddAscendingOrderToResult(result);
                    break;
                case OrderDirection_Enum.Descending:
                    this.AddDescendingOrderToResult(result);
                    break;
            }
            return result;
        }


        private Attribute AttributeObject
        {
            get
            {
                // Null when no attribute is set or the reference does not resolve to an Attribute.
                return Attribute?.GetKBObject(FormDesignerPart.Model) as Attribute;
            }
        }
        
        private KBObjectReference BaseTrn
        {
            get
            {
                // The base transaction comes from the enclosing grid node; it is null when this
                // node is not under a GridNode.
                return GetParent<GridNode>()?.BaseTrn;
                
            }
        }
        
        private Transaction BaseTrnObject
        {
            get
            {
                // Null when there is no base transaction or it does not resolve to a Transaction.
                return BaseTrn?.GetKBObject(FormDesignerPart.Model) as Transaction;
            }
        }

        private void AddDescendingOrderToResult(List<OrderOption> result)
        {
            // The caption and the attribute title are embedded as string literals inside a
            // generated format("...", "...") expression, so the caption is used as the format
            // pattern and the title as its argument. A double quote in either would end the
            // literal early in the generated text.
            result.Add(new OrderOption("format(\"" + DescendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false) + "\")", AttributeObject, false));
        }

        private void AddAscendingOrderToResult(List<OrderOption> result)
        {
            // Same generated format expression as the descending option, with true marking the
            // option as ascending.
            result.Add(new OrderOption("format(\"" + AscendingCaption + "\", \"" + DynamicDescriptionResolver.GetAttributeTitleText(BaseTrnObject, AttributeObject, false) + "\")", AttributeObject, true));
        }

        public override int GetHelpPageId()
        {
            return 21037;
        }

        #endregion

    }

}
