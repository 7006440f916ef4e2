/*
 * Exposes one shared property object whose values are of type BusinessAnalysisQueryUpdatePolicy,
 * plus a static shortcut to that object's definition.
 */
using System.Runtime.CompilerServices;
using Jalnora.Genexus.Common.Resources;

namespace Jalnora.SELDAZO.Common
{
	using Jalnora.Architecture.Common.Objects;
	using Jalnora.Architecture.Common.Properties;
	using Jalnora.Common.Properties;
	using Jalnora.Common.Resources;
	using Jalnora.Genexus.Common.Resolvers;

	using Jalnora.SELDAZO.Common.Entities;

	using LanviRa.Resources;
	using LanviRa.Utils;

    public class BAVUpdatePolicyProperty : Property<BusinessAnalysisQueryUpdatePolicy>
	{
		/// <summary>
		/// Built once when the type is initialized, so every read of Instance returns the same
		/// object.
		/// </summary>
		public static BAVUpdatePolicyProperty Instance { [MethodImpl(MethodImplOptions.NoInlining)]get; } = new BAVUpdatePolicyProperty();
		/// <summary>
		/// Reads Definition through Instance, so the result always belongs to that single shared
		/// object.
		/// </summary>
		public static PropDefinition PropertyDefinition { [MethodImpl(MethodImplOptions.NoInlining)]get { return Instance.Definition; } }
	}
}
