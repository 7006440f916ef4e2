/*
 * Decides whether the form's source still lacks the model-provider permission call and, when it
 * does, removes the generator's rules slot from the fixed code slots.
 */
using System;

using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Events;
using Jalnora.SELDAZO.ObjectDesigner.UDM;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public partial class WebFormNode : BaseDesignerRootNode
	{
		public bool ModelProviderPresent()
		{
			string sourceCode = (FormDesign.Source as string);
			// Returns true only when all three hold: the source is a non-empty string, the
			// generator's rules slot name is "FormGeneratorK2BWebPanelBuilder", and the source
			// does not contain the Getmodel().GetPermissionLevel statement.
			return !String.IsNullOrEmpty(sourceCode) && ((FormDesign.GeneratorManager as ObjectDesigner.Managers.IGeneratorManager).GeneratorRulesSlotName == "FormGeneratorK2BWebPanelBuilder" && !sourceCode.Contains("m_WWPBaseObjectsFactory.Getmodel().GetPermissionLevel(ref this);"));
		}
		public void CheckModelProviderPresent(BaseDesignerOpenApplicationEventArgs args)
		{
			// The removal depends on the check above, so a form whose source already holds the
			// permission statement keeps its "Code" slot entry.
			if (ModelProviderPresent())
				FixedSlotHelper.RemoveSlot("Code", (FormDesign.GeneratorManager as ObjectDesigner.Managers.IGeneratorManager).GeneratorRulesSlotName);
		}
	}
}
