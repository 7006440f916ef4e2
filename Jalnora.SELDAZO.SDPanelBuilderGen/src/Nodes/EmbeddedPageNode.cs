/*
 * Designer node for an embedded page: it adds one public variable based on the GeneXus.Component
 * domain and lays that variable out as a read-only field with no label. GetVariables registers the
 * variable under the EmbeddedPage id. GetLayout looks up the same id through
 * GetVariableNameFromId, so both methods must keep using that identifier.
 */
using System.Collections.Generic;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Types;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Public, "{InternalName}", true)]
    [NodeDefinition("EmbeddedPage", false, "EmbeddedPage", CaptionProperties = "InternalName", InternalNameVisible=true, InternalNameDescription="ControlName")]
    public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
    {
        public EmbeddedPageNode(BaseDesignerNode parent, FormDesignerPart formDesignerPart) : base(parent, formDesignerPart) { }

        public override string InternalCaption
        {
            get
            {
                // Falls back to the base caption when no internal name has been set, so an unnamed
                // node still shows a caption.
                if (string.IsNullOrEmpty(InternalName))
                    return base.InternalCaption;
                else
                    return InternalName;
            }

        }

        public string GetLayout(LayoutSize s, XmlNode layoutRoot)
        {
            // The variable is rendered with no label and as read-only.
            Dictionary<string, object> props = new Dictionary<string, object>();
            props["labelPosition"] = LabelPositionEnum.None;
            props["readonly"] = true;

            return SDLayoutHelper.Variable(GetVariableNameFromId(VariablesId.EmbeddedPage), props);
        }

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            // The domain is looked up by its qualified name in the current model, so the variable
            // carries a domain base and no attribute base.
            var.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new Artech.Architecture.Common.Objects.QualifiedName("GeneXus.Component"));
       
            yield return new FormVariable(var, VariablesId.EmbeddedPage);
        }

        #endregion

        public override int GetHelpPageId() { return 19927; }

        /// <summary>
        /// Identifier shared by GetVariables and GetLayout to map this node's variable to its
        /// generated name.
        /// </summary>
        internal static class VariablesId
        {
            public const string EmbeddedPage = "EmbeddedPage";
        }
    }
}
