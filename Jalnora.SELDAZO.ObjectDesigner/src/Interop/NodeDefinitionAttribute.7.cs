/*
 * Describes how a class acts as a node in a designer tree, through a descriptor attribute that a
 * class carries at most once and that subclasses do not inherit. Its properties record whether the
 * node is a leaf, whether its children are ordered, whether it is weak, how its internal name is
 * shown and edited, and which properties supply its caption and image. Caption and image property
 * names are each kept as one colon-separated string, and IsCaptionProperty and IsImageProperty
 * split that string to test a single name without regard to case.
 */
using Artech.Architecture.Common.Descriptors;
using System;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed partial class NodeDefinitionAttribute : BaseDescriptor 
    {
      	/// <summary>
      	/// Read-only: with no setter it cannot be set as a named argument where the attribute is
      	/// applied.
      	/// </summary>
      	public bool IsLeafNode
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _isLeafNode; }
        }
        public bool ChildrenOrdered
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _ChildrenOrdered; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _ChildrenOrdered = value; }
        }
        /// <summary>
        /// Reads and writes _IsWeakNode, so the public name and the field name differ.
        /// </summary>
        public bool IsWeak
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _IsWeakNode; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _IsWeakNode = value; }
        }
        /// <summary>
        /// Reads and writes _InternalNameDescription, while InternalNameDescription below uses the
        /// separate field _nameKeyDescription, so setting one leaves the other unchanged.
        /// </summary>
        public string InternalNameStrPattern
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _InternalNameDescription; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _InternalNameDescription = value; }
        }

        public string InternalNameDescription
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return _nameKeyDescription;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _nameKeyDescription = value; }
        }

        public bool InternalNameVisible
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _nameKeyVisible; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _nameKeyVisible = value; }
        }

        /// <summary>
        /// Holds property names joined by ':', for example "Name:Title", which IsCaptionProperty
        /// splits on each call.
        /// </summary>
        public string CaptionProperties
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return _captionProperties; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set { _captionProperties = value; }
        }

        /// <summary>
        /// Uses the same colon-separated form as CaptionProperties and is read by IsImageProperty.
        /// </summary>
        public string ImageProperties
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _imageProperties; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _imageProperties = value; }
        }

        public bool ManagesChildrenSet
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _managesChildrenSet; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _managesChildrenSet = value; }
        }

        public bool InternalNameReadonly
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            get { return _internalNameReadonly; }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.
MethodImplOptions.NoInlining)]
            set { _internalNameReadonly = value; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsCaptionProperty(string propertyName)
        {
            // Splits CaptionProperties on ':' and compares each piece ignoring case, returning at
            // the first match; with "Name:Title", "title" gives true. Pieces keep any spaces, so
            // "Name: Title" does not match "Title", and an empty CaptionProperties yields one
            // empty piece that only an empty propertyName matches.
            foreach (string property in this.CaptionProperties.Split(':'))
            {
                if (string.Equals(property, propertyName, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public bool IsImageProperty(string propertyName)
        {
            // Applies the same split-and-compare rule as IsCaptionProperty, but to
            // ImageProperties.
            foreach (string property in this.ImageProperties.Split(':'))
            {
                if (string.Equals(property, propertyName, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}
