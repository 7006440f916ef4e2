// The pattern's view of the parts of a web panel it generates (the template class
// the definition, GarroTix.pattern.xml, names in the parts' generator=): each part as the element's own helper object
// writes it: the web form by the helper's layout helper (the responsive one when the instance generates responsive
// forms), the variables, the conditions (when the helper puts them in the conditions part), the element's rules, and the
// events: Start and Refresh around the code the helper gives for them, then the helper's other events (each kind of object
// adds its own events and subroutines in its template).
using System.Linq;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using GarmeLin.SELDAZO.Common.Helpers.ObjectLayout;

namespace GarmeLin.GarroTix.Templates
{
	public abstract class GarroTixWebPanelTemplate : IPatternTemplate
	{
		public string Generate(InstanceObject instanceObject, string partName)
		{
			GarroTixInstance instance = GarroTixInstance.Load(instanceObject.Instance);
			object element = instance.GetElement<object>(instanceObject.Element);
			var helper = (WebObject)((IGetHelper<BaseAllObject>)element).GetHelper();
			switch (partName)
			{
				case "WebForm":
					var layout = (IReplaceObjectLayoutObject)helper;
					return (instance.IsGeneratingResponsive ? layout.AbstractWebFormLayoutHelper : layout.ObjectLayoutHelper).ApplyWebFormTransformations(layout, instance);
				case "Variables":
					return "<Variables>" + helper.DefineWebPanelVariables + "</Variables>";
				case "Conditions":
					return helper.GenerateConditionsInConditionsPart() ? helper.DefineConditions : string.Empty;
				case "Rules":
					return ((IRulesCode)element).RulesCode();
				default:
					return Events(helper);
			}
		}

		/// <summary>The panel's events: Start and Refresh, then the helper's events.</summary>
		protected abstract string Events(WebObject helper);

		/// <summary>The pieces of code one after the other, each on lines of its own.</summary>
		protected static string Lines(params string[] code) => string.Concat(code.Where(c => !string.IsNullOrEmpty(c)).Select(c => c.EndsWith("\n") ? c : c + "\r\n"));

		/// <summary>An event with its code.</summary>
		protected static string Event(string name, string code) => "Event " + name + "\r\n" + (string.IsNullOrWhiteSpace(code) ? "" : code.TrimEnd() + "\r\n") + "EndEvent\r\n\r\n";
	}
}
