using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.XPath;
using System.Text;

using Artech.Common.Helpers;
using Artech.Common.Collections;
using Artech.Common.Properties;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Jalnora.SELDAZO.Common.Preview;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Services
{

	public class WebPanelDesignerPreviewProvider : BasePreviewProvider
    {
		private readonly WebFormNode m_node;
		/// <summary>
		/// Filled on the first read of the KBObject property and never cleared in this class.
		/// </summary>
		private KBObject m_kbobject;

        public WebPanelDesignerPreviewProvider(WebFormNode node) : base(node.Model)
		{
			m_node = node;
			// Without this subscription, edits in the designer would not reach InstanceChanged.
			m_node.FormDesignerPart.OnMetadataChange += FormDesignerPart_OnMetadataChange;
		}

		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeEventArgs e)
		{
			InstanceChanged();
		}

		public override EntityKey GetObjectKey()
		{
			return m_node.FormDesignerPart.KBObject.Key;
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return  m_node.FormDesignerPart.KBObject.Name;
		}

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
		/// Creates a dummy WebPanel objects with same rootElement structure as rootNode
		/// </summary>
		public static KBObject GetDummyObject(KBModel model, WebFormNode rootNode)
		{
			// The WebPanel is created in the given model and reuses the real part's generator
			// manager.
			KBObject kb = new WebPanel(model);
			FormDesignerPart designerPart = kb.Parts.Get<FormDesignerPart>();
			designerPart.SetGeneratorManager(rootNode.FormDesignerPart.GeneratorManager);
			foreach (BaseDesignerNode node in rootNode.FormDesignerPart.RootElement.Children)
			{
				designerPart.RootElement.Children.Add(node);
			}
			return kb;
		}

		/// <summary>
		/// Returns the KBObject that should be shown in the preview.
		/// </summary>
		protected override KBObject GetObjectForElement()
		{
			FormDesignerPart designerPart = (KBObject.Parts.Get<FormDesignerPart>());
			// Variables are copied before generation so that the generation steps below see the
			// real object's variables.
			LanviRa.Utils.Variables.Copy(m_node.KBObject.Parts.Get<@VariablesPart>(), KBObject.Parts.Get<@VariablesPart>());
			BaseCollection<FormVariable> staticVariables, nonStaticdVariables, internalVariables;
			// An empty name list is passed, and the three output collections are not used
			// afterward.
			FormDesignerPart.GenerateVariables(designerPart, new List<string>() , out staticVariables, out nonStaticdVariables, out internalVariables);
			FormDesignerPart.GenerateWebForm(designerPart);
			// ApplyWebFormFixes edits the WebFormPart content, so it runs after GenerateWebForm.
			ApplyWebFormFixes(KBObject);
			return KBObject;
		}

		private void ApplyWebFormFixes(KBObject kBObject)
		{
			// If there are no WizardMain nodes, the web form is left as is.
			IEnumerable<WizardMainNode> wizards = kBObject.Parts.Get<FormDesignerPart>().RootElement.SelectElements<WizardMainNode>("//WizardMain");
			if (wizards.Any())
			{
				WebFormPart part = kBObject.Parts.Get<WebFormPart>();
				XmlDocument dc = new XmlDocument();
				dc.LoadXml(part.EditableContent);
				// The placeholder markup is built once as a single section that holds one text
				// block.
				StringBuilder stepsContentMessage = new StringBuilder();
				stepsContentMessage.AppendLine(WebLayoutHelper.BeginSection("stepsContent", "K2BT_Preview_WizardStepContainer"));
				stepsContentMessage.AppendLine(WebLayoutHelper.BeginSectionItem());
				stepsContentMessage.AppendLine(WebLayoutHelper.TextBlock("stepsContentMessage", "K2BT_Preview_WizardStepPlaceholder", "Steps content will be shown here"));
				stepsContentMessage.AppendLine(WebLayoutHelper.EndSectionItem());
				stepsContentMessage.AppendLine(WebLayoutHelper.EndSection());

				foreach (WizardMainNode wizardNode in wizards)
				{
					// Each wizard parses and imports a fresh copy of the placeholder, so each
					// replaced component gets its own node.
					XmlDocument x = new XmlDocument();
					x.LoadXml(stepsContentMessage.ToString());
					XmlNode preview = dc.ImportNode(x.DocumentElement, true);
					// If the wizard's control name for "WizardStepComponent" is X, the expression
					// matches //component[@controlName='X'].
					WebFormNode.ReplaceNode(XPathExpression.Compile("//component[@controlName='" + wizardNode.GetControlNameFromId("WizardStepComponent") + "']"), preview, dc);
				}
				// The edited XML is written back only when at least one wizard exists.
				part.EditableContent = dc.OuterXml;
			}

		}

		/// <summary>
		/// Returns the KBObject that represents the style object that should be used for generating the html.
		/// </summary>
		protected override KBObject GetStyleObject()
		{
			// The real object must be a WebPanel, because its "Theme" reference is read and
			// resolved in this model.
			return (((PropertiesObject)m_node.FormDesignerPart.KBObject as WebPanel).GetPropertyValue<KBObjectReference>("Theme")).GetKBObject(Model);
		}

        protected override IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsForGrid(string value)
        {
            // Only GridNode grids whose InternalName equals the value are used. The action groups
            // of every match are joined into one sequence.
            return m_node.SelectGrids().Where(g => g.InternalName == value && g is GridNode).SelectMany(g => GetActionGroupsFromGrid(g));
        }

        private IEnumerable<ActionGroupPreviewMetadata> GetActionGroupsFromGrid(BaseGridNode g)
        {
            // If the grid has no GridColumnsNode, the null check yields an empty sequence. Each
            // item's variable name gets an "&" prefix, and its image is null when there is none or
            // when it is not an Image.
            return g.GetChildByType<GridColumnsNode>()?.GetChildrenByType<ActionGroupNode>()
                .Select(ag => new ActionGroupPreviewMetadata
                {
                    Caption = ag.Caption,
                    Items = ag.GetChildrenByType<ActionNode>().Select(item => new ActionGroupItemPreviewMetadata
                        {
                            VariableName = "&" + item.GetVariableNameFromId("Action"),
                            Caption = item.Caption,
                            Image = item.Image?.GetKBObject(Model) as Image
                        })
                        .ToList()
                }) ?? Enumerable.Empty<ActionGroupPreviewMetadata>();
        }

        protected override List<string> GetInvisibleControlNames()
        {
            // Each hidden Variable, Attribute or SDTVariable adds its TableContainer control name
            // and its value control: "&" plus the variable name, the attribute name, or the SDT
            // "Variable" control. Union drops duplicates.
            return m_node.SelectElements<VariableNode>("//Variable").Where(v => !v.Visible).SelectMany(v => new[] { v.GetControlNameFromId("TableContainer"), "&" + v.GetVariableNameFromId("Variable") })
                .Union(m_node.SelectElements<AttributeNode>("//Attribute").Where(v => !v.Visible).SelectMany(a => new[] { a.GetControlNameFromId("TableContainer"), a.Attribute.GetName(a.Model) }))
                .Union(m_node.SelectElements<SDTVariableNode>("//SDTVariable").Where(v => !v.Visible).SelectMany(sdtVar => new[] { sdtVar.GetControlNameFromId("TableContainer"), sdtVar.GetControlNameFromId("Variable") })).ToList();
        }
    }
}
