/*
 * Describes an embedded-page control for the panel designer. It writes this control into the
 * layout as a variable, and it supplies that variable through GetVariables. The layout entry and
 * the variable are linked by the shared id "EmbeddedPage". The variable takes its type from the
 * GeneXus.Component domain.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System;
using System.Collections.Generic;
using System.Xml;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinitionAttribute("EmbeddedPage", false, "EmbeddedPage", InternalNameDescription = "ControlName", InternalNameVisible = true, CaptionProperties = "InternalName")]

  	[VariableDef("EmbeddedPage", VariableVisibilityType_Enum.ControlVariable, "{InternalName}", true)]

	public class EmbeddedPageNode : BaseDesignerNode,  ISDLayoutGenerator, IVariablesGenerator
	{
		#region Properties

		public override string InternalCaption
		{
			get
			{
				// Falls back to the base caption when no internal name is set, so an unnamed node
				// still shows a caption.
				if (String.IsNullOrEmpty(InternalName))
				{
					return base.InternalCaption;
				}
				return this.InternalName;
			}
		}
		
		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			Dictionary<string, object> attributes;

			attributes = new Dictionary<string, object>();
			// Hides the label and marks the field read-only, so the embedded page is only
			// displayed.
			attributes["labelPosition"] = LabelPositionEnum.None;

			attributes["readonly"] = true;
			
			// The name is looked up by the id "EmbeddedPage", which must match the id given to
			// FormVariable in GetVariables.
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), attributes);
		}
		
		#endregion
		
		#region IVariablesGenerator

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable variable = new Variable(varPart);
			// Looks up the GeneXus.Component domain in the designer's model and uses it as the
			// variable's type.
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
