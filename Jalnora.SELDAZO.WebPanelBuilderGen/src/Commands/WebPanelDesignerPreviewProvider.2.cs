/*
 * Supplies the web panel designer's preview with its data. On request it builds a dummy object
 * from the designer node, copies the root's title, generator and layout settings onto it, and
 * generates its web form and events. In the generated form, each wizard's step component is then
 * replaced with a placeholder section. The remaining overrides answer the base provider's queries
 * from the designer node: the object key and name, the theme, the action groups of a named grid,
 * and the names of hidden controls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing.Design;
using System.Text;
using System.Xml;
using System.Xml.XPath;
using Artech.Core.UI;
using Artech.Genexus.Common;                    
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Objects.Debugger;
using Artech.Architecture.Common.Services;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Attributes;
using Artech.Architecture.Common.Collections;
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common;
using Artech.Architecture.Common.Exceptions;
using Artech.Architecture.Common.Entities;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Common.Helpers;
using Artech.Common.Properties;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Objects.TransactionDescriptors;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Errors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Artech.Genexus.Common.Collections;
using Artech.Common.Grid;
using Artech.Common.Grid.Interfaces;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Packages;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Parts;
using Jalnora.SELDAZO.Common.Collections;
using Jalnora.SELDAZO.Common.Commands;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using LanviRa.Utils.Preview;
using Jalnora.SELDAZO.Common.UI;
using Jalnora.SELDAZO.Common.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Preview;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class WebPanelDesignerPreviewProvider : BasePreviewProvider
	{
		// **** BasePreviewProvider implementation ****
		#region BasePreviewProvider implementation
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeEventArgs e)
		{
			// Forwards every metadata change of the designer part to InstanceChanged.
			this.InstanceChanged();
        }

		public override EntityKey GetObjectKey()
		{
			// The key comes from the object being designed, not from the dummy object built for
			// the preview.
			return this.m_node.FormDesignerPart.KBObject.Key;
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			// The designed object's name serves as the reference text in the could-not-load
			// message.
			return this.m_node.FormDesignerPart.KBObject.Name;
		}

		private KBObject KBObject
		{
			get 
			{
				// Created on first access and reused afterwards, so every step of
				// GetObjectForElement reads and changes one cached dummy object.
				if ( m_kbobject == null )
				{
					m_kbobject = CommonHelpers.GetDummyObject(this.Model, (WebFormNode)m_node);
				}

				return m_kbobject;
			}
		}

		public KBObject GetObjectWithVariables(out BaseCollection<FormVariable> sameVariables, out BaseCollection<FormVariable> deleteVariables)
		{
			// The out lists hold the variables that stay the same and the ones to delete;
			// GetObjectForElement passes both on to GenerateEvents.
			return CommonHelpers.GetObjectWithVariables(this.Model, m_node, KBObject, out sameVariables, out deleteVariables);
		}

		protected override KBObject GetObjectForElement()
		{
			BaseCollection<FormVariable> sameVariables; BaseCollection<FormVariable> deleteVariables;
			// The designer part is taken from the object returned together with the variable
			// lists.
			FormDesignerPart fd = GetObjectWithVariables(out sameVariables, out deleteVariables).Parts.Get<FormDesignerPart>();

			((WebFormNode)fd.RootElement).Title = ((WebFormNode)m_node.FormDesignerPart.RootElement).Title;
			((WebFormNode)fd.RootElement).WebFormGenerator = ((WebFormNode)m_node.FormDesignerPart.RootElement).WebFormGenerator;
			((WebFormNode)fd.RootElement).ResponsiveLayoutObject = ((WebFormNode)m_node.FormDesignerPart.RootElement).ResponsiveLayoutObject;
			((WebFormNode)fd.RootElement).LayoutObject = ((WebFormNode)m_node.FormDesignerPart.RootElement).LayoutObject;

			// Title, WebFormGenerator and both layout objects are copied from the designer's root
			// node first, so generation uses the designer's current settings.
			FormDesignerPart.GenerateWebForm(fd);

			// The wizard fixes edit the generated web form part, so they must run after
			// GenerateWebForm.
			this.ApplyWebFormFixes(this.KBObject);

			BaseCollection<MethodCode> objectEventMethodsCodeToDelete, eventMethodsToRemove;
			BaseCollection<ReplaceMethod> eventMethodsToReplace;
			List<string> eventMethodsToDefineInPartialClass;
			// The same and deleted variable lists from GetObjectWithVariables steer event
			// generation.
			FormDesignerPart.GenerateEvents(fd, deleteVariables, sameVariables, out objectEventMethodsCodeToDelete, out eventMethodsToRemove, out eventMethodsToReplace, out eventMethodsToDefineInPartialClass);

			// The cached dummy object is returned, so the preview sees the form produced by the
			// steps above.
			return this.KBObject;
		}

		private void ApplyWebFormFixes(KBObject kBObject)
		{
			// Serves as the section name and, with "Message" appended, as the text block name,
			// giving "stepsContentMessage".
			const string blocksProperty = "stepsContent";

			IEnumerable<WizardMainNode> wizards = ((BaseDesignerNode)kBObject.Parts.Get<FormDesignerPart>().RootElement).SelectElements<WizardMainNode>("//WizardMain");
			// When the root has no WizardMain element, the web form is neither parsed nor
			// rewritten.
			if (wizards.Any())
			{
				WebFormPart webFormPart = kBObject.Parts.Get<WebFormPart>();

				XmlDocument xmlDoc = new XmlDocument();
				xmlDoc.LoadXml(webFormPart.EditableContent);

				// The placeholder markup is the same for every wizard, so it is built once, before
				// the loop.
				StringBuilder htmlCode = new StringBuilder();
				htmlCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSection(blocksProperty, "K2BT_Preview_WizardStepContainer"));
				htmlCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.BeginSectionItem());
				htmlCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.TextBlock(blocksProperty + "Message", "K2BT_Preview_WizardStepPlaceholder", "Steps content will be shown here"));
				htmlCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSectionItem());
				htmlCode.AppendLine(Jalnora.SELDAZO.Common.Helpers.WebLayoutHelper.EndSection());

				foreach (WizardMainNode wizard in wizards)
				{
					XmlDocument doc = new XmlDocument();
					// For each wizard the markup is parsed again, and a new deep copy is imported
					// into xmlDoc for the replacement.
					doc.LoadXml(htmlCode.ToString());

					XmlNode sectionItemNode = xmlDoc.ImportNode(doc.DocumentElement, true);

					// If GetControlNameFromId returns "X", the expression is
					// //component[@controlName='X']. It is passed to ReplaceNode together with the
					// imported section.
					XPathExpression xpath = XPathExpression.Compile("//component[@controlName='" + wizard.GetControlNameFromId("WizardStepComponent") + "']");
					WebFormNode.ReplaceNode(xpath, sectionItemNode, xmlDoc);
				}

				// The edited document is written back once, after every wizard has been handled.
				webFormPart.EditableContent = xmlDoc.OuterXml;
            }
		}

		protected override KBObject GetStyleObject()
		{
			// Reads the Theme property of the designed object as a WebPanel and resolves the
			// reference in the current model.
			return (this.m_node.FormDesignerPart.KBObject as WebPanel).GetPropertyValue<KBObjectReference>("Theme").GetKBObject(this.Model);
        }

		protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
		{
			// Keeps only grids whose InternalName equals value and that are GridNode instances.
			// Groups from several matching grids are concatenated, and no match gives an empty
			// sequence.
			return ((WebFormNode)m_node).SelectGrids()
									 .Where(delegate(BaseGridNode g) { return g.InternalName == value && (g is GridNode); })
									 .SelectMany(delegate(BaseGridNode g) { return GetActionGroupsFromGrid(g); });
        }

		private IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsFromGrid(BaseGridNode g)
		{
			GridColumnsNode columns = g.GetChildByType<GridColumnsNode>();
			// A grid without a columns node yields no action groups. Otherwise each
			// ActionGroupNode under the columns becomes one metadata entry listing its ActionNode
			// children.
			return columns == null
				? Enumerable.Empty<ActionGroupPreviewMetadata>()
				: columns.GetChildrenByType<ActionGroupNode>().Select(delegate(ActionGroupNode ag)
					{
						ActionGroupPreviewMetadata actionGroup = new ActionGroupPreviewMetadata();
						actionGroup.Caption = ag.Caption;
						actionGroup.Items = ag.GetChildrenByType<ActionNode>().Select(delegate(ActionNode item)
						{
							ActionGroupItemPreviewMetadata actionItem = new ActionGroupItemPreviewMetadata();
							// Adding the char to the string gives a string, so a variable name
							// "Save" becomes "&Save".
							actionItem.VariableName = '&' + item.GetVariableNameFromId("Action");
							actionItem.Caption = item.Caption;
							// Image stays null when there is no reference or when the resolved
							// object is not an Image.
							actionItem.Image = item.Image == null ? null : item.Image.GetKBObject(this.Model) as Image;
							return actionItem;
						}).ToList();

						return actionGroup;
					});
        }

		protected override List<string> GetInvisibleControlNames()
		{
			// Method to get the invisible controls names 

			IEnumerable<string> invisibleControlsNames = ((m_node).SelectElements<VariableNode>("//Variable").Where(
				// Where clause
				v => !v.Visible)
			.SelectMany(
				// Select clause
				v => new string[] { v.GetControlNameFromId("TableContainer"), "&" + v.GetVariableNameFromId("Variable") }).Union(
			((m_node).SelectElements<AttributeNode>("//Attribute").Where(
				// Where clause
				delegate(AttributeNode v) { return (!v.Visible); })
			.SelectMany(
				// Select clause
				delegate(AttributeNode a) { return (new string[] { a.GetControlNameFromId("TableContainer"), a.Attribute.GetName(a.Model) }); })))
		.Union((m_node).SelectElements<SDTVariableNode>("//SDTVariable").Where(
				// Where clause
				sdtVar => !sdtVar.Visible)
			.SelectMany(
				// Select clause
				sdtVar => new string[] { sdtVar.GetControlNameFromId("TableContainer"), sdtVar.GetControlNameFromId("Variable") })));

			// The query runs here. Union removes duplicate names across and within the three
			// sources.
			return invisibleControlsNames.ToList();
		}

		private ActionGroupPreviewMetadata GetActionGroup(ActionGroupNode ag)
		{
			// Get Action group attributes

			ActionGroupPreviewMetadata actionGroup = new ActionGroupPreviewMetadata();
			actionGroup.Caption = ag.Caption;

			// Maps one action group the same way as the lambda in GetActionGroupsFromGrid.
			actionGroup.Items = ag.GetChildrenByType<ActionNode>()
				.Select(delegate(ActionNode item)
				{
					ActionGroupItemPreviewMetadata actionItem = new ActionGroupItemPreviewMetadata();
					actionItem.VariableName = '&' + item.GetVariableNameFromId("Action");
					actionItem.Caption = item.Caption;
					actionItem.Image = item.Image == null ? null : item.Image.GetKBObject(this.Model) as Image;
					return actionItem;
				}).ToList();

			return actionGroup;
		}

		private ActionGroupItemPreviewMetadata GetActionGroupItem(ActionNode item)
		{
			// Get the metadata for the Action

			ActionGroupItemPreviewMetadata actionItem = new ActionGroupItemPreviewMetadata();
			// Builds one item's metadata the same way as the item lambdas above: "&" plus the
			// variable name, the caption, and the image when it resolves to an Image.
			actionItem.VariableName = '&' + item.GetVariableNameFromId("Action");
			actionItem.Caption = item.Caption;
			actionItem.Image = item.Image == null ? null : item.Image.GetKBObject(this.Model) as Image;
			return actionItem;

		}
		#endregion
	}
}
