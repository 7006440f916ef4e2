/*
 * Defines the designer node for an embedded page. It declares one variable based on the
 * GeneXus.Component domain and emits a layout entry bound to that variable, which is read-only and
 * shown without a label. GetVariables tags the variable with the id "EmbeddedPage", and GetLayout
 * refers to it through that same id string.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Layout;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using LanviRa.Resources;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("EmbeddedPage", VariableVisibilityType_Enum.InvisibleInForm, "{InternalName}", true)]
    public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // A null or empty InternalName falls back to the base caption.
                if (!String.IsNullOrEmpty(InternalName))
                    return InternalName;

                return base.InternalCaption;
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> properties;

            properties = new Dictionary<string, object>();
            // The entry has no label and is read-only, so the user does not edit the component
            // variable.
            properties["labelPosition"] = LabelPositionEnum.None;

            properties["readonly"] = true;
            return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), properties);
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable variable = new Variable(varPart);

            // The domain is resolved by qualified name in the designer part's model.
            variable.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));

            yield return new FormVariable(variable, "EmbeddedPage");
        }

        public override int GetHelpPageId()
        {
            return 19927;
        }
    }
}
