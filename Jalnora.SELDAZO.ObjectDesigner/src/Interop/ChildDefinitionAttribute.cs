using System;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.ObjectDesigner.Exception;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{

	/// <summary>
	/// Indicates a valid child type for a given class.
	/// <para>To configure several filters, use multiple instances with differents types and config.</para>
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = false)]
	public sealed class ChildDefinitionAttribute : Attribute
	{

        /// <summary>
        /// Constructor overload
        /// </summary>
        public ChildDefinitionAttribute(string description, Type childType, bool multiple = true, bool optional = true)
            : this(childType, multiple, optional)
        {
            Description = description;
        }

        /// <summary>
        /// Constructs a new attribute
        /// </summary>
        public ChildDefinitionAttribute(Type childType, bool multiple, bool optional)
		{
            // Runs before Description is set so the overload taking a description can replace it;
            // the child type must carry a NodeDefinitionAttribute, or this lookup is made on a
            // type without one.
            Description = BaseDesignerNodeTypeInfo.GetNodeDefinitionAttribute(childType).Description;
            Type = childType;
            Multiple = multiple;
            Optional = optional;
            // Empty category means the child is not grouped in the IDE.
            Category = string.Empty;
            // Children are included by default unless a declaration turns this off.
            IncludeInDefault = true;
        }

		/// <summary>
		/// Child definition given by its type alone or with named flags: any number of the child, none
		/// required, unless told otherwise.
		/// </summary>
		public ChildDefinitionAttribute(Type childType, bool multiple = true, bool optional = true, bool migratable = false, bool indirectChild = false, bool notDefaultInstance = false)
			: this(childType, multiple, optional)
		{
			Migratable = migratable;
			IndirectChild = indirectChild;
			// A child that is not part of the default instance is left out of new nodes.
			IncludeInDefault = !notDefaultInstance;
		}

		/// <summary>
		/// Child description
		/// </summary>
		public string Description { get; }

		/// <summary>
		/// Child type
		/// </summary>
		public Type Type { get; }


		/// <summary>
		/// Child optionality
		/// </summary>
		public bool Optional { get; }


		/// <summary>
		/// Can multiple children be defined
		/// </summary>
		public bool Multiple { get; }

		/// <summary>
		/// used to group in IDE
		/// </summary>
		public string Category{ get; set; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public bool IncludeInDefault { get; set;}

		/// <summary>
		/// Position of this child's collection among the node's children; 0 when not given.
		/// </summary>
		public int CollectionOrder { get; set; }

		/// <summary>
		/// Whether this child definition may be migrated; false unless given.
		/// </summary>
		public bool Migratable { get; }

		/// <summary>
		/// Whether the child may stand below the node indirectly; false unless given.
		/// </summary>
		public bool IndirectChild { get; }

	}

}
