/*
 * Picks the default responsive layout object for pattern settings from the design system family in
 * the model's general settings. The abstract base holds the lookup, and each subclass only
 * supplies one object name per family. A family that is not responsive yields no default. When the
 * lookup fails, the KB's models are reloaded and the design model is searched once more.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Artech.Packages.Patterns.Objects;
using LanviRa.Utils.PropertiesDefinition;

namespace GarmeLin.GarroTix.Editor
{
    /// <summary>
    /// Subclasses supply three names; the base class does not declare IDefaultResolver, the
    /// subclasses do.
    /// </summary>
    internal abstract class SettingsResponsiveLayoutObjectResolver
    {
        internal abstract string GetK2BOrionLayoutObjectName();

        internal abstract string GetK2BFlatLayoutObjectName();

        internal abstract string GetK2BAriesLayoutObjectName();

        /// <summary>
        /// Reads the family through DesignSystemFamilyProperty from the model's
        /// SELDAZOGeneralSettings.
        /// </summary>
        private DesignSystemFamily GetDesignSystemFamily(KBModel model)
        {
            SELDAZOGeneralSettings k2bGeneralSettings = SELDAZOGeneralSettings.Get(model);
            return DesignSystemFamilyProperty.Instance.GetValue(k2bGeneralSettings);
        }

        public bool GetDefaultValue(IPropertyBag properties, out object value)
        {
            value = null;

            // The owner's instance must be PatternSettings; the model is taken from it.
            KBObject settings = ((properties as PropertyManager).Owner as PatternInstanceElementAttributes).Element.Instance as PatternSettings;
            KBModel model = settings.Model;

            DesignSystemFamily designSystemFamily = GetDesignSystemFamily(model);

            if (DesignSystemFamilyProperty.IsResponsive(designSystemFamily))
            {
                string layoutObjectName = null;
                // A responsive family other than these three leaves the name null when it is
                // passed to the lookup.
                switch (designSystemFamily)
                {
                    case DesignSystemFamily.SELDAZOFlat:
                        layoutObjectName = GetK2BFlatLayoutObjectName();
                        break;
                    case DesignSystemFamily.SELDAZOOrion:
                        layoutObjectName = GetK2BOrionLayoutObjectName();
                        break;
                    case DesignSystemFamily.SELDAZOAries:
                        layoutObjectName = GetK2BAriesLayoutObjectName();
                        break;
                }

                // First attempt, searching the settings' own model.
                value = DefaultInteractionHelper.GetResponsiveLayout(model, layoutObjectName);

                if (value == null)
                {
                    // The object was not found. Must reload the models and try to find it again.
                    model.KB.ReloadModels();
                    // The retry runs after ReloadModels and searches DesignModel, which may differ
                    // from the model tried first.
                    value = DefaultInteractionHelper.GetResponsiveLayout(model.KB.DesignModel, layoutObjectName);
                }
            }

            // Returns false when both attempts found nothing or the family is not responsive.
            return value != null;
        }

		public string[] GetDependencies()
		{
			return null;
		}
    }


    /// <summary>
    /// Names of the WorkWith layout objects for each family.
    /// </summary>
    internal class ResponsiveWorkWithLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.WWLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "WWLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "WWLayoutOrion";
        }
    }

    /// <summary>
    /// Names of the SubWorkWith layout objects for each family.
    /// </summary>
    internal class ResponsiveSubWorkWithLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.SubWWLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "SubWWLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "SubWWLayoutOrion";
        }
    }

    /// <summary>
    /// Names of the general layout objects for each family.
    /// </summary>
    internal class ResponsiveGeneralLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.GeneralLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "GeneralLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "GeneralLayoutOrion";
        }
    }

    /// <summary>
    /// Names of the entity manager layout objects for each family.
    /// </summary>
    internal class ResponsiveEntityManagerLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.EntityManagerLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "EntityManagerLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "EntityManagerLayoutOrion";
        }
    }

    /// <summary>
    /// Names of the entity manager layout objects that include components, for each family.
    /// </summary>
    internal class ComponentDefinedResponsiveEntityManagerLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.EntityManagerComponentsLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "EntityManagerComponentsLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "EntityManagerComponentsLayoutOrion";
        }
    }

    /// <summary>
    /// Names of the two-pane WorkWith layout objects for each family.
    /// </summary>
    internal class ResponsiveTwoPaneWorkWithLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.WWTwoPaneLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "WWTwoPaneLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "WWTwoPaneLayoutOrion";
        }
    }

    /// <summary>
    /// Names of the two-pane SubWorkWith layout objects for each family.
    /// </summary>
    internal class ResponsiveTwoPaneSubWorkWithLayoutResolver : SettingsResponsiveLayoutObjectResolver, IDefaultResolver
    {
        internal override string GetK2BAriesLayoutObjectName()
        {
            return "LanviRa.DesignSystems.Aries.SubWWTwoPaneLayout";
        }

        internal override string GetK2BFlatLayoutObjectName()
        {
            return "SubWWTwoPaneLayoutFlat";
        }

        internal override string GetK2BOrionLayoutObjectName()
        {
            return "SubWWTwoPaneLayoutOrion";
        }
    }
}
