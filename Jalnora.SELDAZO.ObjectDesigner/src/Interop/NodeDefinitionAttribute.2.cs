/*
 * Attribute that holds settings for a node definition, including flags and two colon-separated
 * property-name lists. IsCaptionProperty and IsImageProperty check whether a given name appears in
 * the caption list or the image list, ignoring case.
 */
using Artech.Architecture.Common.Descriptors;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public sealed partial class NodeDefinitionAttribute : BaseDescriptor
    {
        public bool IsLeafNode { get; }
        public bool ChildrenOrdered { get; set; }
        public bool IsWeak { get; set; }

        public string InternalNameStrPattern { get; set; }
        public string InternalNameDescription { get; set; }
        public bool InternalNameVisible { get; set; }
        public string CaptionProperties { get; set; }
        public string ImageProperties { get; set; }

        public bool ManagesChildrenSet { get; set; }
        public bool InternalNameReadonly { get; set; }

        public bool IsCaptionProperty(string propertyName)
        {
            string[] properties;
            // A null list matches nothing. An empty string splits into one empty entry, so only an
            // empty name matches.
            if (CaptionProperties == null)
                return false;
            // Entries are not trimmed, so "Name: Title" matches "Name" but not "Title". With
            // "Name:Title", the name "title" matches.
            properties = CaptionProperties.Split(':');
            for (int i = 0; i < properties.Length; i++)
            {
                if (string.Equals(properties[i], propertyName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        public bool IsImageProperty(string propertyName)
        {
            string[] properties;
            if (ImageProperties == null)
                return false;
            properties = ImageProperties.Split(':');
            for (int i = 0; i < properties.Length; i++)
            {
                // Both sides are trimmed here, unlike in IsCaptionProperty, so " Icon " in the
                // list matches "icon".
                if (string.Equals(properties[i].Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
