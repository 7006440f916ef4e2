/*
 * Feeds a preview from a web form designer node, and subscribes to the node's form designer part
 * so that metadata changes signal a preview change. The object key, model and theme are all read
 * from that part. To build the previewed object, it creates a new WebPanel in the same model and
 * copies the source root's children and form settings into it. It then runs variable, web form and
 * event generation on the new part.
 */
using System;
using System.Collections.Generic;
using Jalnora.Common.Helpers.Errors;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Common.Collections;
using LanviRa.Utils;
using LanviRa.Utils.Preview;
using Jalnora.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class WebPanelDesignerPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// Held as Object and cast back to BaseDesignerNode wherever its form designer part is
		/// needed.
		/// </summary>
		private readonly Object m_node;

		/// <summary>
		/// Subscribes to OnMetadataChange so that each metadata change in the designer part calls
		/// InstanceChanged.
		/// </summary>
		public WebPanelDesignerPreviewProvider(WebFormNode node)
		{
			m_node = node;
			((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).OnMetadataChange += new EventHandler<OnMetadataChangeArgs>(FormDesignerPart_OnMetadataChange);
		}


		private void FormDesignerPart_OnMetadataChange(Object sender, OnMetadataChangeArgs e)
		{
			this.InstanceChanged();
		}

		public override EntityKey GetObjectKey()
		{
			return ((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).KBObject.Key;
		}

		protected override Jalnora.Architecture.Common.Objects.KBModel GetModel()
		{
			return ((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).Model;
		}

		protected override KBObject GetObjectForElement()
		{
			// Builds a separate WebPanel on the same model, so preview generation runs on a new
			// object instead of the one being edited.
			WebPanel part = new WebPanel(this.GetModel());
			Jalnora.SELDAZO.ObjectDesigner.FormDesignerPart formDesignerPart = part.Parts.Get<FormDesignerPart>();

			// Shares the designer's generator manager so the new part is generated with the same
			// generators.
			formDesignerPart.SetGeneratorManager(((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).GeneratorManager);

			// Adds the source root's children to the new root in their existing order; the title
			// and layout settings are copied onto the new root afterwards.
			foreach (BaseDesignerNode child in ((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement.Children)
			{
				formDesignerPart.RootElement.Children.Add(child);
			}

			(formDesignerPart.RootElement as WebFormNode).Title = (((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement as WebFormNode).Title;

			(formDesignerPart.RootElement as WebFormNode).WebFormGenerator = (((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement as WebFormNode).WebFormGenerator;

			(formDesignerPart.RootElement as WebFormNode).ResponsiveLayoutObject = (((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement as WebFormNode).ResponsiveLayoutObject;

			(formDesignerPart.RootElement as WebFormNode).LayoutObject = (((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement as WebFormNode).LayoutObject;


			// Generate
			List<String> variables = ((BaseDesignerRootNode)((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement).LastGeneratedVariables();


			BaseCollection<FormVariable> vars, webVariables, constantVariables;
			// Starts from the variables the source root last generated; the web and constant
			// variable collections it outputs are inputs to GenerateEvents, so it must run first.
			variables = FormDesignerPart.GenerateVariables(formDesignerPart, variables, out vars, out webVariables, out constantVariables);

			// Generates the web form after variables exist and before events are generated.
			FormDesignerPart.GenerateWebForm(formDesignerPart);

			BaseCollection<MethodCode> declarations;
			BaseCollection<MethodCode> rules;
			BaseCollection<ReplaceMethod> replaceMethod;
			List<String> events = ((BaseDesignerRootNode)((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).RootElement).LastGeneratedEvents();

			// Event generation runs last and depends on the variable collections produced above.
			FormDesignerPart.GenerateEvents(formDesignerPart, webVariables, constantVariables, out declarations, out rules, out replaceMethod, out events);

			// Returns the new panel, not the designer's own KB object.
			return part;
		}

		protected override Jalnora.Genexus.Common.Objects.Theme GetThemeObject()
		{
			// Reads the Theme reference from the designer's WebPanel and resolves it in the model;
			// the as-cast yields null when the resolved object is not a Theme.
			return (((FormDesignerPart)((BaseDesignerNode)m_node).FormDesignerPart).KBObject as WebPanel).GetPropertyValue<KBObjectReference>("Theme").GetKBObject(this.GetModel()) as Jalnora.Genexus.Common.Objects.Theme;
		}

	}
}
