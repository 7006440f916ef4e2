/*
 * Supplies the theme class names used when attributes are laid out in the right section of a
 * tabular form, reading each from the general theme settings of the item's GarroTixInstance.
 * Callers get the single shared helper through getInstance and then query it per item or per
 * instance element, and the helper keeps no per-call state. Only the description lookup makes a
 * choice, appending _Block in one case. The separator, collapse and section-component lookups
 * return keys that every section side shares. The Required lookups are not supported here and
 * throw.
 */
using Artech.Architecture.Common.Objects;
using GarmeLin.SELDAZO.Common;
using System.Collections.Generic;
using GarmeLin.SELDAZO.Common.Item;
using Jalnora.SELDAZO.Common.Resolvers;
using System.Windows.Forms;
using Artech.Genexus.Common.Objects;
using LanviRa.Resources;
using Artech.Packages.Patterns;
namespace GarmeLin.GarroTix.Helpers.Item
{
	/// <summary>
	/// Resolves theme class names for attributes placed in the right section of a tabular layout.
	/// Every name is read from the theme settings of the item's GarroTixInstance on each
	/// call.
	/// </summary>
	public class TabularAttributesSectionRightItemHelper : ITabularSectionThemeHelper
	{
		/// <summary>
		/// Filled lazily by getInstance and then reused by every later call.
		/// </summary>
		private static TabularAttributesSectionRightItemHelper _itemHelper;

		private TabularAttributesSectionRightItemHelper() { }

		/// <summary>
		/// Returns the same object on every call after the first, and the private constructor
		/// leaves this as the only way to get one.
		/// </summary>
		public static TabularAttributesSectionRightItemHelper getInstance()
		{
			if (_itemHelper == null)
			{
				_itemHelper = new TabularAttributesSectionRightItemHelper();
			}
			return _itemHelper;
		}

		/// <summary>
		/// The item is cast to IK2BInstanceElement before any test, so an item lacking that
		/// interface throws InvalidCastException here. The instance cast also runs before the type
		/// test on item, so it can throw for items that would have taken the plain branch anyway.
		/// </summary>
		public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// The label gets the block style only when the web form defaults exactly equal
			// "Previous versions compatible", the item implements IElementRelativePositionItem,
			// and its description layout is AboveControl. If the instance is not a
			// GarroTixInstance, the cast throws.
			if (((GarroTixInstance)((IK2BInstanceElement)item).Instance).WebFormDefaults == "Previous versions compatible" && item is IElementRelativePositionItem && ((IElementRelativePositionItem)item).DescriptionLayout() == DescriptionLayoutValue.Top)
			{
				// String concatenation turns a null setting into _Block, and a setting of
				// RightLabel yields RightLabel_Block.
				return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionRightDescription + "_" + "Block";
			}
			// Reached when any of the three tests fails, for example when WebFormDefaults differs
			// only in letter case, because the comparison is ordinal.
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionRightDescription;
		}
		/// <summary>
		/// The attribute class does not depend on web form defaults or description layout, unlike
		/// the description class above.
		/// </summary>
		public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionRightAttribute;
		}

		/// <summary>
		/// Like the other IBaseItem methods, this throws InvalidCastException for an item that does
		/// not implement IK2BInstanceElement.
		/// </summary>
		public string StandardTableContainerThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.TableAttributesSectionRightNoSkipItems;
		}
		public string StandardLeftTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionRightLeftText;
		}
		public string StandardRightTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionRightRightText;
		}
		/// <summary>
		/// Takes the instance element directly rather than an item, so no cast happens before the
		/// lookup.
		/// </summary>
		public string GroupThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionRightGroup;
		}
		/// <summary>
		/// These separator, collapse and section-component keys are the same ones the Bottom, Left
		/// and Top helpers read, so the value returned does not depend on which side's helper is
		/// used.
		/// </summary>
		public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorAttributesSectionSection;
		}
		public string StandardLineSeparatorTextBlockThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorAttributesSectionTitle;
		}
		public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.SectionAttributesSectionTabularSectionComponent;
		}

		public string StandardLineSeparatorColapseOpenTextBlockThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseOpenAttributesSectionTitle;
		}

		public string StandardLineSeparatorColapseCloseTextBlockThemeClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseCloseAttributesSectionTitle;
		}

		public string StandardLineSeparatorColapseContentOpenThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseContentOpenAttributesSection;
		}

		public string StandardLineSeparatorColapseContentCloseThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseContentCloseAttributesSection;
		}

		public string StandardLineSeparatorColapseOpenSectionThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseOpenAttributesSectionSection;
		}

		public string StandardLineSeparatorColapseCloseSectionThemClass(IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.LineSeparatorColapseCloseAttributesSectionSection;
		}

		/// <summary>
		/// Not supported for this section: each of the three Required methods throws
		/// PatternApplicationException carrying Messages.InvalidInvocationExceptionMessage without
		/// reading the item or the parameters.
		/// </summary>
		public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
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
