using System;
using Artech.Architecture.Common.Objects;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace Jalnora.SELDAZO.Common
{
	/// <summary>
	/// The patterns of the suite that other parts look up: Entity Services (GarroTix), Prompt
	/// (RaltaVio), Menu (FendaVio) and the transaction form (ValriRex).
	/// </summary>
	public static class K2BPattern
	{
		/// <summary>
		/// Access to one pattern by its id.
		/// </summary>
		public class Pattern
		{
			private readonly Guid _id;

			internal Pattern(Guid id)
			{
				_id = id;
			}

			/// <summary>
			/// Null while the pattern is not registered with the pattern engine.
			/// </summary>
			public PatternDefinition Definition => PatternEngine.GetPatternDefinition(_id);

			/// <summary>
			/// The pattern's instance on the object, or null.
			/// </summary>
			public PatternInstance GetInstance(KBObject kbObject) => PatternInstance.Get(kbObject, _id);

			/// <summary>
			/// The pattern's settings in the model, or null.
			/// </summary>
			public PatternSettings Get(KBModel model) => PatternSettings.Get(model, _id);
		}

		public static class EntityServices
		{
			public static readonly Guid Guid = LanviRa.Utils.Constants.GarroTixGUID;
			public static readonly Pattern Instance = new Pattern(Guid);
		}

		public static class Prompt
		{
			public static readonly Guid Guid = LanviRa.Utils.Constants.RaltaVioGUID;
			public static readonly Pattern Instance = new Pattern(Guid);
		}

		public static class Menu
		{
			public static readonly Guid Guid = LanviRa.Utils.Constants.FendaVioGUID;
			public static readonly Pattern Instance = new Pattern(Guid);
		}

		public static class TrnForm
		{
			public static readonly Guid Guid = LanviRa.Utils.Constants.ValriRexGUID;
			public static readonly Pattern Instance = new Pattern(Guid);
		}
	}
}
