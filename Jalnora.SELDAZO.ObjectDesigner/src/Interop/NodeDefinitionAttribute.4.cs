/*
 * Describes a node type through settings on a class attribute that is applied at most once and is
 * not inherited. Two lookups split a colon-separated property list and report, ignoring case,
 * whether a given name appears in the caption list or the image list.
 */
using System;
using System.Diagnostics.CodeAnalysis;

using Jalnora.Architecture.Common.Descriptors;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed partial class NodeDefinitionAttribute : BaseDescriptor
	{
		public bool IsLeafNode { get; }
		public bool ChildrenOrdered { get; set; }
		public bool IsWeak { get; set; }
		public string InternalNameStrPattern { get; set; }
		public string InternalNameDescription { get; set; }
		public bool InternalNameVisible { get; set; }
		public string CaptionProperties { get; set; }
		public string ImageProperties { get; set; }
		public bool ManagesChildrenSet { get; set; }
		public bool InternalNameReadonly { get; set; }

		#region Methods
		public bool IsCaptionProperty(string propertyName)
		{
			// Entries are compared untrimmed, so for "Name: Title" a query of "Title" fails
			// because the entry is " Title".
			string[] propertyNames = CaptionProperties.Split(':');
			foreach (string prop in propertyNames)
			{
				if (string.Equals(prop, propertyName, StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}

		public bool IsImageProperty(string propertyName)
		{
			string[] propertyNames = ImageProperties.Split(':');
			foreach (string prop in propertyNames)
			{
				// Both sides are trimmed, so "Image: Icon " matches "Icon"; an empty list gives
				// one empty entry, which matches only an empty or blank name.
				if (string.Equals(prop.Trim(), propertyName.Trim(), StringComparison.OrdinalIgnoreCase))
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}
