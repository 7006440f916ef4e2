/*
 * Keeps one shared string property object, built once by the static constructor, and exposes it
 * and its definition through static getters.
 */
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common
{
	public class TransactioNameProperty : Property<string>
	{
		private static readonly TransactioNameProperty s_instance;

		public static TransactioNameProperty Instance
		{
			get
			{
				return s_instance;
			}
		}

		/// <summary>
		/// The definition type is named by its full namespace.
		/// </summary>
		public static Jalnora.Common.Properties.PropDefinition PropertyDefinition
		{
			get
			{
				return Instance.Definition;
			}
		}

		static TransactioNameProperty()
		{
			s_instance = new TransactioNameProperty();
		}
	}
}
