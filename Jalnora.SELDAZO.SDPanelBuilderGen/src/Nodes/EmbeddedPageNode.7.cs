/*
 * Represents an embedded page in the panel designer as one variable whose domain is based on
 * "GeneXus.Component". GetVariables declares that variable under the id "EmbeddedPage", and
 * GetLayout emits a read-only, unlabelled layout entry that refers back to it through the same id.
 */
using Jalnora.Architecture.Common.Objects;
using Jalnora.Genexus.Common;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;
using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Hidden, "{InternalName}", true)]
	public class EmbeddedPageNode: BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		public override string InternalCaption
		{
			get
			{
				// A null or empty InternalName falls back to the base caption.
				if (string.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return InternalName;
			}
		}
		#region ISDLayoutGenerator methods

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The label is hidden and the variable is marked read-only.
			Dictionary<string, object> customProperties = new Dictionary<string, object>();
			customProperties["labelPosition"] = LabelPositionEnum.None;
			customProperties["readonly"] = true;
			// The id must match the one passed to FormVariable in GetVariables so the layout entry
			// names the declared variable.
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), customProperties);
		}

		#endregion
		
		#region Variables generation

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			// Looks up the domain by its qualified name in the designer part's model.
			variable.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
			yield return new FormVariable(variable, "EmbeddedPage");
		}
		#endregion

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
