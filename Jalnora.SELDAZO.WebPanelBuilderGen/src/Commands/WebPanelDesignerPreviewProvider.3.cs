/*
 * Produces a preview of a web panel's form design. It copies the designer's current content into a
 * new WebPanel in the same model, then runs the form generators on that copy and hands it back for
 * rendering. The object key and the error message both come from the designer's KB object, and the
 * style comes from that object's Theme property. A metadata-change handler calls InstanceChanged
 * so the preview can be rebuilt.
 */
using System.Collections.Generic;
using Jalnora.Architecture.UI.Framework.Services;
using Jalnora.Architecture.UI.Framework.UIDesigners;
using System.Windows.Forms;
using Jalnora.Core.UI.Framework;
using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.FormParts;
using LanviRa.Utils.Preview;
using Jalnora.Genexus.Common.Objects;
using Jalnora.Architecture.Common.Objects;
using Jalnora.Udm.Framework;
using Jalnora.Architecture.Common.Services;
using Jalnora.Architecture.Common.Entities;
using Jalnora.Architecture.Common;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.Common;
using Jalnora.Common.Collections;
using Jalnora.SELDAZO.Common.CodeParseHelper;
using Jalnora.Genexus.Common.Entities.Design;
using Jalnora.SELDAZO.ObjectDesigner.Generator.Rules;
using Jalnora.SELDAZO.ObjectDesigner.Managers;
using Jalnora.SELDAZO.Common.CodeGenerator;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
namespace Jalnora.SELDAZO.WebPanelBuilderGen.Commands
{
	internal class WebPanelDesignerPreviewProvider : LanviRaPreviewProvider
	{
		/// <summary>
		/// When invoked, it marks the preview instance as changed; the event arguments are not
		/// used.
		/// </summary>
		private void FormDesignerPart_OnMetadataChange(object sender, OnMetadataChangeArgs e)
		{
			InstanceChanged();
		}

		public override EntityKey GetObjectKey()
		{
			return m_node.FormDesignerPart.KBObject.Key;
		}
		public override string GetCouldNotLoadPreviewErrorMessageReference()
		{
			return m_node.FormDesignerPart.KBObject.Name;
		}

        protected override KBObject GetObjectForElement()
		{
            // Generation runs on a new WebPanel in the same Model, not on the designer's own
            // object.
            WebPanel wp = new WebPanel(Model);
            FormDesignerPart p = wp.Parts.Get<FormDesignerPart>();

            // Sharing the designer's generator manager makes the copy generate with the same
            // generators.
            p.SetGeneratorManager( m_node.FormDesignerPart.GeneratorManager);

            // The designer's root child nodes are added to the new form's root.
            foreach (BaseDesignerNode n in m_node.FormDesignerPart.RootElement.Children)
                p.RootElement.Children.Add(n);

            (p.RootElement as WebFormNode).Title = (m_node.FormDesignerPart.RootElement as WebFormNode).Title;
            (p.RootElement as WebFormNode).WebFormGenerator = (m_node.FormDesignerPart.RootElement as WebFormNode).WebFormGenerator;
            (p.RootElement as WebFormNode).ResponsiveLayoutObject = (m_node.FormDesignerPart.RootElement as WebFormNode).ResponsiveLayoutObject;
            (p.RootElement as WebFormNode).LayoutObject = (m_node.FormDesignerPart.RootElement as WebFormNode).LayoutObject;

            List<string> variables;
            BaseCollection<FormVariable> formVariables, systemVariables, tableVariables;
            // The names of the variables generated last time are the input here, and the call's
            // return value replaces them.
            variables = (m_node.FormDesignerPart.RootElement as BaseDesignerRootNode).LastGeneratedVariables();
            variables = FormDesignerPart.GenerateVariables(p, variables, out formVariables, out systemVariables, out tableVariables);
            // Variables are generated first, because GenerateEvents below needs the system and
            // table variables that GenerateVariables outputs.
            FormDesignerPart.GenerateWebForm(p);

            BaseCollection<MethodCode> methodCode, constructors;
            // These locals only receive out values; none of the generated code collections is used
            // after the call.
            methodCode = constructors = null;
            BaseCollection<ReplaceMethod> replaces;
            replaces = null;
            List<string> generatedEvents;
            generatedEvents = (m_node.FormDesignerPart.RootElement as BaseDesignerRootNode).LastGeneratedEvents();
            FormDesignerPart.GenerateEvents (p, systemVariables, tableVariables, out constructors, out methodCode, out replaces, out generatedEvents);

            // Only the populated WebPanel is returned; the event generation outputs are dropped.
            return wp;
		}

		protected override KBObject GetStyleObject()
		{
			// If the designer's object is not a WebPanel, this is null and the next line throws.
			var currentFormWebPanel = m_node.FormDesignerPart.KBObject as WebPanel;
			// The Theme property holds a reference, which is resolved to a KB object through
			// Model.
			return currentFormWebPanel.GetPropertyValue<KBObjectReference>("Theme").GetKBObject(Model);
		}
	}
}
