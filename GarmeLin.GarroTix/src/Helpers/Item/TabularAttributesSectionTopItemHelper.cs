/*
 * Looks up the theme class names for an attribute in the top section of a tabular layout, taking
 * them from the general theme settings of its GarroTixInstance. One lazily created helper is
 * shared by all callers, and nothing is cached here, so each call does a fresh lookup. Item-based
 * methods reach the instance through a cast to IK2BInstanceElement, while element-based methods
 * use the element they receive. The description lookup is the only one with a branch, and the
 * Required lookups throw.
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
	/// Resolves theme class names for attributes placed in the top section of a tabular layout.
	/// Every name is read from the current theme settings of the item's GarroTixInstance.
	/// </summary>
	public class TabularAttributesSectionTopItemHelper : ITabularSectionThemeHelper
	{
		/// <summary>
		/// Null until getInstance first runs, then the one helper handed to every caller.
		/// </summary>
		private static TabularAttributesSectionTopItemHelper _itemHelper;

		/// <summary>
		/// Private, which leaves getInstance as the sole way to create the helper.
		/// </summary>
		private  TabularAttributesSectionTopItemHelper() { }

		public static TabularAttributesSectionTopItemHelper getInstance()
		{
			// Creates the helper on first use only. Later calls skip this and return the stored
			// object.
			if (_itemHelper == null)
			{
				_itemHelper = new TabularAttributesSectionTopItemHelper();
			}
			return _itemHelper;
		}

		/// <summary>
		/// Example of the branch: with WebFormDefaults exactly "Previous versions compatible" and a
		/// relative-position item whose DescriptionLayout() returns Top, a setting of TopLabel
		/// gives TopLabel_Block. Change any one of those and TopLabel comes back unchanged.
		/// </summary>
		public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// Evaluation stops at the first false test, but the GarroTixInstance cast comes first
			// and throws InvalidCastException for an instance of another type. A null Instance
			// reaches WebFormDefaults and throws NullReferenceException. The == comparison is
			// ordinal, so differing case or spacing fails the test.
			if (((GarroTixInstance)((IK2BInstanceElement)item).Instance).WebFormDefaults == "Previous versions compatible" && item is IElementRelativePositionItem && ((IElementRelativePositionItem)item).DescriptionLayout() == DescriptionLayoutValue.Top)
			{
				// If the setting is null, concatenation still produces _Block rather than null.
				return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionTopDescription + "_" + "Block";
			}
			// Returns the raw setting for every other item, null included.
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionTopDescription;
		}
		public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionTopAttribute;
		}

		/// <summary>
		/// Every IBaseItem method here needs the item to implement IK2BInstanceElement. Otherwise
		/// the cast throws InvalidCastException before any setting is read.
		/// </summary>
		public string StandardTableContainerThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.TableAttributesSectionTopNoSkipItems;
		}
		public string StandardLeftTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionTopLeftText;
		}
		public string StandardRightTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionTopRightText;
		}
		public string GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionTopGroup;
		}
		/// <summary>
		/// These separator, collapse and section-component keys are not specific to the top side,
		/// and the other three section helpers return the same settings.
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
		/// All three Required methods refuse the call with PatternApplicationException and
		/// Messages.InvalidInvocationExceptionMessage, and they never consult the item or
		/// parameters.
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
