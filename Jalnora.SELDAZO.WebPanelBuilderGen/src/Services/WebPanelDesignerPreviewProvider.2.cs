/*
 * Builds the live preview for a web form designer node by filling a separate WebPanel with the
 * node's designer children and the source object's variables, generating its variables and web
 * form, and then patching the generated XML. Wizard step components are swapped for a placeholder
 * section, since their real content is not rendered in the preview. The same provider also
 * supplies the preview host with the object key, the theme, the action groups for a named grid and
 * the names of hidden controls. The preview WebPanel is created once and cached, so every
 * regeneration writes into the same object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Architecture.Common.Collections;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.ObjectDesigner;
using System.Xml;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Common.Helpers;
using System.Text;
using System.Xml.XPath;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{
	public class WebPanelDesignerPreviewProvider : BasePreviewProvider
	{
		/// <summary>
		/// Any metadata change in the designer part is forwarded to the base class's
		/// InstanceChanged.
		/// </summary>
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeEventArgs e)
		{
			base.InstanceChanged();
		}
		public override EntityKey GetObjectKey()
		{
			return ((KBObjectPart)m_node.FormDesignerPart).KBObject.Key;
		}
		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return ((KBObjectPart)m_node.FormDesignerPart).KBObject.Name;
		}
		/// <summary>
		/// Created on first access and kept in m_kbobject, so repeated preview generations reuse
		/// one WebPanel instead of creating new ones.
		/// </summary>
		private KBObject KBObject
		{
			get
			{
				if (m_kbobject == null)
				{
					m_kbobject = GetDummyObject(Model, m_node);
				}
				return m_kbobject;
			}
		}
		/// <summary>
		/// The new WebPanel's designer part shares the root's generator manager and gets the root's
		/// children added in their original order.
		/// </summary>
		public static KBObject GetDummyObject(KBModel model, WebFormNode rootNode)
		{
			KBObject kBObject = new WebPanel(model);
			FormDesignerPart formDesignerPart = kBObject.Parts.Get<FormDesignerPart>();
			formDesignerPart.SetGeneratorManager(rootNode.FormDesignerPart.GeneratorManager);
			foreach (BaseDesignerNode children in rootNode.FormDesignerPart.RootElement.Children)
			{
				formDesignerPart.RootElement.Children.Add(children);
			}
			return kBObject;
		}
		protected override KBObject GetObjectForElement()
		{
			FormDesignerPart formDesignerPart = KBObject.Parts.Get<FormDesignerPart>();
			// Variables are copied before GenerateVariables runs, so generation works from the
			// source object's declared variables.
			LanviRa.Utils.Variables.Copy(m_node.KBObject.Parts.Get<VariablesPart>(), KBObject.Parts.Get<VariablesPart>());
			FormDesignerPart.GenerateVariables(formDesignerPart, new System.Collections.Generic.List<string>(), out _, out _, out _);
			FormDesignerPart.GenerateWebForm(formDesignerPart);
			// Runs after GenerateWebForm because it edits the WebFormPart XML that generation has
			// just produced.
			ApplyWebFormFixes(KBObject);
			return KBObject;
		}
		private void ApplyWebFormFixes(KBObject kBObject)
		{
			IEnumerable<WizardMainNode> selectElements = kBObject.Parts.Get<FormDesignerPart>().RootElement.SelectElements<WizardMainNode>("//WizardMain");
			// With no WizardMain nodes, the generated web form is left untouched.
			if (selectElements.Any())
			{
				WebFormPart webFormPart = kBObject.Parts.Get<WebFormPart>();
				var doc = new XmlDocument();
				doc.LoadXml(webFormPart.EditableContent);

				// The placeholder markup is built once, but each wizard parses and imports its own
				// copy, because an XML node can be attached to only one parent.
				var sectionHtml = new StringBuilder();
				sectionHtml.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection("stepsContent", "K2BT_Preview_WizardStepContainer"));
				sectionHtml.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
				sectionHtml.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock("stepsContentMessage", "K2BT_Preview_WizardStepPlaceholder", "Steps content will be shown here"));
				sectionHtml.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
				sectionHtml.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());
				foreach (WizardMainNode item in selectElements)
				{
					var componentNode = new XmlDocument();
					componentNode.LoadXml(sectionHtml.ToString());
					XmlNode newChild = doc.ImportNode(componentNode.DocumentElement, true);
					// Locates the component by its control name; for example, a control name of
					// "W1" gives the expression //component[@controlName='W1'].
					WebFormNode.ReplaceNode(XPathExpression.Compile("//component[@controlName='" + item.GetControlNameFromId("WizardStepComponent") + "']"), newChild, doc);
				}
				// The whole patched document is written back, replacing the generated editable
				// content.
				webFormPart.EditableContent = doc.OuterXml;
			}
		}
		protected override KBObject GetStyleObject()
		{
			// The theme comes from the source WebPanel's "Theme" property and is resolved in the
			// current model.
			return (((KBObjectPart)m_node.FormDesignerPart).KBObject as WebPanel).GetPropertyValue<KBObjectReference>("Theme").GetKBObject(base.Model);
		}
		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Only grids of type GridNode whose InternalName equals value are used, and their
			// action groups are flattened into a single sequence.
			return from g in m_node.SelectGrids()
				   where g.InternalName == value && g is GridNode
				   from ag in GetActionGroupsFromGrid(g)
				   select ag;
		}
		private IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsFromGrid(BaseGridNode g)
		{
			// A grid with no GridColumnsNode yields an empty sequence instead of null; the image
			// is kept only when the reference resolves to an Image.
			return g.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>().Select((Func<ActionGroupNode, ActionGroupPreviewMetadata>)((ActionGroupNode ag) => new ActionGroupPreviewMetadata
			{
				Caption = ag.Caption,
				Items = ag.GetChildrenByType<ActionNode>().Select((Func<ActionNode, ActionGroupItemPreviewMetadata>)((ActionNode item) => new ActionGroupItemPreviewMetadata
				{
					VariableName = "&" + item.GetVariableNameFromId("Action"),
					Caption = item.Caption,
					Image = (item.Image as KBObjectReference)?.GetKBObject(base.Model) as Image
				})).ToList()
			})) ?? Enumerable.Empty<ActionGroupPreviewMetadata>();
		}
		protected override List<string> GetInvisibleControlNames()
		{
			// Each hidden Variable, Attribute or SDTVariable node contributes two names: its table
			// container control and its own control. Variables get a leading "&", attributes use
			// the attribute's name, and Union removes duplicates.
			return (from v in m_node.SelectElements<VariableNode>("//Variable")
					where !v.Visible
					select v).SelectMany((VariableNode v) => new string[2]
					{
						v.GetControlNameFromId("TableContainer"),
						"&" + v.GetVariableNameFromId("Variable")
					}).Union((from v in m_node.SelectElements<AttributeNode>("//Attribute")
							  where !v.Visible
							  select v).SelectMany((AttributeNode a) => new string[2]
							  {
								  a.GetControlNameFromId("TableContainer"),
								  a.Attribute.GetName(a.Model)
							  })).Union((from v in m_node.SelectElements<SDTVariableNode>("//SDTVariable")
										 where !v.Visible
										 select v).SelectMany((SDTVariableNode sdtVar) => new string[2]
										 {
											 sdtVar.GetControlNameFromId("TableContainer"),
											 sdtVar.GetControlNameFromId("Variable")
										 })).ToList();
		}
		/// <summary>
		/// Produces the same group shape as the mapping used in GetActionGroupsFromGrid.
		/// </summary>
		private ActionGroupPreviewMetadata CreateGroupMetadata(ActionGroupNode ag)
		{
			return new ActionGroupPreviewMetadata
			{
				Caption = ag.Caption,
				Items = ag.GetChildrenByType<ActionNode>().Select((Func<ActionNode, ActionGroupItemPreviewMetadata>)((ActionNode item) => new ActionGroupItemPreviewMetadata
				{
					VariableName = "&" + item.GetVariableNameFromId("Action"),
					Caption = item.Caption,
					Image = (item.Image as KBObjectReference)?.GetKBObject(base.Model) as Image
				})).ToList()
			};
		}
		/// <summary>
		/// Action variable names get a leading "&amp;", the same as in the group mappings above.
		/// </summary>
		private ActionGroupItemPreviewMetadata CreateItemMetadata(ActionNode item)
		{
			return new ActionGroupItemPreviewMetadata
			{
				VariableName = "&" + item.GetVariableNameFromId("Action"),
				Caption = item.Caption,
				Image = (item.Image as KBObjectReference)?.GetKBObject(base.Model) as Image
			};
		}
	}
}
