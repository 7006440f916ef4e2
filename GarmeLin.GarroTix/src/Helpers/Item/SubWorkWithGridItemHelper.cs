/*
 * Returns theme class names for items shown in a sub work-with grid, read from
 * Settings.Theme.SubWorkWith of the item's GarroTixInstance. Only the description and attribute
 * classes are supported. The description reuses the grid attribute class, with a "_Block" suffix
 * in compatibility mode when the description is on top. The attribute class is switched to an
 * image class for BLOB items. Every other method throws PatternApplicationException, so callers
 * may ask this helper only for those two classes. The shared object comes from getInstance.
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
	public class SubWorkWithGridItemHelper: ITabularSectionThemeHelper
	{
		/// <summary>
		/// Holds the single helper object, created on the first getInstance call and reused
		/// afterwards.
		/// </summary>
		private static SubWorkWithGridItemHelper _tabGridGridItemHelper = null;	

		/// <summary>
		/// Private, so getInstance is the only way to get an object of this class.
		/// </summary>
		private SubWorkWithGridItemHelper ()
		{
		}

		#region ITabularSectionThemeHelper implementation

		public static SubWorkWithGridItemHelper getInstance()
		{
			if (_tabGridGridItemHelper == null)
			{
				_tabGridGridItemHelper = new SubWorkWithGridItemHelper();
			}
			return _tabGridGridItemHelper;
		}
			
		public String StandardDescriptionThemeClass (System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			// The item must implement IK2BInstanceElement, and its Instance must be a
			// GarroTixInstance, or this line throws.
			bool compatibilityMode = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
			if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Top && compatibilityMode)
			{
				// The description reuses the AttributeInGrid setting. Example: if it is
				// "GridAttr", a Top-layout item in compatibility mode gets "GridAttr_Block". In
				// every other case it gets "GridAttr", the same class a non-BLOB attribute
				// receives from StandardThemeClass.
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributeInGrid + "_Block";
			}
			else
			{
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributeInGrid;	
			}
		}

		public String StandardThemeClass (System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			// BLOB items get the image class. Every other type, dates included, falls through to
			// AttributeInGrid.
			if (item.GetTypeInfo().Type == eDBType.BLOB)
			{
				return  (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.ImageInGrid;
			}
			else { 	
				return  (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.SubWorkWith.AttributeInGrid;

			}
		}

		public String StandardTableContainerThemeClass (IBaseItem item)
		{
			// The layout methods from here to the collapse separators throw
			// PatternApplicationException without a message. The Required* methods at the end
			// carry the invalid-invocation message instead. Grid items get no container,
			// side-text, group or separator class from this helper.
			throw new PatternApplicationException();
		}

		public String StandardLeftTextThemeClass(IBaseItem item)
		{
			throw new PatternApplicationException();
		}

		public String StandardRightTextThemeClass(IBaseItem item)
		{
			throw new PatternApplicationException();
		}

		public String GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			throw new PatternApplicationException();
		}

		public string StandardLineSeparatorSectionThemClass (IK2BInstanceElement instanceElement)
		{
			throw new PatternApplicationException();
		}

		public string StandardLineSeparatorTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			throw new PatternApplicationException();

		}

		public string StandardSectionTabularSectionComponent (IK2BInstanceElement instanceElement)
		{
			throw new PatternApplicationException();

		}

		public string StandardLineSeparatorColapseOpenTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			throw new PatternApplicationException();

		}

		public string  StandardLineSeparatorColapseCloseTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			throw new PatternApplicationException();

		}

		public string StandardLineSeparatorColapseContentOpenThemClass (IK2BInstanceElement instanceElement )
		{
			throw new PatternApplicationException();


		}

		public string StandardLineSeparatorColapseContentCloseThemClass (IK2BInstanceElement instanceElement )
		{
			throw new PatternApplicationException();


		}

		public string StandardLineSeparatorColapseOpenSectionThemClass (IK2BInstanceElement instanceElement)
		{
			throw new PatternApplicationException();


		}

		public string StandardLineSeparatorColapseCloseSectionThemClass (IK2BInstanceElement instanceElement) 
		{
			throw new PatternApplicationException();

		}

		/// <summary>
		/// Required-item classes are not provided for grid items either, so any call to a Required*
		/// method raises an exception instead of returning a class name.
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
