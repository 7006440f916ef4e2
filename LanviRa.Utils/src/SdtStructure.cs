/*
 * Models a node of a structured data type that holds plain child elements and nested structures,
 * and any node may be a collection with a named item. AddChild and AddChildCollection create
 * children linked back to this node as Parent. DataType and ItemDataType build dotted type names
 * by walking up the Parent chain, inserting each collection ancestor's item name, then appending
 * the root's module name. Both results are cached on first read.
 */
using System.Collections.Generic;

namespace LanviRa.Utils
{
    public partial class SdtStructure : SdtElement
    {
        /// <summary>
        /// Item name for a collection. If null, structure is not a collection
        /// </summary>
        public readonly string ItemName;

        /// <summary>
        /// Is this a collection SDT
        /// </summary>
        public bool IsCollection => ItemName != null;

        /// <summary>
        /// Children are only appended, in insertion order, and the list is never exposed directly.
        /// </summary>
        private readonly List<SdtElement> Children = new List<SdtElement>();

        /// <summary>
        /// Creates a structure that is not a collection
        /// </summary>
        /// <param name="name"></param>
        public SdtStructure(string name)
            : base(name)
        { }

        protected SdtStructure(SdtStructure parent, string name)
            : base(parent, name)
        { }

        /// <summary>
        /// Creates a structure that is a collection of items named itemName
        /// </summary>
        public SdtStructure(string name, string itemName)
            : base(name)
        {
            ItemName = itemName;
        }

        protected SdtStructure(SdtStructure parent, string name, string itemName)
            : base(parent, name)
        {
            ItemName = itemName;
        }

        /// <summary>
        /// Returns the element it added so the public wrappers can hand back the new child.
        /// </summary>
        private SdtElement AddChild(SdtElement sdtElement)
        {
            Children.Add(sdtElement);
            return sdtElement; 
        }

        public SdtElement AddChild(VariableDefinition definition)
             => AddChild(new SdtElement(this, definition));

        /// <summary>
        /// The cast always succeeds because the element was just created as an SdtStructure.
        /// </summary>
        public SdtStructure AddChildCollection(string name, string itemName)
          => (SdtStructure)AddChild(new SdtStructure(this, name, itemName));

        /// <summary>
        /// A null value means the type name has not been computed yet, and once set it is never
        /// recomputed.
        /// </summary>
        private string m_dataType;
        private string m_itemDataType;


        /// <summary>
        /// Calculate data type for this element
        /// </summary>
        public override string DataType
        {
            get
            {
                if (m_dataType != null)
                {
                    return m_dataType;
                }
                // Example: collection "Phones" (item "Phone") under non-collection root "Customer"
                // with module "Sales" gives "Phone", then "Customer.Phone", then "Customer.Phone,
                // Sales". If Customer were a collection with item "Row", the name would be
                // "Customer.Row.Phone, Sales".
                m_dataType = (IsCollection) ? ItemName : Name;
                for (SdtStructure current = Parent; current != null; current = current.Parent)
                {
                    if (current.IsCollection)
                    {   
                        m_dataType = ($"{current.Name}.{current.ItemName}.{m_dataType}");
                    }
                    else
                    {
                        m_dataType = ($"{current.Name}.{m_dataType}");
                    }
                }
                // Root finds the nearest SdtRoot ancestor. Without one, or with a null module, no
                // suffix is added.
                m_dataType = (Root?.ModuleName == null) ? m_dataType : ($"{m_dataType}, {Root.ModuleName}");
                return m_dataType;
            }
        }

        /// <summary>
        /// Calculate item data type for this element
        /// </summary>
        public virtual string ItemDataType
        {
            get
            {
                // For a non-collection this returns null on every call, since nothing is cached.
                if (m_itemDataType != null || !IsCollection)
                {
                    return m_itemDataType;
                }
                // Unlike DataType, the own name is kept. The Phones example becomes
                // "Customer.Phones.Phone, Sales".
                m_itemDataType = $"{Name}.{ItemName}";
                for (SdtStructure current = Parent; current != null; current = current.Parent)
                {
                    if (current.IsCollection)
                    {
                        m_itemDataType = ($"{current.Name}.{current.ItemName}.{m_itemDataType}");
                    }
                    else
                    {
                        m_itemDataType = ($"{current.Name}.{m_itemDataType}");
                    }
                }
                m_itemDataType = (Root?.ModuleName == null) ? m_itemDataType : ($"{m_itemDataType}, {Root.ModuleName}");
                return m_itemDataType;
            }
        }
    }
}
