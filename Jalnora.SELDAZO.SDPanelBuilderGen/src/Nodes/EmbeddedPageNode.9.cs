/*
 * Declares a designer node that turns an embedded page into one form variable based on the
 * GeneXus.Component domain. The layout then shows that variable read-only and without a label.
 * GetVariables registers the variable under the key "EmbeddedPage", and GetLayout looks the name
 * up by that same key through GetVariableNameFromId, so the two strings must stay identical.
 */
using System.Collections;
using System.Collections.Generic;

using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;
using Artech.Genexus.Common.Parts;
using System.Xml;
using Artech.Genexus.Common;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
    [VariableDef("EmbeddedPage", VariableVisibilityType_Enum.DataSource, "{InternalName}", true)]
    public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
    {
        public override string InternalCaption
        {
            get
            {
                // A node with no InternalName falls back to the base caption, so it never shows an
                // empty caption.
                if (string.IsNullOrEmpty(this.InternalName))
                    return base.InternalCaption;
                else
                    return this.InternalName;
            }
        }

        #region ISDLayoutGenerator Members

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // These entries override the variable's default layout attributes: read-only, and no
            // label slot.
            Dictionary<string, object> overridedAttributes = new Dictionary<string, object>();
            overridedAttributes["readonly"] = true;
            overridedAttributes["labelPosition"] = LabelPositionEnum.None;
            return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), overridedAttributes);
        }

        #endregion

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            // Only one variable is yielded.
            yield return new FormVariable(new Variable(varPart) { DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component")) }, "EmbeddedPage");
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19927;
        }
    }
}
