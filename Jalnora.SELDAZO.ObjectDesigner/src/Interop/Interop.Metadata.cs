/*
 * Carries node settings as a class attribute, allowed once per class and not inherited: leaf and
 * weak flags, child ordering, internal-name pattern, description and visibility, and which
 * properties feed the caption and image. CaptionProperties and ImageProperties hold
 * colon-separated property names, which IsCaptionProperty and IsImageProperty split and search
 * case-insensitively.
 */
using System;

using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class NodeDefinitionAttribute : BaseDescriptor
	{
		/// <summary>
		/// Read-only, unlike the other flags in this attribute, which also have setters.
		/// </summary>
		public bool IsLeafNode
		{
			get { return _isLeafNode; }
		}

		public bool ChildrenOrdered
		{
			get { return _childrenOrdered; }
			set { _childrenOrdered = value; }
		}

		public bool IsWeak
		{
			get { return _isWeak; }
			set { _isWeak = value; }
		}

		public string InternalNameStrPattern
		{
			get { return _internalNameStrPattern; }
			set { _internalNameStrPattern = value; }
		}

		public string InternalNameDescription
		{
			get { return _internalNameDescription; }
			set { _internalNameDescription = value; }
		}

		public bool InternalNameVisible
		{
			get { return _internalNameVisible; }
			set { _internalNameVisible = value; }
		}

		public string CaptionProperties
		{
			get { return _captionProperties; }
			set { _captionProperties = value; }
		}

		public string ImageProperties
		{
			get { return _imageProperties; }
			set { _imageProperties = value; }
		}

		public bool ManagesChildrenSet
		{
			get { return _managesChildrenSet; }
			set { _managesChildrenSet = value; }
		}

		public bool InternalNameReadonly
		{
			get { return _internalNameReadonly; }
			set { _internalNameReadonly = value; }
		}

		public bool IsCaptionProperty(string propertyName)
		{
			// Entries are compared ignoring case but without trimming, so with "Name: Title" the
			// name "Name" matches but "Title" does not, because the split yields " Title".
			string[] propertyNames = CaptionProperties.Split(':');
			for (int i = 0; i < propertyNames.Length; i++)
			{
				if (String.Equals(propertyNames[i], propertyName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsImageProperty(string propertyName)
		{
			string[] propertyNames = ImageProperties.Split(':');
			for (int i = 0; i < propertyNames.Length; i++)
			{
				// Unlike IsCaptionProperty, both sides are trimmed before comparing, so the entry
				// " Icon " matches "icon".
				if (String.Equals(propertyNames[i].Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
	}
}
