/*
 * Supplies preview data for a web panel designer node: the edited object's key and name, its
 * theme, and a new WebPanel rebuilt from the designer's current tree. The new panel's form
 * designer part reuses the source generator manager and root children, copies the web form
 * settings, then has variables, web form and events generated in that order. The metadata-change
 * handler calls InstanceChanged.
 */
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

using LanviRa.Utils.Preview;


namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	class WebPanelDesignerPreviewProvider : LanviRaPreviewProvider
	{
		void FormDesignerPart_OnMetadataChange(object sender, Jalnora.SELDAZO.ObjectDesigner.UDM.OnMetadataChangeArgs e)
		{
			this.InstanceChanged();
		}

		public override Jalnora.Udm.Framework.EntityKey GetObjectKey()
		{
			return this.m_node.FormDesignerPart.KBObject.Key;
		}

		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return this.m_node.FormDesignerPart.KBObject.Name;
		}

		protected override KBObject GetObjectForElement()
		{
			Jalnora.Genexus.Common.Objects.WebPanel webPanel = new Jalnora.Genexus.Common.Objects.WebPanel(base.Model);
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart wfdp = webPanel.Parts.Get<Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart>();

			// Uses the source part's generator manager so generation on the copy runs with the
			// same generators.
			wfdp.SetGeneratorManager(m_node.FormDesignerPart.GeneratorManager);

			// The source root's child node instances are passed straight to the copy's root.
			foreach (BaseDesignerNode node in m_node.FormDesignerPart.RootElement.Children)
			{
				wfdp.RootElement.Children.Add(node);
			}

			// Both roots are cast with as; a root that is not a WebFormNode yields null and the
			// property copies below then throw.
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webFormNode = (wfdp.RootElement as WebFormNode);
			Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.WebFormNode webFormNode1 = (m_node.FormDesignerPart.RootElement as WebFormNode);

			webFormNode.Title = webFormNode1.Title;
			webFormNode.WebFormGenerator = webFormNode1.WebFormGenerator;
			webFormNode.ResponsiveLayoutObject = webFormNode1.ResponsiveLayoutObject;
			webFormNode.LayoutObject = webFormNode1.LayoutObject;

			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.FormVariable> workVariables, transVariables;
			// Names from the source root's last variable generation seed generation on the copy.
			System.Collections.Generic.List<string> lookups = ((BaseDesignerRootNode)m_node.FormDesignerPart.RootElement).LastGeneratedVariables();

			lookups = Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateVariables(wfdp, lookups, out _, out workVariables, out transVariables);

			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateWebForm(wfdp);

			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.Common.CodeParseHelper.MethodCode> methodCodes;
			Jalnora.Common.Collections.BaseCollection<Jalnora.SELDAZO.ObjectDesigner.Generator.ReplaceMethod> replaceMethods;

			lookups = ((BaseDesignerRootNode)m_node.FormDesignerPart.RootElement).LastGeneratedEvents();

			// Takes the work and trans variables produced by GenerateVariables, so that call must
			// come first.
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart.GenerateEvents(wfdp, workVariables, transVariables, out _, out methodCodes, out replaceMethods, out lookups);
			return webPanel;
		}

		protected override KBObject GetStyleObject()
		{
			// Resolves the source web panel's Theme reference within the current model.
			return (this.m_node.FormDesignerPart.KBObject as Jalnora.Genexus.Common.Objects.WebPanel).GetPropertyValue<KBObjectReference>("Theme").GetKBObject(base.Model);
		}
	}
}
