/*
 * Models a group of page components: it holds child components and nested groups, builds the
 * generated web form layout and event code for the group, and loads and saves its settings from a
 * pattern instance element. ComponentDistribution picks one of four layouts (Cards, Tabs,
 * VerticalTabs, LinkList), and each layout has matching layout and code builders. Most builders
 * recurse through nested groups and write into one shared StringBuilder, so the order of calls
 * decides the order of the generated text. Children get their Parent when they are added, and the
 * code builders walk that Parent chain to find the enclosing EntityManagerElement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Common.Collections;
using Artech.Common.Framework.Commands;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.Structure;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.CustomTypes;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.WebPanelBuilderGen;
using Artech.Packages.Patterns;
using Artech.Packages.Patterns.Objects;
using GarmeLin.SELDAZO.Common;
using Artech.Udm.Framework;
using GarmeLin.SELDAZO.Common.CommonElements;

namespace GarmeLin.GarroTix
{
    /// <summary>
    /// A node in the pattern instance tree. Items holds its children in order. Enumerating the
    /// class enumerates Items, and each filtered collection, such as Components or SubWorkWiths, is
    /// rebuilt from Items every time it is read.
    /// </summary>
    public class ComponentsElement : IEnumerable<IGarroTixInstanceElement>, IGarroTixInstanceElement
    {
        /// <summary>
        /// Read from the element attributes by OnLoadedFrom. The parent group's GetTableStructure
        /// uses it to decide whether this group starts a new column in a Cards layout.
        /// </summary>
        public ComponentPosition ComponentPosition;
		#region Access

		/// <summary>
		/// Searches the flattened component list of this group and of all nested groups, so a
		/// General element inside a nested group is found too. Returns null when there is none.
		/// </summary>
		public GeneralElement General => GetComponents()
				.FirstOrDefault(i => i is GeneralElement) as GeneralElement;

		#endregion

		#region Constants
		/// <summary>
		/// String values compared with ComponentDistribution. A freshly initialized group uses
		/// Cards. A value that matches none of these makes the distribution switches below emit no
		/// body.
		/// </summary>
		public static class ComponentDistributionValue
		{
			public const string Cards = "Cards";
			public const string Tabs = "Tabs";
			public const string VerticalTabs = "VerticalTabs";
			public const string LinkList = "LinkList";
		}
		/// <summary>
		/// String values compared with TableGrouping. Initialize sets IndependentSections by
		/// default.
		/// </summary>
		public static class TableGroupingValue
		{
			public const string OneSection = "OneSection";
			public const string IndependentSections = "IndependentSections";
		}
		#endregion

		#region Internal methods
		/// <summary>
		/// Builds the path by adding ElementName to the parent's path, walking up until an
		/// EntityManagerElement is reached. For example, a parent path "X" and ElementName
		/// "components" give "X/components". Any parent that is not an entity manager is read as a
		/// group.
		/// </summary>
		public string InternalPatternInstancePartPath
		{
			get
			{
				if (Parent is EntityManagerElement)
					return $"{(Parent as EntityManagerElement).InternalPatternInstancePartPath}/{ElementName}";

				return $"{(Parent as ComponentsElement).InternalPatternInstancePartPath}/{ElementName}";
			}
		}	

		/// <summary>
		/// Returns the child's one-based position within its own typed collection, not within
		/// Items. For example, the first SubWorkWith returns 1 even if other items come before it.
		/// A child that is in neither collection gives IndexOf -1 and so returns 0. Any other child
		/// type throws.
		/// </summary>
		public int GetChildIndex(IGarroTixInstanceElement child)
		{
			if (child is SubWorkWithElement)
			{
				return SubWorkWiths.IndexOf(child as SubWorkWithElement) + 1;
			}
			else if (child is ParalelTransactionElement)
			{
				return ParalelTransactions.IndexOf(child as ParalelTransactionElement) + 1;
			}
			throw new PatternApplicationException("Type Error");
		}

		/// <summary>
		/// Lazy pre-order walk that yields this group first and then every nested group, depth
		/// first, in Items order.
		/// </summary>
		public IEnumerable<ComponentsElement> GetComponentGroups()
		{
			yield return this;
			foreach (ComponentsElement component in Components)
			{
				foreach (ComponentsElement subordinateComponent in component.GetComponentGroups())
				{
					yield return subordinateComponent;
				}
			}
		}

		/// <summary>
		/// Flattens the whole subtree into one list of components in Items order, with each nested
		/// group's components placed where that group appears.
		/// </summary>
		public List<AbstractComponentElement> GetComponents()
		{
			List<AbstractComponentElement> list = new List<AbstractComponentElement>();
			GetComponents_Recursive(list);
			return list;			
		}
		/// <summary>
		/// Every item that is not a component is cast to a group and searched recursively.
		/// Components end the descent.
		/// </summary>
		private void GetComponents_Recursive(List<AbstractComponentElement> result)
		{
			foreach (IGarroTixInstanceElement i in Items)
			{
				if (i is AbstractComponentElement)
				{
					result.Add(i as AbstractComponentElement);
				}
				else
				{
					(i as ComponentsElement).GetComponents_Recursive(result);
				}
			}
		}

		/// <summary>
		/// Same pre-order as GetComponentGroups but leaves out this group itself. It returns a
		/// filled list instead of a lazy sequence.
		/// </summary>
		public List<ComponentsElement> GetSubordinatedComponentGroups()
		{
			List<ComponentsElement> list = new List<ComponentsElement>();
			GetSubordinatedComponentGroups_Recursive(list);
			return list;
		}
		private void GetSubordinatedComponentGroups_Recursive(List<ComponentsElement> result)
		{
			foreach (ComponentsElement component in Components)
			{
				result.Add(component);
				component.GetSubordinatedComponentGroups_Recursive(result);
			}
		}

		/// <summary>
		/// True if the General found anywhere in the subtree is conditional, or if any direct
		/// ParalelTransaction, SubWorkWith or UserDefined is conditional. Otherwise the check
		/// repeats in every nested group and stops at the first hit.
		/// </summary>
		public bool ContainsConditionalTabs()
		{
			if (General != null)
			{
				if (General.IsConditional)
				{
					return true;
				}
			}
			if (ParalelTransactions.Any(p => p.IsConditional))
			{
				return true;
			}
			if (SubWorkWiths.Any(s => s.IsConditional))
			{
				return true;
			}
			if (UserDefineds.Any(u => u.IsConditional))
			{
				return true;
			}
			return Components.Any(c => c.ContainsConditionalTabs());						
		}

		/// <summary>
		/// Walks up the Parent chain and returns the first EntityManagerElement, or null if the
		/// chain ends before one is found. The code builders below call members on the result
		/// without a null check, so they need the group to sit under an entity manager.
		/// </summary>
		internal EntityManagerElement GetEntityManager()
		{
			//Getting the EntityManager which contains the ComponentGroup
			IGarroTixInstanceElement aux = Parent;
			while (aux != null)
			{
				if (aux is EntityManagerElement)
				{
					return aux as EntityManagerElement;
				}
				else
				{
					aux = aux.Parent;
				}
			}
			return null;
		}

		/// <summary>
		/// True when this group or any nested group uses plain Tabs with the tab code carried in
		/// the URL. VerticalTabs never count here.
		/// </summary>
		public bool ContainsURLTabs()
		{
			if (ComponentDistribution == ComponentDistributionValue.Tabs && TabCodeIncludedInURL)
			{
				return true;
			}
			return Components.Any(c => c.ContainsURLTabs());
		}

		/// <summary>
		/// Adds one boolean IsLoaded variable for each component whose content is loaded on demand.
		/// GeneXus tabs cover every component in the subtree and stop the recursion there, because
		/// nested components live inside those tab pages. Other layouts add only direct collapsible
		/// components of Cards with IndependentSections groups and then recurse.
		/// </summary>
		internal void DefineVariablesForComponentsLazyLoading(IDictionary<string, string> varDefinitions)
		{
			if (IsGXTabs())
			{
				List<AbstractComponentElement> components = GetComponents();
				foreach (AbstractComponentElement component in components)
				{
					Helper.AddVariable(varDefinitions, 
						component.GetIsLoadedVariableName(), 
						Variables.Basic(component.GetIsLoadedVariableName(), component.GetIsLoadedVariableName(), eDBType.BOOLEAN));				
				}
			}
			else
			{
				// Only collapsible cards in independent sections need a flag here. Other cards are
				// loaded at once, so they get no IsLoaded variable at this level.
				if (ComponentDistribution == ComponentDistributionValue.Cards && 
					TableGrouping == TableGroupingValue.IndependentSections)
				{
					foreach (AbstractComponentElement i in Items.OfType<AbstractComponentElement>().Where(c => c.IsCollapsible()))
					{
						Helper.AddVariable(varDefinitions,
							i.GetIsLoadedVariableName(),
							Variables.Basic(i.GetIsLoadedVariableName(), i.GetIsLoadedVariableName(), eDBType.BOOLEAN));
					}
				}
				// Recursion happens only on the non-GeneXus-tabs path. On the tabs path the
				// variables for nested groups were already added through GetComponents.
				foreach (ComponentsElement i in Components)
				{
					i.DefineVariablesForComponentsLazyLoading(varDefinitions);
				}
			}
		}	
		/// <summary>
		/// Lets each component in the whole subtree that has a dynamic title declare its own title
		/// variable.
		/// </summary>
		internal void DefineVariablesForComponentsDynamicTitle(IDictionary<string, string> varDefinitions)
		{
			foreach (AbstractComponentElement comp in GetComponents().Where(c => c.HasDynamicTitle()))
			{
				comp.DefineVariableForDynamicTitle(varDefinitions);
			}
		}

		/// <summary>
		/// Emits "&amp;Name = False" for exactly the variables that
		/// DefineVariablesForComponentsLazyLoading declares, following the same branching. The two
		/// methods must change together, or generated code would assign undeclared variables or
		/// leave declared ones uninitialized.
		/// </summary>
		internal void InitializeVariablesForComponentsLazyLoading(StringBuilder sb)
		{
			if (IsGXTabs())
			{
				List<AbstractComponentElement> components = GetComponents();
				foreach (AbstractComponentElement component in components)
				{
					sb.AppendLine("&" + component.GetIsLoadedVariableName() + " = False");
				}
			}
			else
			{
				if (ComponentDistribution == ComponentDistributionValue.Cards &&
					TableGrouping == TableGroupingValue.IndependentSections)
				{
					foreach (AbstractComponentElement i in Items.OfType<AbstractComponentElement>().Where(c => c.IsCollapsible()))
					{
						sb.AppendLine("&" + i.GetIsLoadedVariableName() + " = False");
					}
				}
				foreach (ComponentsElement i in Components)
				{
					i.InitializeVariablesForComponentsLazyLoading(sb);
				}
			}
		}

		/// <summary>
		/// Writes this group's load subroutine, then the subroutines of nested groups, then those
		/// of its direct components. The recursion places each nested group's block right after its
		/// parent's, so one call on the top group covers the whole tree.
		/// </summary>
		public void AppendLoadComponentsSubroutineCode(StringBuilder sb)
		{
			//Generating Subroutine for Load Component
			sb.AppendLine("Sub " + GetLoadComponentGroupSubroutineName());
			// An unknown distribution value gives an empty Sub ... EndSub block.
			switch(ComponentDistribution)
			{
				case ComponentDistributionValue.Cards:
					AppendLoadComponentGroupSubroutineCodeForTableComponentsSection(sb);
					break;
				case ComponentDistributionValue.Tabs:
				case ComponentDistributionValue.VerticalTabs:
					AppendLoadComponentGroupSubroutineCodeForTabsComponentsSection(sb);
					break;
				case ComponentDistributionValue.LinkList:
					AppendLoadComponentGroupSubroutineCodeForLinkListComponentsSection(sb);
					break;
			}
			sb.AppendLine("EndSub");

			//Generating Subroutine for Event TabChanged
			if (IsGXTabs())
			{
				// On a GeneXus tab change the group reloads only when its container is visible, so
				// a hidden group does not load its components.
				sb.AppendLine("Event " + GetControlNameForGXTabs() + ".TabChanged");
				sb.AppendLine("If " + GetContainerTableControlName() + ".Visible = True");
				sb.AppendLine("Do " + GetLoadComponentGroupSubroutineName());
				sb.AppendLine("EndIf");
				sb.AppendLine("EndEvent");
			}

			//Generating Subroutines for each subordinated group	
			foreach (ComponentsElement component in Components)
			{
				// Nested groups are emitted before this group's own components, so all group
				// subroutines of a subtree come before its component subroutines.
				component.AppendLoadComponentsSubroutineCode(sb);
			}
			//Generating Subroutines for each subordinated component
			foreach (AbstractComponentElement component in Items.OfType<AbstractComponentElement>())
			{
				// The component writes its own load subroutine. An OnOpen handler is added only
				// for collapsible cards laid out as independent sections, which matches the
				// IsLoaded variables declared for that case.
				component.AppendLoadComponentSubroutineCode(sb);

				// All three conditions must hold. Other collapsible components load when the group
				// loads and need no open handler.
				if (ComponentDistribution == ComponentDistributionValue.Cards &&
					TableGrouping == TableGroupingValue.IndependentSections &&
					component.IsCollapsible())
				{
					AppendSubtitleClickSubroutines(component, sb);
				}
			}
		}

		/// <summary>
		/// Builds a link list. The container starts hidden and is turned visible by every link
		/// whose condition holds, so it ends visible only if at least one link is shown.
		/// </summary>
		private void AppendLoadComponentGroupSubroutineCodeForLinkListComponentsSection(StringBuilder sb)
		{
			// Starting hidden covers the insert mode case, where the outer If below skips every
			// link.
			sb.AppendLine(GetContainerTableControlName() + ".Visible = False");
			// In insert mode there is no record to link to, so no links are built.
			sb.AppendLine("If &Mode <> K2BTrnMode.Insert");
			foreach (AbstractComponentElement component in GetComponents())
			{
				if (component.HasDynamicTitle())
				{
					sb.AppendLine(component.GetLinkTextBlockControlName() + ".Caption = &" + component.GetDynamicTitleVariableName());
				}
				// An empty condition means the link is always shown and no If/Else is written
				// around it.
				string conditionForComponent = component.GetLoadComponentCondition();
				if (!string.IsNullOrEmpty(conditionForComponent))
				{
					sb.AppendLine("If " + conditionForComponent);
				}
				sb.AppendLine(GetContainerTableControlName() + ".Visible = True");
				// Each link reopens the entity manager in display mode on this component's tab.
				// For example, arguments "&Mode,&Id,&Tab.Code" for a component with code "Orders"
				// become "K2BTrnMode.Display,&Id,!\"Orders\"". Replacing "&Mode," with the
				// trailing comma leaves any other occurrence of "&Mode" unchanged.
				string argumentsForTransfer = GetEntityManager().ArgumentsHelper.GenerateArguments(true).Replace("&Mode,", "K2BTrnMode.Display,").Replace("&Tab.Code", "!\"" + component.GetCode() + "\"");
				sb.AppendLine(component.GetLinkTextBlockControlName() + ".Visible = True");
				sb.AppendLine(component.GetLinkTextBlockControlName() + ".Link = " + GetEntityManager().QualifiedName.ToString() + ".Link(" + argumentsForTransfer + ")");
				// The Else branch hides only this link, and the container visibility set above
				// stays as it is.
				if (!string.IsNullOrEmpty(conditionForComponent))
				{
					sb.AppendLine("Else");
					sb.AppendLine(component.GetLinkTextBlockControlName() + ".Visible = False");
					sb.AppendLine("EndIf");
				}
			}
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// True only for a group that sits directly inside a Cards group using IndependentSections,
		/// has a non-empty Title, and passes IsCollapsible.
		/// </summary>
		public bool ShouldGenerateGroupAsCollapsible()
		{
			return Parent is ComponentsElement &&
				(Parent as ComponentsElement).ComponentDistribution == ComponentDistributionValue.Cards 
				&&
				(Parent as ComponentsElement).TableGrouping == TableGroupingValue.IndependentSections
				&&
				!string.IsNullOrEmpty(Title)
				&&
				IsCollapsible();
		}

		/// <summary>
		/// A component without a title gets no OnOpen handler, so it has no header for the card to
		/// open.
		/// </summary>
		private void AppendSubtitleClickSubroutines(AbstractComponentElement comp, StringBuilder sb)
		{
			if (comp.HasTitle())
			{
				sb.AppendLine("Event " + comp.GetComponentContainerControlName() + ".OnOpen");
				sb.AppendLine("Do " + comp.GetLoadComponentSubroutineName());
				sb.AppendLine("EndEvent");
			}			
		}
		/// <summary>
		/// Custom tabs are used for Tabs with the tab code in the URL. GeneXus tabs are used for
		/// plain Tabs and for all VerticalTabs, as IsGXTabs decides.
		/// </summary>
		private void AppendLoadComponentGroupSubroutineCodeForTabsComponentsSection(StringBuilder sb)
		{
			//Implementing CASE for choosing the tab to show
			if (!IsGXTabs()) //Custom Tabs
			{			
				AppendLoadComponentGroupSubroutineCodeForCustomTabs(sb);
			}
			else //GeneXus Tabs
			{
				AppendLoadComponentGroupSubroutineCodeForGXTabs(sb);
			}
		}
		
		/// <summary>
		/// Loads every child, then hides each tab page whose child ended up invisible, and shows
		/// the group container only if at least one child is visible.
		/// </summary>
		private void AppendLoadComponentGroupSubroutineCodeForGXTabs(StringBuilder sb)
		{
			StringBuilder sbElse = new StringBuilder();
			List<string> visibility = new List<string>();
			// HideTab takes one-based tab positions that follow Items order. For example, items
			// [A, G] give HideTab(1) for component A and HideTab(2) for group G.
			int i = 1;
			foreach (IGarroTixInstanceElement item in Items)
			{
				if (item is AbstractComponentElement)
				{
					AbstractComponentElement comp = item as AbstractComponentElement;
					sb.AppendLine("Do " + comp.GetLoadComponentSubroutineName());
					sbElse.AppendLine(@"If " + comp.GetComponentContainerControlName() + @".Visible = False");
					// The HideTab lines are gathered in sbElse and inserted inside the "If any
					// visible" branch below. Tabs are hidden only when the container itself stays
					// visible.
					sbElse.AppendLine(@"" + GetControlNameForGXTabs() + ".HideTab(" + i + ")");
					sbElse.AppendLine(@"EndIf");
					visibility.Add(comp.GetComponentContainerControlName() + @".Visible = True");
				}
				else //ComponentGroup
				{
					ComponentsElement comp = item as ComponentsElement;
					sb.AppendLine("Do " + comp.GetLoadComponentGroupSubroutineName());
					sbElse.AppendLine(@"If " + comp.GetContainerTableControlName() + @".Visible = False");
					sbElse.AppendLine(@"" + GetControlNameForGXTabs() + ".HideTab(" + i + ")");
					sbElse.AppendLine(@"EndIf");
					visibility.Add(comp.GetContainerTableControlName() + @".Visible = True");
				}
				i++;
			}
			// For example, one component and one group give "If CompA.Visible = True or
			// ComponentsContainer_G.Visible = True". Each term must be valid after the Do calls
			// above, so the loads must come first.
			sb.AppendLine("If " + string.Join(" or ", visibility.ToArray()));
			sb.AppendLine(GetContainerTableControlName() + ".Visible = True");
			// sbElse holds the per-tab HideTab blocks, despite its name. They go in the true
			// branch, before the generated Else.
			sb.Append(sbElse);
			sb.AppendLine("Else");
			sb.AppendLine(GetContainerTableControlName() + ".Visible = False");
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Builds &amp;Tabs from the children that pass their conditions, shows the container if
		/// any tab exists, creates the tab strip, then loads exactly one child chosen by
		/// &amp;TabCode.
		/// </summary>
		private void AppendLoadComponentGroupSubroutineCodeForCustomTabs(StringBuilder sb)
		{			
			// Resetting &Tabs here keeps tabs from an earlier call of this subroutine from piling
			// up.
			sb.AppendLine("&Tabs = new()");
			foreach (IGarroTixInstanceElement item in Items)
			{
				if (item is AbstractComponentElement)
				{
					(item as AbstractComponentElement).AppendLoadTabVariableCode(sb);
				}
				else //ComponentGroup
				{
					(item as ComponentsElement).AppendLoadTabSubroutine(sb);
				}
			}
			// When the General's insert edit mode resolves to "InPlace", the tabs stay available
			// while inserting. In every other case, including when no General exists, they are
			// hidden in insert mode.
			if (General != null && General.Modes.GetEffectiveEditModeInsert() == "InPlace")
				sb.AppendLine("If &Tabs.Count > 0");
			else
				sb.AppendLine("If &Mode <> K2BTrnMode.Insert and &Tabs.Count > 0");
			sb.AppendLine(GetContainerTableControlName() + ".Visible = True");
			// The tab strip object is created only when the entity manager supplies a tabbed view
			// object. The container is still shown without it.
			if (GetEntityManager().GetTabbedViewObject() != null)
			{
				sb.AppendLine("TabStrip.Object = " + GetEntityManager().GetTabbedViewObject().Name + ".Create(&Mode, &Tabs, &TabCode)");
			}
			// Writes the Do Case that loads the selected child, inside the visible branch.
			AppendCustomTabsSubordinatedComponentsCreationCode(sb);
			sb.AppendLine("Else");
			sb.AppendLine(GetContainerTableControlName() + ".Visible = False");
			sb.AppendLine("EndIf");
		}

		/// <summary>
		/// Hides every child container first, so only the child picked by the Do Case below ends up
		/// loaded and visible.
		/// </summary>
		private void AppendCustomTabsSubordinatedComponentsCreationCode(StringBuilder sb)
		{
			foreach (IGarroTixInstanceElement item in Items)
			{
				if (item is AbstractComponentElement)
				{
					AbstractComponentElement comp = item as AbstractComponentElement;
					sb.AppendLine(comp.GetComponentContainerControlName() + ".Visible = False");
				}
				else //ComponentGroup
				{
					ComponentsElement comp = item as ComponentsElement;
					sb.AppendLine(comp.GetContainerTableControlName() + ".Visible = False");
				}
			}

			// An empty group gets no Do Case at all, because no subroutine exists to fall back to.
			if (!Items.IsEmpty())
			{
				string defaultCreation = null;
				bool isTheFirst = true;
				sb.AppendLine("Do Case");
				foreach (IGarroTixInstanceElement item in Items)
				{
					string code = null;
					// A group child collects its own code plus the codes of every component and
					// nested group below it, so a URL tab code that names a deep child still
					// selects the top-level tab that contains it. The HashSet drops repeated
					// codes.
					HashSet<string> codes = new HashSet<string>();
					string loadComponentSubroutineName;
					if (item is AbstractComponentElement)
					{
						AbstractComponentElement comp = item as AbstractComponentElement;
						codes.Add(comp.GetCode());
						code = comp.GetCode();
						loadComponentSubroutineName = comp.GetLoadComponentSubroutineName();
					}
					else //ComponentGroup
					{
						ComponentsElement comp = item as ComponentsElement;
						codes.Add(comp.Code);
						code = comp.Code;
						loadComponentSubroutineName = comp.GetLoadComponentGroupSubroutineName();
						codes.UnionWith(comp.GetComponents().Select(c => c.GetCode()));
						codes.UnionWith(comp.GetSubordinatedComponentGroups().Select(c => c.Code));
					}
					// The first child's subroutine is remembered as the Otherwise fallback for
					// unknown tab codes.
					if (isTheFirst)
					{
						defaultCreation = loadComponentSubroutineName;
						isTheFirst = false;
					}
					// For example, group "G" holding component "X" gives: Case &TabCode = !"G" or
					// &TabCode = !"X" or (&TabCode.IsEmpty() and &Tabs.Item(1).Code = !"G"). With
					// no tab code, the child whose tab comes first in &Tabs is the one loaded.
					sb.AppendLine("Case " + string.Join(" or ", codes.Select(tabCode => "&TabCode = !\"" + tabCode + "\"")) + " or (&TabCode.IsEmpty() and &Tabs.Item(1).Code = !\"" + code + "\")");
					sb.AppendLine("Do " + loadComponentSubroutineName);
				}
				// Any &TabCode that no Case matches loads the first child.
				sb.AppendLine("Otherwise");
				sb.AppendLine("Do " + defaultCreation);
				sb.AppendLine("EndCase");
			}
		}

		/// <summary>
		/// Adds a nested group as a single entry in the parent's &amp;Tabs. The tab's link reopens
		/// the entity manager with the usual arguments.
		/// </summary>
		private void AppendLoadTabSubroutine(StringBuilder sb)
		{
			// ORs the load conditions of all components in the subtree, each wrapped in
			// parentheses. Conditions "a", "" and "b" give "(a) or (b)". If every condition is
			// empty, the result is empty and the tab is always added.
			string condition = string.Join(" or ", GetComponents()
				.Select(comp => comp.GetLoadComponentCondition())
				.Where(s => !string.IsNullOrEmpty(s))
				.Select(s => "(" + s + ")"));			
			EntityManagerElement em = GetEntityManager();			
			// The group's tab is added when at least one of its components could load.
			if (!string.IsNullOrEmpty(condition))
			{
				sb.AppendLine("If " + condition);
			}
			sb.AppendLine("&Tab = new()");
			sb.AppendLine("&Tab.Code = \"" + Code + "\"");
			sb.AppendLine("&Tab.Description = " + LanviRa.Utils.Helpers.Strings.DelimitText(Title));
			sb.AppendLine("&Tab.Link = " + em.ObjectName + ".Link(" + em.ArgumentsHelper.GenerateArguments(true) + ")");
			sb.AppendLine("&Tabs.Add(&Tab)");
			if (!string.IsNullOrEmpty(condition))
			{
				sb.AppendLine("EndIf");
			}
		}

		/// <summary>
		/// Cards layout: loads each child, mirrors each child's visibility onto the table cell that
		/// holds it, then shows the group container only if some cell is visible.
		/// </summary>
		private void AppendLoadComponentGroupSubroutineCodeForTableComponentsSection(StringBuilder sb)
		{
			foreach (IGarroTixInstanceElement item in Items)
			{
				if (item is AbstractComponentElement)
				{
					AbstractComponentElement comp = item as AbstractComponentElement;
					sb.AppendLine("Do " + comp.GetLoadComponentSubroutineName());
					sb.AppendLine("If " + comp.GetComponentContainerControlName() + ".Visible = False");					
					// Hiding the cell as well as the child keeps an empty cell from taking space
					// in the row.
					sb.AppendLine(GetComponentCellControlName(item) + ".Visible = False");
					sb.AppendLine("Else");
					sb.AppendLine(GetComponentCellControlName(item) + ".Visible = True");
					sb.AppendLine("EndIf");
				}
				else //ComponentGroup
				{
					ComponentsElement comp = item as ComponentsElement;					
					sb.AppendLine("Do " + comp.GetLoadComponentGroupSubroutineName());
					sb.AppendLine("If " + comp.GetContainerTableControlName() + ".Visible = False");
					sb.AppendLine(GetComponentCellControlName(item) + ".Visible = False");
					sb.AppendLine("Else");
					sb.AppendLine(GetComponentCellControlName(item) + ".Visible = True");
					sb.AppendLine("EndIf");
				}
			}
			// This expression reads the cell visibility set above. It lists every item in Items,
			// so it matches the cells written one per item.
			sb.AppendLine("If " + string.Join(" or ", Items.Select(item => GetComponentCellControlName(item) + ".Visible = True").ToArray()));
			sb.AppendLine(GetContainerTableControlName() + ".Visible = True");
			sb.AppendLine("Else");
			sb.AppendLine(GetContainerTableControlName() + ".Visible = False");
			sb.AppendLine("EndIf");
		}
		#endregion

		#region Web Panel URL Tabs methods

		/// <summary>
		/// Emits a separate layout form, numbered tabsContentFormId, for the first URL tabs group
		/// found on each branch. Each child goes in its own row of a tab container table. Groups
		/// that are not URL tabs only pass the call down. The walk does not go below a URL tabs
		/// group, because nested groups are drawn through AppendAbstractWebForm.
		/// </summary>
		public void AppendURLTabsContent(StringBuilder sb, int tabsFormId, int tabsContentFormId)
		{
			//Generating Web Panels for components being the content of URL tabs (if any)
			if (ComponentDistribution == ComponentDistributionValue.Tabs && TabCodeIncludedInURL)
			{
				// The content lives in its own form instead of the main layout, so a URL-selected
				// tab can show its child apart from the tab strip.
				sb.Append(WebMultiForm.BeginLayoutForm(tabsContentFormId));
				sb.Append(WebLayoutHelper.BeginLayout());
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetTabContainerTableControlName()));					
				foreach (IGarroTixInstanceElement item in Items)
				{
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					if (item is AbstractComponentElement)
					{						
						AbstractComponentElement comp = item as AbstractComponentElement;
						sb.Append(WebLayoutHelper.BeginResponsiveTable(null, comp.GetComponentContainerControlName()));
						sb.Append(WebLayoutHelper.BeginTableRow());
						sb.Append(WebLayoutHelper.BeginTableCell());
						sb.Append(WebLayoutHelper.WebComponent(comp.GetComponentWCControlName(), string.Empty));
						sb.Append(WebLayoutHelper.EndTableCell());
						sb.Append(WebLayoutHelper.EndTableRow());
						sb.Append(WebLayoutHelper.EndResponsiveTable());
					}
					else //ComponentGroup
					{
						(item as ComponentsElement).AppendAbstractWebForm(sb, tabsFormId);
					}
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
				}
				sb.Append(WebLayoutHelper.EndResponsiveTable());
				sb.Append(WebLayoutHelper.EndLayout());
				sb.Append(WebMultiForm.EndLayoutForm());				
			}
			else //navigate to subordinated group
			{
				// Only nested groups can contain URL tabs here, so direct components are skipped.
				foreach (ComponentsElement component  in Components)
				{
					component.AppendURLTabsContent(sb, tabsFormId, tabsContentFormId);
				}
			}
		}
		#endregion

		#region WebPanel methods
		/// <summary>
		/// Writes the layout of this group. Inside a tab page the group is a plain themed table.
		/// Otherwise it is wrapped in the configured component user control, whose Title,
		/// Collapsible and Open values come from this group. The layout body is then chosen by
		/// ComponentDistribution.
		/// </summary>
		public void AppendAbstractWebForm(StringBuilder sb, int tabsFormId)
		{
			// A group shown as a tab page already gets its caption from the tab, so it skips the
			// user control wrapper.
			if (ParentIsTabs())
			{
				sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetContainerTableControlName(), GetContainerTableThemeClass()));
			}
			else
			{
				// Open is the inverse of StartCollapsed. For example, StartCollapsed = true passes
				// Open = false.
				var parameters = new Dictionary<string, object>();
				parameters.Add("Title", this.Title);
				parameters.Add("Collapsible", this.Collapsible);
				parameters.Add("Open", !this.StartCollapsed);
				// && binds tighter than ||. Borders are turned off for Cards with
				// IndependentSections, where each card draws its own frame, and for Tabs or
				// VerticalTabs that have no title or carry the tab code in the URL.
				if (ComponentDistribution == ComponentDistributionValue.Cards && TableGrouping == TableGroupingValue.IndependentSections ||
					(ComponentDistribution == ComponentDistributionValue.Tabs || ComponentDistribution == ComponentDistributionValue.VerticalTabs) &&
					(string.IsNullOrEmpty(Title) || TabCodeIncludedInURL)
				)
				{
					parameters.Add("ShowBorders", false);
				}
				sb.Append(WebLayoutHelper.BeginUserControl(Instance.Model, GetContainerTableControlName(), SELDAZOGeneralSettings.Get(Instance.Model).ComponentUserControlName, parameters));
				sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(GetContainerTableControlName(), "Content"));
			}
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// Only Cards layouts pass ResponsiveSizes. Tabs and link lists use the default sizing.
			sb.Append(WebLayoutHelper.BeginResponsiveTable(ComponentDistribution == ComponentDistributionValue.Cards ? ResponsiveSizes : null, GetContainerCollapsibleSectionControlName(), "Table"));
			switch (ComponentDistribution)
			{
				case ComponentDistributionValue.Cards:
					AppendAbstractWebFormForTableComponentsSection(sb, tabsFormId);
					break;
				case ComponentDistributionValue.Tabs:
				case ComponentDistributionValue.VerticalTabs:
					AppendAbstractWebFormForTabsComponentsSection(sb, tabsFormId);
					break;
				case ComponentDistributionValue.LinkList:
					AppendAbstractWebFormForLinkListSection(sb);
					break;
			}
			sb.Append(WebLayoutHelper.EndResponsiveTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
			// Closes the outer table opened either by BeginResponsiveTable or by the user control
			// slot table, which is why this call comes before EndUserControl.
			sb.Append(WebLayoutHelper.EndTable());
			if (!ParentIsTabs())
			{
				sb.Append(WebLayoutHelper.EndUserControl());
			}
		}

		/// <summary>
		/// Writes one text block per component in the whole subtree, not only direct ones. The text
		/// block names match those that the LinkList load subroutine fills with captions and links.
		/// </summary>
		private void AppendAbstractWebFormForLinkListSection(StringBuilder sb)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginResponsiveTable(null, GetLinkListContainerControlName(), GetLinkListContainerThemeClass()));
			foreach (AbstractComponentElement component in GetComponents())
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				sb.Append(WebLayoutHelper.BeginTableCell());
				sb.Append(WebLayoutHelper.TextBlock(component.GetLinkTextBlockControlName(), null, component.GetDescription()));
				sb.Append(WebLayoutHelper.EndTableCell());
				sb.Append(WebLayoutHelper.EndTableRow());
			}
			sb.Append(WebLayoutHelper.EndTable());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		/// <summary>
		/// Uses the same split as the load code: the layout must match the one that
		/// AppendLoadComponentGroupSubroutineCodeForTabsComponentsSection drives at run time.
		/// </summary>
		private void AppendAbstractWebFormForTabsComponentsSection(StringBuilder sb, int tabsFormId)
		{			
			if (!IsGXTabs()) //Custom Tabs
			{								
				AppendAbstractWebFormForCustomTabs(sb, tabsFormId);
			}
			else //GeneXus Tabs
			{
				AppendAbstractWebFormForGXTabs(sb, tabsFormId);
			}
		}

		/// <summary>
		/// VerticalTabs always uses the "VerticalTabs" class and ignores TabClass, which applies
		/// only to horizontal tabs.
		/// </summary>
		private string GetEffectiveTabClass()
		{
			if (ComponentDistribution == ComponentDistributionValue.VerticalTabs)
			{
				return "VerticalTabs";
			}
			return TabClass;
		}
		/// <summary>
		/// One GeneXus tab page per child, in Items order, so page positions match the HideTab
		/// numbers used in the load code.
		/// </summary>
		private void AppendAbstractWebFormForGXTabs(StringBuilder sb, int tabsFormId)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			sb.Append(WebLayoutHelper.BeginTab(GetControlNameForGXTabs(), GetEffectiveTabClass(), null));
			foreach (IGarroTixInstanceElement item in Items)
			{
				if (item is AbstractComponentElement)
				{
					AbstractComponentElement comp = item as AbstractComponentElement;
					// Component pages are named from the component code and captioned with its
					// description. Group pages below use the group Code and Title.
					sb.Append(WebLayoutHelper.BeginTabPage(GetTabPageControlName(comp.GetCode()), comp.GetDescription()));
					sb.Append(WebLayoutHelper.BeginResponsiveTable(null, comp.GetComponentContainerControlName(), Instance.Settings.Theme.EntityManager.TableComponentWithoutTitleContainer));
					sb.Append(WebLayoutHelper.BeginTableRow());
					sb.Append(WebLayoutHelper.BeginTableCell());
					sb.Append(WebLayoutHelper.WebComponent(comp.GetComponentWCControlName(), null));
					sb.Append(WebLayoutHelper.EndTableCell());
					sb.Append(WebLayoutHelper.EndTableRow());
					sb.Append(WebLayoutHelper.EndResponsiveTable());
					sb.Append(WebLayoutHelper.EndTabPage());
				}
				else //ComponentGroup
				{
					ComponentsElement comp = item as ComponentsElement;
					// The nested group is drawn inside the page. Its ParentIsTabs check is then
					// true, so it skips the user control wrapper.
					sb.Append(WebLayoutHelper.BeginTabPage(GetTabPageControlName(comp.Code), comp.Title));
					comp.AppendAbstractWebForm(sb, tabsFormId);
					sb.Append(WebLayoutHelper.EndTabPage());
				}
			}
			sb.Append(WebLayoutHelper.EndTab());
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());
		}

		/// <summary>
		/// Custom tabs draw only an HTML placeholder here, tied to tabsSectionId. The tab content
		/// comes from the separate URL tabs form, and the tab strip from the TabStrip object.
		/// </summary>
		private void AppendAbstractWebFormForCustomTabs(StringBuilder sb, int tabsSectionId)
		{
			sb.Append(WebLayoutHelper.BeginTableRow());
			sb.Append(WebLayoutHelper.BeginTableCell());
			// The section name includes Code, so each custom tabs group gets its own placeholder.
			sb.Append(WebLayoutHelper.Html(GetControlNameForCustomTabsHTMLSection(), tabsSectionId));
			sb.Append(WebLayoutHelper.EndTableCell());
			sb.Append(WebLayoutHelper.EndTableRow());						
		}

		/// <summary>
		/// Groups the children into rows first, then draws them.
		/// </summary>
		private void AppendAbstractWebFormForTableComponentsSection(StringBuilder sb, int tabsFormId)
		{
			AppendTableComponentsSectionContents(sb, tabsFormId, GetTableStructure());
		}

		/// <summary>
		/// Splits Items into consecutive runs, starting a new run at each child marked NewColumn.
		/// For example, A(other), B(NewColumn), C(other) gives [[A], [B, C]]. A leading NewColumn
		/// child does not create an empty run, and no Items gives an empty list.
		/// </summary>
		private List<List<IGarroTixInstanceElement>> GetTableStructure()
		{
			List<List<IGarroTixInstanceElement>> result = new List<List<IGarroTixInstanceElement>>();
			List<IGarroTixInstanceElement> column = new List<IGarroTixInstanceElement>();
			foreach (IGarroTixInstanceElement item in Items)
			{
				ComponentPosition itemComponentPosition;
				if (item is AbstractComponentElement)
				{
					itemComponentPosition = (item as AbstractComponentElement).GetComponentPosition();
				}
				else
				{
					itemComponentPosition = (item as ComponentsElement).ComponentPosition;
				}

				// The empty check keeps a NewColumn on the first child, or on two children in a
				// row, from adding an empty list.
				if (itemComponentPosition == ComponentPosition.NewColumn && !column.IsEmpty())
				{
					result.Add(column);
					column = new List<IGarroTixInstanceElement>();
				}
				column.Add(item);
			}
			// The last run has no NewColumn after it, so it is added here.
			if (!column.IsEmpty())
			{
				result.Add(column);
			}
			return result;
		}

		/// <summary>
		/// Each inner list is drawn as one table row with one cell per child. The cell names are
		/// the ones that the Cards load subroutine shows and hides.
		/// </summary>
		private void AppendTableComponentsSectionContents(StringBuilder sb, int tabsFormId, List<List<IGarroTixInstanceElement>> table)
		{			
			foreach (List<IGarroTixInstanceElement> items in table)
			{
				sb.Append(WebLayoutHelper.BeginTableRow());
				foreach (IGarroTixInstanceElement item in items)
				{
					// The cell name comes from the child's code, so two children with the same
					// code would share a cell name.
					sb.Append(WebLayoutHelper.BeginTableCell(GetComponentCellControlName(item)));
					if (item is AbstractComponentElement)
					{
						AbstractComponentElement comp = item as AbstractComponentElement;
						var parameters = new Dictionary<string, object>();
						parameters.Add("Title", comp.GetDescription());
						// IsCollapsibleCard and GetStartCollapsed come from the component, so each
						// card sets its own collapse behavior apart from the group.
						parameters.Add("Collapsible", comp.IsCollapsibleCard());
						parameters.Add("Open", !comp.GetStartCollapsed());
						sb.Append(WebLayoutHelper.BeginUserControl(Instance.Model, comp.GetComponentContainerControlName(), SELDAZOGeneralSettings.Get(Instance.Model).ComponentUserControlName, parameters));
						sb.Append(WebLayoutHelper.BeginResponsiveTableForUserControlSlot(comp.GetComponentContainerControlName(), "Content"));
						sb.Append(WebLayoutHelper.BeginTableRow());
						sb.Append(WebLayoutHelper.BeginTableCell());
						sb.Append(WebLayoutHelper.WebComponent(comp.GetComponentWCControlName(), string.Empty));
						sb.Append(WebLayoutHelper.EndTableCell());
						sb.Append(WebLayoutHelper.EndTableRow());
						sb.Append(WebLayoutHelper.EndTable());
						sb.Append(WebLayoutHelper.EndUserControl());						
					}
					else //ComponentGroup
					{
						(item as ComponentsElement).AppendAbstractWebForm(sb, tabsFormId);
					}
					sb.Append(WebLayoutHelper.EndTableCell());
				}
				sb.Append(WebLayoutHelper.EndTableRow());
			}			
		}

		/// <summary>
		/// Collapsible alone is not enough. With Cards and IndependentSections, the default for a
		/// new group, this returns false because each card collapses on its own instead.
		/// </summary>
		private bool IsCollapsible()
		{
			return Collapsible &&
				(TableGrouping == TableGroupingValue.OneSection ||
				 ComponentDistribution == ComponentDistributionValue.Tabs ||
				 ComponentDistribution == ComponentDistributionValue.VerticalTabs ||
				 ComponentDistribution == ComponentDistributionValue.LinkList);
		}

		/// <summary>
		/// True only when the direct parent is a group laid out as Tabs or VerticalTabs. The root
		/// group under an entity manager never matches.
		/// </summary>
		private bool ParentIsTabs()
		{
			return (Parent is ComponentsElement &&
					((Parent as ComponentsElement).ComponentDistribution == ComponentDistributionValue.Tabs || 
					(Parent as ComponentsElement).ComponentDistribution == ComponentDistributionValue.VerticalTabs));
		}

		/// <summary>
		/// Plain Tabs use GeneXus tabs unless the tab code is in the URL. VerticalTabs always do.
		/// For example, Tabs with TabCodeIncludedInURL = true returns false and goes through the
		/// custom tabs path.
		/// </summary>
		internal bool IsGXTabs()
		{
			return ComponentDistribution == ComponentDistributionValue.Tabs && !TabCodeIncludedInURL 
				|| ComponentDistribution == ComponentDistributionValue.VerticalTabs;
		}

		/// <summary>
		/// Lazy pre-order list of the container table names of this group and every nested group,
		/// in the same order as GetComponentGroups.
		/// </summary>
		public IEnumerable<string> GetComponentContainerTables()
		{
			yield return GetContainerTableControlName();
			foreach (ComponentsElement component in Components)
			{
				foreach (string control in component.GetComponentContainerTables())
				{
					yield return control;
				}				
			}
		}

		private string GetComponentIconThemeClass()
		{
			return Instance.Settings.Theme.EntityManager.ComponentIcon;
		}

		private string GetComponentSubtitleThemeClass()
		{
			return Instance.Settings.Theme.EntityManager.ComponentSubtitle;
		}
		private string GetComponentGroupSubtitleThemeClass()
		{
			return Instance.Settings.Theme.EntityManager.ComponentGroupSubtitle;
		}

		/// <summary>
		/// A OneSection group draws its components inside one shared frame, so they get no
		/// container class of their own. Otherwise the class depends on whether the component shows
		/// a title.
		/// </summary>
		internal string GetComponentContainerThemeClass(AbstractComponentElement comp)
		{
			if (TableGrouping != TableGroupingValue.OneSection)
			{
				if (comp.HasTitle())
					return Instance.Settings.Theme.EntityManager.TableComponentContainer;
				else return Instance.Settings.Theme.EntityManager.TableComponentWithoutTitleContainer;
			}
			return null;
		}

		/// <summary>
		/// Returns null for OneSection for the same reason as GetComponentContainerThemeClass.
		/// </summary>
		internal string GetComponentCollapsedContainerThemeClass()
		{
			if (TableGrouping != TableGroupingValue.OneSection)
			{
				return Instance.Settings.Theme.EntityManager.TableCollapsedComponentContainer;
			}
			return null;
		}

		public string GetComponentGroupCollapsedContainerThemeClass()
		{
			return Instance.Settings.Theme.EntityManager.TableCollapsedComponentContainer;
		}

		/// <summary>
		/// Chooses the class for this group's outer table. Cards with OneSection outside tabs, and
		/// LinkList outside tabs, use the titled or untitled container class based on Title. Tabs
		/// inside an IndependentSections parent get the titled class only when Title is set. Every
		/// other case, including unknown distributions, returns null.
		/// </summary>
		public string GetContainerTableThemeClass()
		{
			switch (ComponentDistribution)
			{
				// Cards with IndependentSections return null because each card carries its own
				// container class.
				case ComponentDistributionValue.Cards:
					if (TableGrouping == TableGroupingValue.OneSection && !ParentIsTabs())
					{
						return string.IsNullOrEmpty(Title) ?
							Instance.Settings.Theme.EntityManager.TableComponentWithoutTitleContainer :
							Instance.Settings.Theme.EntityManager.TableComponentContainer;
					}
					return null;
				// A nested tab group that is not itself a tab page gets a frame only when it has a
				// title.
				case ComponentDistributionValue.Tabs:
				case ComponentDistributionValue.VerticalTabs:
					if (!ParentIsTabs() && Parent is ComponentsElement && 
						(Parent as ComponentsElement).TableGrouping == TableGroupingValue.IndependentSections)
					{
						return string.IsNullOrEmpty(Title) ? null : Instance.Settings.Theme.EntityManager.TableComponentContainer;
					}
					return null;
				// Inside tab pages the tab supplies the frame, so null is returned.
				case ComponentDistributionValue.LinkList:
					if (!ParentIsTabs())
					{
						return string.IsNullOrEmpty(Title) ? 
							Instance.Settings.Theme.EntityManager.TableComponentWithoutTitleContainer : 
							Instance.Settings.Theme.EntityManager.TableComponentContainer;
					}
					return null;				
			}
			return null;
		}

		private string GetLinkListContainerThemeClass()
		{
			return "LanviRaTable_LinkListContainer";
		}

		/// <summary>
		/// Reads the code from a component through GetCode and from a group through Code. Any other
		/// child type is treated as a group.
		/// </summary>
		private string GetChildCode(IGarroTixInstanceElement comp)
		{
			if ((comp is AbstractComponentElement))
				return (comp as AbstractComponentElement).GetCode();
			return (comp as ComponentsElement).Code;			
		}

		#endregion

		#region Naming
		/// <summary>
		/// Control names below are built from Code. Layout and event code find the same control
		/// only because both sides build the name the same way, so names must not be changed on one
		/// side only.
		/// </summary>
		private string GetComponentCellControlName(IGarroTixInstanceElement comp)
		{
			return "ComponentCell_" + GetChildCode(comp);
		}

		internal string GetTabPageControlName(string code)
		{
			return "ComponentTab_" + code;
		}

		internal string GetControlNameForGXTabs()
		{
			return "ComponentTabs_" + this.Code;
		}
		
		/// <summary>
		/// Used both as the layout table name and in the generated Visible checks of the parent
		/// group.
		/// </summary>
		public string GetContainerTableControlName()
		{
			return "ComponentsContainer_" + this.Code;
		}
		
		public string GetTabContainerTableControlName()
		{
			return "ComponentsTabContainer_" + this.Code;
		}
		
		public string GetContainerCollapsibleSectionControlName()
		{
			return "ContainerCollapsibleSection_" + this.Code;
		}
		private string GetControlNameForCustomTabsHTMLSection()
		{
			return "Components_" + this.Code + "_TabsSection";
		}
		
		/// <summary>
		/// The quotes are part of the name. For example, Code "G" gives 'LoadComponentGroup_G',
		/// used in both "Sub" and "Do" lines.
		/// </summary>
		public string GetLoadComponentGroupSubroutineName()
		{
			return "'LoadComponentGroup_" + this.Code + "'";
		}
		private string GetLinkListContainerControlName()
		{
			return "LinkListContainer_" + this.Code;
		}
		#endregion

		#region Generated code

		/// <summary>
		/// Calling Initialize here creates the Items collection and hooks the handler that sets
		/// each child's Parent, so children added right after construction are linked to this
		/// group.
		/// </summary>
		public ComponentsElement()
		{
			this.Initialize();
		}

		#region Attributes

		/// <summary>
		/// Each m_IsXDefault flag records whether the matching value was ever set. The setters
		/// clear it, and SaveTo writes only values whose flag is false.
		/// </summary>
		protected string m_ElementName;

		/// <summary>
		/// The Code value builds every control and subroutine name of this group, as the Naming
		/// methods show.
		/// </summary>
		private string m_Code;
		private bool m_IsCodeDefault;

		private string m_Title;
		private bool m_IsTitleDefault;

		private Image m_Icon;
		private KBObjectReference m_IconReference;
		private bool m_IsIconDefault;

		private string m_ComponentDistribution;
		private bool m_IsComponentDistributionDefault;

		private bool m_TabCodeIncludedInURL;
		private bool m_IsTabCodeIncludedInURLDefault;

		private string m_TabClass;
		private bool m_IsTabClassDefault;

		private string m_TableGrouping;
		private bool m_IsTableGroupingDefault;

		private K2BESResponsiveSizes m_ResponsiveSizes;
		private bool m_IsResponsiveSizesDefault;

		private bool m_Collapsible;
		private bool m_IsCollapsibleDefault;

		private bool m_StartCollapsed;
		private bool m_IsStartCollapsedDefault;

		#endregion

		/// <summary>
		/// Resets every value to its default and replaces Items with a new empty collection. Any
		/// children held before are dropped, which LoadFrom relies on when reloading.
		/// </summary>
		public void Initialize()
		{
			this.m_ElementName = "<Unknown>";

			this.m_Code = "";
			this.m_IsCodeDefault = true;

			this.m_Title = "";
			this.m_IsTitleDefault = true;

			this.m_Icon = null;
			this.m_IconReference = null;
			this.m_IsIconDefault = true;

			// Fresh groups use the Cards layout with IndependentSections, for which IsCollapsible
			// returns false.
			this.m_ComponentDistribution = "Cards";
			this.m_IsComponentDistributionDefault = true;

			this.m_TabCodeIncludedInURL = false;
			this.m_IsTabCodeIncludedInURLDefault = true;

			this.m_TabClass = "";
			this.m_IsTabClassDefault = true;

			this.m_TableGrouping = "IndependentSections";
			this.m_IsTableGroupingDefault = true;

			this.m_ResponsiveSizes = null;
			this.m_IsResponsiveSizesDefault = true;

			this.m_Collapsible = false;
			this.m_IsCollapsibleDefault = true;

			this.m_StartCollapsed = false;
			this.m_IsStartCollapsedDefault = true;

			// A new collection is created here, so the ItemAdded handler is attached again each
			// time Initialize runs.
			this.m_Items = new BaseCollection<IGarroTixInstanceElement>();
			// Every Add goes through Items_ItemAdded, which sets the child's Parent or throws for
			// unknown child types.
			m_Items.ItemAdded += new EventHandler<CollectionItemEventArgs<IGarroTixInstanceElement>>(Items_ItemAdded);
		}

		/// <summary>
		/// Taken from the parent chain, so a group with no Parent throws here. Several layout
		/// helpers read Instance.Model and Instance.Settings through this.
		/// </summary>
		public GarroTixInstance Instance
		{
			get
			{
				return Parent.Instance;
			}
		}

		/// <summary>
		/// The null-conditional returns null when Parent is null instead of throwing, unlike the
		/// public Instance property.
		/// </summary>
		GarmeLin.SELDAZO.Common.IK2BInstance GarmeLin.SELDAZO.Common.IK2BInstanceElement.Instance
		{
			get
			{
				return ((GarmeLin.SELDAZO.Common.IK2BInstanceElement)Parent)?.Instance;
			}
		}

		/// <summary>
		/// Casts through object, so asking for a type that the instance is not throws
		/// InvalidCastException.
		/// </summary>
		public TData GetInstance<TData>() where TData : class
		{
			return (TData)(object)Instance;
		}

		private IGarroTixInstanceElement m_Parent;
		/// <summary>
		/// Only code in this assembly can set Parent. Items_ItemAdded does it when a child is
		/// added.
		/// </summary>
		public IGarroTixInstanceElement Parent
		{ 
			get
			{
				return m_Parent;
			}
			internal set
			{
				m_Parent = value;
			}
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Parent
		{
			get
			{
				return Parent;
			}
		}

		GarmeLin.SELDAZO.Common.IK2BInstanceElement GarmeLin.SELDAZO.Common.IK2BInstanceElement.Clone()
		{
			return Clone();
		}

		/// <summary>
		/// Taken from the element name by LoadFrom. It stays "&lt;Unknown&gt;" for groups built in
		/// code, and InternalPatternInstancePartPath then uses that text.
		/// </summary>
		internal string ElementName
		{
			get
			{
				return m_ElementName;
			}
		}

		/// <summary>
		/// Setting Code marks it non-default, even when the new value equals the old one, so SaveTo
		/// will write it.
		/// </summary>
		public string Code
		{
			get
			{
				return m_Code;
			}
			set
			{
				m_Code = value;
				m_IsCodeDefault = false;
			}

		}

		public string Title
		{
			get
			{
				return m_Title;
			}
			set
			{
				m_Title = value;
				m_IsTitleDefault = false;
			}

		}

		/// <summary>
		/// The image is resolved from its stored reference through the instance model on first
		/// read, then cached. After LoadFrom only the reference is set, so this lazy step brings
		/// the image in.
		/// </summary>
		public Image Icon
		{
			get
			{
				// Resolving needs Instance, so it works only once the group is in the tree.
				if (this.m_Icon == null && m_IconReference != null)
				{
					m_Icon = (Image)m_IconReference.GetKBObject(this.Instance.Model);
				}
				return m_Icon;
			}
			set
			{
				m_Icon = value;
				// The setter keeps the reference in step with the image, and passing null clears
				// both.
				m_IconReference = (value != null ? new KBObjectReference(value) : null);
				m_IsIconDefault = false;
			}

		}

		/// <summary>
		/// Reading IconName can trigger the lazy load in Icon.
		/// </summary>
		public string IconName
		{
			get
			{
				return ((Icon == null) ? null : Icon.Name);
			}
		}

		public string ComponentDistribution
		{
			get
			{
				return m_ComponentDistribution;
			}
			set
			{
				m_ComponentDistribution = value;
				m_IsComponentDistributionDefault = false;
			}

		}

		public bool TabCodeIncludedInURL
		{
			get
			{
				return m_TabCodeIncludedInURL;
			}
			set
			{
				m_TabCodeIncludedInURL = value;
				m_IsTabCodeIncludedInURLDefault = false;
			}

		}

		public string TabClass
		{
			get
			{
				return m_TabClass;
			}
			set
			{
				m_TabClass = value;
				m_IsTabClassDefault = false;
			}

		}

		public string TableGrouping
		{
			get
			{
				return m_TableGrouping;
			}
			set
			{
				m_TableGrouping = value;
				m_IsTableGroupingDefault = false;
			}

		}

		public K2BESResponsiveSizes ResponsiveSizes
		{
			get
			{
				return m_ResponsiveSizes;
			}
			set
			{
				m_ResponsiveSizes = value;
				m_IsResponsiveSizesDefault = false;
			}

		}

		public bool Collapsible
		{
			get
			{
				return m_Collapsible;
			}
			set
			{
				m_Collapsible = value;
				m_IsCollapsibleDefault = false;
			}

		}

		public bool StartCollapsed
		{
			get
			{
				return m_StartCollapsed;
			}
			set
			{
				m_StartCollapsed = value;
				m_IsStartCollapsedDefault = false;
			}

		}

		/// <summary>
		/// Each read builds a new read-only list of the matching children in Items order. Adding to
		/// it does not reach Items. Use Add or the AddX methods.
		/// </summary>
		public IBaseCollection<GeneralElement> Generals
		{
			get
			{
				IBaseCollection<GeneralElement> result = new BaseCollection<GeneralElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is GeneralElement)
					{
						result.Add((GeneralElement)item);
					}
				}
				return result.AsReadOnly();
			}
		}


		public IBaseCollection<ParalelTransactionElement> ParalelTransactions
		{
			get
			{
				IBaseCollection<ParalelTransactionElement> result = new BaseCollection<ParalelTransactionElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is ParalelTransactionElement)
					{
						result.Add((ParalelTransactionElement)item);
					}
				}
				return result.AsReadOnly();
			}
		}


		public IBaseCollection<SubWorkWithElement> SubWorkWiths
		{
			get
			{
				IBaseCollection<SubWorkWithElement> result = new BaseCollection<SubWorkWithElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is SubWorkWithElement)
					{
						result.Add((SubWorkWithElement)item);
					}
				}
				return result.AsReadOnly();
			}
		}


		public IBaseCollection<UserDefinedElement> UserDefineds
		{
			get
			{
				IBaseCollection<UserDefinedElement> result = new BaseCollection<UserDefinedElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is UserDefinedElement)
					{
						result.Add((UserDefinedElement)item);
					}
				}
				return result.AsReadOnly();
			}
		}


		public IBaseCollection<HistoryComponentElement> HistoryComponents
		{
			get
			{
				IBaseCollection<HistoryComponentElement> result = new BaseCollection<HistoryComponentElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is HistoryComponentElement)
					{
						result.Add((HistoryComponentElement)item);
					}
				}
				return result.AsReadOnly();
			}
		}


		public IBaseCollection<ComponentsElement> Components
		{
			get
			{
				IBaseCollection<ComponentsElement> result = new BaseCollection<ComponentsElement>();
				foreach (IGarroTixInstanceElement item in m_Items)
				{
					if (item is ComponentsElement)
					{
						result.Add((ComponentsElement)item);
					}
				}
				return result.AsReadOnly();
			}
		}


		/// <summary>
		/// The live list of all children in order. Each of the typed collections is a filtered view
		/// of it.
		/// </summary>
		public IBaseCollection<IGarroTixInstanceElement> Items
		{
			get
			{
				return m_Items;
			}
		}


		public IEnumerator<IGarroTixInstanceElement> GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return m_Items.GetEnumerator();
		}

		/// <summary>
		/// The child's Parent is set by Items_ItemAdded. A child type that is not in that handler's
		/// list throws a PatternInstanceException.
		/// </summary>
		public void Add(IGarroTixInstanceElement item)
		{
			this.m_Items.Add(item);
		}

		/// <summary>
		/// Each AddX method creates a child, adds it through Items so its Parent is set, and
		/// returns it for more setup.
		/// </summary>
		public GeneralElement AddGeneral()
		{
			GeneralElement item = new GeneralElement();
			m_Items.Add(item);
			return item;
		}

		public GeneralElement AddGeneral(string name)
		{
			GeneralElement item = new GeneralElement(name);
			m_Items.Add(item);
			return item;
		}

		/// <summary>
		/// Returns the first General whose Name matches, or the default result of Find when none
		/// matches.
		/// </summary>
		public GeneralElement FindGeneral(string name)
		{
			return Generals.Find(delegate(GeneralElement generalElement) { return generalElement.Name == name; });
		}

		private void Generals_ItemAdded(Object sender, CollectionItemEventArgs<GeneralElement> e)
		{
			e.Data.Parent = this;
		}

		public ParalelTransactionElement AddParalelTransaction()
		{
			ParalelTransactionElement item = new ParalelTransactionElement();
			m_Items.Add(item);
			return item;
		}

		public ParalelTransactionElement AddParalelTransaction(string code)
		{
			ParalelTransactionElement item = new ParalelTransactionElement(code);
			m_Items.Add(item);
			return item;
		}

		public ParalelTransactionElement FindParalelTransaction(string code)
		{
			return ParalelTransactions.Find(delegate(ParalelTransactionElement paralelTransactionElement) { return paralelTransactionElement.Code == code; });
		}

		private void ParalelTransactions_ItemAdded(Object sender, CollectionItemEventArgs<ParalelTransactionElement> e)
		{
			e.Data.Parent = this;
		}

		public SubWorkWithElement AddSubWorkWith()
		{
			SubWorkWithElement item = new SubWorkWithElement();
			m_Items.Add(item);
			return item;
		}

		public SubWorkWithElement AddSubWorkWith(string code)
		{
			SubWorkWithElement item = new SubWorkWithElement(code);
			m_Items.Add(item);
			return item;
		}

		public SubWorkWithElement FindSubWorkWith(string code)
		{
			return SubWorkWiths.Find(delegate(SubWorkWithElement subWorkWithElement) { return subWorkWithElement.Code == code; });
		}

		private void SubWorkWiths_ItemAdded(Object sender, CollectionItemEventArgs<SubWorkWithElement> e)
		{
			e.Data.Parent = this;
		}

		public UserDefinedElement AddUserDefined()
		{
			UserDefinedElement item = new UserDefinedElement();
			m_Items.Add(item);
			return item;
		}

		public UserDefinedElement AddUserDefined(string code)
		{
			UserDefinedElement item = new UserDefinedElement(code);
			m_Items.Add(item);
			return item;
		}

		public UserDefinedElement FindUserDefined(string code)
		{
			return UserDefineds.Find(delegate(UserDefinedElement userDefinedElement) { return userDefinedElement.Code == code; });
		}

		private void UserDefineds_ItemAdded(Object sender, CollectionItemEventArgs<UserDefinedElement> e)
		{
			e.Data.Parent = this;
		}

		public HistoryComponentElement AddHistoryComponent()
		{
			HistoryComponentElement item = new HistoryComponentElement();
			m_Items.Add(item);
			return item;
		}

		public HistoryComponentElement AddHistoryComponent(string code)
		{
			HistoryComponentElement item = new HistoryComponentElement(code);
			m_Items.Add(item);
			return item;
		}

		public HistoryComponentElement FindHistoryComponent(string code)
		{
			return HistoryComponents.Find(delegate(HistoryComponentElement historyComponentElement) { return historyComponentElement.Code == code; });
		}

		private void HistoryComponents_ItemAdded(Object sender, CollectionItemEventArgs<HistoryComponentElement> e)
		{
			e.Data.Parent = this;
		}

		public ComponentsElement AddComponents()
		{
			ComponentsElement item = new ComponentsElement();
			m_Items.Add(item);
			return item;
		}

		private void Components_ItemAdded(Object sender, CollectionItemEventArgs<ComponentsElement> e)
		{
			e.Data.Parent = this;
		}

		/// <summary>
		/// Sets the Parent of every supported child type. Any other type throws, which limits the
		/// children a group can have.
		/// </summary>
		private void Items_ItemAdded(Object sender, CollectionItemEventArgs<IGarroTixInstanceElement> e)
		{
			if (e.Data is GeneralElement)
			{
				((GeneralElement)e.Data).Parent = this;
			}
			else if (e.Data is ParalelTransactionElement)
			{
				((ParalelTransactionElement)e.Data).Parent = this;
			}
			else if (e.Data is SubWorkWithElement)
			{
				((SubWorkWithElement)e.Data).Parent = this;
			}
			else if (e.Data is UserDefinedElement)
			{
				((UserDefinedElement)e.Data).Parent = this;
			}
			else if (e.Data is HistoryComponentElement)
			{
				((HistoryComponentElement)e.Data).Parent = this;
			}
			else if (e.Data is ComponentsElement)
			{
				((ComponentsElement)e.Data).Parent = this;
			}
			else
			{
				// The exception names the unexpected child type and this class.
				throw new PatternInstanceException(string.Format("An object of an unexpected type {0} was added as child of {1}.", e.Data.GetType(), this.GetType()));
			}
		}

		private string m_InternalPath;

		/// <summary>
		/// Set from the element during LoadFrom and again at the end of SaveTo.
		/// </summary>
		public string InternalPath
		{
			get
			{
				return m_InternalPath;
			}
			internal set
			{
				m_InternalPath = value;
			}
		}

		/// <summary>
		/// Rebuilds this group from a pattern instance element: checks the element, resets all
		/// values and children, reads each attribute with its default flag, loads each known child
		/// type recursively, then reads ComponentPosition.
		/// </summary>
		internal void LoadFrom(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}

			// InternalPath is copied before the type check, so it changes even when the element
			// type is wrong and the call throws.
			this.InternalPath = element.InternalPath;

			// Only elements of type "Components" can be loaded. Any other type throws before any
			// value changes.
			if (element.Type != "Components")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be loaded from elements of type '{1}'", this.GetType().FullName, "Components"));
			}

			// Clears earlier values and children, so loading twice does not duplicate children.
			Initialize();

			m_ElementName = element.Name;

			this.m_Code = element.Attributes.GetPropertyValue<string>("code");
			// Each default flag comes from the element itself, so a value that was never set there
			// stays unsaved on the next SaveTo.
			this.m_IsCodeDefault = element.Attributes.IsPropertyDefault("code");

			this.m_Title = element.Attributes.GetPropertyValue<string>("title");
			this.m_IsTitleDefault = element.Attributes.IsPropertyDefault("title");

			// Only the icon reference is read here. The Icon getter resolves the image later.
			this.m_IconReference = element.Attributes.GetPropertyValue<KBObjectReference>("iconReference");
			this.m_IsIconDefault = element.Attributes.IsPropertyDefault("icon");

			this.m_ComponentDistribution = element.Attributes.GetPropertyValue<string>("componentDistribution");
			this.m_IsComponentDistributionDefault = element.Attributes.IsPropertyDefault("componentDistribution");

			this.m_TabCodeIncludedInURL = element.Attributes.GetPropertyValue<bool>("tabCodeIncludedInURL");
			this.m_IsTabCodeIncludedInURLDefault = element.Attributes.IsPropertyDefault("tabCodeIncludedInURL");

			this.m_TabClass = element.Attributes.GetPropertyValue<string>("tabClass");
			this.m_IsTabClassDefault = element.Attributes.IsPropertyDefault("tabClass");

			this.m_TableGrouping = element.Attributes.GetPropertyValue<string>("tableGrouping");
			this.m_IsTableGroupingDefault = element.Attributes.IsPropertyDefault("tableGrouping");

			this.m_ResponsiveSizes = element.Attributes.GetPropertyValue<K2BESResponsiveSizes>("responsiveSizes");
			this.m_IsResponsiveSizesDefault = element.Attributes.IsPropertyDefault("responsiveSizes");

			this.m_Collapsible = element.Attributes.GetPropertyValue<bool>("collapsible");
			this.m_IsCollapsibleDefault = element.Attributes.IsPropertyDefault("collapsible");

			this.m_StartCollapsed = element.Attributes.GetPropertyValue<bool>("startCollapsed");
			this.m_IsStartCollapsedDefault = element.Attributes.IsPropertyDefault("startCollapsed");

			// Children are added in the element's order, and that order decides layout order, tab
			// positions and HideTab numbers. Child names outside the six cases are skipped.
			foreach (PatternInstanceElement child in element.Children)
			{
				string childName = child.Name;
				switch (childName)
				{
					case "general":
						{
							GeneralElement childElement = new GeneralElement();
							childElement.LoadFrom(child);
							Add(childElement);
							break;
						}
					case "paralelTransaction":
						{
							ParalelTransactionElement childElement = new ParalelTransactionElement();
							childElement.LoadFrom(child);
							Add(childElement);
							break;
						}
					case "subWorkWith":
						{
							SubWorkWithElement childElement = new SubWorkWithElement();
							childElement.LoadFrom(child);
							Add(childElement);
							break;
						}
					case "userDefined":
						{
							UserDefinedElement childElement = new UserDefinedElement();
							childElement.LoadFrom(child);
							Add(childElement);
							break;
						}
					case "historyComponent":
						{
							HistoryComponentElement childElement = new HistoryComponentElement();
							childElement.LoadFrom(child);
							Add(childElement);
							break;
						}
					case "components":
						{
							ComponentsElement childElement = new ComponentsElement();
							childElement.LoadFrom(child);
							Add(childElement);
							break;
						}
				}
			}
			// Runs after the children are loaded, so ComponentPosition is the last value set.
			OnLoadedFrom(element);
		}
		/// <summary>
		/// ComponentPosition is read through a shared property helper from the same attributes, not
		/// from a dedicated field.
		/// </summary>
		private void OnLoadedFrom(PatternInstanceElement element)
		{
			this.ComponentPosition = ComponentPositionProperty.Instance.GetValue(element.Attributes);
		}
		/// <summary>
		/// Writes this group back into a pattern instance element: checks the element, clears it,
		/// writes non-default attributes, then saves each child under its matching element name in
		/// Items order.
		/// </summary>
		internal void SaveTo(PatternInstanceElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("element");
			}
			if (element.Type != "Components")
			{
				throw new PatternInstanceException(string.Format("Objects of class '{0}' can only be saved to elements of type '{1}'", this.GetType().FullName, "Components"));
			}

			// Clears the element before writing, so it ends up holding only what this method
			// writes.
			element.Initialize();

			// The serializing flag is set silently for the whole save and reset at the end. The
			// attribute writes happen while it is set.
			element.Attributes.SilentSetPropertyValue("PatternInstanceElementIsSerializing", true);
			this.SaveAttribute(element, "code", m_Code, this.m_IsCodeDefault);

			this.SaveAttribute(element, "title", m_Title, this.m_IsTitleDefault);

			this.SaveAttribute(element, "iconReference", m_IconReference, m_IsIconDefault);

			this.SaveAttribute(element, "componentDistribution", m_ComponentDistribution, this.m_IsComponentDistributionDefault);

			this.SaveAttribute(element, "tabCodeIncludedInURL", m_TabCodeIncludedInURL, this.m_IsTabCodeIncludedInURLDefault);

			this.SaveAttribute(element, "tabClass", m_TabClass, this.m_IsTabClassDefault);

			this.SaveAttribute(element, "tableGrouping", m_TableGrouping, this.m_IsTableGroupingDefault);

			this.SaveAttribute(element, "responsiveSizes", m_ResponsiveSizes, this.m_IsResponsiveSizesDefault);

			this.SaveAttribute(element, "collapsible", m_Collapsible, this.m_IsCollapsibleDefault);

			this.SaveAttribute(element, "startCollapsed", m_StartCollapsed, this.m_IsStartCollapsedDefault);

			// Children are written in Items order with the same names that LoadFrom reads, so
			// saving then loading keeps both order and types.
			foreach (IGarroTixInstanceElement item in m_Items)
			{
				if (item is GeneralElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("general");
					((GeneralElement)item).SaveTo(child);
				}
				else if (item is ParalelTransactionElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("paralelTransaction");
					((ParalelTransactionElement)item).SaveTo(child);
				}
				else if (item is SubWorkWithElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("subWorkWith");
					((SubWorkWithElement)item).SaveTo(child);
				}
				else if (item is UserDefinedElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("userDefined");
					((UserDefinedElement)item).SaveTo(child);
				}
				else if (item is HistoryComponentElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("historyComponent");
					((HistoryComponentElement)item).SaveTo(child);
				}
				else if (item is ComponentsElement)
				{
					PatternInstanceElement child = element.Children.AddNewElement("components");
					((ComponentsElement)item).SaveTo(child);
				}
			}
			// InternalPath is taken from the element only after a successful save.
			this.InternalPath = element.InternalPath;
			element.Attributes.SilentResetProperty("PatternInstanceElementIsSerializing");
		}

		/// <summary>
		/// Skips values that are default or null, so the stored element lists only what was set.
		/// </summary>
		private void SaveAttribute(PatternInstanceElement element, string attName, object attValue, bool isAttDefault)
		{
			if (!isAttDefault && attValue != null)
			{
				element.Attributes.SilentSetPropertyValue(attName, attValue);
			}
		}


		/// <summary>
		/// Copies each value through its setter, so every Is*Default flag on the clone is false and
		/// a later SaveTo writes every non-null value. Children are cloned deeply, and adding them
		/// sets their Parent to the clone.
		/// </summary>
		public ComponentsElement Clone()
		{
			ComponentsElement clone = new ComponentsElement();
			clone.Code = Code;
			clone.Title = Title;
			clone.Icon = Icon;
			clone.ComponentDistribution = ComponentDistribution;
			clone.TabCodeIncludedInURL = TabCodeIncludedInURL;
			clone.TabClass = TabClass;
			clone.TableGrouping = TableGrouping;
			clone.ResponsiveSizes = ResponsiveSizes;
			clone.Collapsible = Collapsible;
			clone.StartCollapsed = StartCollapsed;
			// Enumerating this walks Items, so the children keep their order.
			foreach (IGarroTixInstanceElement item in this)
			{
				clone.Add(item.Clone());
			}
			return clone;
		}

		IGarroTixInstanceElement IGarroTixInstanceElement.Clone()
		{
			return Clone();
		}
		/// <summary>
		/// Follows a path one step at a time. The first segment is parsed into a selector and an
		/// index and removed, which changes the caller's list, and the rest is passed to the chosen
		/// child. An empty path returns this group.
		/// </summary>
		internal object GetElement(List<string> path)
		{
			if (path.Count == 0) { return this; }
			string selector;
			int index;
			// The index counts within the typed collection named by the selector, not within
			// Items. For example, selector "components" with index 1 picks the second nested
			// group, even if other items come between them.
			GarroTixInstance.ParseChildPath(path[0], out selector, out index);
			// Removing the segment before recursing means each level sees only the rest of the
			// path.
			path.RemoveAt(0);
			switch (selector)
			{
				case "general":
					// An index outside the collection breaks out of the switch and returns null
					// instead of throwing.
					if (Generals != null && index >= 0 && index < Generals.Count) { return Generals[index].GetElement(path); }
					break;
				case "paralelTransaction":
					if (ParalelTransactions != null && index >= 0 && index < ParalelTransactions.Count) { return ParalelTransactions[index].GetElement(path); }
					break;
				case "subWorkWith":
					if (SubWorkWiths != null && index >= 0 && index < SubWorkWiths.Count) { return SubWorkWiths[index].GetElement(path); }
					break;
				case "userDefined":
					if (UserDefineds != null && index >= 0 && index < UserDefineds.Count) { return UserDefineds[index].GetElement(path); }
					break;
				case "historyComponent":
					if (HistoryComponents != null && index >= 0 && index < HistoryComponents.Count) { return HistoryComponents[index].GetElement(path); }
					break;
				case "components":
					if (Components != null && index >= 0 && index < Components.Count) { return Components[index].GetElement(path); }
					break;
				default:
					// Only an unknown selector throws. An out-of-range index returns null.
					throw new PatternInstanceException(string.Format("Child '{0}' not found in '{1}'.", selector, this.GetType()));
			}
			// Reached only when a known selector had an index out of range.
			return null;
		}
		#endregion
		/// <summary>
		/// Created by Initialize. Every child of this group is stored here, and the typed
		/// collections read from it.
		/// </summary>
		private BaseCollection<IGarroTixInstanceElement> m_Items;
		/// <summary>
		/// Returns the same fixed label for every group, whatever its Code or Title.
		/// </summary>
		public override string ToString()
		{
			return "Component Group";
		}
	}
}
