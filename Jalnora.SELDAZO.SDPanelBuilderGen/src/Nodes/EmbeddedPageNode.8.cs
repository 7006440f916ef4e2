/*
 * Designer node for an embedded page: it declares one private variable based on the model's
 * component domain under the id "EmbeddedPage", and its layout shows that variable read-only with
 * no label, so both methods must use the same id.
 */
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.Genexus.Common.Parts;
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Private, "{InternalName}", true)]
	public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption, so an unnamed node
				// still shows text.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The label is hidden and the field is read-only.
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			dictionary["labelPosition"] = LabelPositionEnum.None;
			dictionary["readonly"] = true;
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), dictionary);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			// Yields exactly one variable, and the domain lookup reruns each time the sequence is
			// enumerated.
			Variable variable3 = new Variable(varPart);
			variable3.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
			yield return new FormVariable(variable3, "EmbeddedPage");
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
