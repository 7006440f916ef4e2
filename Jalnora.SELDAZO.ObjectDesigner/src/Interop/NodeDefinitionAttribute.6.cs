/*
 * Describes how a class is shown as a tree node. The properties read and write node flags and
 * naming settings. The two lookup methods test a property name against the colon-separated lists
 * held in CaptionProperties and ImageProperties.
 */
using System;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[System.AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class NodeDefinitionAttribute : BaseDescriptor
	{
		public bool IsLeafNode { get { return _isLeafNode; } }

		/// <summary>
		/// True if the tree node has ordered children
		/// </summary>
		public bool ChildrenOrdered { get { return _ChildrenOrdered; } set { _ChildrenOrdered = value; } }

		public bool IsWeak { get { return _IsWeakNode; } set { _IsWeakNode = value; } }

		/// <summary>
		/// Stored in _InternalNameDescription; the InternalNameDescription property below uses
		/// _nameKeyDescription instead.
		/// </summary>
		public string InternalNameStrPattern { get { return _InternalNameDescription; } set { _InternalNameDescription = value; } }

		public string InternalNameDescription { get { return _nameKeyDescription; } set { _nameKeyDescription = value; } }

		public bool InternalNameVisible { get { return _nameKeyVisible; } set { _nameKeyVisible = value; } }

		public string CaptionProperties { get { return _captionProperties; } set { _captionProperties = value; } }

		public string ImageProperties { get { return _imageProperties; } set { _imageProperties = value; } }

		public bool ManagesChildrenSet { get { return _managesChildrenSet; } set { _managesChildrenSet = value; } }

		public bool InternalNameReadonly { get { return _internalNameReadonly; } set { _internalNameReadonly = value; } }

		/// <summary>
		/// Case is ignored but entries are not trimmed, so with "Name: Title" the entry " Title"
		/// does not match "Title".
		/// </summary>
		public bool IsCaptionProperty(string propertyName) 
		{
			string[] info = this.CaptionProperties.Split(':');

			foreach (string prop in info)
			{
				if (string.Equals(prop,propertyName,StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Both sides are trimmed before a case-insensitive compare, so "Name: Icon" matches
		/// "icon".
		/// </summary>
		public bool IsImageProperty(string propertyName) 
		{
			string[] info = this.ImageProperties.Split(':');

			foreach (string prop in info)
			{
				if (string.Equals(prop.Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
