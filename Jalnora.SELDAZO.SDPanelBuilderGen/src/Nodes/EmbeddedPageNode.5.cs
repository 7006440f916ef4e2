/*
 * Describes an embedded page as a designer node that contributes one component-typed variable to a
 * panel. The attributes register the node and declare a variable whose name comes from
 * InternalName, and InternalCaption reuses that name. GetLayout emits a read-only layout entry
 * with no label for that variable, and GetVariables supplies the variable itself. Both methods
 * find it through the same "EmbeddedPage" id.
 */
using System.Collections.Generic;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons),
	InternalNameVisible = true,
	InternalNameDescription= "ControlName",
	CaptionProperties = "InternalName"
	)
    ]
    [VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Any, "{InternalName}", true)]
	public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		//Trick to discard extra properties, like caption.
		public override string InternalCaption
		{
			get
			{
				// A non-empty InternalName such as "Detail" becomes the caption; a null or empty
				// one falls back to the base caption.
				if (!string.IsNullOrEmpty(InternalName))
					return InternalName;
				else
					return base.InternalCaption;
			}
		}
		
		// Returns the layout XML	
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<string, object> parameters;
			// Initializing parameters
			parameters = new Dictionary<string, object>();
			
			// No label and read-only, so only the embedded content shows.
			parameters["labelPosition"] = LabelPositionEnum.None;
			parameters["readonly"] = true;
			
			// This id must match the one passed to FormVariable in GetVariables and the one in
			// VariableDef, or the layout names a variable that is never supplied.
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), parameters);
		}
		
		// Returns the IEnumerable list of variables used into the XML
		public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(Jalnora.Genexus.Common.Parts.VariablesPart varPart)
		{
			Variable v = new Variable(varPart);
			// The variable gets its type from the GeneXus.Component domain in the designer part's
			// model rather than from an explicit data type.
			v.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
			yield return new FormVariable(v, "EmbeddedPage");
		}
		
		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
