/*
 * Defines a designer node for an embedded page control. It shows the node's internal name as its
 * caption when one is set, and writes a read-only, unlabeled variable into the SD layout. It also
 * declares that variable for the form, based on the GeneXus.Component domain. The layout looks the
 * variable up by the same "EmbeddedPage" id that GetVariables passes, so the two literals must
 * stay equal.
 */
using System;
using System.Collections.Generic;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Interop.Helpers;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using LanviRa.Resources;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using System.Xml;
using Artech.Genexus.Common.Objects;
using Artech.Architecture.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("EmbeddedPage", false,
        "LanviRa.Resources.Icons, EmbeddedPage", typeof(Icons),
        InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDefAttribute("EmbeddedPage", VariableVisibilityType_Enum.SDOrForm, "{InternalName}", true)]
    public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
    {
        public override string InternalCaption
        {
            get {
                // A null or empty InternalName falls back to the base caption.
                if (!String.IsNullOrEmpty(InternalName))
                {
                    return InternalName;
                }
                else
                {
                    return base.InternalCaption;
                }
            }
        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            Dictionary<string, object> properties = new Dictionary<string, object>();

            // With no label and read-only set, the layout shows only the embedded page and offers
            // no editable input.
            properties["labelPosition"] = LabelPositionEnum.None;
            properties["readonly"] = true;
            return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), properties);
        }

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
           // Yields exactly one variable, with its domain resolved from the model of the form
           // designer part.
           yield return new FormVariable(new Variable(varPart) { DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component")) }, "EmbeddedPage");
        }

        public override int GetHelpPageId()
        {
            return 19927;
        }
    }
}
