/*
 * Node-definition descriptor, allowed once per class and not inherited, that exposes node settings
 * through simple properties. CaptionProperties and ImageProperties each hold property names
 * separated by colons. IsCaptionProperty and IsImageProperty compare those names without regard to
 * case.
 */
using System;
using Artech.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class NodeDefinitionAttribute : BaseDescriptor
	{
		// Indica si el nodo es una hoja o no.
		public bool IsLeafNode => _isLeafNode;

		public bool ChildrenOrdered
		{
			get { return _ChildrenOrdered; }
			set { _ChildrenOrdered = value; }
		}

		public bool IsWeak
		{
			get { return _IsWeakNode; }
			set { _IsWeakNode = value; }
		}

		// Descripcion de la key.
		public string InternalNameStrPattern
		{
			get { return _InternalNameDescription; }
			set { _InternalNameDescription = value; }
		}

		public string InternalNameDescription
		{
			get { return _nameKeyDescription; }
			set { _nameKeyDescription = value; }
		}
		public bool InternalNameVisible
		{
			get { return _nameKeyVisible; }
			set { _nameKeyVisible = value; }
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

		// Determinar si un nodo es de solo lectura segun el InternalName
		public bool InternalNameReadonly
		{
			get { return _internalNameReadonly; }
			set { _internalNameReadonly = value; }
		}

		/// <summary>
		/// Splits CaptionProperties on ':' and returns true on the first case-insensitive match.
		/// Entries are not trimmed, so "Name: Title" matches "title" only as " title" with its
		/// leading space. A null CaptionProperties throws a NullReferenceException.
		/// </summary>
		public bool IsCaptionProperty(string propertyName)
		{
			string[] captionProperties = CaptionProperties.Split(':');
			foreach (string captionProperty in captionProperties)
			{
				if (string.Equals(captionProperty, propertyName, StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Unlike IsCaptionProperty, both sides are trimmed before comparing. For example, "Icon :
		/// Image" matches "image". A null propertyName throws a NullReferenceException at the first
		/// entry.
		/// </summary>
		public bool IsImageProperty(string propertyName)
		{
			string[] imageProperties = ImageProperties.Split(':');
			foreach (string imageProperty in imageProperties)
			{
				if (string.Equals(imageProperty.Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}
	}
}
