/*
 * Attribute placed on a class to name the type that carries out a custom creation process for it;
 * only one is allowed per class, and derived classes inherit it.
 */
using System;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.ObjectDesigner.Interop
{
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = true)]
	public class CustomCreationProcessAttribute : Attribute
	{
		private readonly Type _CreationProcessType;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public CustomCreationProcessAttribute(Type creationProcessType)
		{
			// The type is stored unchecked, so CreationProcessType may be null.
			this._CreationProcessType = creationProcessType;
		}

		public Type CreationProcessType
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this._CreationProcessType;
			}
		}
	}
}
