/*
 * Keeps one cached design system wizard configuration for the whole process, plus a set of
 * singleton property definitions. Each property definition is exposed through a static Instance
 * and a PropertyDefinition taken from that instance. The wizard settings are read from a settings
 * store the first time they are needed and cleaned up while being read. They stay cached until
 * ClearCache drops them, and Save writes them back. Some properties attach default or visibility
 * resolvers, whose dependency lists name the values those resolvers read.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Resolvers;
using Artech.Udm.Framework;
using LanviRa.Utils;
using LanviRa.Utils.Settings;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common
{
	public partial class DesignSystemCfgSettings : VersionSettings
	{
		/// <summary>
		/// Loads the settings on first access and keeps them in m_instance, so later calls return
		/// the same object, with any changes made to it, until ClearCache is called.
		/// </summary>
		public static DesignSystemConfigurationWizard Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				if (m_instance == null)
				{
					m_instance = m_settings.GetSettings<DesignSystemConfigurationWizard>();
					// When the store holds no saved settings, a new default wizard is used, so
					// this getter does not return null and the fix-up steps below are skipped.
					if (m_instance == null)
					{
						m_instance = new DesignSystemConfigurationWizard();
					}
					else
					{
						// Rebuilds the list so that each stored color map is replaced by the value
						// FixReadValues returns for it, rather than being changed in place.
						m_instance.ColorScheme.ChangedColors = new List<HtmlColorMap>(m_instance.ColorScheme.ChangedColors.Select((HtmlColorMap x) => x.FixReadValues()));
						if (m_instance.LayoutElements != null)
						{
							// FixReadValues is called through SavedValue and its result is cast
							// back to LayoutItem, so each fixed-up value must still be a
							// LayoutItem or the cast throws.
							m_instance.LayoutElements = new List<DesignSystemConfigurationWizard.LayoutItem>(m_instance.LayoutElements.Select((DesignSystemConfigurationWizard.LayoutItem x) => (DesignSystemConfigurationWizard.LayoutItem)((DesignSystemConfigurationWizard.SavedValue)x).FixReadValues()));
						}
						// A null list is left null here instead of being replaced by an empty one.
						if (m_instance.SelectedSizes != null)
						{
							m_instance.SelectedSizes = new List<DesignSystemConfigurationWizard.SizableElement>(m_instance.SelectedSizes.Select((DesignSystemConfigurationWizard.SizableElement x) => (DesignSystemConfigurationWizard.SizableElement)((DesignSystemConfigurationWizard.SavedValue)x).FixReadValues()));
						}
					}
				}
				return m_instance;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void ClearCache()
		{
			// Only drops the cached object. The next Instance access reads the store again, which
			// discards any changes that were not saved.
			m_instance = null;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void Save()
		{
			// Goes through Instance, so after ClearCache this reloads the stored settings and
			// writes them straight back.
			m_settings.SetSettings(Instance);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static DesignSystemCfgSettings()
		{
			// Creates the settings store before any Instance access can use m_settings.
			m_settings = new DesignSystemCfgSettings();
		}
	}
	public partial class StandardActivityTypeProperty : Property<StandardActivityType>
	{
		/// <summary>
		/// Supplies None as the default whatever the property bag holds, and always reports that a
		/// default exists.
		/// </summary>
		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = StandardActivityType.None;
				return true;
			}
		}

		public static StandardActivityTypeProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gu;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Casts the instance's Definition to PropDefinition, so callers get the full
				// definition type.
				return (PropDefinition)((Property<StandardActivityType>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static StandardActivityTypeProperty()
		{
			gu = new StandardActivityTypeProperty();
			// The default depends only on the "gxobject" entry.
			dependencies = new string[1] { "gxobject" };
		}
	}
	public partial class UserActivityProperty : Property<string>
	{
		public static UserActivityProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gv;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<string>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static UserActivityProperty()
		{
			gv = new UserActivityProperty();
		}
	}
	public partial class TransactioNameProperty : Property<string>
	{
		public static TransactioNameProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gw;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<string>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static TransactioNameProperty()
		{
			gw = new TransactioNameProperty();
		}
	}
	public partial class EntityNameProperty : Property<string>
	{
		private class LocalDefaultResolver : IDefaultResolver, IResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;
				// If no object can be resolved from the bag, value stays null and the method
				// returns false, so no default is offered.
				KBObject kBObject = ResolverHelper.GetObject(properties);
				if (kBObject != null)
				{
					// The stored EntitySecurityName is preferred. Only a null value falls back to
					// the object's Name, and that fallback casts to Entity, which throws for any
					// other kind of object.
					value = kBObject.GetPropertyValue<string>("EntitySecurityName");
					if (value == null)
					{
						value = ((Entity)kBObject).Name;
					}
				}
				// An empty security name is not null, so it is returned as a valid default.
				return value != null;
			}
		}

		public static EntityNameProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gx;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<string>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static EntityNameProperty()
		{
			gx = new EntityNameProperty();
			dependencies = new string[1] { "gxobject" };
		}
	}
	public abstract class ResponsiveSizesProperty : Property<ResponsiveSizes>
	{
	}
	public partial class ComponentPositionProperty : Property<ComponentPosition>
	{
		public static ComponentPositionProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gy;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<ComponentPosition>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static ComponentPositionProperty()
		{
			gy = new ComponentPositionProperty();
		}
	}
	public partial class QueryAdditionalConditionsProperty : Property<Code>
	{
		public static QueryAdditionalConditionsProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return gz;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<Code>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryAdditionalConditionsProperty()
		{
			gz = new QueryAdditionalConditionsProperty();
		}
	}
	public partial class BAVUpdatePolicyProperty : Property<BusinessAnalysisQueryUpdatePolicy>
	{
		public static BAVUpdatePolicyProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return ha;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<BusinessAnalysisQueryUpdatePolicy>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static BAVUpdatePolicyProperty()
		{
			ha = new BAVUpdatePolicyProperty();
		}
	}
	public partial class QueryStartCollapsedProperty : Property<bool>
	{
		private class LocalVisibleResolver : IVisibleResolver, IResolver
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			public string[] GetDependencies()
			{
				return dependencies;
			}

			[MethodImpl(MethodImplOptions.NoInlining)]
			public bool IsVisible(IPropertyBag properties)
			{
				// Shown only when the title is non-empty and collapsible is true. For example, the
				// title "Orders" with collapsible false keeps it hidden, and an empty title hides
				// it even when collapsible is true.
				return !string.IsNullOrEmpty(QueryTitleProperty.Instance.GetValue(properties)) && QueryCollapsibleProperty.Instance.GetValue(properties);
			}
		}

		public static QueryStartCollapsedProperty Instance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return hb;
			}
		}

		public static PropDefinition PropertyDefinition
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return (PropDefinition)((Property<bool>)Instance).Definition;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		static QueryStartCollapsedProperty()
		{
			hb = new QueryStartCollapsedProperty();
			// Uses the Name of the same two properties that IsVisible reads, so the dependency
			// list matches the values the visibility check depends on.
			dependencies = new string[2]
			{
				((Property<string>)QueryTitleProperty.Instance).Name,
				((Property<bool>)QueryCollapsibleProperty.Instance).Name
			};
		}
	}
}
