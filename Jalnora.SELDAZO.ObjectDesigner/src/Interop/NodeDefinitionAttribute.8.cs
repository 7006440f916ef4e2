using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	/// <summary>
	/// Define the properties of a Node in Calliope.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple=false, Inherited = false)]
    public sealed partial class NodeDefinitionAttribute : Jalnora.Architecture.Common.Descriptors.BaseDescriptor
	{
		/// <summary>
		/// True if the node cannot have children, default is false.
		/// </summary>
		public bool IsLeafNode
		{
			get { return _isLeafNode; }
		}

		
		/// <summary>
		/// True if the node is ordered, default is false
		/// </summary>
		protected bool _ChildrenOrdered = false;	
		
		public bool ChildrenOrdered
		{
			get { return _ChildrenOrdered; }
			set { _ChildrenOrdered = value; }
		}

		/// <summary>
		/// If it's True, the node is not serializable (Open doesn't exist) and will exist only for designing purposes.
		/// </summary>
		protected bool _IsWeakNode = false;
		public bool IsWeak
		{
			get { return _IsWeakNode; }
			set { _IsWeakNode = value; }
		}


		/// <summary>
		/// Name String Pattern.
		/// </summary>
		protected string _InternalNameDescription = null;
		/// <summary>
		/// Setter and getter use _InternalNameDescription, while InternalNameDescription below uses
		/// _nameKeyDescription; the two properties hold separate values.
		/// </summary>
		public string InternalNameStrPattern
		{
			get { return _InternalNameDescription; }
			set { _InternalNameDescription = value; }
		}


		protected string _nameKeyDescription = null;
		public string InternalNameDescription
		{
			get { return _nameKeyDescription; }
			set { _nameKeyDescription = value; }
		}

        /// <summary>
        /// Defaults to false, so the internal name stays hidden unless set.
        /// </summary>
        protected bool _nameKeyVisible = false;
		public bool InternalNameVisible
		{
			get { return _nameKeyVisible; }
			set { _nameKeyVisible = value; }
		}

        protected string _captionProperties = null;
		public string CaptionProperties
		{
			get { return _captionProperties; }
			set { _captionProperties = value; }
		}

        protected string _imageProperties = null;
		public string ImageProperties
		{
			get { return _imageProperties; }
			set { _imageProperties = value; }
		}

		protected bool _managesChildrenSet = false;
		public bool ManagesChildrenSet
		{
			get { return _managesChildrenSet; }
			set { _managesChildrenSet = value; }
		}

        protected bool _internalNameReadonly = false;
        public bool InternalNameReadonly
        {
            get { return _internalNameReadonly; }
            set { _internalNameReadonly = value; }
        }


		/// <summary>
		/// CaptionProperties holds colon-separated property names, compared case-insensitively; for
		/// "Name:Title", "title" matches. A null CaptionProperties throws here.
		/// </summary>
		public bool IsCaptionProperty(string propertyName)
		{
			string[] split = CaptionProperties.Split(':');
			int i = 0;
			while (i < split.Length)
			{
				if (string.Equals(split[i], propertyName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				i++;
			}
			return false;
		}


		/// <summary>
		/// Same colon-separated, case-insensitive rule as IsCaptionProperty, applied to
		/// ImageProperties; null throws.
		/// </summary>
		public bool IsImageProperty(string propertyName)
		{
			string[] split = ImageProperties.Split(':');
			int i = 0;
			while (i < split.Length)
			{
				if (string.Equals(split[i], propertyName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
				i++;
			}
			return false;
		}
	}
}
