using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Artech.Architecture.Common.Objects;
using LanviRa.Utils;
using System.ComponentModel;
using System.Windows.Forms;
using Artech.Packages.Patterns.Objects;
using LanviRa.Resources;
using Artech.Architecture.Common.Services;
using System.Web;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Artech.Common.Diagnostics;
using LanviRa.Utils.Helpers;

namespace LanviRa.Utils.DesignSystemCfg
{
    /// <summary>
    /// Describes one configurable style entry read from XML: what it is, which CSS selector or
    /// variable it applies to, and which selectors follow its value. The CfgProperty behind it is
    /// built lazily from the item itself on first access. Identifier, IsVariable and Clone all go
    /// through that property, so any of them may create it. SynchedSelector lists the extra
    /// selectors that follow an item. Each one carries a table of MappedValue pairs that rewrites
    /// the input value before it applies it.
    /// </summary>
    public class SizableItem
    {
        [XmlAttribute("type")]
        public CfgPropertyTypes Type;
        [XmlAttribute("title")]
        public string Title;
        [XmlAttribute("selectorType")]
        public CssSelectorTypes SelectorType;
        [XmlAttribute("selectorId")]
        public string SelectorId;
        [XmlAttribute("variableId")]
        public string VariableId;
        [XmlAttribute("defaultValueVariableId")]
        public string DefaultValueVariableId;
        [Browsable(false)]
        [XmlArray("synchedSelectors"), XmlArrayItem("synchedSelector")]
        public List<SynchedSelector> ReadSynchedSelectors = new List<SynchedSelector>();
        CfgProperty m_cfgProperty;
        /// <summary>
        /// Returns DefaultValueVariableId when it is set, and falls back to VariableId only when it
        /// is null.
        /// </summary>
        public string ActualVariableId()
        {
            return this.DefaultValueVariableId ?? this.VariableId;
        }

        /// <summary>
        /// Reading this.CfgProperty here creates the property if it does not exist yet. The clone
        /// then gets its own copy of that property. ReadSynchedSelectors is assigned by reference,
        /// so the clone and the original share one list instance.
        /// </summary>
        public SizableItem Clone()
        {
            return new SizableItem()
            {
                Type = Type,
                Title = Title,
                SelectorType = SelectorType,
                SelectorId = SelectorId,
                VariableId = VariableId,
                DefaultValueVariableId = DefaultValueVariableId,
                ReadSynchedSelectors = ReadSynchedSelectors,
                m_cfgProperty = this.CfgProperty.Clone(),
            };
        }

        /// <summary>
        /// Yields a copy of each stored selector, never the stored object. A copy whose
        /// PropertyType is still Generic takes parentProperty instead. For example, a Generic
        /// selector listed under an item whose type is passed in comes back with that type.
        /// </summary>
        public IEnumerable<SynchedSelector> SynchedSelectors(CfgPropertyTypes parentProperty)
        {
            foreach (var x in this.ReadSynchedSelectors)
            {
                SynchedSelector ret = x.Clone();
                if (ret.PropertyType == CfgPropertyTypes.Generic)
                    ret.PropertyType = parentProperty;
                yield return ret;
            }
        }
        public CfgProperty CfgProperty
        {
            get
            {
                // The property is created once and cached. Later reads, and clones made from this
                // item, reuse or copy this instance.
                if (m_cfgProperty == null)
                {
                    m_cfgProperty = CfgProperty.Create(this);
                }
                return m_cfgProperty;
            }
        }

        public string Identifier
        {
            get
            {
                return this.CfgProperty.Identifier;
            }
        }
        public bool IsVariable
        {
            get
            {
                // Both conditions are required. An item with a VariableId whose property has no
                // token set still counts as a selector item.
                return this.VariableId != null && this.CfgProperty.HasTokenSet;
            }
        }
        public override string ToString()
        {
            // Variable items show their variable id. Other items show selector type and id. For
            // example, an item with Title "Gap", not a variable, and SelectorId "btn" prints as
            // "Gap-" followed by the selector type's name, ":" and "btn".
            string id = IsVariable ? VariableId : string.Format("{0}:{1}", SelectorType, SelectorId);
            string ret = Title + "-" + id;
            return ret;
        }

        public bool IsInList(IEnumerable<SizableItem> list, out SizableItem item)
        {
            return IsInList(list, SelectorType, SelectorId, Type, out item);
        }

        public static bool IsInList(IEnumerable<SizableItem> list, CssSelectorTypes elementType, string className, CfgPropertyTypes type, out SizableItem item)
        {
            // Returns the first item whose selector type, selector id and property type all match.
            // Selector ids are compared with ordinary case-sensitive string equality.
            item = list.FirstOrDefault(x => x.SelectorType == elementType && x.SelectorId == className && x.Type == type);
            return item != null;
        }

        public static bool IsInList(IEnumerable<SizableItem> list, string identifier, out SizableItem item)
        {
            // Matching on Identifier reads CfgProperty on every item it checks, so this can build
            // properties for items that had none yet.
            item = list.FirstOrDefault(x => x.Identifier == identifier);
            return item != null;
        }


    }
    public class SynchedSelector
    {
        [XmlAttribute("type")]
        public CssSelectorTypes SelectorType;
        [XmlAttribute("name")]
        public string SelectorId;
        /// <summary>
        /// Generic here is a placeholder that SizableItem.SynchedSelectors replaces with the parent
        /// item's type.
        /// </summary>
        [XmlAttribute("propertyType")]
        public CfgPropertyTypes PropertyType = CfgPropertyTypes.Generic;
        [XmlArray("mappedValues"), XmlArrayItem("mappedValue")]
        public List<MappedValue> MappedValues = new List<MappedValue>();
        [XmlAttribute("previewOnly")]
        public bool PreviewOnly;

        /// <summary>
        /// The input is first normalised by CfgProperty.ParseValue. The flag that call returns is
        /// thrown away. The first mapping whose From equals the normalised text exactly is
        /// returned. If none matches, outvalue is null and the result is false.
        /// </summary>
        public bool GetMappedValue(string input, out MappedValue outvalue)
        {
            bool _;
            string value = CfgProperty.ParseValue(input, out _);
            outvalue = this.MappedValues.Find(x =>
            {
                return value == x.From;
            });
            return outvalue != null;
        }

        /// <summary>
        /// Copies MappedValues into a new list so edits to the list stay local. The MappedValue
        /// objects inside it are still the same instances.
        /// </summary>
        public SynchedSelector Clone()
        {
            return new SynchedSelector()
            {
                SelectorType = this.SelectorType,
                SelectorId = this.SelectorId,
                PropertyType = PropertyType,
                MappedValues = new List<MappedValue>(MappedValues),
                PreviewOnly = this.PreviewOnly
            };
        }

        public override string ToString()
        {
            return string.Format("{0}:{1}", SelectorType, SelectorId);
        }
    }

	public class MappedValue
	{
		[XmlAttribute("from")]
		public string From;
		[XmlAttribute("to")]
		public string To;
		[XmlAttribute("customValue")]
		public bool CustomValue;
		[XmlAttribute("important")]
		public bool Important;
	}
}
