/*
 * Works out whether the paging properties Page, PageOptions, PagingMode and ScrollBar of a content
 * page are visible, and what their default values are. It also writes the paging flags into a
 * property dictionary. IsVisibleProperty and GetDefaultValue pick a helper by property name, and
 * any other name gives false. The visibility rules build on each other: PagingMode needs a visible
 * Page greater than zero, and ScrollBar also needs InfiniteScrolling. PageOptions needs the
 * K2BooststrapForm generator, a parent grid that is not a nested SDT grid and generates grid
 * settings, a nonzero Page and OnePageAtATime.
 */
using System.Collections.Generic;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Artech.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
   public static class ContentPagePropertiesBasicFunctions
   {
		public static bool IsVisibleProperty(string propertyName, IContentPageProperties properties)
		{
			switch(propertyName)
			{
				case "Page":
					return IsVisiblePageProperty(properties);
				case "PageOptions":
					return IsVisiblePageOptions(properties);
				case "PagingMode":
					return IsVisiblePagingModeProperty(properties);
				case "ScrollBar":
					return IsVisibleScrollBarProperty(properties);
				default:
					return false;
			}
		}

		public static bool IsVisiblePageProperty(IContentPageProperties properties )
      {
			var grid = properties.GetParentBaseGridNode();
			// Page is shown when there is no parent grid at all, or when the parent grid is not a
			// nested SDT grid.
			return grid == null || !grid.IsNestedSDTGrid();
      }

		public static bool IsVisiblePagingModeProperty(IContentPageProperties properties)
		{
         return IsVisiblePageProperty(properties) && properties.Page > 0;
		}

		public static bool IsVisibleScrollBarProperty(IContentPageProperties properties)
		{
			// Through IsVisiblePagingModeProperty this also requires Page > 0; with Page 10 and
			// InfiniteScrolling the result is true, and with Page 0 it is false.
			return IsVisiblePageProperty(properties) && 
				properties.PagingMode == PagingMode.InfiniteScrolling && 
				IsVisiblePagingModeProperty(properties);
		}

      public static bool IsVisiblePageOptions(IContentPageProperties properties)
      {
         // The form's root element must be a WebFormNode for this line to work; any other
         // generator makes PageOptions hidden.
         bool isTabular = (properties.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator == WebFormGenerators_Enum.K2BooststrapForm;
			bool nestedSDTGrid = false;
			bool shouldGenerateGridSettings = false;
			// With no parent grid both flags stay false, so PageOptions is hidden.
			if (properties.GetParentBaseGridNode() != null)
			{
				nestedSDTGrid = properties.GetParentBaseGridNode().IsNestedSDTGrid();
				shouldGenerateGridSettings = properties.GetParentBaseGridNode().ShouldGenerateGridSettings();
			}
			return !nestedSDTGrid && isTabular && shouldGenerateGridSettings && properties.Page != 0 && properties.PagingMode == PagingMode.OnePageAtATime;
      }

      /// <summary>
      /// OnePageAtATime adds only InfiniteScrolling = 0. Any other mode adds InfiniteScrolling = 1
      /// and also ScrollBar, which is 1 for Form and 0 otherwise. Dictionary.Add throws if props
      /// already holds either key.
      /// </summary>
      public static void AddPagingModeProperties(BaseGridNode baseGridNode, Dictionary<string, object> props)
		{
			if (baseGridNode.GetPagingMode() == PagingMode.OnePageAtATime)
			{
				props.Add("InfiniteScrolling", 0);
				return;
			}

			props.Add("InfiniteScrolling", 1);
			if (baseGridNode.GetScrollBar() == ScrollBar.Form)
			{
				props.Add("ScrollBar", 1);
				return;
			}
			props.Add("ScrollBar", 0);
		}

		public static bool GetDefaultValue(string propertyName, IContentPageProperties properties, out object value)
		{
			value = null;
			switch (propertyName)
			{
				case "Page":
					return GetPageDefaultValue(properties, out value);
				case "PageOptions":
					return GetPageOptionsDefaultValue(properties, out value);
				case "PagingMode":
					return GetPagingModeDefaultValue(properties, out value);
				case "ScrollBar":
					return GetScrollBarDefaultValue(properties, out value);
				default:
					return false;
			}
		}


		public static bool GetScrollBarDefaultValue(IContentPageProperties properties, out object value)
		{
			// Needs a parent grid. The result is false when the layout object gives no scroll bar
			// value.
			value = properties.GetParentBaseGridNode().GetLayoutObject().InfiniteScrollingScrollBarvalue;
			return value != null;
		}

		public static bool GetPagingModeDefaultValue(IContentPageProperties properties, out object value)
		{
			value = PagingMode.OnePageAtATime;
			return true;
		}

		public static bool GetPageDefaultValue(IContentPageProperties properties, out object value)
		{
			BaseGridNode grid = properties.GetParentBaseGridNode();
			// A nested SDT grid gets 0 as its default, so it has no paging.
			if (grid != null && grid.GridType == BaseGridNode.GridType_Enum.SDTGrid && grid.IsNestedSDTGrid())
			{
				value = 0;
				return true;
			}
		
			// Every other case takes the designer settings of the model.
			value = WebPanelDesignerSettings.Get(properties.FormDesignerPart.Model).Page;
			return true;
		}

		public static bool GetPageOptionsDefaultValue(IContentPageProperties properties, out object value)
		{
			value = WebPanelDesignerSettings.Get(properties.FormDesignerPart.Model).PageDefaultOptions;
			return true;
		}
   }
}
