/*
 * Supplies theme class names for items in the right-hand attributes section of an entity manager,
 * reading them from Settings.Theme.EntityManager of the item's GarroTixInstance. It mirrors the
 * left-hand helper member for member. Only the description, attribute, table container, side-text
 * and group classes use the right-section settings. The separator and tabular-section component
 * methods return the same settings as the left-hand helper. Callers get the single shared object
 * from getInstance. The Required* methods throw rather than return a class.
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
	public class EntityManagerAttributesSectionRightItemHelper: ITabularSectionThemeHelper
	{
		/// <summary>
		/// Lazily filled by getInstance and never cleared, so every caller shares one helper
		/// object.
		/// </summary>
		private static EntityManagerAttributesSectionRightItemHelper _itemHelper = null;	

		/// <summary>
		/// Private, which forces creation through getInstance.
		/// </summary>
		private EntityManagerAttributesSectionRightItemHelper ()
		{
		}

		#region ITabularSectionThemeHelper implementation

		/// <summary>
		/// The first call builds the helper and later calls return the stored object. The class has
		/// no per-item fields, so sharing it across items is consistent with how it is written.
		/// </summary>
		public static EntityManagerAttributesSectionRightItemHelper getInstance()
		{
			if (_itemHelper == null)
			{
				_itemHelper = new EntityManagerAttributesSectionRightItemHelper();
			}
			return _itemHelper;
		}
			
		public String StandardDescriptionThemeClass (System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			// The item must implement IK2BInstanceElement, and its Instance must be a
			// GarroTixInstance, or this line throws. The comparison is an exact,
			// case-sensitive string match.
			bool compatibilityMode = ((item as IK2BInstanceElement).Instance as GarroTixInstance).WebFormDefaults == "Previous versions compatible";
			// The suffix requires an item that implements IElementRelativePositionItem, a Top
			// description layout and compatibility mode together. The && order means the is-test
			// guards the cast, so an item without relative positioning goes straight to the else
			// branch.
			if (item is IElementRelativePositionItem && (item as IElementRelativePositionItem).DescriptionLayout() == DescriptionLayoutValue.Top && compatibilityMode)
			{
				// Example: a right description setting of "RDesc" becomes "RDesc_Block" only in
				// the Top-layout, compatibility-mode case. Otherwise the else branch returns
				// "RDesc".
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionRightDescription + "_Block";
			}
			else
			{
				return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionRightDescription;	
			}
		}

		public String StandardThemeClass (System.Collections.Generic.Dictionary<string, object> parameters, IBaseItem item)
		{
			// The item must be a non-null IK2BInstanceElement. Otherwise the as-cast gives null
			// and the property chain throws NullReferenceException.
			return  (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionRightAttribute;
		}

		public String StandardTableContainerThemeClass (IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.TableAttributesSectionRightNoSkipItems;
		}

		public String StandardLeftTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionRightLeftText;
		}

		public String StandardRightTextThemeClass(IBaseItem item)
		{
			return (item as IK2BInstanceElement).GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionRightRightText;
		}

		public String GroupThemeClass(IK2BInstanceElement intanceElement)
		{
			// Right-section group class. The separator methods that follow are not right-specific:
			// they read the same EntityManager settings as the left-hand helper, so changing one
			// of them restyles both sections.
			return intanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.AttributesSectionRightGroup;
		}

		public string StandardLineSeparatorSectionThemClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorAttributesSectionSection;
		}

		public string StandardLineSeparatorTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorAttributesSectionTitle;
		}

		public string StandardSectionTabularSectionComponent (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.SectionAttributesSectionTabularSectionComponent;
		}

		public string StandardLineSeparatorColapseOpenTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseOpenAttributesSectionTitle;
		}

		public string  StandardLineSeparatorColapseCloseTextBlockThemeClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseCloseAttributesSectionTitle;
		}

		/// <summary>
		/// The content collapse classes come as an Open/Close pair, like the title and section
		/// pairs around them. Each method returns its setting directly.
		/// </summary>
		public string StandardLineSeparatorColapseContentOpenThemClass (IK2BInstanceElement instanceElement )
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseContentOpenAttributesSection;

		}

		public string StandardLineSeparatorColapseContentCloseThemClass (IK2BInstanceElement instanceElement )
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseContentCloseAttributesSection;
		}

		public string StandardLineSeparatorColapseOpenSectionThemClass (IK2BInstanceElement instanceElement)
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseOpenAttributesSectionSection;
		}

		public string StandardLineSeparatorColapseCloseSectionThemClass (IK2BInstanceElement instanceElement) 
		{
			return instanceElement.GetInstance<GarroTixInstance>().Settings.Theme.EntityManager.LineSeparatorColapseCloseAttributesSectionSection;
		}

		/// <summary>
		/// Any call to a Required* method ends in PatternApplicationException with the
		/// invalid-invocation message, so this helper must not be used where required-field classes
		/// are requested.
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
