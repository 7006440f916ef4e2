/*
 * Supplies theme class names for items in a top-laid-out WorkWith attribute section, each read
 * from the WorkWith theme settings of the item's GarroTixInstance. The getInstance method creates
 * one helper on its first call and then keeps returning it from a static field. The class matches
 * the Left helper member for member and differs only in the Top-named settings it reads for
 * descriptions, attributes, table containers, side texts and groups. Line-separator and collapse
 * members read layout-neutral settings, and the Required members always throw.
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
   public class WorkWithAttributesSectionTopItemHelper : ITabularSectionThemeHelper
   {
      /// <summary>
      /// Set on the first getInstance call and never reset afterwards.
      /// </summary>
      private static WorkWithAttributesSectionTopItemHelper _itemHelper;

      /// <summary>
      /// Private, so that every caller shares the instance handed out by getInstance.
      /// </summary>
      private WorkWithAttributesSectionTopItemHelper()
      { }

      public static WorkWithAttributesSectionTopItemHelper getInstance()
      {
         if (_itemHelper == null)
         {
            _itemHelper = new WorkWithAttributesSectionTopItemHelper();
         }

         return _itemHelper;
      }

      public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // The item must implement IK2BInstanceElement and belong to a GarroTixInstance,
         // otherwise the casts yield null and this line throws. The comparison is exact and
         // case-sensitive.
         bool isLegacyGeneration = (((item as IK2BInstanceElement).Instance) as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
         // The "_Block" suffix is added only for relatively positioned items whose description
         // sits on top while the legacy option is selected. For example, a setting of "TopDesc"
         // becomes "TopDesc_Block".
         if (((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top)) && isLegacyGeneration)
         {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionTopDescription + "_Block";
         }

         // Every other case, including items that are not IElementRelativePositionItem, returns
         // the setting unchanged.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionTopDescription;
      }

      public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // Casts item with as. A non-IK2BInstanceElement item therefore throws
         // NullReferenceException, and so do the other IBaseItem members below.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionTopAttribute;
      }

      public string StandardTableContainerThemeClass(IBaseItem item)
      {
         // Reads the NoSkipItems table class for the top section container.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.TableAttributesSectionTopNoSkipItems;
      }

      public string StandardLeftTextThemeClass(IBaseItem item)
      {
         // The left and right text classes are separate settings, so each side can be styled on
         // its own.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionTopLeftText;
      }

      public string StandardRightTextThemeClass(IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionTopRightText;
      }

      public string GroupThemeClass(IK2BInstanceElement intanceElement)
      {
         return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionTopGroup;
      }

      public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
      {
         // Separator and collapse settings are shared with the other attribute-section layouts, as
         // their names carry no Top.
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorAttributesSectionSection;
      }

      public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorAttributesSectionTitle;
      }

      /// <summary>
      /// Returns the class for the tabular section component placed inside an attribute section.
      /// </summary>
      public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.SectionAttributesSectionTabularSectionComponent;
      }

      /// <summary>
      /// Collapse members form open and close pairs for the title, the content and the section.
      /// </summary>
      public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseOpenAttributesSectionTitle;
      }

      public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.LineSeparatorColapseCloseAttributesSectionTitle;
      }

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

      public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // Required-item styling is not supported by this helper. All three Required members throw
         // PatternApplicationException with the invalid-invocation message.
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
