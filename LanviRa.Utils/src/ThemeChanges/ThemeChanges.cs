/*
 * Holds an XML-serializable description of the differences between two versions of a theme: its
 * classes, rules, color palette entries and fonts. Each change is an item with added/deleted flags
 * and, where relevant, nested property changes. The ShouldSerialize methods drop empty
 * collections, false flags and default values, which keeps the written XML short. StyleItem
 * identifies a style by a qualified name built from its parent chain, and Class.GetParent builds
 * that chain from live ThemeStyle objects. Class also maps in both directions between theme style
 * runtime types and its Type enum.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Artech.Genexus.Common.Objects.Themes;

namespace LanviRa.Utils.ThemeChanges
{
    [XmlRoot("ThemeChanges")]
    public class ThemeChanges
    {
        #region Theme identification

        [XmlAttribute("knowledgeBaseDirectory")]
        public string KnowledgeBaseDirectory;

        [XmlAttribute("theme")]
        public string ThemeName;

        [XmlAttribute("version")]
        public int ThemeVersion;

        [XmlAttribute("oldTheme")]
        public string OldThemeName;

        [XmlAttribute("oldVersion")]
        public int OldThemeVersion;

        #endregion

        #region Theme changes

        [XmlArray("classChanges")]
        [XmlArrayItem("classChange")]
        public List<ClassChange> ClassChanges;

        [XmlArray("ruleChanges")]
        [XmlArrayItem("ruleChange")]
        public List<RuleChange> RuleChanges;

        [XmlElement("colorPaletteChanges")]
        public ColorPaletteChanges ColorPaletteChanges;

        [XmlArray("fontChanges")]
        [XmlArrayItem("fontChange")]
        public List<FontChange> FontChanges;

        /// <summary>
        /// XmlSerializer calls this by naming convention and leaves out the colorPaletteChanges
        /// element when the palette is null or its color list is null or empty.
        /// </summary>
        public bool ShouldSerializeColorPaletteChanges()
        {
            return ColorPaletteChanges?.ColorChanges != null && ColorPaletteChanges.ColorChanges.Count > 0;
        }

        public bool ShouldSerializeFontChanges()
        {
            return FontChanges != null && FontChanges.Count > 0;
        }

        #endregion
    }

    public class ColorPaletteChanges
    {
        #region Palette identification

        [XmlAttribute("colorPalette")]
        public string ColorPaletteName;

        [XmlAttribute("version")]
        public int ColorPaletteVersion;

        [XmlAttribute("oldColorPalette")]
        public string OldColorPaletteName;

        [XmlAttribute("oldVersion")]
        public int OldColorPaletteVersion;

        #endregion

        #region Palette changes

        [XmlArray("colorChanges")]
        [XmlArrayItem("colorChange")]
        public List<ColorChange> ColorChanges;

        #endregion
    }

    public abstract class ItemChange
    {
        #region Item identification

        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("added")]
        public bool WasAdded;

        [XmlAttribute("deleted")]
        public bool WasDeleted;

        /// <summary>
        /// The added and deleted attributes are written only when true, so a missing attribute
        /// reads back as false.
        /// </summary>
        public bool ShouldSerializeWasAdded()
        {
            return WasAdded;
        }

        public bool ShouldSerializeWasDeleted()
        {
            return WasDeleted;
        }

        #endregion
    }

    public class ColorChange : ItemChange
    {
        [XmlAttribute("color")]
        public string Color;

        /// <summary>
        /// 255 is fully opaque and is also the value the alpha attributes are left out at, so a
        /// missing attribute deserializes back to 255.
        /// </summary>
        [XmlAttribute("alpha")]
        public byte Alpha = 255;

        [XmlAttribute("oldColor")]
        public string OldColor;

        [XmlAttribute("oldAlpha")]
        public byte OldAlpha = 255;

        public bool ShouldSerializeAlpha()
        {
            return Alpha < 255;
        }

        public bool ShouldSerializeOldColor()
        {
            return OldColor != null;
        }

        /// <summary>
        /// An old alpha is written only together with an old color, and only when it is below 255.
        /// </summary>
        public bool ShouldSerializeOldAlpha()
        {
            return ShouldSerializeOldColor() && OldAlpha < 255;
        }
    }

    [XmlInclude(typeof(StyleItem))]
    [XmlInclude(typeof(ItemChange))]
    public class RuleChange : ItemChange
    {
        [XmlAttribute("guid")]
        public string Guid;

        [XmlArray("propertyChanges")]
        [XmlArrayItem("propertyChange")]
        public List<PropertyChange> PropertyChanges;
    }

    public class FontChange : ItemChange
    {
        [XmlArray("propertyChanges")]
        [XmlArrayItem("propertyChange")]
        public List<PropertyChange> PropertyChanges;
    }

    public class StyleItem : ItemChange
    {
        [XmlAttribute("guid")]
        public string GuidStr;

        /// <summary>
        /// Class.Type is the nested enum of the static Class below, not System.Type.
        /// </summary>
        [XmlAttribute("class")]
        public Class.Type Class;

        [XmlAttribute("fullName")]
        public string QualifiedName;

        [XmlElement("parent")]
        public ClassParent Parent;

        public bool ShouldSerializeGuidStr()
        {
            return !string.IsNullOrWhiteSpace(GuidStr);
        }

        public bool ShouldSerializeClass()
        {
            return Class != LanviRa.Utils.ThemeChanges.Class.Type.Standard;
        }

        public bool ShouldSerializeFullName()
        {
            return ShouldSerializeClass();
        }

        /// <summary>
        /// XmlSerializer ignores readonly fields, so this value exists only in memory and stays
        /// null for instances built through the parameterless constructor.
        /// </summary>
        public readonly string SortOrderName;

        /// <summary>
        /// Always produces a Standard style. The guid is assigned after the chained constructor has
        /// already derived both names.
        /// </summary>
        public StyleItem(string name, string guidStr, ClassParent parent)
            : this(name, LanviRa.Utils.ThemeChanges.Class.Type.Standard, parent)
        {
            GuidStr = guidStr;
        }

        public StyleItem(string name, Class.Type @class, ClassParent parent) : this()
        {
            Name = name;
            Class = @class;
            Parent = parent;
            // For name "Title" and a parent whose FullName is "Form", QualifiedName becomes
            // "Form.Title" and SortOrderName becomes "Title in Form". With no parent, both are
            // just "Title".
            QualifiedName = parent == null ? Name : $"{parent.FullName}.{Name}";
            SortOrderName = parent == null ? Name : $"{Name} in {parent.FullName}";
        }

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances while
        /// reading.
        /// </summary>
        public StyleItem() { }

        /// <summary>
        /// Identity is the qualified name only. Comparing with a plain string also works, because
        /// the string case falls through to string equality. GetHashCode below uses the same key,
        /// so hashed collections stay consistent with Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is StyleItem other)
                return QualifiedName.Equals(other.QualifiedName);
            return QualifiedName.Equals(obj);
        }

        public override int GetHashCode()
        {
            return QualifiedName.GetHashCode();
        }
    }

    public class ClassChange : StyleItem
    {
        #region Class changes

        [XmlArray("propertyChanges")]
        [XmlArrayItem("propertyChange")]
        public List<PropertyChange> PropertyChanges;

        [XmlArray("ruledProperties")]
        [XmlArrayItem("ruledProperty")]
        public List<RuledProperty> RuledProperties;

        public bool ShouldSerializePropertyChanges()
        {
            return PropertyChanges != null && PropertyChanges.Count > 0;
        }

        public bool ShouldSerializeRuledProperties()
        {
            return RuledProperties != null && RuledProperties.Count > 0;
        }

        #endregion

        /// <summary>
        /// Both lists start empty so callers can add to them directly. The ShouldSerialize methods
        /// keep empty lists out of the XML.
        /// </summary>
        public ClassChange() : base()
        {
            PropertyChanges = new List<PropertyChange>();
            RuledProperties = new List<RuledProperty>();
        }
    }

    public class RuledProperty : ItemChange
    {
        [XmlAttribute("guid")]
        public string GuidStr;

        [XmlArray("propertyChanges")]
        [XmlArrayItem("propertyChange")]
        public List<PropertyChange> PropertyChanges;
    }

    public class ClassParent
    {
        [XmlAttribute("name")]
        public string Name;

        [XmlAttribute("guid")]
        public string GuidStr;

        [XmlAttribute("class")]
        public Class.Type Class;

        [XmlAttribute("fullName")]
        public string FullName;

        /// <summary>
        /// Links to the next ancestor up. The chain ends with null at the root style.
        /// </summary>
        [XmlElement("parent")]
        public ClassParent parent;

        public bool ShouldSerializeGuidStr()
        {
            return !string.IsNullOrWhiteSpace(GuidStr);
        }

        public bool ShouldSerializeClass()
        {
            return Class != LanviRa.Utils.ThemeChanges.Class.Type.Standard;
        }

        public bool ShouldSerializeFullName()
        {
            return ShouldSerializeClass();
        }
    }

    public static class Class
    {
        public enum Type
        {
            Standard,
            Custom,
            Element,
            Id
        }

        /// <summary>
        /// The checks run in this order and the first match wins. Any other object type throws.
        /// </summary>
        public static Type GetType(object obj)
        {
            if(obj is GxClassThemeStyle)
            {
                return Type.Standard;
            }
            if (obj is ClassThemeStyle)
            {
                return Type.Custom;
            }
            if (obj is ElementThemeStyle)
            {
                return Type.Element;
            }
            if (obj is IdThemeStyle)
            {
                return Type.Id;
            }
            throw new ArgumentException($"{typeof(Class)}: Unhandled input object type.");
        }

        /// <summary>
        /// Inverse of the mapping above. An enum value outside the four cases throws.
        /// </summary>
        public static System.Type GetType(Type type)
        {
            switch (type)
            {
                case Type.Standard:
                    return typeof(GxClassThemeStyle);
                case Type.Custom:
                    return typeof(ClassThemeStyle);
                case Type.Element:
                    return typeof(ElementThemeStyle);
                case Type.Id:
                    return typeof(IdThemeStyle);
                default:
                    throw new ArgumentException($"{typeof(Class)}: Input parameter type not recognized.");
            }
        }

        /// <summary>
        /// Builds a linked chain that starts at the immediate parent and climbs to the root. For
        /// example, a style under B, which is under A, returns B, whose parent is A, whose parent
        /// is null. A style without a parent returns null.
        /// </summary>
        public static ClassParent GetParent(ThemeStyle style)
        {
            if (style.Parent == null)
                return null;
            ClassParent first = new ClassParent
            {
                Name = style.Parent.Name,
                GuidStr = style.Parent.EntityGuid.ToString(),
                FullName = style.Parent.GetFullName(),
                Class = GetType(style.Parent)
            };
            // last always points at the tail of the chain, so each loop step appends one ancestor.
            ClassParent last = first;
            for (ThemeStyle crt = style.Parent.Parent; crt != null; crt = crt.Parent)
            {
                last.parent = new ClassParent
                {
                    Name = crt.Name,
                    GuidStr = crt.EntityGuid.ToString(),
                    FullName = crt.GetFullName(),
                    Class = GetType(crt)
                };
                last = last.parent;
            }
            return first;
        }

        public static void FillParent(ThemeStyle style, ClassChange classChange)
        {
            classChange.Parent = GetParent(style);
        }
    }

    public class PropertyChange : ItemChange
    {
        [XmlAttribute("displayName")]
        public string DisplayName;

        [XmlAttribute("value")]
        public string Value;

        [XmlAttribute("valueIsDefault")]
        public bool ValueIsDefault;

        [XmlAttribute("oldValue")]
        public string OldValue;

        [XmlAttribute("oldValueIsDefault")]
        public bool OldValueIsDefault;

        /// <summary>
        /// Nothing is written for deleted properties. A value marked as default is written only
        /// when it is not blank. For example, ValueIsDefault true with Value "" is omitted, while
        /// with Value "12px" it is kept.
        /// </summary>
        public bool ShouldSerializeValue()
        {
            return !WasDeleted && (!ValueIsDefault || !string.IsNullOrWhiteSpace(Value));
        }

        public bool ShouldSerializeValueIsDefault()
        {
            return ValueIsDefault;
        }

        /// <summary>
        /// Same rule as the new value, but without the deleted check. An old value still matters
        /// for a deleted property.
        /// </summary>
        public bool ShouldSerializeOldValue()
        {
            return !OldValueIsDefault || !string.IsNullOrWhiteSpace(OldValue);
        }

        public bool ShouldSerializeOldValueIsDefault()
        {
            return OldValueIsDefault;
        }
    }
}
