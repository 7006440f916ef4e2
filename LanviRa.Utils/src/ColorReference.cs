/*
 * Pairs an element id with a property name and gives them value equality: the id is compared
 * without regard to case and the property name exactly. The hash follows the same rule, so
 * instances work as keys in hashed collections.
 */
using System;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils.Helpers;

namespace LanviRa.Utils
{
    public class ColorReference
    {
        public readonly string ElementId;
        public readonly string GxPropertyName;
        /// <summary>
        /// Settable after construction and left out of Equals and GetHashCode; it only appears in
        /// ToString.
        /// </summary>
        public DesignSystemCfg.CssSelectorTypes ElementType;

        public ColorReference(string elementId, string gxPropertyName)
        {
            ElementId = elementId;
            GxPropertyName = gxPropertyName;
        } // ColorReference

        public override int GetHashCode()
        {
            return (ElementId?.ToUpperInvariant() + GxPropertyName).GetHashCode();
        } // GetHashCode()

        public override bool Equals(object obj)
        {
            ColorReference objectToCompare = obj as ColorReference;
            return objectToCompare != null && objectToCompare.ElementId.EqualsIgnoreCase(ElementId) &&
                   objectToCompare.GxPropertyName.Equals(GxPropertyName);
        } //Equals

        public override string ToString()
        {
            return $"{ElementType}:{ElementId}:{GxPropertyName}";
        } // ToString()
    } // Class ColorReference
} // Namespace LanviRa.Utils
