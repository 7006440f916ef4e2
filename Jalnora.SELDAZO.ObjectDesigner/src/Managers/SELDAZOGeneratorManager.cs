/*
 * Collects the child definition attributes on a type, including those declared on base classes,
 * into a list.
 */
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner.Managers
{
	public class SELDAZOGeneratorManager
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public SELDAZOGeneratorManager()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private IEnumerable<ChildDefinitionAttribute> GetChildDefinition(Type type)
		{
			IList<ChildDefinitionAttribute> list = new List<ChildDefinitionAttribute>();
			// Passing true includes base-class attributes; a type with none yields an empty list,
			// not null.
			object[] customAttributes = type.GetCustomAttributes(typeof(ChildDefinitionAttribute), true);
			// checked makes the index increment throw on overflow instead of wrapping.
			for (int i = 0; i < customAttributes.Length; i = checked(i + 1))
			{
				list.Add((ChildDefinitionAttribute)customAttributes[i]);
			}
			return list;
		}
	}
}
