/*
 * Declares a designer node for one variable, which its attribute marks as hidden, and places that
 * variable on the panel layout. GetVariables supplies the variable, typed by a component domain,
 * and GetLayout renders it through the layout helper as read-only with no label; both refer to it
 * by the same "EmbeddedPage" key.
 */
using System.Xml;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using System.Collections.Generic;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, "EmbeddedPage", InternalNameVisible = true, InternalNameDescription="ControlName",
		CaptionProperties = "InternalName")]
	[VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Hide, "{InternalName}", true)]
	public class EmbeddedPageNode: BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// A null or empty internal name falls back to the base caption, so the caption is
				// never left blank.
				if (string.IsNullOrEmpty(InternalName))
					return base.InternalCaption;

				return InternalName;
			}
		}

		#region ISDLayoutGenerator members
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<string, object> parameters = null;

			parameters = new Dictionary<string, object>();
			parameters["labelPosition"] = LabelPositionEnum.None;

			parameters["readonly"] = true;
			
			// The size and layout root arguments are not used; only the variable name and the two
			// options above shape the output.
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), parameters);
		}

		#endregion

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields exactly one variable, keyed "EmbeddedPage" to match the name GetLayout looks
			// up.
			Variable var = new Variable(varPart);
			var.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));

			yield return new FormVariable(var, "EmbeddedPage");
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
