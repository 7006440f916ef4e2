/*
 * Collects variable definitions keyed by their name without ampersand, keeping the first
 * definition added under each name, and later writes them all as KWM definition strings into a
 * caller's dictionary through VariableDefinitionHelper.
 */
using System.Collections.Generic;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public class TemporaryVariableDefinitionSet
	{
		readonly Dictionary<string, VariableDefinition> m_VariableDefintions;

		public TemporaryVariableDefinitionSet()
		{
			m_VariableDefintions = new Dictionary<string, VariableDefinition>();
		}

		public void AddIfNotExists(VariableDefinition v)
		{
			if (!m_VariableDefintions.ContainsKey(v.NameNoAmp))
			{
				m_VariableDefintions.Add(v.NameNoAmp, v);
			}
		}

		public void AddIfNotExists(IEnumerable<VariableDefinition> vs)
		{
			foreach (var v in vs)
			{
				AddIfNotExists(v);
			}
		}

		public void FlushToKWMDefinitionDictionary(IDictionary<string, string> varDefinitionList)
		{
			var dict = VariableDefinitionHelper.ConvertVariableDefinitionsToKWMDictionary(m_VariableDefintions.Values);
			foreach (string key in dict.Keys)
			{
				// Assigning through the indexer replaces any entry the target already holds under
				// the same key.
				varDefinitionList[key] = dict[key];
			}
		}
	}
}
