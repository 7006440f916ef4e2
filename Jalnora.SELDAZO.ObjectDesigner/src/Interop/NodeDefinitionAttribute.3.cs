using System;
using Jalnora.Architecture.Common.Descriptors;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	/// <summary>
	/// Contiene parámetros que describen las características de una clase que descende de SlnViewObject.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, Inherited=false)]
    public sealed partial class NodeDefinitionAttribute : BaseDescriptor
	{
		/// <summary>
		/// Gets a value indicating whether this object is an isLeaf node.
		/// </summary>
		public bool IsLeafNode
		{
			// No setter, so the leaf flag can only be set from inside this class, not as a named
			// argument of the attribute.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isLeaf; }
		}

		/// <summary>
		/// Settable as a named attribute argument, like the other read-write properties below.
		/// </summary>
		public bool ChildrenOrdered
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _ordered;}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _ordered = value;}
		}

		public bool IsWeak
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _isWeak; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _isWeak = value; }
		}


		/// <summary>
		/// Gets or sets the internal name string pattern located in Common resources. For example: InternalNameBCSp
		/// </summary>
		public string InternalNameStrPattern
		{
			// Holds a resource key name such as InternalNameBCSp rather than the pattern text
			// itself.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _internalNameStrPattern; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _internalNameStrPattern = value; }
		}

		/// <summary>
		/// Gets or sets the internal name description located in Common resources. For example: InternalNameBCDesc
		/// </summary>
		public string InternalNameDescription
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _internalNameDescription; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _internalNameDescription = value; }
		}

		/// <summary>
		/// Gets or sets the visible property for the internal name property editor.
		/// </summary>
		public bool InternalNameVisible
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _internalNameVisible; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _internalNameVisible = value; }
		}

		/// <summary>
		/// Gets or sets the caption properties pattern, separated by : For example ConceptID:Name.
		/// The property found will used as caption.
		/// </summary>
		public string CaptionProperties
		{
			// Order matters: entries are separated by ':' and tested by IsCaptionProperty.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _captionProperties; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _captionProperties = value; }
		}

		/// <summary>
		/// Gets or sets the image properties pattern, separated by : For example IsPublic:IsExternal.
		/// The first property found will be used as image.
		/// </summary>
		public string ImageProperties
		{
			// Entries are separated by ':' and tested by IsImageProperty, which tolerates
			// surrounding spaces.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _imageProperties; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _imageProperties = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether this object is a collector.
		/// </summary>
		public bool ManagesChildrenSet
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _managesChildrenSet; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _managesChildrenSet = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the internal name is a readonly property.
		/// </summary>
		/// <value>
		///    <c>true</c> if the internal name is readonly.; otherwise, <c>false</c>.
		/// </value>
		public bool InternalNameReadonly
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return _internalNameReadonly;}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { _internalNameReadonly = value;}
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsCaptionProperty(string propertyName)
        {
                // Throws if CaptionProperties is null. Segments are compared untrimmed, so
                // "ConceptID: Name" will not match "Name"; a segment that is empty, as from
                // "A::B", matches an empty propertyName.
                string[] propertiesPattern = this.CaptionProperties.Split(':');
                for (int i = 0; i < propertiesPattern.Length; i++)
                {
                    // Case-insensitive ordinal match: "conceptid" matches a pattern
                    // "ConceptID:Name".
                    if (String.Equals(propertiesPattern[i], propertyName, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            // Also reached when the pattern has no entry matching propertyName.
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsImageProperty(string propertyName)
        {
                // Unlike IsCaptionProperty, both sides are trimmed here, so spaces around ':' are
                // ignored. Throws if ImageProperties or propertyName is null.
                string[] propertiesPattern = this.ImageProperties.Split(':');
                for (int i = 0; i < propertiesPattern.Length; i++)
                {
                    if (String.Equals(propertiesPattern[i].Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            // Also reached when the pattern has no entry matching propertyName.
            return false;
        }
    }
}
