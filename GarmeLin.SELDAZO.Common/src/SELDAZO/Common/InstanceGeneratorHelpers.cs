/*
 * Decides which filters are generated for a transaction level. It checks whether a
 * description-attribute filter applies, whether date or datetime filters are enabled in the
 * general settings, whether an attribute is the description attribute of a level reached by a
 * foreign key, and whether a generic filter is included. A description filter is refused when its
 * attribute's type is on a block list, or when the relation already fixes that attribute as a key
 * or inferred attribute.
 */
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts.Structure;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Utils;
using LanviRa.Utils.PropertiesDefinition;
using System.Linq;
using Artech.Genexus.Common.Parts;

namespace GarmeLin.SELDAZO.Common
{

    public static class InstanceGeneratorHelpers
    {
        /// <summary>
        /// Attribute types for which HasDAFilter never creates a description-attribute filter;
        /// membership is tested with a linear Contains.
        /// </summary>
        private static readonly eDBType[] _daFilterTypeBlockList = new[] { eDBType.BLOB, eDBType.GUID, eDBType.VARCHAR, eDBType.JSON, eDBType.OBJECT, eDBType.POINT, eDBType.POLYGON, eDBType.LINE, eDBType.MULTILINE, eDBType.MULTIPOINT, eDBType.MULTIPOLYGON, eDBType.GEOPOINT4326, eDBType.GEOGRAPHY4326, eDBType.GEOLINE4326, eDBType.GEOMULTILINE4326, eDBType.GEOMULTIPOINT4326, eDBType.GEOMULTIPOLYGON4326, eDBType.GEOPOINT, eDBType.GEOGRAPHY, eDBType.GEOLINE, eDBType.GEOMULTILINE, eDBType.GEOMULTIPOINT, eDBType.GEOMULTIPOLYGON, eDBType.GEOPOLYGON4326, eDBType.GEOPOLYGON, eDBType.BITMAP, eDBType.INTERNET };

        public static bool IsInstantiatedAttribute(Attribute att, TransactionLevelRelation relation)
        {
            // With a null relation nothing is instantiated, so the method returns false. Matching
            // compares attribute keys with Equals.
            if (relation != null)
            {
                foreach (AttributeRelation keyAtt in relation.KeyAttributes)
                {
                    if (att.Key.Equals(keyAtt.Related.Key))
                        return true;
                }
                foreach (AttributeRelation inferredKeyAtt in relation.InferredAttributes)
                {
                    if (att.Key.Equals(inferredKeyAtt.Related.Key))
                        return true;
                }
            }

            return false;
        }

        public static bool HasDAFilter(TransactionLevel rootLevel, TransactionLevelRelation relation)
        {
            // All three conditions must hold. The null test comes first, so the type lookup and
            // IsInstantiatedAttribute never see a null DescriptionAttribute.
            return rootLevel.DescriptionAttribute != null &&
                  !_daFilterTypeBlockList.Contains(rootLevel.DescriptionAttribute.Attribute.Type) &&
                  !IsInstantiatedAttribute(rootLevel.DescriptionAttribute.Attribute, relation);                
        }

        public static bool GenerateDateFilter(TransactionAttribute tAtt, TransactionLevelRelation relation, SELDAZOGeneralSettings generalSettings)
        {
            // Each type has its own setting, so a DATE attribute ignores GenerateDateTimeFilters
            // and a DATETIME attribute ignores GenerateDateFilters; relation is not read.
            return (tAtt.Attribute.Type == eDBType.DATE && generalSettings.GetPropertyValue<bool>("GenerateDateFilters"))
                   || (tAtt.Attribute.Type == eDBType.DATETIME && generalSettings.GetPropertyValue<bool>("GenerateDateTimeFilters"));
        }

        public static bool IsForeingDAAttribute(TransactionAttribute tAtt, TransactionLevel rootLevel)
        {
            // True when any foreign-key attribute of the root level leads to a level whose
            // description attribute tAtt is a subtype of.
            return rootLevel.ForeignKeyAttributes.Any<TransactionAttribute>(fkAtt => MatchForeingDAAttribute(tAtt, fkAtt));                
        }

        public static bool MatchForeingDAAttribute(TransactionAttribute tAtt, TransactionAttribute fkAtt)
        {
                // The null checks run in order along ForeignKeyTo, RelatedLevel and
                // DescriptionAttribute, so the subtype test only runs on a complete chain.
                return fkAtt.ForeignKeyTo != null && 
                       fkAtt.ForeignKeyTo.RelatedLevel != null &&
                       fkAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute != null && 
                       tAtt.Attribute.IsSubtypeOf(fkAtt.ForeignKeyTo.RelatedLevel.DescriptionAttribute.Attribute);
        }

        public static bool HasGenericFilter(SELDAZOGeneralSettings generalSettings)
        {
            // Needs both the IncludeGenericFilter setting and the Gamified design-system family.
            return Property<bool>.ConvertTo(generalSettings.GetPropertyValue("IncludeGenericFilter"), "IncludeGenericFilter") &&
                   DesignSystemFamilyProperty.Instance.GetValue(generalSettings) == DesignSystemFamily.Gamified;
        }
    }
}
