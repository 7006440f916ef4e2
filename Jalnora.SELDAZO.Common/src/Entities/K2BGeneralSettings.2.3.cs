/*
 * Declares K2BGeneralSettings as a kind of KBObject that gets its name and type identifier from
 * attributes; it adds no members, so all of its behaviour comes from KBObject.
 */
using System;
using System.Drawing.Design;
using System.Runtime.InteropServices;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Entities;
using Artech.Architecture.Common.Objects;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Resolvers;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.Common.ValueSets;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;
using LanviRa.Utils.PropertiesDefinition;

namespace Jalnora.SELDAZO.Common.Entities
{
	/// <summary>
	/// The descriptor supplies the type's name, and the Guid attribute below gives the class a
	/// fixed type identifier.
	/// </summary>
	[KBObjectDescriptor("", "K2BGeneralSettings", "K2BGeneralSettings", (ObjectTypeFlags)31)]
	[Guid("75a2b955-749a-3f29-99e0-aec666f802a2")]
	public class K2BGeneralSettings : KBObject
	{
	}
}
