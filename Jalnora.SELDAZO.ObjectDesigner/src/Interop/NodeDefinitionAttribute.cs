using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    /// <summary>
    /// This attribute defines characteristics of the node, like if the node is asssociated with an Jalnora object
    /// like CSS Files or is not representable by any KBObject like OST Node.
    /// It is obligatory.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class NodeDefinitionAttribute : Attribute
	{
		

		/// <summary>
		/// The node name to represent in trees.
		/// </summary>
		public string Name { get;}

		/// <summary>
		/// Icon used for this node. Icons must be defined in 
		/// AddIn.InteropObjects.ObjectListItem tree and the used in GUIDINFO object of the generator
		/// </summary>
		public string IconName { get;}

		/// <summary>
		/// Marks the node as leaf, i.e. this node can have no children
		/// </summary>
		public bool IsLeafNode { get;}

		/// <summary>
		/// Set the ChildrenOrdered property node
		/// </summary>
		public bool ChildrenOrdered { get; set; }

		/// <summary>
		/// Pattern used in GenerateInternalName to match every node's name.
		/// Default is the node name
		/// </summary>
		public string InternalNameStrPattern { get; set;}

		/// <summary>
		/// Node name description. By default "Id"
		/// </summary>
		public string InternalNameDescription { get; set;}

		/// <summary>
		/// Node name is visible. By default true
		/// </summary>
		public bool InternalNameVisible { get; set;}


		/// <summary>
		/// node InternalName (name property) will be shown in PropertyGrid after this property
		/// </summary>
		public string ShowInternalNamePropertyAfter { get; set; }

		/// <summary>
		/// Node name is readonly. By default false
		/// </summary>
		public bool InternalNameReadonly { get; set;}

		/// <summary>
		/// Caption of node is a combination of properties that are exposed separated by :
		/// </summary>
		public string CaptionProperties { get; set; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public bool IsCaptionProperty(string propertyName)
		{
			// CaptionProperties is never null after construction, but setting it to null makes
			// this throw.
			foreach(string value in CaptionProperties.Split(':'))
			{
				// Unlike IsImageProperty, entries are not trimmed, so "A: B" does not match "B".
				if (string.Equals(value, propertyName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Image is a combination of properties that are exposed separated by :
		/// </summary>
		public string ImageProperties { get; set; }

		/// <summary>
		/// strawman:no_doc
		/// </summary>
		public bool IsImageProperty(string propertyName)
		{
			// Entries and name are trimmed, so "A : B" matches "B".
			foreach(string value in ImageProperties.Split(':'))
			{
				if (string.Equals(value.Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}


		/// <summary>
		///  Authorizes this node to manage  'Icon information'
		/// </summary>
		public bool ManagesChildrenSet { get; set; }

        /// <summary>
        /// Node description
        /// </summary>
        public string Description { get; set; }

        /// <summary>
        /// Defaults to true, unlike the other flags.
        /// </summary>
        public bool IsWeak { get; set; } = true;

        /// <summary>
        /// Node definition
        /// </summary>
        public NodeDefinitionAttribute(string name, bool isLeafNode, string iconName)
		{
			Name = name;
			IsLeafNode = isLeafNode;
            // The internal name pattern and Description both start as the node name until a named
            // argument overrides them.
            InternalNameStrPattern = name;
            InternalNameDescription = "Id";
            InternalNameVisible = true;
            CaptionProperties = string.Empty;
            ImageProperties = string.Empty;
            ManagesChildrenSet = false;
            InternalNameReadonly = false;
            IconName = iconName;
            Description = name;
		}

        /// <summary>
        /// Node definition given by its name alone: not a leaf, its icon the one of that name.
        /// </summary>
        public NodeDefinitionAttribute(string name)
            : this(name, false, name)
        {
        }

        /// <summary>
        /// Resource class that holds the icon named in iconName.
        /// </summary>
        public Type IconResourceType { get; }

        /// <summary>
        /// Node definition whose icon comes from the given resource class; iconName names the class and
        /// the icon ("LanviRa.Resources.Icons, WebPanel"), the icon being the part after the comma.
        /// </summary>
        public NodeDefinitionAttribute(string name, bool isLeafNode, string iconName, Type iconResourceType)
            : this(name, isLeafNode, iconName.Substring(iconName.LastIndexOf(',') + 1).Trim())
        {
            IconResourceType = iconResourceType;
        }
	}
}
