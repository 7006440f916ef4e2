/*
 * Holds one read-only static GUID, FreeActionsFolderObjectType, inside a struct.
 */
using System;

namespace Jalnora.SELDAZO.Common.Constants
{
	public struct ObjectTypes
	{
		public static readonly Guid FreeActionsFolderObjectType = new Guid("{0B20AF0D-5EE6-4F39-BBCD-2335E7D974FE}");
	}
}
