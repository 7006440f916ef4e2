/*
 * Builds the designer preview of a web panel from the designer node `m_node`. The preview is keyed
 * and named by the form designer part's KB object. Its content comes from a dummy object that is
 * created once; variables and the web form are generated into it, and then each wizard step
 * component in its layout is replaced by a placeholder section. The provider also supplies the
 * panel's theme, the action groups of a named grid, and the control names to hide for nodes marked
 * not visible.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using LanviRa.Utils.Preview;
using System.Xml.XPath;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class WebPanelDesignerPreviewProvider : Jalnora.SELDAZO.Common.Preview.BasePreviewProvider
	{
		/// <summary>
		/// Any metadata change of the form designer part is reported as a change of the previewed
		/// instance.
		/// </summary>
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeEventArgs e)
		{
			InstanceChanged();
		}

		public override Artech.Udm.Framework.EntityKey GetObjectKey()
		{
			return m_node.FormDesignerPart.KBObject.Key;
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return m_node.FormDesignerPart.KBObject.Name;
		}

		/// <summary>
		/// The dummy object is built from `Model` and `m_node` on first access and cached in
		/// `m_kbobject`, so every preview regenerates into the same object.
		/// </summary>
		Artech.Architecture.Common.Objects.KBObject KBObject
		{
			get
			{
				if (m_kbobject == null)
				{
					m_kbobject = CommonHelpers.GetDummyObject(Model, m_node);
				}
				return m_kbobject;
			}
		}

		protected override KBObject GetObjectForElement()
		{
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart = KBObject.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();
			BaseCollection<FormVariable> inVars, inOutVars, retVars;
			// The in, in-out and return variable collections are discarded here.
			FormDesignerPart.GenerateVariables(formDesignerPart, new List<string>(), out inVars, out inOutVars, out retVars);
			FormDesignerPart.GenerateWebForm(formDesignerPart);
			// This must run after `GenerateWebForm`, because it edits the layout that call
			// produced.
			ApplyWebFormFixes(KBObject);
			return KBObject;
		}

		/// <summary>
		/// If there are no `WizardMain` nodes, the web form is left untouched. Otherwise one
		/// placeholder section is built as XML text. For each step it is parsed and imported into
		/// the layout document, and it replaces the component whose `controlName` equals the step's
		/// `WizardStepComponent` control name.
		/// </summary>
		private void ApplyWebFormFixes(Artech.Architecture.Common.Objects.KBObject kBObject)
		{
			//Get Steps Node
			var steps = kBObject.Parts.Get<FormDesignerPart>().RootElement.SelectElements<WizardMainNode>("//WizardMain");

			//Replace each wizard step component with a placeholder section
			if (steps.Any())
			{
				var webFormPart = kBObject.Parts.Get<Artech.Genexus.Common.Parts.WebFormPart>();

				//Read Web Form Layout
				var layoutXml = new XmlDocument();
				layoutXml.LoadXml(webFormPart.EditableContent);
				StringBuilder layoutSb = new StringBuilder();

				//Add Steps Container
				layoutSb.AppendLine(WebLayoutHelper.BeginSection("stepsContent", "K2BT_Preview_WizardStepContainer"));
				layoutSb.AppendLine(WebLayoutHelper.BeginSectionItem());
				layoutSb.AppendLine(WebLayoutHelper.TextBlock("stepsContentMessage", "K2BT_Preview_WizardStepPlaceholder", "Steps content will be shown here"));
				layoutSb.AppendLine(WebLayoutHelper.EndSectionItem());
				layoutSb.AppendLine(WebLayoutHelper.EndSection());

				foreach (var step in steps)
				{
					//Create placeholder section for each step
					XmlDocument stepSectionXml = new XmlDocument();
					// The same text is parsed again for each step, so every replaced component
					// gets its own imported node.
					stepSectionXml.LoadXml(layoutSb.ToString());

					//Replace Steps Content
					XmlNode sectionItemComponent = layoutXml.ImportNode(stepSectionXml.DocumentElement, true);
					WebFormNode.ReplaceNode(XPathExpression.Compile($"//component[@controlName='{step.GetControlNameFromId("WizardStepComponent")}']"), sectionItemComponent, layoutXml);
				}

				// The edited layout is written back only when steps were found.
				webFormPart.EditableContent = layoutXml.OuterXml;
			}
		}

		protected override KBObject GetStyleObject()
		{
			// The `Theme` property of the panel's `WebPanel` object is resolved against `Model`.
			return (m_node.FormDesignerPart.KBObject as Artech.Genexus.Common.Objects.WebPanel).GetPropertyValue<Artech.Architecture.Common.Objects.KBObjectReference>("Theme").GetKBObject(Model);
		}
		protected override IEnumerable< ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Only grids whose `InternalName` equals `value` and that are `GridNode` instances are
			// used. Their action groups are flattened into one sequence.
			return ((WebFormNode)m_node).SelectGrids().Where(g => g.InternalName == value && g is GridNode).SelectMany(g => GetActionGroupsFromGrid(g));
		}

		private IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsFromGrid(BaseGridNode g)
		{
			// A grid without a `GridColumnsNode` yields an empty sequence through `?.` and `??`.
			// An item image is resolved only when it is a `KBObjectReference`; otherwise it is
			// null.
			return g.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>().Select(ag => new ActionGroupPreviewMetadata
			{
				Caption = ag.Caption,
				Items = ag.GetChildrenByType<ActionNode>().Select(item => new ActionGroupItemPreviewMetadata
				{
					VariableName = "&" + item.GetVariableNameFromId("Action"),
					Caption = item.Caption,
					Image = (item.Image as Artech.Architecture.Common.Objects.KBObjectReference)?.GetKBObject(Model) as Artech.Genexus.Common.Objects.Image
				}).ToList()
			}) ?? Enumerable.Empty<ActionGroupPreviewMetadata>();
		}

		protected override List<string> GetInvisibleControlNames()
		{
			// Each hidden Variable, Attribute or SDTVariable node adds two names: its
			// `TableContainer` control name and its field name. For example, a hidden variable
			// named `Foo` adds `&Foo`. `Union` drops duplicate names.
			return
				((BaseDesignerNode)m_node).SelectElements<VariableNode>("//Variable").Where(v => !v.Visible).SelectMany(v => new string[] { v.GetControlNameFromId("TableContainer"), "&" + v.GetVariableNameFromId("Variable") }).Union(
				((BaseDesignerNode)m_node).SelectElements<AttributeNode>("//Attribute").Where(v => !v.Visible).SelectMany(a => new string[] { a.GetControlNameFromId("TableContainer"), a.Attribute.GetName(a.Model) })).Union(
				((BaseDesignerNode)m_node).SelectElements<SDTVariableNode>("//SDTVariable").Where(v => !v.Visible).SelectMany(sdtVar => new string[] { sdtVar.GetControlNameFromId("TableContainer"), sdtVar.GetControlNameFromId("Variable") }))
				.ToList(); ;
		}

		/// <summary>
		/// Builds one group's metadata, with its items listed in child order.
		/// </summary>
		private ActionGroupPreviewMetadata GetActionGroupMetadata(ActionGroupNode ag)
		{
			return new ActionGroupPreviewMetadata
			{
				Caption = ag.Caption,
				Items = ag.GetChildrenByType<ActionNode>().Select(item => new ActionGroupItemPreviewMetadata
				{
					VariableName = "&" + item.GetVariableNameFromId("Action"),
					Caption = item.Caption,
					Image = (item.Image as Artech.Architecture.Common.Objects.KBObjectReference)?.GetKBObject(Model) as Artech.Genexus.Common.Objects.Image
				}).ToList()
			};
		}

		/// <summary>
		/// Each item's variable name is prefixed with `&amp;`, the same way as in the group
		/// builders above.
		/// </summary>
		private ActionGroupItemPreviewMetadata GetActionGroupItemMetadata(ActionNode item)
		{
			return new ActionGroupItemPreviewMetadata
			{
				VariableName = "&" + item.GetVariableNameFromId("Action"),
				Caption = item.Caption,
				Image = (item.Image as Artech.Architecture.Common.Objects.KBObjectReference)?.GetKBObject(Model) as Artech.Genexus.Common.Objects.Image
			};
		}
	}
}
