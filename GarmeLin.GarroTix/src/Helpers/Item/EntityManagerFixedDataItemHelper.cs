/*
 * Maps each styling slot of the entity manager's fixed-data section to a class name from the theme
 * settings of the item's GarroTixInstance. Each lookup goes from the item or instance element to
 * its GarroTixInstance, then to Settings.Theme.EntityManager, then to one string property. Unlike
 * the two attributes section helpers, every separator, collapse and tabular section component
 * class here comes from a FixedData-specific property, so these classes can differ from the ones
 * those sections share. Only the description class is chosen by a rule, and the three Required
 * methods throw. No state is kept, so the single instance from getInstance can serve every caller.
 */
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Item
{
	/// <summary>
	/// Supplies the fixed-data section's theme classes for entity manager pages; a single shared
	/// instance serves all callers.
	/// </summary>
	public class EntityManagerFixedDataItemHelper : ITabularSectionThemeHelper
	{
		/// <summary>
		/// Shared instance, assigned on the first getInstance call and then reused.
		/// </summary>
		static EntityManagerFixedDataItemHelper _itemHelper;

		private EntityManagerFixedDataItemHelper()
		{
		}

		/// <summary>
		/// Lazy creation without locking; concurrent first calls may each build an instance, which
		/// is harmless as the class holds no state.
		/// </summary>
		public static EntityManagerFixedDataItemHelper getInstance()
		{
			// Only the first call, or first calls that race each other, construct an instance;
			// later calls return the stored object.
			if (_itemHelper == null)
			{
				_itemHelper = new EntityManagerFixedDataItemHelper();
			}

			return _itemHelper;
		}

		
		/// <summary>
		/// Requires an IK2BInstanceElement item whose Instance is a GarroTixInstance; otherwise a
		/// cast returns null and computing the flag throws NullReferenceException.
		/// </summary>
		public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// Only under the "Previous versions compatible" web form default does a bottom-placed
			// description get the _Block variant class.
			bool applyColumnFix = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
			// The suffix needs three things: the item implements IElementRelativePositionItem, its
			// DescriptionLayout() reports Top, and the flag is true. The match on the default text
			// is exact and case-sensitive.
			if ((item is IElementRelativePositionItem) && (item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Top && applyColumnFix)
			{
				// The suffix is appended to the configured class, e.g. FixedDescription becomes
				// FixedDescription_Block.
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.FixedDataBottomDescription + "_Block";
			}
			// Any other combination gets the class unchanged; for example, a Top item under a
			// different WebFormDefaults value.
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.FixedDataBottomDescription;
		}

		/// <summary>
		/// Ignores parameters, as every method in the class does.
		/// </summary>
		public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			return(item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributeInBottomFixedData;
		}

		/// <summary>
		/// Item-based lookups throw NullReferenceException when the item is null or is not an
		/// IK2BInstanceElement.
		/// </summary>
		public string StandardTableContainerThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.TableFixedDataNoSkipItems;
		}

		/// <summary>
		/// Works on the instance element directly, with no cast.
		/// </summary>
		public string GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.FixedDataGroup;
		}

		public string StandardLeftTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.FixedDataBottomLeftText;
		}

		public string StandardRightTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.FixedDataBottomRightText;
		}

		/// <summary>
		/// Separator classes come from FixedData properties, not from the attributes section ones
		/// that the other two helpers share.
		/// </summary>
		public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorFixedDataSection;
		}

		public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorFixedDataTitle;
		}

		public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.SectionFixedDataTabularSectionComponent;
		}

		/// <summary>
		/// The open and close states read separate properties for the title, content and section
		/// collapse parts.
		/// </summary>
		public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseOpenFixedDataTitle;
		}
		public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseCloseFixedDataTitle;
		}
		public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseContentOpenFixedData;
		}
		public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseContentCloseFixedData;
		}

		public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseOpenFixedDataSection;
		}

		public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseCloseFixedDataSection;
		}

		/// <summary>
		/// The required-field classes are never expected to be asked for in this section, so any
		/// call throws.
		/// </summary>
		public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// All three Required methods throw the same PatternApplicationException with the
			// shared InvalidInvocationExceptionMessage resource.
			throw new Artech.Packages.Patterns.PatternApplicationException(LanviRa.Resources.Messages.InvalidInvocationExceptionMessage);
		}

		public string RequiredThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			throw new Artech.Packages.Patterns.PatternApplicationException(LanviRa.Resources.Messages.InvalidInvocationExceptionMessage);
		}

		public string RequiredSymbolThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			throw new Artech.Packages.Patterns.PatternApplicationException(LanviRa.Resources.Messages.InvalidInvocationExceptionMessage);
		}
	}
}
