/*
 * Supplies theme class names for attributes shown inside a WorkWith grid, read from the WorkWith
 * theme settings of the item's GarroTixInstance. Only the description and standard class members
 * return values. Every other member throws PatternApplicationException: the Required ones with the
 * invalid-invocation message and the rest with no message. The getInstance method creates the
 * helper on its first call and reuses it afterwards.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Helpers;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Packages.Patterns;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using LanviRa.Resources;

namespace GarmeLin.GarroTix.Helpers.Item
{
   public class WorkWithGridItemHelper : ITabularSectionThemeHelper
   {
      /// <summary>
      /// Shared helper instance, created lazily by getInstance.
      /// </summary>
      private static WorkWithGridItemHelper _selectionGridItemHelper;

      /// <summary>
      /// Private, so that getInstance is the only source of the helper.
      /// </summary>
      private WorkWithGridItemHelper()
      { }

      public static WorkWithGridItemHelper getInstance()
      {
         if (_selectionGridItemHelper == null)
         {
            _selectionGridItemHelper = new WorkWithGridItemHelper();
         }
         return _selectionGridItemHelper;
      }

      public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // Grid descriptions reuse the AttributeInGrid class, not a separate description class.
         // The item must be an IK2BInstanceElement on a GarroTixInstance.
         bool isLegacyGeneration = (((item as IK2BInstanceElement).Instance) as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
         // Adds "_Block" only for a relatively positioned item with a Top description under the
         // legacy option. For example, an AttributeInGrid value "Grid" becomes "Grid_Block".
         if (((item is IElementRelativePositionItem) && ((item as IElementRelativePositionItem).DescriptionLayout() == Jalnora.SELDAZO.Common.Resolvers.DescriptionLayoutValue.Top)) && isLegacyGeneration)
         {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributeInGrid + "_Block";
         }

         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributeInGrid;
      }

      public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // Image-typed items get the ImageInGrid class, and every other type gets AttributeInGrid.
         // The description member above does not make this distinction.
         if (item.GetTypeInfo().Type == eDBType.IMAGE)
         {
            return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.ImageInGrid;
         }
         
         // This cast uses as, so an item that is not an IK2BInstanceElement throws
         // NullReferenceException here.
         return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.WorkWith.AttributeInGrid;
      }

      public string StandardTableContainerThemeClass(IBaseItem item)
      {
         // Grid cells have no table container class, and the exception carries no message.
         throw new PatternApplicationException();
      }

      public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
      {
         // The Required members throw with the invalid-invocation message, unlike the
         // section-oriented members below, which throw without one.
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

      public string StandardLeftTextThemeClass(IBaseItem item)
      {
         // Side texts, groups, separators, section components and collapse classes have no grid
         // value. Each of these members throws a parameterless PatternApplicationException, so
         // callers must not request them for grid items.
         throw new PatternApplicationException();
      }

      public string StandardRightTextThemeClass(IBaseItem item)
      {
         throw new PatternApplicationException();
      }

      public string GroupThemeClass(IK2BInstanceElement intanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }

      public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
      {
         throw new PatternApplicationException();
      }
   }
}
