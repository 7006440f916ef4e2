/*
 * Maps an attribute item in the left section of a tabular layout to theme class names taken from
 * the general theme settings of its GarroTixInstance. One shared helper, built lazily by
 * getInstance, serves every caller and caches nothing, so each call does a fresh lookup. Most
 * methods are a single lookup. Only the description method branches: it adds a _Block suffix for
 * top-placed descriptions under the "Previous versions compatible" web form defaults. The
 * separator and section-component methods read keys shared by all section sides, and the three
 * Required methods throw on every call.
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
	/// Resolves theme class names for attributes placed in the left section of a tabular layout.
	/// Every name comes from the theme settings of the item's GarroTixInstance, read on
	/// each call.
	/// </summary>
	public class TabularAttributesSectionLeftItemHelper : ITabularSectionThemeHelper
	{
		/// <summary>
		/// Holds the one shared helper and stays null until the first getInstance call.
		/// </summary>
		private static TabularAttributesSectionLeftItemHelper _itemHelper;

		/// <summary>
		/// Private, so getInstance is the only way to obtain a helper.
		/// </summary>
		private TabularAttributesSectionLeftItemHelper() { }

		public static TabularAttributesSectionLeftItemHelper getInstance()
		{
			// The first call creates the helper, and every later call returns that same object.
			if (_itemHelper == null)
			{
				_itemHelper = new TabularAttributesSectionLeftItemHelper();
			}
			return _itemHelper;
		}

		public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// The tests run left to right and stop at the first false one. The cast of the
			// instance to GarroTixInstance runs first, so an instance of another type throws
			// InvalidCastException even for an item that is not a relative-position item. A null
			// instance passes the cast and then throws NullReferenceException on WebFormDefaults.
			// The == comparison is ordinal and case-sensitive.
			if (((GarroTixInstance)((IK2BInstanceElement)item).Instance).WebFormDefaults == "Previous versions compatible" && item is IElementRelativePositionItem && ((IElementRelativePositionItem)item).DescriptionLayout() == DescriptionLayoutValue.Top)
			{
				// The suffix is appended to whatever the setting holds. A setting of AttrLeft
				// gives AttrLeft_Block, and a null setting gives _Block.
				return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionLeftDescription + "_" + "Block";
			}
			// Any item that fails a test, including one with no relative position, gets the
			// setting unchanged, which may be null.
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionLeftDescription;
		}
		/// <summary>
		/// Every method here that takes an IBaseItem casts it to IK2BInstanceElement first, so an
		/// item without that interface throws InvalidCastException before any setting is read.
		/// </summary>
		public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionLeftAttribute;
		}

		public string StandardTableContainerThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.TableAttributesSectionLeftNoSkipItems;
		}
		public string StandardLeftTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionLeftLeftText;
		}
		public string StandardRightTextThemeClass(IBaseItem item)
		{
			return ((IK2BInstanceElement)item).GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionLeftRightText;
		}
		public string GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.General.AttributesSectionLeftGroup;
		}
		/// <summary>
		/// From here to the Required methods, the keys are not specific to the left side. The
		/// Bottom, Right and Top helpers read the very same settings, so editing one of them
		/// restyles separators and components in every section.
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
		/// Each of the three Required methods throws PatternApplicationException with
		/// Messages.InvalidInvocationExceptionMessage without reading its arguments, so a caller
		/// handling this section must not reach them.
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
