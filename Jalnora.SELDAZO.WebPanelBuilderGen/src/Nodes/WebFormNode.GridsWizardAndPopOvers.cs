namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	using Artech.Architecture.Common.Objects;
	using Artech.Common.Properties;
	using Jalnora.SELDAZO.Common;
	using Jalnora.SELDAZO.Common.Helpers.PopOver;
	using Jalnora.SELDAZO.ObjectDesigner;
	using Jalnora.SELDAZO.ObjectDesigner.Commands;
	using Jalnora.SELDAZO.ObjectDesigner.Interop;
	using Jalnora.SELDAZO.ObjectDesigner.UDM;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
	using Jalnora.SELDAZO.WebPanelBuilderGen.LayoutNodes;
	using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes.Settings;
	using Artech.Genexus.Common;
	using Artech.Genexus.Common.Objects;
	using LanviRa.Utils.PropertiesDefinition;
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using LanviRa.Resources;

	public partial class WebFormNode
	{

		// Automatic refresh counts only when the object's AUTO_REFRESH property is exactly
		// "VARS_CHANGE"; any other value or a missing one counts as no automatic refresh.
		internal bool HasAutomaticRefresh()
		{
			return FormDesignerPart.KBObject.GetPropertyValue<string>("AUTO_REFRESH") == "VARS_CHANGE";
		}


		internal IEnumerable<BaseGridNode> SelectGrids()
		{
			// Covers all three grid kinds at any depth, including grids nested in other grids.
			return this.SelectElements(".//Grid | .//FreeStyleGrid | .//LayoutGrid").OfType<BaseGridNode>();
		}

		private IEnumerable<BaseGridNode> SelectFirstLevelGrids()
		{
			// Nested grids are left out, since each first-level grid is expected to supply the
			// popovers of the grids inside it.
			return SelectGrids().Where(selectedGridNode => !selectedGridNode.IsInsideParentType<BaseGridNode>());
		}
		// The HTML layout generator uses LayoutObject; every other generator uses
		// ResponsiveLayoutObject.
		internal LayoutObject GetLayoutObject()
		{
			return LayoutObjectCache.GetLayoutObject(((this.WebFormGenerator == WebFormGenerators_Enum.HTMLLayout) ? this.LayoutObject : this.ResponsiveLayoutObject)?.EntityKey, this.FormDesignerPart.Model);
		}

		internal bool IsInsideWizard()
		{
			if (WizardMainPanel != null)
			{
				FormDesignerPart part = WizardMainPanel.GetKBObject(this.FormDesignerPart.Model)?.Parts.Get<FormDesignerPart>();
				// Returns false when the main panel no longer exists, has no form designer part or
				// its root is not a WebFormNode, so a main panel built with another designer never
				// counts as a wizard host.
				if (part != null && part.RootElement is WebFormNode)
				{
					// The wizard's main panel is taken from WizardMainPanel, but membership is
					// decided by that panel's own list of related panels, so naming a main panel
					// alone does not put this page inside the wizard; a main panel with no wizard
					// main node puts no page inside one.
					return (part.RootElement as WebFormNode).GetWizardMainNode()?.GetWizardRelatedPanels().Contains(this.FormDesignerPart.KBObject as WebPanel) == true;
				}
			}
			return false;
		}

		// Resolves the wizard's structure from this page's own wizard node first; only when there
		// is none does it fall back to the main panel's wizard node.
		internal SDT GetMainWizardSDT()
		{
			if (GetWizardMainNode() != null)
			{
				return GetWizardMainNode().SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
			}
			// Unlike IsInsideWizard, this branch does not check WizardMainPanel for null before
			// calling Get on it, so callers should reach it only when a main panel is set.
			FormDesignerPart part = WizardMainPanel.GetKBObject(this.FormDesignerPart.Model).Parts.Get<FormDesignerPart>();
			if (part != null && part.RootElement is WebFormNode)
			{
				WebFormNode wizardNode = part.RootElement as WebFormNode;
				if (wizardNode.GetWizardMainNode() != null)
				{
					return wizardNode.GetWizardMainNode().SDT.GetKBObject(this.FormDesignerPart.Model) as SDT;
				}
			}
			// Null when neither this page nor the main panel has a wizard node, or when the
			// structure resolved is not an SDT.
			return null;
		}

		public IEnumerable<IPopOverGenerator> GetPopOverGenerators()
		{
			// Each first-level grid is cast to IPopOverGenerator, so every grid type matched by
			// SelectGrids has to implement that interface or enumeration throws.
			return this.SelectFirstLevelGrids().Cast<IPopOverGenerator>();
		}

		// The path starts with "//", so it searches from the document root rather than from this
		// node; popovers inside a grid are excluded because the grid generators report them.
		public IEnumerable<IPopOverNode> GetPopOverDirectElements()
		{
			// Each element found is cast to IPopOverNode, so a PopOver element that does not
			// implement it makes enumeration throw.
			return base.SelectElements("//PopOver").Where(popOver => !popOver.IsInsideParentType<BaseGridNode>()).Cast<IPopOverNode>();
		}

		public string PopOverUCName
		{
			get
			{
				return GetControlNameFromId("PopOverUserControlName");
			}
		}

		public string PopOverWebComponentName
		{
			get
			{
				return GetControlNameFromId("PopOverWebComponent");
			}
		}

		public string PopOverSectionName
		{
			get
			{
				return GetControlNameFromId("PopOverSection");
			}
		}

		public string PopOverControlsSDT
		{
			get
			{
				return GetVariableNameFromId("PopOverControlsSDT");
			}
		}

		public string PopOverControlsSDTITem
		{
			get
			{
				return GetVariableNameFromId("PopOverControlsSDTItem");
			}
		}

		public string PopOverSelectedUrl
		{
			get
			{
				return GetVariableNameFromId("PopOverSelectedUrl");
			}
		}

		// The page is the root node, so it never has a parent.
		public bool HasParent { get { return false; } }

		// Adds the wizard rule only for pages that belong to a wizard; the null result means the
		// page gets no extra rule.
		public string GetRules()
		{
			if (IsInsideWizard())
			{
				// Builds the parameter rule from the WizardData variable name, e.g. a variable
				// named WizardData gives "parm(In:&WizardData);".
				return String.Concat("parm(In:&", GetVariableNameFromId("WizardData"), ");");
			}
			return null;
		}
	}
}
