/*
 * Defines a designer node for one sortable attribute and the directions in which it may be sorted.
 * Its property values live in the base node's property store and are read and written by string
 * key, so each key must match the property name that the resolver attributes and the name checks
 * below test. When a caption is unset, GetDefaultValue builds it from a per-type template in the
 * designer settings, filled with the attribute's description. IsVisibleProperty hides the
 * properties that the chosen Direction makes irrelevant, and GecyviLorptions turns the node into
 * OrderOption entries ordered by DefaultDirection.
 */
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Exception;
using Jalnora.SELDAZO.SDPanelBuilderGen.Nodes.Settings;
using Jalnora.SELDAZO.SDPanelBuilderGen.Utilities;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Resources;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
   [NodeDefinition(type: "SimpleOrder", designType: typeof(Icons), designMember: "Order", InternalNameVisible = false, CaptionProperties = "Attribute:Direction")]
   public class SimpleOrderNode : BaseDesignerNode, Jalnora.SELDAZO.ObjectDesigner.Interop.INodeGetDefaultValue,  Jalnora.SELDAZO.ObjectDesigner.Interop.INodeIsVisibleProperty, IOrderOptionProvider
   {

      /// <summary>
      /// Once an attribute is set, the text includes the attribute name resolved through the
      /// current model and the direction; for example, with Direction Both the text ends
      /// "Direction:Both)".
      /// </summary>
      public override string InternalCaption =>
                  (Attribute != null)
                     ? string.Format("Simple Order (Att:{0}, Direction:{1})", Attribute.GetName(this.FormDesignerPart.Model), this.Direction)
                     : "Simple Order";


      /// <summary>
      /// This is a required reference limited to Attribute objects, with no "none" choice. The
      /// caption builders and order options all resolve it through FormDesignerPart.Model.
      /// </summary>
      [NodePropertyDefinition(NotNull = true)]
      [Jalnora.Architecture.Common.Objects.KBObjectReferenceSettings(typeof(Jalnora.Genexus.Common.Objects.Attribute), AllowNone = false, AllowMissingObject = false)]
      public KBObjectReference Attribute
      {
         get { return base.GetPropertyValue<KBObjectReference>("Attribute"); }
         set { base.SetPropertyValue("Attribute", value); }
      }
      /// <summary>
      /// Defaults to Both, so a new node offers both orders and shows all three direction-dependent
      /// properties.
      /// </summary>
      [System.ComponentModel.DefaultValue(OrderDirection_Enum.Both)]
      [NodePropertyDefinition(NotNull = true)]
      public OrderDirection_Enum Direction
      {
         get { return base.GetPropertyValue<OrderDirection_Enum>("Direction"); }
         set { base.SetPropertyValue("Direction", value); }
      }
      /// <summary>
      /// The visibility resolver routes this property through IsVisibleProperty. The default
      /// resolver routes an unset value through GetDefaultValue, which reads Attribute.
      /// </summary>
      [NodePropertyDefinition(NotNull = true)]
      [BaseDesignerNodeVisibleResolver("Direction")]
      [BaseDesignerNodeDefaultValueResolver("Attribute")]
      
      public string AscendingCaption
      {
         get { return base.GetPropertyValue<string>("AscendingCaption"); }
         set { base.SetPropertyValue("AscendingCaption", value); }
      }
      [NodePropertyDefinition(NotNull = true)]
      [BaseDesignerNodeVisibleResolver("Direction")]
      [BaseDesignerNodeDefaultValueResolver("Attribute")]

      public string DescendingCaption
      {
         get { return base.GetPropertyValue<string>("DescendingCaption"); }
         set { base.SetPropertyValue("DescendingCaption", value); }
      }
      /// <summary>
      /// Consulted only when Direction is Both, where it decides which of the two options
      /// GecyviLorptions yields first.
      /// </summary>
      [System.ComponentModel.DefaultValue(OrderDefaultDirection_Enum.Ascending)]
      [NodePropertyDefinition(NotNull = true)]
      [BaseDesignerNodeVisibleResolver("Direction")]
      public OrderDefaultDirection_Enum DefaultDirection
      {
         get { return base.GetPropertyValue<OrderDefaultDirection_Enum>("DefaultDirection"); }
         set { base.SetPropertyValue("DefaultDirection", value); }
      }


      /// <summary>
      /// Dispatches on the property name alone. Only the two caption names are handled, and any
      /// other name throws instead of returning false.
      /// </summary>
      public bool GetDefaultValue(string propertyName, Jalnora.Common.Properties.IPropertyBag properties, out object value)
      {
         // Settings are fetched once per call and passed to the chosen builder, so the builder
         // reads its templates from this one object.
         SDPanelDesignerSettings settings = this.FormDesignerPart.GetSettingsProperties<SDPanelDesignerSettings>();
         if (propertyName == "AscendingCaption")
         {
            return GetDefaultValueForAscendingCaption(out value, settings);
         }
         else if (propertyName == "DescendingCaption")
         {
            return GetDefaultValueForDescendingCaption(out value, settings);
         }
         throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoDefaultResolverImplemented, propertyName, this.Path));
      }

      /// <summary>
      /// Picks the descending template by the attribute's data type. DATE and DATETIME share the
      /// date template, and CHARACTER, VARCHAR and LONGVARCHAR share the character template.
      /// NUMERIC has its own template, and every other type falls to the "other" template.
      /// </summary>
      private bool GetDefaultValueForDescendingCaption(out object value, SDPanelDesignerSettings settings)
      {
         string orderCaption_DescendingKeyword = null;
         eDBType attType = (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;

         switch (attType)
         {
            case eDBType.NUMERIC:
               orderCaption_DescendingKeyword = settings.NumericDescendingOrderCaption;
               break;
            case eDBType.DATE:
               orderCaption_DescendingKeyword = settings.DateDescendingOrderCaption;
               break;
            case eDBType.DATETIME:
               orderCaption_DescendingKeyword = settings.DateDescendingOrderCaption;
               break;
            case eDBType.CHARACTER:
               orderCaption_DescendingKeyword = settings.CharacterDescendingOrderCaption;
               break;
            case eDBType.VARCHAR:
               orderCaption_DescendingKeyword = settings.CharacterDescendingOrderCaption;
               break;
            case eDBType.LONGVARCHAR:
               orderCaption_DescendingKeyword = settings.CharacterDescendingOrderCaption;
               break;
            default:
               orderCaption_DescendingKeyword = settings.OtherTypeDescendingOrderCaption;
               break;
         }
         // Every "<AttDescription>" placeholder in the chosen template is replaced by the
         // attribute's Description, and a template without it comes back unchanged. The method
         // returns true after building the value.
         value = orderCaption_DescendingKeyword.Replace("<AttDescription>", (this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Description);
         return true;
      }

      /// <summary>
      /// Mirrors the descending builder with the ascending templates; for example, a DATETIME
      /// attribute uses DateAscendingOrderCaption.
      /// </summary>
      private bool GetDefaultValueForAscendingCaption(out object value, SDPanelDesignerSettings settings)
      {
         string orderCaption_AcendingKeyword = null;
         eDBType attType = (Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute).Type;
         switch (attType)
         {
            case eDBType.NUMERIC:
               orderCaption_AcendingKeyword = settings.NumericAscendingOrderCaption;
               break;
            case eDBType.DATE:
               orderCaption_AcendingKeyword = settings.DateAscendingOrderCaption;
               break;
            case eDBType.DATETIME:
               orderCaption_AcendingKeyword = settings.DateAscendingOrderCaption;
               break;
            case eDBType.CHARACTER:
               orderCaption_AcendingKeyword = settings.CharacterAscendingOrderCaption;
               break;
            case eDBType.VARCHAR:
               orderCaption_AcendingKeyword = settings.CharacterAscendingOrderCaption;
               break;
            case eDBType.LONGVARCHAR:
               orderCaption_AcendingKeyword = settings.CharacterAscendingOrderCaption;
               break;
            default:
               orderCaption_AcendingKeyword = settings.OtherTypeAscendingOrderCaption;
               break;
         }
         value = orderCaption_AcendingKeyword.Replace("<AttDescription>", (this.Attribute.GetKBObject(this.FormDesignerPart.Model)).Description);
         return true;
      }

      /// <summary>
      /// Visibility follows Direction. With Ascending only AscendingCaption shows, with Descending
      /// only DescendingCaption shows, and with Both both captions and DefaultDirection show.
      /// </summary>
      public bool IsVisibleProperty(string propertyName, Jalnora.Common.Properties.IPropertyBag propertyBag)
      {
         if (propertyName == "AscendingCaption")
         {
            return this.Direction != OrderDirection_Enum.Descending;
         }
         else if (propertyName == "DefaultDirection")
         {
            return this.Direction == OrderDirection_Enum.Both;
         }
         else if (propertyName == "DescendingCaption")
         {
            return this.Direction != OrderDirection_Enum.Ascending;
         }

         // Any other property name has no rule here, so the method throws, naming the property and
         // this node's path.
         throw new SDPanelDesignerException(string.Format(Messages.PELRETECNoVisibleResolverImplemented, propertyName, this.Path));
      }

      /// <summary>
      /// This is an iterator, so Direction and DefaultDirection are read when the result is
      /// enumerated, not when the method is called. A Direction other than the three handled values
      /// yields nothing.
      /// </summary>
      IEnumerable<OrderOption> IOrderOptionProvider.GecyviLorptions()
      {
         // With Both and DefaultDirection Ascending, the ascending option comes first. With Both
         // and any other default, the descending option comes first.
         if (this.Direction == OrderDirection_Enum.Both
            && DefaultDirection == OrderDefaultDirection_Enum.Ascending)
         {
            yield return AddAscendingOrderToResult();
            yield return AddDescendingOrderToResult();
         }
         else if (this.Direction == OrderDirection_Enum.Both)
         {
            yield return AddDescendingOrderToResult();
            yield return AddAscendingOrderToResult();
         }
         else
         {
            // A single direction yields exactly one option.
            OrderDirection_Enum direction = this.Direction;
            switch (direction)
            {
               case OrderDirection_Enum.Ascending:
                  {
                     yield return AddAscendingOrderToResult();
                     break;
                  }
               case OrderDirection_Enum.Descending:
                  {
                     yield return AddDescendingOrderToResult();
                     break;
                  }
            }
         }
      }

      /// <summary>
      /// Each call resolves the attribute again and pairs it with DescendingCaption. The flag is
      /// false here and true in the ascending builder.
      /// </summary>
      private OrderOption AddDescendingOrderToResult()
      {
         var attribute = (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute);
         return new OrderOption(this.DescendingCaption, (attribute, false));
      }

      private OrderOption AddAscendingOrderToResult()
      {

         var attribute = (this.Attribute.GetKBObject(this.FormDesignerPart.Model) as Jalnora.Genexus.Common.Objects.Attribute);
         return new OrderOption(this.AscendingCaption, (attribute, true));

      }

      /// <summary>
      /// Returns a fixed help page identifier for this node type.
      /// </summary>
      public override int GetHelpPageId()
      {
         return 21037;
      }
   }
}
