/*
 * Supplies the editor's default values and visibility rules for properties of pattern instance
 * elements. Each resolver gets a property bag, casts its owner to
 * PatternInstanceElementAttributes, and walks from the element to its parent, its pattern instance
 * and the model. From there it reads settings (GarroTixSettings, SELDAZOGeneralSettings) or
 * properties of a related transaction. GetDependencies lists the property names each result is
 * tied to. Two abstract bases hold the shared message and after-navigation logic, and their
 * subclasses only choose a settings template or a transaction property. No state is kept between
 * calls except a static table of attribute types.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.ComponentModel;

using Artech.Common.Framework.Commands;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using Artech.Packages.Patterns.Engine;
using Artech.Packages.Patterns.Objects;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;
using GarmeLin.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.ObjectDesigner.Commands;

using SELDAZO.Packages;
using K2BCommonProperties = SELDAZO.Packages.K2BCommonProperties;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using LanviRa.Utils;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix.Editor
{
   #region Attribute properties
   #region LText
   /// <summary>
   /// Builds a default message by filling a settings template. "&lt;TrnDescription&gt;" becomes the
   /// related transaction's description in lower case, and "&lt;DescriptionAttribute&gt;" becomes
   /// an expression naming an attribute of that transaction. The property is shown only when the
   /// model's settings enable after-transaction messages.
   /// </summary>
   internal abstract class AfterTrnMessageResolver : IDefaultResolver, IVisibleResolver
   {
      /// <summary>
      /// The template must not be null whenever a transaction reference is set, because Replace is
      /// called on it directly.
      /// </summary>
      protected abstract string GetMessageTemplateFromSettings(GarroTixSettings settings);
      /// <summary>
      /// Types that can't be turned into text by appending .ToString(). Attributes of these types
      /// become candidates only if the helper reports them as string-typed.
      /// </summary>
      private static readonly eDBType[] unSupportedAttTypes = new eDBType[] { eDBType.BLOB, eDBType.BLOB_BITMAP, eDBType.BOOLEAN, eDBType.COLLECTION, eDBType.DATE, eDBType.DATETIME, eDBType.GUID, eDBType.IMAGE, eDBType.INT64, eDBType.LONGVARCHAR, eDBType.MEMO, eDBType.MLOB, eDBType.MULTIMEDIA, eDBType.OBJECT, eDBType.POINT, eDBType.POLYGON, eDBType.SDT, eDBType.THUMBNAIL, eDBType.VARBINARY, eDBType.VIDEO };

      /// <summary>
      /// When "transactionReference" is unset, value stays null and false is returned, so no
      /// default applies.
      /// </summary>
      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         value = null;
         // Assumes the property owner is a PatternInstanceElementAttributes whose instance is a
         // PatternInstance; otherwise the as-casts yield null and the member access throws.
         PatternInstance patternInstance = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
         GarroTixSettings settings = GarroTixSettings.Get(patternInstance.Model);
         Transaction trn = null;

         KBObjectReference trnReference = properties.GetPropertyValue<KBObjectReference>("transactionReference");

         if (trnReference != null)
         {
            //if the transaction is already added it will always be the parent
            if (trnReference.EntityKey == patternInstance.ParentKey)
            {
               // When the reference points at the instance's parent, that loaded object is used
               // and no model lookup is needed.
               trn = (Transaction)patternInstance.Parent;
            }
            else
            {
               // Any other reference is resolved against the instance's model.
               trn = (Transaction)trnReference.GetKBObject(patternInstance.Model);
            }
            // Holds the most recent candidate seen while scanning the structure in order, so it
            // can end up naming an earlier attribute than the description attribute.
            string attName = null;
            // Example: [Id numeric, Name string, description] gives "Id.ToString()" and then
            // "Name", and the loop stops at Name. With [Id numeric, BirthDate date, description],
            // the date adds no candidate, so the loop stops with "Id.ToString()".
            foreach (TransactionAttribute att in trn.Structure.GetAttributes())
            {
               if (Jalnora.SELDAZO.Common.Helpers.Helpers.IsStringITypedObject(att.Attribute))
               {
                  attName = att.Name;
               }
               else
               {
                  //description attribute is not a string attribute, but it needs to be converted to one.
                  if (!unSupportedAttTypes.Contains(att.Attribute.Type))
                  {
                     // A supported non-string attribute Price yields the text "Price.ToString()".
                     attName = $"{att.Name}.ToString()";
                  }
               }
               // The loop stops at the description attribute only when some candidate exists. If
               // no attribute has qualified by then, the scan goes on and keeps the last candidate
               // found.
               if (att.IsDescriptionAttribute && attName != null)
               {
                  break;
               }
            }

            // Example: template "The <TrnDescription> <DescriptionAttribute> was added",
            // description "Customer", attName "CustomerName" gives "The customer CustomerName was
            // added". When attName is null, .NET Replace removes the placeholder.
            value = GetMessageTemplateFromSettings(settings).Replace("<TrnDescription>", trn.Description.ToLowerInvariant()).Replace("<DescriptionAttribute>", attName);
         }
         // With a non-null template, Replace never returns null, so the result is true exactly
         // when a transaction reference was present.
         return value != null;
      }

      public bool IsVisible(IPropertyBag properties)
      {
         PatternInstance patternInstance = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
         // Visibility comes from a model-wide setting, so every element of the model shows or
         // hides these message properties together.
         return GarroTixSettings.Get(patternInstance.Model).Transaction.GenerateAfterTrnMessages;
      }

      public string[] GetDependencies()
      {
         return null;
      }
   }

   /// <summary>
   /// Each of the three subclasses only chooses which template from the transaction settings feeds
   /// the shared logic.
   /// </summary>
   internal class AfterDeleteMessageResolver : AfterTrnMessageResolver
   {
      protected override string GetMessageTemplateFromSettings(GarroTixSettings settings)
      {
         return settings.Transaction.AfterDeleteMessage;
      }
   }

   internal class AfterInsertMessageResolver : AfterTrnMessageResolver
   {
      protected override string GetMessageTemplateFromSettings(GarroTixSettings settings)
      {
         return settings.Transaction.AfterInsertMessage;
      }
   }

   internal class AfterUpdateMessageResolver : AfterTrnMessageResolver
   {
      protected override string GetMessageTemplateFromSettings(GarroTixSettings settings)
      {
         return settings.Transaction.AfterUpdateMessage;
      }
   }
   #endregion
   #region AfterTrn
   /// <summary>
   /// Produces the default post-operation navigation as a display string, taken from a property of
   /// the related transaction. It is shown only when the parent element's edit mode is Standard or
   /// PopUp.
   /// </summary>
   internal abstract class AfterTrnResolver : IDefaultResolver, IVisibleResolver
   {
      protected abstract K2BCommonProperties.AfterNavigation_Enum GetDefaultValueForMode(IPropertyBag properties, Transaction relatedTransaction);
      public string[] GetDependencies()
      {
         // Both the visibility check and the PopUp adjustment in subclasses read EditMode from the
         // parent element, hence this dependency.
         return new string[] { "EditMode" };
      }
      /// <summary>
      /// Maps the enum to the property's string form. Example: ReturnToCaller gives "Return to
      /// Caller", and any value other than the two named ones gives "None".
      /// </summary>
      protected string ConvertEnumToString(K2BCommonProperties.AfterNavigation_Enum afterNavigation)
      {
         if (afterNavigation == K2BCommonProperties.AfterNavigation_Enum.EntityManager)
         {
            return "EntityManager";
         }
         else if (afterNavigation == K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller)
         {
            return "Return to Caller";
         }
         else
         {
            return "None";
         }
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         PatternInstanceElement patternInstanceElement = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element;
         // The related transaction is looked up from the parent element and may be null, which
         // each subclass turns into ReturnToCaller. ConvertEnumToString always returns a string,
         // so this always reports a default.
         value = ConvertEnumToString(GetDefaultValueForMode(properties, ResolversBasicFunctions.FindRelatedTransaction(patternInstanceElement.Parent)));
         return value != null;
      }

      public virtual bool IsVisible(IPropertyBag properties)
      {
         string editMode = GetEditModeFromParent(properties);
         // Any other edit mode hides the navigation properties.
         return editMode == "Standard" || editMode == "PopUp";
      }

      protected static string GetEditModeFromParent(IPropertyBag properties)
      {
         return ((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Parent.Attributes["EditMode"].ToString();
      }
   }

   internal class AfterInsertResolver : AfterTrnResolver
   {
      protected override K2BCommonProperties.AfterNavigation_Enum GetDefaultValueForMode(IPropertyBag properties, Transaction relatedTransaction)
      {
         if (relatedTransaction == null)
         {
            return K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller;
         }

         // Reads the insert navigation configured on the transaction object itself.
         K2BCommonProperties.AfterNavigation_Enum afterInsert = relatedTransaction.GetPropertyValue<K2BCommonProperties.AfterNavigation_Enum>("LanviRa_AfterInsert");

         string editMode = GetEditModeFromParent(properties);
         // Example: PopUp with EntityManager gives ReturnToCaller, while Standard with
         // EntityManager keeps EntityManager.
         if (editMode == "PopUp" && afterInsert == K2BCommonProperties.AfterNavigation_Enum.EntityManager)
         {
            return K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller;
         }
         return afterInsert;
      }
   }
   internal class AfterUpdateResolver : AfterTrnResolver
   {
      protected override K2BCommonProperties.AfterNavigation_Enum GetDefaultValueForMode(IPropertyBag properties, Transaction relatedTransaction)
      {
         if (relatedTransaction == null)
         {
            return K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller;
         }

         // Reads the update navigation configured on the transaction; the same PopUp adjustment as
         // for insert follows.
         K2BCommonProperties.AfterNavigation_Enum afterUpdate = relatedTransaction.GetPropertyValue<K2BCommonProperties.AfterNavigation_Enum>("LanviRa_AfterUpdate");

         string editMode = GetEditModeFromParent(properties);
         if (editMode == "PopUp" && afterUpdate == K2BCommonProperties.AfterNavigation_Enum.EntityManager)
         {
            return K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller;
         }
         return afterUpdate;
      }
   }
   internal class AfterDeleteResolver : AfterTrnResolver
   {
      protected override K2BCommonProperties.AfterNavigation_Enum GetDefaultValueForMode(IPropertyBag properties, Transaction relatedTransaction)
      {
         if (relatedTransaction == null)
         {
            return K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller;
         }

         // Reads the delete navigation configured on the transaction.
         K2BCommonProperties.AfterNavigation_Enum afterDelete = relatedTransaction.GetPropertyValue<K2BCommonProperties.AfterNavigation_Enum>("LanviRa_AfterDelete");

         // Unlike insert and update, delete replaces EntityManager with ReturnToCaller in every
         // edit mode. Example: Standard with EntityManager still gives ReturnToCaller.
         if (afterDelete == K2BCommonProperties.AfterNavigation_Enum.EntityManager)
         {
            return K2BCommonProperties.AfterNavigation_Enum.ReturnToCaller;
         }
         return afterDelete;
      }
   }
   #endregion
   #region AllowGridViewPersistence
   /// <summary>
   /// Fills the hooks of the shared base resolver: the layout comes from the grid element,
   /// responsiveness is an exact string match on the instance's web form defaults, and the grid
   /// settings flag is named "generateGridSettings".
   /// </summary>
   internal class AllowGridViewPersistenceResolver : GarmeLin.SELDAZO.Common.Resolvers.AllowGridViewPersistenceResolver
   {
      protected override LayoutObject GetLayoutObject(IPropertyBag properties)
      {
         return ESResolversHelper.GetGridElementLayout(properties);
      }
      protected override bool IsGeneratingResponsive(IPropertyBag properties)
      {
         return ESResolversHelper.GetInstanceWebFormDefaults(properties) == "Responsive Web Design";
      }

      protected override string GetGenerateGridSettingsProperty()
      {
         return "generateGridSettings";
      }
   }

   /// <summary>
   /// The default comes from the grid settings through the base class's GetValueFromSettings hook.
   /// </summary>
   internal class AllowRunTimeColumnSelectionResolver : DefaultValueFormSettingsResolver, IVisibleResolver
   {

      public bool IsVisible(IPropertyBag properties)
      {


         // Visible when the parent grid generates grid settings, or when the instance uses the
         // "Previous versions compatible" form defaults regardless of that flag.
         bool visibilityFlag = (((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Parent.Attributes.GetPropertyValue<bool>("generateGridSettings")
                   || (ESResolversHelper.GetInstanceWebFormDefaults(properties) == "Previous versions compatible"));

         return visibilityFlag;


      }


      internal override object GetValueFromSettings(GarroTixSettings settings)
      {
         return settings.Grid.AllowRuntimeColumnSelection;
      }
   }
   #endregion
   #region UseDefaultTransaction

   /// <summary>
   /// The default for using a base transaction comes from the model's general settings.
   /// </summary>
   internal class UseBaseTrnResolver : Artech.Common.Properties.IDefaultResolver
   {
      public bool GetDefaultValue(Artech.Common.Properties.IPropertyBag properties, out object value)
      {
         PatternInstanceElementAttributes elementAttributes = ((Artech.Common.Properties.PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         PatternInstance patternInstance = elementAttributes.Element.Instance as PatternInstance;
         SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(patternInstance.Model);
         value = settings.GetPropertyValue<bool>("UseBaseTrn");
         // Always reports a default, so false from settings is applied as well as true.
         return true;
      }

      public string[] GetDependencies()
      {
         return null;
      }
   }
   #endregion
   #region Attributes
   internal class AttributeNoSkipResolver : IVisibleResolver
   {
      public string[] GetDependencies()
      {
         return null;
      }

      public bool IsVisible(IPropertyBag properties)
      {
         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         // Hidden for elements placed directly under an "Attributes" node, and shown everywhere
         // else.
         return elementAttributes.Element.Parent.Type != "Attributes";
      }
   }

   internal class AttributeDescriptionClassResolver : IVisibleResolver
   {
      public string[] GetDependencies()
      {
         return new string[] { "visible" };
      }

      public bool IsVisible(IPropertyBag properties)
      {
         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         // Needs the element's own "visible" flag, and is also hidden under an "Attributes" node.
         return properties.GetPropertyValue<bool>("visible") && elementAttributes.Element.Parent.Type != "Attributes";
      }
   }

   public class AutomaticSummaryPopOverResolver : IVisibleResolver
   {
      public string[] GetDependencies()
      {
         return new string[] { "visible", "UseInWorkWith" };
      }

      public bool IsVisible(IPropertyBag properties)
      {
         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         // Example: under "Attributes" with visible true and UseInWorkWith false, the property is
         // hidden. Elsewhere, visible true is enough to show it.
         if (properties.GetPropertyValue<bool>("visible"))
         {
            // if owner is an attribute show in attributes, but not in WW -> showSummary=display
            if (properties.GetPropertyValue<bool>("UseInWorkWith") || elementAttributes.Element.Parent.Type != "Attributes")
            {
               return true;

            }
         }
         return false;
      }
   }

   public class AutolinkResolver : IVisibleResolver
   {
      public string[] GetDependencies()
      {
         return new string[] { "visible" };
      }

      public bool IsVisible(IPropertyBag properties)
      {

         // Hidden whenever the element itself is not visible.
         if (!properties.GetPropertyValue<bool>("visible"))
         {
            return false;
         }

         PatternInstanceElement thisElement = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element;
         // The extra rules apply only under an "Attributes" node; elsewhere a visible element
         // always shows autolink.
         if (thisElement.Parent.Type == "Attributes")
         {
            PatternInstanceElement modesElement = ResolversBasicFunctions.FindRelatedModes(thisElement.Parent.Parent);
            // Comparing in lower case makes "False" and "false" both count. When the related modes
            // don't display the description attribute, autolink is shown.
            if (modesElement != null && modesElement.Attributes["displayDA"].ToString().ToLower() == "false")
            {
               return true;
            }
            // the autolink for the desription attribute should always be autolink
            if (ResolversBasicFunctions.FindRelatedTransaction(thisElement.Parent.Parent).Structure.Root.DescriptionAttribute.Key == properties.GetPropertyValue<KBObjectReference>("attributeReference").EntityKey)
            {
               return false;
            }
         }
         return true;
      }
   }

   #endregion

   #region PageOptions
   /// <summary>
   /// The page options default comes from the grid settings of the model.
   /// </summary>
   internal class PageOptionsResolver : IDefaultResolver, IVisibleResolver
   {
      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         PatternInstance patternInstance = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
         value = GarroTixSettings.Get(patternInstance.Model).Grid.PageDefaultOptions;
         return value != null;
      }

      public string[] GetDependencies()
      {
         return new string[] {
            "page",
            "pagingMode"
         };
      }

      public bool IsVisible(IPropertyBag properties)
      {
         PatternInstanceElementAttributes attribute = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         // All four conditions must hold. Example: page 0, or a paging mode other than
         // "OnePageAtATime", hides the property even in a responsive grid with settings generated.
         return GarmeLin.SELDAZO.Common.Helpers.ResolversHelper.IsGeneratingResponsive(properties)
            && attribute.Element.Parent.Attributes.GetPropertyValue<bool>("generateGridSettings")
            && attribute.GetPropertyValue<int>("page") > 0
            && attribute.GetPropertyValue<string>("pagingMode") == "OnePageAtATime";
      }
   }
   #endregion
   #region AttVars
   internal class AttVarSelectdByDefaultResolver : IDefaultResolver, IVisibleResolver
   {
      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         // The default is always true, so the method always reports a value.
         value = true;
         return value != null;
      }

      public string[] GetDependencies()
      {
         return new string[]
         {
            "AllowRuntimeColumnSelection"
         };
      }

      public bool IsVisible(IPropertyBag properties)
      {
         // Shown only when both the parent element and this element allow runtime column
         // selection.
         return (((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Parent.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection") && properties.GetPropertyValue<bool>("AllowRuntimeColumnSelection"));
      }
   }

   internal class AttVarAllowRunTimeColumnSelectionResolver : IDefaultResolver, IVisibleResolver
   {
      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         PatternInstanceElementAttributes attribute = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         // Copies the parent's flag. The boxed bool is never null, so a default is always
         // reported.
         value = attribute.Element.Parent.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection");
         return value != null;
      }

      public string[] GetDependencies()
      {
         return null;
      }

      public bool IsVisible(IPropertyBag properties)
      {
         return (((PatternInstanceElementAttributes)((PropertyManager)properties).Owner).Element.Parent.Attributes.GetPropertyValue<bool>("AllowRuntimeColumnSelection"));
      }
   }
   #endregion
   #region ShowInView
   internal class AttributeShowInExtraSmallResolver : IVisibleResolver, IDefaultResolver
   {
      public bool IsVisible(IPropertyBag properties)
      {

         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         // Reads the pattern part's root element. It is null when the owner is not a
         // PatternInstanceElementAttributes, though the first line of the method already assumes
         // that type.
         PatternInstanceElement element = ((PropertyManager)properties).Owner is PatternInstanceElementAttributes ? (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement : null;

         // Shown only for elements under an "Attributes" node in an instance whose root uses
         // "Responsive Web Design". The large, medium and small resolvers repeat this rule.
         return elementAttributes.Element.Parent.Type == "Attributes" && element.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
      }

      public string[] GetDependencies()
      {
         return null;
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         PatternInstance patternInstance = elementAttributes.Element.Instance as PatternInstance;
         Attribute att = properties.GetPropertyValue<Attribute>("attribute");

         // Without an attribute the element is not shown on extra-small screens by default.
         if (att == null)
         {
            value = false;
            return true;
         }

         Transaction trn = null;
         // Under a SubWorkWith node, the transaction is the one stored on that node; otherwise it
         // is the parent of the instance's owner object.
         if (elementAttributes.Element.Parent.Parent.Type == "SubWorkWith")
         {
            trn = elementAttributes.Element.Parent.Parent.Attributes.GetPropertyValue<Transaction>("relatedTransaction");
         }
         else
         {
            trn = patternInstance.OwnerObject.Parent as Transaction;
         }
         value = false;
         if (trn != null)
         {
            // Attributes are matched by name and the first match is used. Example: when
            // CustomerName is the transaction's description attribute the default is true; for any
            // other attribute, or when no transaction is found, it is false.
            IEnumerable<TransactionAttribute> transactionAtt = trn.Structure.GetAttributes().Where(tAtt => tAtt.Name == att.Name);
            TransactionAttribute descriptionAtt = transactionAtt != null && transactionAtt.Any() ? transactionAtt.FirstOrDefault() : null;
            value = descriptionAtt != null && descriptionAtt.IsDescriptionAttribute;
         }

         return true;
      }
   }



   internal class AttributeShowInLargeResolver : IVisibleResolver, IDefaultResolver
   {
      public bool IsVisible(IPropertyBag properties)
      {

         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         PatternInstanceElement element = ((PropertyManager)properties).Owner is PatternInstanceElementAttributes ? (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement : null;

         return elementAttributes.Element.Parent.Type == "Attributes" && element.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
      }

      public string[] GetDependencies()
      {
         return null;
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         // Large screens show the attribute by default.
         value = true;
         return true;
      }
   }

   internal class AttributeShowInMediumResolver : IVisibleResolver, IDefaultResolver
   {
      public bool IsVisible(IPropertyBag properties)
      {

         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         PatternInstanceElement element = ((PropertyManager)properties).Owner is PatternInstanceElementAttributes ? (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement : null;

         return elementAttributes.Element.Parent.Type == "Attributes" && element.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
      }

      public string[] GetDependencies()
      {
         return null;
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         // Medium inherits the current large setting. Small in turn inherits medium, so by default
         // one value flows from large down to small.
         value = properties.GetPropertyValue("showInLarge");
         return true;
      }
   }

   internal class AttributeShowInSmallResolver : IVisibleResolver, IDefaultResolver
   {
      public bool IsVisible(IPropertyBag properties)
      {

         PatternInstanceElementAttributes elementAttributes = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         PatternInstanceElement element = ((PropertyManager)properties).Owner is PatternInstanceElementAttributes ? (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance.PatternPart.RootElement : null;


         return elementAttributes.Element.Parent.Type == "Attributes" && element.Attributes.GetPropertyValue<string>("webFormDefaults") == "Responsive Web Design";
      }

      public string[] GetDependencies()
      {
         return null;
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         // Small inherits the current medium setting, which itself defaults to the large setting.
         value = properties.GetPropertyValue("showInMedium");
         return true;
      }
   }
   #endregion
   #region AttributeAlternateText
   public class AttributeAlternateTextResolver : IVisibleResolver, IDefaultResolver
   {
      public string[] GetDependencies() => null;

      public bool IsVisible(IPropertyBag properties)
      {
         Attribute attribute = properties.GetPropertyValue<Attribute>("attribute");
         // Alternate text applies only to attributes of image type.
         return attribute != null && attribute.Type == eDBType.IMAGE;
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         value = null;

         // A description default is computed only when the property is visible; otherwise value
         // stays null and no default applies.
         if (IsVisible(properties))
         {
            PatternInstance patternInstance = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
            // The element's "description" property is turned into a value in the model by
            // DynamicDescriptionResolver.
            value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"), patternInstance.Model);
         }

         return value != null;
      }
   }


   public class VariableAlternateTextResolver : IVisibleResolver, IDefaultResolver
   {
      public string[] GetDependencies()
      {
         return new string[] { "basedOn" };
      }

      public bool IsVisible(IPropertyBag properties)
      {
         // Visibility follows the image type of whatever the variable is based on. Only a Domain
         // or an Attribute can show the property, and any other object type or no basedOn hides
         // it.
         KBObject basedOn = properties.GetPropertyValue<KBObject>("basedOn");
         if (basedOn != null)
         {
            if (basedOn is Domain)
            {
               return (basedOn as Domain).Type == eDBType.IMAGE;
            }
            else if (basedOn is Artech.Genexus.Common.Objects.Attribute)
            {
               return (basedOn as Artech.Genexus.Common.Objects.Attribute).Type == eDBType.IMAGE;
            }
         }
         return false;
      }

      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {
         value = null;

         if (IsVisible(properties))
         {
            PatternInstance patternInstance = (((PropertyManager)properties).Owner as PatternInstanceElementAttributes).Element.Instance as PatternInstance;
            // The same description handling as for image attributes is applied to image variables.
            value = DynamicDescriptionResolver.GetDescriptionValue(properties.GetPropertyValue<string>("description"), patternInstance.Model);
         }

         return value != null;
      }
   }
   #endregion

   #endregion
   #region Variables

   /// <summary>
   /// Builds a default description according to the element's name: an attribute expression for
   /// "attribute" elements, or a variable description for "filterAttribute" and "variable"
   /// elements. Any other element name gives no default.
   /// </summary>
   internal class AttVarDescriptionResolver : Artech.Common.Properties.IDefaultResolver
   {
      public bool GetDefaultValue(IPropertyBag properties, out object value)
      {

         PatternInstanceElementAttributes thisElementAttib = ((PropertyManager)properties).Owner as PatternInstanceElementAttributes;
         PatternInstance thisInstance = thisElementAttib.Element.Instance as PatternInstance;
         Transaction trn = ResolversBasicFunctions.FindRelatedTransaction(thisElementAttib.Element);
         value = null;


         if (thisElementAttib.Element.Name == "attribute")
         {
            Artech.Genexus.Common.Objects.Attribute att = ((PropertyManager)properties).GetPropertyValue<Artech.Genexus.Common.Objects.Attribute>("attribute");
            // The title flag from ResolversBasicFunctions.IsTitle is passed through, so title
            // elements may get a different description expression than other elements.
            value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetAttributeDescriptionExpression(trn, att, ResolversBasicFunctions.IsTitle(thisElementAttib.Element), true);
         }
         //variable or filter attribute
         else if (thisElementAttib.Element.Name == "filterAttribute" || thisElementAttib.Element.Name == "variable")
         {

            // True for "filterAttribute" and false for "variable"; it is passed to the helper as
            // the filter flag.
            bool isFilterAttribute = thisElementAttib.Element.Name != "variable";
            Artech.Architecture.Common.Objects.KBObject basedOn = ((PropertyManager)properties).GetPropertyValue<Artech.Architecture.Common.Objects.KBObject>("basedOn");
            // Only an Attribute base produces a description. A variable based on a Domain, or with
            // no basedOn, gives a null value, and false is returned.
            if (basedOn is Attribute)
            {
               value = Jalnora.SELDAZO.Common.Helpers.Helpers.GetVariableDescription(trn, basedOn, isFilterAttribute);
            }
         }

         return value != null;
      }

      public string[] GetDependencies()
      {
         return null;
      }
   }
   #endregion
}
