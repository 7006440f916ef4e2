// LayoutObjectEventsHelper.AddMethodsFromLayoutSource and GetFinalGenerationEventNamePattern:
// their callers (ActionsNode, CollectionViewNode, WizardMainNode) declare the events and subroutines of a layout's events source
// as the node's methods, named as LayoutDefinitionEventNode names a layout event. 001's LayoutObjectEventsHelper cannot take
// the designer's method definitions (002 is built on 001), so these sit beside the nodes.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Jalnora.SELDAZO.ObjectDesigner.Generator;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	internal static class LayoutObjectEventsHelper
	{
		internal static void AddMethodsFromLayoutSource(string prefix, string source, Dictionary<string, string> controlMap, ICollection<MethodDefAttribute> result)
		{
			if (string.IsNullOrWhiteSpace(source))
				return;
			foreach (MethodCode method in CodeFragment.GetParsedEventLines(source).OfType<MethodCode>())
			{
				result.Add(new MethodDefAttribute(prefix + method.Name, method.Type, MethodVisibilityType_Enum.Internal,
					GetFinalGenerationEventNamePattern(method.Name, controlMap, new Dictionary<string, string>(), new Dictionary<string, string>(), new string[0]), true, method.HasParentheses));
			}
		}

		// A quoted name gets the node's prefix ('Refresh' becomes 'E_{InternalName}_Refresh'); otherwise the controls and
		// variables it names are renamed through the maps, as LayoutDefinitionEventNode does.
		internal static string GetFinalGenerationEventNamePattern(string methodName, Dictionary<string, string> controlNameMap, Dictionary<string, string> variableNameMap, Dictionary<string, string> varAsControlNameMap, IEnumerable<string> webControlProperties)
		{
			if (methodName.Contains("'"))
				return new StringBuilder("'E_{InternalName}_").AppendFormat("{0}'", methodName.Replace("'", "")).ToString();
			string controls = Regex.Replace(methodName, "\\W(\\w+)\\W", new ControlMatchEvaluator(controlNameMap).Evaluator);
			string varsAsControls = Regex.Replace(controls, "(&[a-zA-Z][a-zA-Z_0-9]*).(" + string.Join("|", webControlProperties) + ")\\W?", new ControlMatchEvaluator(varAsControlNameMap).Evaluator);
			return Regex.Replace(varsAsControls, "(&[a-zA-Z][a-zA-Z_0-9]*)\\W?", new ControlMatchEvaluator(variableNameMap).Evaluator);
		}
	}
}
