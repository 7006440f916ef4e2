/*
 * Describes an embedded page control for the panel designer. The node takes its caption from its
 * internal name, puts one read-only, unlabeled variable in the layout, and declares that variable
 * with a component domain. GetLayout and GetVariables both refer to the variable by the id
 * "EmbeddedPage", which is also the name in the VariableDef attribute.
 */
#region
using System.Collections.Generic;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
#endregion
namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, @"LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef(
	name: "EmbeddedPage",
	visibility: VariableVisibilityType.Internal,
	key: "{InternalName}",
	multiple: true
	)]
	public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption while no internal name has been set, so the node
				// never shows an empty caption.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}

		public string GetLayout(LayoutSize s, System.Xml.XmlNode layoutRoot)
		{
			Dictionary<string, object> dictionary = new Dictionary<string, object>();
			// The generated variable entry shows no label and is read-only.
			dictionary["labelPosition"] = LabelPositionEnum.None;
			dictionary["readonly"] = true;
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), dictionary);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable formVariable = new Variable(varPart);
			// The variable's domain is looked up by the qualified name GeneXus.Component in the
			// model that owns the form designer part.
			formVariable.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
			// The "EmbeddedPage" id here must match the one GetLayout resolves, or the layout
			// would point at a variable this node does not declare.
			yield return new FormVariable(formVariable, "EmbeddedPage");
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
