/*
 * Declares an empty KBObject subclass whose behavior comes only from its attributes: a fixed COM
 * GUID and a descriptor registering it under the SELDAZO prefix.
 */
using Jalnora.Architecture.Common;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Objects;
using System.Runtime.InteropServices;

namespace Jalnora.SELDAZO.Common.Entities
{
	/// <summary>
	/// The Guid attribute fixes the class's COM identity, so it stays the same across builds.
	/// </summary>
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	[KBObjectDescriptor(SELDAZODefinition.PREFIX, "SELDAZOGeneralSettings", "SELDAZOGeneralSettings", (ObjectTypeFlags)31)]
	public class SELDAZOGeneralSettings : KBObject
	{
	}
}
