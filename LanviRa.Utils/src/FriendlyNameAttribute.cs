/*
 * Attribute that attaches a single display name string to a property.
 */
using System;

namespace LanviRa.Utils
{
	[AttributeUsageAttribute(AttributeTargets.Property, AllowMultiple = false)]
	public class FriendlyNameAttribute : Attribute
	{
		public string Name;

		public FriendlyNameAttribute(string name)
		{
			Name = name;
		}
	}
}
