// Written for part 011 (no file held it): the template of the prompt web panel's parts that the definition names
// (RaltaVio.pattern.xml), over the code the prompt element gives for each: its rules, its variables, and its events
// (Start and Refresh around the code the element gives for them, then its other events).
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
				case "Rules":
					return prompt.RulesCode();
				case "Variables":
					return "<Variables>" + prompt.DefineVariables() + "</Variables>";
				default:
					return "Event Start\r\n" + prompt.EventStartCode() + "EndEvent\r\n\r\nEvent Refresh\r\n" + prompt.EventRefreshCode() + "EndEvent\r\n\r\n" + prompt.NoStandardEventsCode();
			}
		}
	}
}
