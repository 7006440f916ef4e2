/*
 * Supplies CSS-style theme class names for items in a left-laid-out attribute section of a
 * WorkWith. Every value is read from the WorkWith theme settings of the GarroTixInstance that owns
 * the item or element passed in. A single instance is created on the first getInstance call and
 * returned on every later call, and the private constructor keeps other code from creating more.
 * Most members return one setting unchanged. The description member may append "_Block", and the
 * three Required members always throw.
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
   public class WorkWithAttributesSectionLeftItemHelper : ITabularSectionThemeHelper
   {
      /// <summary>
      /// Holds the shared helper; it stays null until getInstance first runs.
      /// </summary>
      private static WorkWithAttributesSectionLeftItemHelper _itemHelper;

      /// <summary>
      /// Private so that getInstance is the only way to obtain the helper.
      /// </summary>
      private WorkWithAttributesSectionLeftItemHelper()
      { }

      public static WorkWithAttributesSectionLeftItemHelper getInstance()
      {
         if (_itemHelper == null)
         {
            _itemHelper = new WorkWithAttributesSectionLeftItemHelper();
         }

         return _itemHelper;
      }

      public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // Requires an IK2BInstanceElement item whose instance is a GarroTixInstance; any
         // other item makes this throw a null reference. The match against the legacy option text
         // is exact.
         bool isLegacyGeneration = (((item as IK2BInstanceElement).Instance) as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
         // The suffix applies only when all three conditions hold: the item reports relative
         // positioning, its description layout is Top, and legacy generation is on. For example,
         // with a description setting "Desc", a top-described item under the legacy option yields
         // "Desc_Block".
         if (((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top)) && isLegacyGeneration)
         {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionLeftDescription + "_Block";
         }

         // Covers items without relative positioning, descriptions placed elsewhere, and instances
         // not using the legacy option.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionLeftDescription;
      }

      public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // Like the other IBaseItem members, this casts with as, so an item that is not an
         // IK2BInstanceElement becomes null and the call throws NullReferenceException.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionLeftAttribute;
      }

      public string StandardTableContainerThemeClass(IBaseItem item)
      {
         // Uses the NoSkipItems variant of the left-section table class.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.TableAttributesSectionLeftNoSkipItems;
      }

      public string StandardLeftTextThemeClass(IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionLeftLeftText;
      }

      public string StandardRightTextThemeClass(IBaseItem item)
      {
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionLeftRightText;
      }

      /// <summary>
      /// Element-based members take the instance element directly, so they need no cast.
      /// </summary>
      public string GroupThemeClass(IK2BInstanceElement intanceElement)
      {
         return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributesSectionLeftGroup;
      }

      public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
      {
         // The line-separator and collapse settings below carry no Left in their names. They are
         // the same properties that the Top helper reads, so changing one affects both layouts.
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
      /// The open and close members come in pairs, one for each collapse state of a section's
      /// title, content and section container.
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
         // Required-item classes are not provided for attribute sections, and calling any of the
         // three Required members ends generation with the invalid-invocation message.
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
