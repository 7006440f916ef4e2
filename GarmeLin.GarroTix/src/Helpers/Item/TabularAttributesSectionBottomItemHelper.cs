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
	/// Resolves theme class names for attributes placed in the bottom section of a tabular layout.
	/// Every name is read from the theme settings of the item's GarroTixInstance, so a
	/// theme change shows up on the next call without any caching here.
	/// </summary>
	public class TabularAttributesSectionBottomItemHelper : ITabularSectionThemeHelper
	{
		/// <summary>
		/// One shared instance per process. Creation is not locked, so two threads calling
		/// getInstance at the same moment can each build one. That is harmless only while the class
		/// holds no state.
		/// </summary>
		private static TabularAttributesSectionBottomItemHelper _itemHelper;

		/// <summary>
		/// The constructor is private so that callers go through getInstance.
		/// </summary>
		private TabularAttributesSectionBottomItemHelper() { }

		public static TabularAttributesSectionBottomItemHelper getInstance()
		{
			if (_itemHelper == null)
			{
				_itemHelper = new TabularAttributesSectionBottomItemHelper();
			}
			return _itemHelper;
		}

		public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// The block variant is used only when all three conditions hold. The instance must use
			// the exact "Previous versions compatible" web form defaults (an ordinal,
			// case-sensitive match). The item must carry a relative position. Its description must
			// sit above the control. Items of any other kind fall through to the plain class. The
			// direct cast throws if the item's instance is not a GarroTixInstance.
			if (((GarroTixInstance)((IK2BInstanceElement)item).Instance).WebFormDefaults == "Previous versions compatible" && item is IElementRelativePositionItem && ((IElementRelativePositionItem)item).DescriptionLayout() == DescriptionLayoutValue.Top)
			{
				// The block variant appends "_Block" to the configured name. For example,
				// "AttributesBottomDesc" becomes "AttributesBottomDesc_Block", so the theme must
				// define that suffixed class too.
				return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionBottomDescription + "_" + "Block";
			}
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionBottomDescription;
		}
		public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// Every item is cast to IK2BInstanceElement. An item that does not implement it throws
			// InvalidCastException.
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionBottomAttribute;
		}

		public string StandardTableContainerThemeClass(IBaseItem item)
		{			
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.TableAttributesSectionBottomNoSkipItems;
		}
		public string StandardLeftTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionBottomLeftText;
		}
		public string StandardRightTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionBottomRightText;
		}
		public string GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionBottomGroup;
		}
		public string StandardLineSeparatorSectionThemClass(IK2BInstanceElement instanceElement)
		{
			// The line separator and collapse classes are the same for top, bottom, left and
			// right. Only the description, attribute, table, text and group classes differ by
			// side.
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

		public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// Required-field styling has no meaning in this section, so all three Required methods
			// throw PatternApplicationException. Callers must not ask this helper for required
			// styles.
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
