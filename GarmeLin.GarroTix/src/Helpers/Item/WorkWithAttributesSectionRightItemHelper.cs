/*
 * Returns theme class names for items in a WorkWith attributes section on the right side. The
 * factory hands out the one shared instance when a section's Layout is exactly "Right" under a
 * WorkWith or EntityManager grandparent. Each method reads a property of the GarroTixInstance's
 * WorkWith theme settings on every call and caches nothing, so later settings edits show up at
 * once. Only the description class varies by item: it gains a "_Block" suffix under legacy
 * generation with a vertical description layout. The three Required methods always throw instead
 * of returning a class.
 */
using System.Collections.Generic;
using Artech.Common.Helpers;
using Artech.Genexus.Common.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using Artech.Packages.Patterns;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Helpers.Item
{
   /// <summary>
   /// Reads the Right-prefixed theme settings. The factory also returns this helper for
   /// EntityManager sections laid out on the right, so a change here affects both screens.
   /// </summary>
   public class WorkWithAttributesSectionRightItemHelper : ITabularSectionThemeHelper
   {
      /// <summary>
      /// Holds the shared instance; it stays null until the first getInstance call creates it.
      /// </summary>
      private static WorkWithAttributesSectionRightItemHelper _itemHelper;

      /// <summary>
      /// The private constructor forces callers through getInstance, so every factory result for
      /// this layout is the same object.
      /// </summary>
      private WorkWithAttributesSectionRightItemHelper()
      { }

      /// <summary>
      /// Lazy, unlocked singleton; being stateless, a second instance from a race behaves
      /// identically.
      /// </summary>
      public static WorkWithAttributesSectionRightItemHelper getInstance()
      {
         // Only the first call builds the helper; every later call returns the stored one.
         if (_itemHelper == null)
         {
            _itemHelper = new WorkWithAttributesSectionRightItemHelper();
         }

         return _itemHelper;
      }

      /// <summary>
      /// The parameters dictionary is never read, so the result depends only on the item and its
      /// instance settings.
      /// </summary>
      public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // The item must be an IK2BInstanceElement on a GarroTixInstance, or this throws.
         // The legacy check is an exact string comparison.
         bool isLegacyGeneration = (((item as IK2BInstanceElement).Instance) as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
         // Appends "_Block" only for a vertical description layout under legacy generation, e.g.
         // "X" becomes "X_Block".
         if (((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top)) && isLegacyGeneration)
         {
            // This return and the fallback below read the same setting and differ only in the
            // suffix, so renaming the setting means changing both returns.
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionRightDescription + "_Block";
         }

         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionRightDescription;
      }

      /// <summary>
      /// Unlike the grid helper, this does not check the item's data type, so image and non-image
      /// fields in the section get the same attribute class.
      /// </summary>
      public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionRightAttribute;
      }

      /// <summary>
      /// The container class comes from the NoSkipItems variant of the right-section table setting.
      /// </summary>
      public string StandardTableContainerThemeClass(IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.TableAttributesSectionRightNoSkipItems;
      }

      /// <summary>
      /// Here Left and Right name the side of the text, not of the section; both text settings
      /// still carry the Right-section prefix.
      /// </summary>
      public string StandardLeftTextThemeClass(IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionRightLeftText;
      }

      public string StandardRightTextThemeClass(IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionRightRightText;
      }

      /// <summary>
      /// Takes the instance element directly rather than an IBaseItem, so no cast is needed before
      /// reading the group setting.
      /// </summary>
      public string GroupThemeClass(IK2BInstanceElement intanceElement)
      {
         return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionRightGroup;
      }

      /// <summary>
      /// These shared separator and collapse names match the other layouts.
      /// </summary>
      public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorAttributesSectionSection;
      }

      public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorAttributesSectionTitle;
      }

      public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.SectionAttributesSectionTabularSectionComponent;
      }

      /// <summary>
      /// Open and Close title classes come from separate settings, so a collapsible title can be
      /// styled differently in each state.
      /// </summary>
      public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenAttributesSectionTitle;
      }

      public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseAttributesSectionTitle;
      }

      /// <summary>
      /// Content classes pair with the title classes above, again with one setting for open and one
      /// for closed.
      /// </summary>
      public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentOpenAttributesSection;
      }

      public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseContentCloseAttributesSection;
      }

      public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenAttributesSectionSection;
      }

      public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseAttributesSectionSection;
      }

      /// <summary>
      /// Required styling is not supported in this section; every call throws.
      /// </summary>
      public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // The message comes from the shared resource text, unlike the grid helper's bare
         // exceptions for unsupported queries.
         throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
      }

      public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
      }

      public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
      }
   }
}
