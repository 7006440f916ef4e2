/*
 * Gives theme class names for filter items in a sub work-with, read from
 * Settings.Theme.SubWorkWith of the item's GarroTixInstance. getInstance returns one shared helper
 * object. Two methods compute their result. The description class gets a "_Block" suffix in
 * compatibility mode when the description is placed on top. The attribute class depends on the
 * item's database type. The remaining methods return one configured setting each, except the
 * Required* methods, which throw.
 */
using System;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;

using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;

using LanviRa.Resources;

using Jalnora.SELDAZO.Common.Resolvers;

using Artech.Packages.Patterns;

namespace GarmeLin.GarroTix.Helpers.Item
{
	public class SubWorkWithFilterItemHelper: ITabularSectionThemeHelper
	{
		/// <summary>
		/// Stays null until getInstance first runs, then holds the one helper object reused by
		/// every later call.
		/// </summary>
		private static SubWorkWithFilterItemHelper _itemHelper = null;	

		/// <summary>
		/// Private, so instances come only from getInstance.
		/// </summary>
		private SubWorkWithFilterItemHelper ()
		{

		}

		#region ITabularSectionThemeHelper implementation

		/// <summary>
		/// Builds the helper on the first call and returns the stored object afterwards. No
		/// per-item state is kept, so one object serves all filter items.
		/// </summary>
		public static SubWorkWithFilterItemHelper getInstance()
		{
			if (_itemHelper == null)
			{
				_itemHelper = new SubWorkWithFilterItemHelper();
			}
			return _itemHelper;
		}
			
		public String StandardDescriptionThemeClass (System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			// The item must implement IK2BInstanceElement, and its Instance must be a
			// GarroTixInstance, or this line throws. The comparison is an exact,
			// case-sensitive string match.
			bool compatibilityMode = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
			// The description gets the suffix only when the item implements
			// IElementRelativePositionItem, reports a Top description layout and compatibility
			// mode is on. Because the is-test comes first, the cast is not evaluated for items
			// without relative positioning.
			if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Top && compatibilityMode)
			{
				// Example: a filter description setting of "FDesc" yields "FDesc_Block" here, and
				// "FDesc" from the else branch in every other case.
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.FilterAttributeDescription + "_Block";
			}
			else
			{
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.FilterAttributeDescription;	
			}
		}

		public String StandardThemeClass (System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			// The type is checked in order DATE, then DATETIME, then anything else, and
			// GetTypeInfo() is called again for the second test. Example: a DATETIME item fails
			// the DATE test, matches the second branch and gets DateTimeAttributeInFilter. A
			// numeric or character item falls through to AttributeInFilter.
			if (item.GetTypeInfo().Type == eDBType.DATE)
			{
				return  (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.DateAttributeInFilter;
			}
			else if (item.GetTypeInfo().Type == eDBType.DATETIME)
			{
				return  (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.DateTimeAttributeInFilter;
			}
			else { 
				// Default class for filter attributes of any type other than DATE or DATETIME.
				return  (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributeInFilter;
			}
		}

		public String StandardTableContainerThemeClass (IBaseItem item)
		{
			// These layout methods need the item to be a non-null IK2BInstanceElement. Otherwise
			// the as-cast yields null and the call throws NullReferenceException.
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.TableFilterNoSkipItems;
		}

		public String StandardLeftTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.FilterAttributeLeftText;
		}

		public String StandardRightTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.FilterAttributeRightText;
		}

		public String GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.FilterGroup;
		}

		public string StandardLineSeparatorSectionThemClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorFilterSection;
		}

		public string StandardLineSeparatorTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorFilterTitle;
		}

		public string StandardSectionTabularSectionComponent (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.SectionFilterTabularSectionComponent;
		}

		/// <summary>
		/// The collapse methods form Open/Close pairs for the filter title text block, content and
		/// section. Each returns its own SubWorkWith setting.
		/// </summary>
		public string StandardLineSeparatorColapseOpenTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseOpenFilterTitle;
		}

		public string  StandardLineSeparatorColapseCloseTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseCloseFilterTitle;
		}

		public string StandardLineSeparatorColapseContentOpenThemClass (IK2BInstanceElement instanceElement )
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseContentOpenFilter;
		}

		public string StandardLineSeparatorColapseContentCloseThemClass (IK2BInstanceElement instanceElement )
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseContentCloseFilter;
		}

		public string StandardLineSeparatorColapseOpenSectionThemClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseOpenFilterSection;
		}

		public string StandardLineSeparatorColapseCloseSectionThemClass (IK2BInstanceElement instanceElement) 
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.LineSeparatorColapseCloseFilterSection;
		}

		/// <summary>
		/// No required-item classes exist for filter items. Each Required* method throws
		/// PatternApplicationException with the invalid-invocation message, so callers must not
		/// request them from this helper.
		/// </summary>
		public String RequiredDescriptionThemeClass(System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
		}

		public String RequiredThemeClass(System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
		}

		public String RequiredSymbolThemeClass(System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			throw new PatternApplicationException(Messages.InvalidInvocationExceptionMessage);
		}
		#endregion
	}
}
