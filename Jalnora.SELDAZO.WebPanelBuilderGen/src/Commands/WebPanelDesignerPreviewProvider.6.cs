/*
 * Supplies the preview machinery with a web panel that mirrors the one being edited in the
 * designer node m_node. Metadata changes on the designer part are forwarded to InstanceChanged.
 * GetObjectForElement copies the node's designer tree into a new WebPanel and regenerates it. The
 * key, the error reference and the theme all come from the node's own WebPanel.
 */
#region Imports

using System;
using System.Collections.Generic;

using Artech.Common.Collections;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using Artech.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using LanviRa.Utils.Preview;

#endregion

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class WebPanelDesignerPreviewProvider : LanviRaPreviewProvider
	{
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeArgs e)
		{
			InstanceChanged();
		}

		public override EntityKey GetObjectKey() { return (m_node.FormDesignerPart.KBObject as WebPanel).Key; }

        /// <summary>
        /// The web panel's name is the reference used in the could-not-load message.
        /// </summary>
        public override String GetCouldNotLoadPreviewErrorMessageReference() { return (m_node.FormDesignerPart.KBObject as WebPanel).Name; }

		protected override KBObject GetObjectForElement()
		{
			WebPanel webpanel = new WebPanel(Model);
			// We are emulating the copy&Paste command because we can't change the GeneratedManager and KBObject properties.
			FormDesignerPart newWf = webpanel.Parts.Get<FormDesignerPart>();
			// The copy takes the original part's generator manager before any generation step
			// runs, so all later generation on the copy uses that manager.
			newWf.SetGeneratorManager(m_node.FormDesignerPart.GeneratorManager);

            // Only the top-level children are added here; the root node's own settings are copied
            // separately below.
            foreach (BaseDesignerNode child in m_node.FormDesignerPart.RootElement.Children)
            {
                newWf.RootElement.Children.Add(child);
            }

            ((WebFormNode)newWf.RootElement).Title = ((WebFormNode)m_node.FormDesignerPart.RootElement).Title;
			((WebFormNode)newWf.RootElement).WebFormGenerator = ((WebFormNode)m_node.FormDesignerPart.RootElement).WebFormGenerator;
			((WebFormNode)newWf.RootElement).ResponsiveLayoutObject = ((WebFormNode)m_node.FormDesignerPart.RootElement).ResponsiveLayoutObject;
			((WebFormNode)newWf.RootElement).LayoutObject = ((WebFormNode)m_node.FormDesignerPart.RootElement).LayoutObject;

			// Variable generation starts from the names that the original root recorded as last
			// generated.
			List<string> lastGeneratedVarsNames = ((BaseDesignerRootNode)m_node.FormDesignerPart.RootElement).LastGeneratedVariables();
			BaseCollection<FormVariable> formCopiedVariables;
			BaseCollection<FormVariable> dynWCVariables;
			BaseCollection<FormVariable> eventDefinedVariables;
			// The dynWCVariables and eventDefinedVariables produced here feed GenerateEvents
			// below, so variables must be generated before events.
			lastGeneratedVarsNames = FormDesignerPart.GenerateVariables(newWf, lastGeneratedVarsNames, out formCopiedVariables, out dynWCVariables, out eventDefinedVariables);

			FormDesignerPart.GenerateWebForm(newWf);

			BaseCollection<MethodCode> variableCleanupMethods = null;
			BaseCollection<MethodCode> eventCleanupMethods = null;
			BaseCollection<ReplaceMethod> replaceMethods = null;
			List<string> lastGeneratedEventsNames = ((BaseDesignerRootNode)m_node.FormDesignerPart.RootElement).LastGeneratedEvents();
            FormDesignerPart.GenerateEvents(newWf, dynWCVariables, eventDefinedVariables, out eventCleanupMethods, out variableCleanupMethods, out replaceMethods, out lastGeneratedEventsNames);

			return webpanel;
		}

		protected override KBObject GetStyleObject()
		{
			// The theme is read from the edited web panel's Theme property and resolved against
			// Model, not taken from the copy.
			return ((m_node.FormDesignerPart.KBObject as WebPanel).GetPropertyValue<KBObjectReference>("Theme")).GetKBObject(Model);
		}
	}
}
