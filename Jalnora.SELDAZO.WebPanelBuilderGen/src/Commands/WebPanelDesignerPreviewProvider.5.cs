/*
 * Supplies a designer preview for a web panel node. It rebuilds a new WebPanel from the node's
 * form designer part, then runs variable, web form and event generation on that copy so the
 * original object is not regenerated. Metadata changes trigger InstanceChanged, and the style
 * comes from the panel's Theme property.
 */
using System.Collections.Generic;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Genexus.Common.Objects;
using LanviRa.Utils.Preview;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class WebPanelDesignerPreviewProvider : LanviRaPreviewProvider
	{
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeArgs e)
		{
			InstanceChanged();
		}

		public override EntityKey GetObjectKey()
		{
			// The key belongs to the original KB object, not to the replica built for the preview.
			return m_node.FormDesignerPart.KBObject.Key;
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return m_node.FormDesignerPart.KBObject.Name;
		}

		protected override Jalnora.Architecture.Common.Objects.KBObject GetObjectForElement()
		{
			// The copy lives in the same Model, so generation reads the same knowledge base as the
			// original.
			WebPanel replicatedWebForm = new WebPanel(Model);
			FormDesignerPart replicatedWebFormDesignerPart = replicatedWebForm.Parts.Get<FormDesignerPart>();
			// The copy shares the original's generator manager, so it generates with the same
			// generators.
			replicatedWebFormDesignerPart.SetGeneratorManager(m_node.FormDesignerPart.GeneratorManager);

			// The original's child node objects themselves are added to the copy's root.
			foreach (BaseDesignerNode child in m_node.FormDesignerPart.RootElement.Children)
			{
				replicatedWebFormDesignerPart.RootElement.Children.Add(child);
			}

			// Both roots are expected to be WebFormNode. Otherwise the as-casts yield null and the
			// next assignments throw.
			WebFormNode replicatedWebFormNode = replicatedWebFormDesignerPart.RootElement as WebFormNode;
			WebFormNode originalWebFormNode = m_node.FormDesignerPart.RootElement as WebFormNode;
			replicatedWebFormNode.Title = originalWebFormNode.Title;
			replicatedWebFormNode.WebFormGenerator = originalWebFormNode.WebFormGenerator;
			replicatedWebFormNode.ResponsiveLayoutObject = originalWebFormNode.ResponsiveLayoutObject;
			replicatedWebFormNode.LayoutObject = originalWebFormNode.LayoutObject;

			BaseDesignerRootNode originalRootNode = (BaseDesignerRootNode)m_node.FormDesignerPart.RootElement;

			List<string> lastGeneratedVariables = originalRootNode.LastGeneratedVariables();
			// Seeding with the original's last generated variables lets generation compare against
			// them. Its new and changed variable sets feed event generation below.
			lastGeneratedVariables = FormDesignerPart.GenerateVariables(replicatedWebFormDesignerPart, lastGeneratedVariables, out BaseCollection<FormVariable> _, out BaseCollection<FormVariable> newVariables, out BaseCollection<FormVariable> changedVariables);

			FormDesignerPart.GenerateWebForm(replicatedWebFormDesignerPart);

			List<string> lastGeneratedEvents = originalRootNode.LastGeneratedEvents();
			// Events run last because they take the variables produced earlier. All of their
			// outputs are discarded here.
			FormDesignerPart.GenerateEvents(replicatedWebFormDesignerPart, newVariables, changedVariables, out BaseCollection<MethodCode> LastGeneratedMethods,
						out BaseCollection<MethodCode> containedMethods,
						out BaseCollection<ReplaceMethod> replaceMethodsForInheritance,
						out lastGeneratedEvents);

			return replicatedWebForm;
		}

		protected override Jalnora.Architecture.Common.Objects.KBObject GetStyleObject()
		{
			WebPanel webPanel = m_node.FormDesignerPart.KBObject as WebPanel;
			// If the node's KB object is not a WebPanel, webPanel is null and this line throws.
			return webPanel.GetPropertyValue<KBObjectReference>("Theme").GetKBObject(Model);
		}
	}
}
