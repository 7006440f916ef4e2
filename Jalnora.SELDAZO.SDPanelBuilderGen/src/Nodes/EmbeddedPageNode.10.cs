/*
 * Defines a designer node that places an embedded page in a generated panel layout. The node
 * contributes one view variable whose domain is GeneXus.Component. GetLayout renders that variable
 * through SDLayoutHelper as a read-only field with no label. The node's caption shows its internal
 * name when one is set.
 */
using System;
using System.Collections.Generic;
using System.Xml;

using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Common;
using Jalnora.SELDAZO.ObjectDesigner.Compiler;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Log;
using Artech.Architecture.Common.Collections;
using Artech.Common.Properties;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Xml;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Artech.Architecture.Common.Definition;
using Artech.Architecture.Common.Diff;
using Artech.Genexus.Common.Layers;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.WorkWithForDevices;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
    [NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription="ControlName", CaptionProperties="InternalName")]
	[VariableDef("EmbeddedPage", VariableVisibilityType_Enum.View, "{InternalName}", true)]
    public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		public override string InternalCaption
		{
			// A null or empty InternalName falls back to the base caption, so an unnamed node
			// still shows one.
			get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; }
		}

		/// <summary>
		/// The size and layout root are not read, so every size yields the same markup.
		/// </summary>
		public String GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			{
				Dictionary<string, object> properties = new Dictionary<string, object>();
				properties["labelPosition"] = LabelPositionEnum.None;
				properties["readonly"] = true;
				// Uses the same id, "EmbeddedPage", that GetVariables gives its variable.
				return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), properties);
			}
		}

        #region IVariablesGenerator Members

        public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
        {
            Variable var = new Variable(varPart);
            {
                // The domain is resolved from the designer part's model on each call.
                var.DomainBasedOn = Domain.Get(FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
                // Exactly one variable is yielded per enumeration.
                yield return new FormVariable(var, "EmbeddedPage");
            }
        }

        #endregion

        public override int GetHelpPageId()
        {
            return 19927;
        }
    }
}
