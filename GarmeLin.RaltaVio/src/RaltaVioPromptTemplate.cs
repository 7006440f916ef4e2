// The template of the prompt web panel's parts that the definition names
// (RaltaVio.pattern.xml), over the code the prompt element gives for each: its web form (by its layout helper, the
// responsive one when the instance generates responsive forms), its rules, its variables, its conditions (when it puts
// them in the conditions part), and its events (Start and Refresh around the code the element gives for them, then its
// other events: the grid's, the filters', the order-by control's and, when the grid has them, the grid settings').
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;

namespace GarmeLin.RaltaVio
{
	public class RaltaVioPromptTemplate : IPatternTemplate
	{
		public string Generate(InstanceObject instanceObject, string partName)
		{
			PromptElement prompt = RaltaVioInstance.Load(instanceObject.Instance).GetElement<PromptElement>(instanceObject.Element);
			switch (partName)
			{
				case "WebForm":
					return (prompt.Instance.IsGeneratingResponsive ? prompt.AbstractWebFormLayoutHelper : prompt.ObjectLayoutHelper).ApplyWebFormTransformations(prompt, prompt.Instance);
				case "Rules":
					return prompt.RulesCode();
				case "Variables":
					return "<Variables>" + prompt.DefineVariables() + "</Variables>";
				case "Conditions":
					return prompt.GenerateConditionsInConditionsPart() ? prompt.GenerateConditions() : string.Empty;
				default:
					return "Event Start\r\n" + prompt.EventStartCode() + "EndEvent\r\n\r\nEvent Refresh\r\n" + prompt.EventRefreshCode() + "EndEvent\r\n\r\n" + prompt.NoStandardEventsCode()
						+ prompt.GetFilterEventCode() + prompt.GenerateAdvancedFiltersEvents() + prompt.GenerateHeaderOrderByUCClickHandlerEvent()
						+ (prompt.ShouldGenerateGridSettings() ? prompt.GenerateGridSettingsEvents() : string.Empty);
			}
		}
	}
}
