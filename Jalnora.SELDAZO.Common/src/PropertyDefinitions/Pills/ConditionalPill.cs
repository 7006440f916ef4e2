/*
 * Models a list of conditional pills: each pill pairs a condition with the text and CSS-style
 * class to show. The container is converted through ConditionalPillsConverter, and each pill
 * serializes to JSON under the lowercase keys condition, text and class.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.Pills
{
	[TypeConverter(typeof(ConditionalPillsConverter))]
	public class ConditionalPills
	{
		public List<ConditionalPill> Pills { get; set; }
		public ConditionalPills()
		{
			// Starts with an empty list so callers can add pills without a null check.
			Pills = new List<ConditionalPill>();
		}

		public ConditionalPills(List<ConditionalPill> columnPills)
		{
			// Keeps the caller's list reference, so later changes to that list show here, and a
			// null argument leaves Pills null.
			this.Pills = columnPills;
		}
	}

	public class ConditionalPill
	{
		[JsonProperty("condition")] public string Condition { get; set; }
		[JsonProperty("text")] public string Text { get; set; }
		[JsonProperty("class")] public string Class { get; set; }

		public ConditionalPill()
		{
		}

		public ConditionalPill(string condition, string text, string @class)
		{
			Condition = condition;
			Text = text;
			Class = @class;
		}
	}
}
