using System.Collections.Generic;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Commands
{
	/// <summary>
	/// Object generators (new designer objects built from a KB object) that the generators' UI
	/// entry points register, in the order they are added.
	/// </summary>
	public static class GeneratorSpecificObjectGeneratorManager
	{
		private static readonly List<IGenerateFromKBObjectImplementation> m_Generators = new List<IGenerateFromKBObjectImplementation>();

		public static void AddGenerator(IGenerateFromKBObjectImplementation generator)
		{
			m_Generators.Add(generator);
		}
	}
}
