/*
 * Describes an embedded page control to the panel designer, giving both its layout entry and the
 * form variable behind it. GetVariables yields one variable based on the GeneXus.Component domain,
 * and GetLayout places a variable element for it, each using the id "EmbeddedPage" that also
 * appears in the VariableDef attribute. The caption shows the node's internal name when one is
 * set.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.SDPanelBuilderGen;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Objects;
using Object = Artech.Architecture.Common.Objects.Object;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [Jalnora.SELDAZO.ObjectDesigner.Interop.NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(LanviRa.Resources.Icons),
			InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [Jalnora.SELDAZO.ObjectDesigner.Generator.VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Control, "{InternalName}", true)]
    public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
    {

        public override string InternalCaption
        {
            get
            {
                // A null or empty internal name falls back to the base caption.
                if (String.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                return this.InternalName;
            }
        }

        #region GetLayout
        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // Options are passed as keys that SDLayoutHelper.Variable reads: no label and
            // read-only.
            Dictionary<string, object> propertyValue = new Dictionary<string, object>();
            propertyValue["labelPosition"] = LabelPositionEnum.None;
            propertyValue["readonly"] = true;

            // This id must match the one used in GetVariables and the VariableDef attribute.
            return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), propertyValue);
        }

        #endregion

        public IEnumerable<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> GetVariables(VariablesPart varPart)
        {
            var formVariable = new Variable(varPart);
            // The domain is looked up by qualified name in the model of the node's form designer
            // part.
            formVariable.DomainBasedOn = Jalnora.Genexus.Common.Objects.Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
            // Each node yields exactly one variable.
            yield return new FormVariable(formVariable, "EmbeddedPage");
        }

        public override int GetHelpPageId()
        {
            return 19927;
        }
    }
}
