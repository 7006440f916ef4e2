/*
 * Holds an object's type, name and description. Equality and hashing use only Name and Type, so
 * headers that differ just in Description compare equal, while ToString shows the description.
 */
using System;

namespace LanviRa.Utils
{
	public class ObjectHeader
	{
		public readonly Guid Type;
		public readonly string Name;
		public readonly string Description;

		public ObjectHeader(Guid type, string name, string description)
		{
			Type = type;
			Name = name;
			Description = description;
		}

		public override string ToString() => Description;

		public override bool Equals(object? obj)
		{
			if (obj is not ObjectHeader other)
				return false;
			return Name.Equals(other.Name) && Type.Equals(other.Type);
		}

		public override int GetHashCode() => Name.GetHashCode() + Type.GetHashCode();
	}
}
