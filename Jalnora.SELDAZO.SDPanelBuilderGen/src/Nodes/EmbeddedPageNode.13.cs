/*
 * Defines a designer node for an embedded page, represented on the form by a single variable.
 * GetVariables creates that variable and types it with the GeneXus.Component domain. GetLayout
 * emits a read-only layout cell that refers to the variable through the shared id "EmbeddedPage".
 * The VariableDef attribute pairs the same id with an {InternalName} template, so the node, its
 * variable and its layout cell are linked by that id.
 */
using System.Collections.Generic;
using System.ComponentModel;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.Common.Descriptors;
using Jalnora.Architecture.Common.Collections;
using Jalnora.Architecture.UI.Framework.Packages;
using Jalnora.Architecture.Common.Categories;
using Jalnora.Architecture.Common.Types;
using Jalnora.Genexus.Common.Types;
using Jalnora.Architecture.Common.References;
using Jalnora.Udm.Framework.Work;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Common.Properties;
using Jalnora.Udm.Framework;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Transactions;
using Jalnora.Common.Helpers;
using Jalnora.Common.Helpers.Errors;
using Jalnora.Common.Helpers.Structure;
using Jalnora.Common.Helpers.Range;
using Jalnora.Common.Framework.Application;
using Jalnora.Genexus.Common;
using Jalnora.Architecture.Common.Validations;
using Jalnora.Architecture.Common.EventListeners;
using Jalnora.Genexus.Common.Entities.LinksContainers;
using Jalnora.Architecture.Common.Collections.Items;
using Jalnora.Common.Controls;
using Jalnora.Common.Controls.Tree;
using Jalnora.Common.Controls.Tree.Dynamic;
using Jalnora.Common.Controls.Tree.Standard;
using Jalnora.Core.UI.Controls;
using Jalnora.Core.UI.Converters;
using Jalnora.Genexus.Common.Parts.Properties;
using Jalnora.Genexus.Common.Constants;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Genexus.Common.Parts.WorkWithDevices;
using Jalnora.Genexus.Common.Parts.WebForm;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Layout;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Restrictions;
using System.Xml;
using Jalnora.SELDAZO.SDPanelBuilderGen.Helpers;

namespace Jalnora.SELDAZO.SDPanelBuilderGen.Nodes
{
	[NodeDefinition("EmbeddedPage", false, "LanviRa.Resources.Icons, EmbeddedPage", typeof(LanviRa.Resources.Icons), InternalNameVisible = true, InternalNameDescription = "ControlName", CaptionProperties = "InternalName")]
	[VariableDef("EmbeddedPage", VariableVisibilityType_Enum.Subform, "{InternalName}", isTemplate:true)]
	public class EmbeddedPageNode : BaseDesignerNode, ISDLayoutGenerator, IVariablesGenerator
	{
		/// <summary>
		/// Falls back to the base caption when InternalName is null or empty, so a newly added node
		/// without a control name still shows a caption.
		/// </summary>
		public override string InternalCaption { get { return string.IsNullOrEmpty(InternalName) ? base.InternalCaption : InternalName; } }

		public string GetLayout(LayoutSize s, XmlNode layoutRoot)
		{
			// The label position is set to None so the embedded page occupies the cell without a
			// caption beside it.
			Dictionary<string, object> cellProps = new Dictionary<string, object>() { { "labelPosition", LabelPositionEnum.None } };
			cellProps["readonly"] = true;
			// The id passed here must match the one yielded in GetVariables and declared in
			// VariableDef; otherwise the cell and the variable would not refer to the same name.
			return SDLayoutHelper.Variable(GetVariableNameFromId("EmbeddedPage"), cellProps);
		}

		public IEnumerable<FormVariable> GetVariables(VariablesPart varPart)
		{
			Variable var = new Variable(varPart);
			// The domain is looked up by qualified name in the form part's model, and the variable
			// takes its type from that domain.
			var.DomainBasedOn = Domain.Get(this.FormDesignerPart.Model, new QualifiedName("GeneXus.Component"));
			// Yields exactly one variable under the same id the layout uses; because this is an
			// iterator, the variable is only created when the caller enumerates the result.
			yield return new FormVariable(var, "EmbeddedPage");
		}

		public override int GetHelpPageId()
		{
			return 19927;
		}
	}
}
