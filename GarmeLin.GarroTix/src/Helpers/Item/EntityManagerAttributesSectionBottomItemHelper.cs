/*
 * Maps each styling slot of the entity manager's bottom attributes section to a class name from
 * the theme settings of the item's GarroTixInstance. Every lookup goes from the item or instance
 * element to its GarroTixInstance, then to Settings.Theme.EntityManager, then to one string
 * property, and it is read again on each call. Only the description class is chosen by a rule, and
 * the three Required methods throw instead of returning a class. The class keeps no per-call
 * state, so the instance from getInstance can be used by any caller in any order.
 */
using Jalnora.SELDAZO.Common.Resolvers;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Item;
using System.Collections.Generic;

namespace GarmeLin.GarroTix.Helpers.Item
{
	/// <summary>
	/// Supplies the bottom attributes section's theme classes for entity manager pages; a single
	/// shared instance serves all callers.
	/// </summary>
	public class EntityManagerAttributesSectionBottomItemHelper : ITabularSectionThemeHelper
	{
		/// <summary>
		/// Shared instance; null until the first getInstance call, and nothing here clears it
		/// afterwards.
		/// </summary>
		static EntityManagerAttributesSectionBottomItemHelper _itemHelper;

		private EntityManagerAttributesSectionBottomItemHelper()
		{
		}

		/// <summary>
		/// Lazy creation without locking; a race at most builds a second equivalent stateless
		/// instance.
		/// </summary>
		public static EntityManagerAttributesSectionBottomItemHelper getInstance()
		{
			// Later calls skip the assignment and return the same stored object.
			if (_itemHelper == null)
			{
				_itemHelper = new EntityManagerAttributesSectionBottomItemHelper();
			}

			return _itemHelper;
		}

		
		/// <summary>
		/// The item must be an IK2BInstanceElement whose Instance is a GarroTixInstance; otherwise
		/// a cast gives null and computing the flag throws NullReferenceException. The match on the
		/// web form default text is exact and case-sensitive.
		/// </summary>
		public string StandardDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// Only under the "Previous versions compatible" web form default does a bottom-placed
			// description get the _Block variant class.
			bool applyColumnFix = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
			// The suffix needs all three tests to pass: the item implements
			// IElementRelativePositionItem, its DescriptionLayout() is Top, and the flag is set.
			// An item without relative positioning always falls through to the plain class.
			if ((item is IElementRelativePositionItem) && (item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Top && applyColumnFix)
			{
				// The suffix is appended to the configured class, e.g. BottomDesc becomes
				// BottomDesc_Block.
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionBottomDescription + "_Block";
			}
			// Reached for any other layout or default; for example, a Top item whose
			// WebFormDefaults holds any other text gets the class unchanged.
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionBottomDescription;
		}

		/// <summary>
		/// The parameters dictionary is not read here, nor in any other method of this class.
		/// </summary>
		public string StandardThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			return(item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionBottomAttribute;
		}

		/// <summary>
		/// This lookup, like the other item-based ones, throws NullReferenceException for a null
		/// item or for one that is not an IK2BInstanceElement.
		/// </summary>
		public string StandardTableContainerThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.TableAttributesSectionBottomNoSkipItems;
		}

		public string StandardLeftTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionBottomLeftText;
		}

		public string StandardRightTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionBottomRightText;
		}

		/// <summary>
		/// Takes the instance element itself, so no cast is needed, but a null element still
		/// throws.
		/// </summary>
		public string GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionBottomGroup;
		}

		/// <summary>
		/// The line separator and collapse classes are shared with the top attributes section, so
		/// changing them in the theme affects both.
		/// </summary>
		public string StandardLineSeparatorSectionThemClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorAttributesSectionSection;
		}

		public string StandardLineSeparatorTextBlockThemeClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorAttributesSectionTitle;
		}

		public string StandardSectionTabularSectionComponent(IK2BInstanceElement instanceElement)
		{
			// The top attributes section helper reads this same property, even though it lies
			// outside the separator group.
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.SectionAttributesSectionTabularSectionComponent;
		}

		/// <summary>
		/// The open and close states each read their own property, so the theme can give each
		/// collapse state a different class.
		/// </summary>
		public string StandardLineSeparatorColapseOpenTextBlockThemeClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseOpenAttributesSectionTitle;
		}

		public string StandardLineSeparatorColapseCloseTextBlockThemeClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseCloseAttributesSectionTitle;
		}

		public string StandardLineSeparatorColapseContentOpenThemClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseContentOpenAttributesSection;
		}


		public string StandardLineSeparatorColapseContentCloseThemClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseContentCloseAttributesSection;
		}


		public string StandardLineSeparatorColapseOpenSectionThemClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseOpenAttributesSectionSection;
		}


		public string StandardLineSeparatorColapseCloseSectionThemClass(
			IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseCloseAttributesSectionSection;
		}

		/// <summary>
		/// The required-field classes are never expected to be asked for in this section, so any
		/// call throws.
		/// </summary>
		public string RequiredDescriptionThemeClass(Dictionary<string, object> parameters, IBaseItem item)
		{
			// Each Required method throws a PatternApplicationException that carries the shared
			// InvalidInvocationExceptionMessage, so no class is ever returned for them.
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
