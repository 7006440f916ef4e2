/*
 * Builds the generated source for one component of an entity manager: subclasses supply the code,
 * condition, titles, called object and arguments, and this class writes If/EndIf, Sub/EndSub and
 * assignment lines into a StringBuilder. Every control and variable name is derived from
 * GetCode(), so the tab-loading code, the load subroutine, the lazy-load wrapper and the
 * dynamic-title code all refer to the same names. The Start and End helpers must be called as
 * pairs, each End getting the flag its Start returned, because the blocks a Start opens are closed
 * only by its End.
 */
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using GarmeLin.SELDAZO.Common;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Attribute = Artech.Genexus.Common.Objects.Attribute;

namespace GarmeLin.GarroTix
{
    public abstract class AbstractComponentElement
    {

        public bool IsConditional
        {
            get
            {
                // GetCondition must not return null because Trim is called on it; a condition that
                // is only whitespace counts as no condition.
                return !String.IsNullOrEmpty(this.GetCondition().Trim());
            }
        }

        public abstract string GetCode();

        public abstract string GetCondition();

        public abstract bool ShouldCheckConditionInForEach();

        public abstract string GetSecurityCondition();

        public abstract String GetDescription();

        public abstract String GetTitleExpression();

        public abstract Attribute GetTitleAttribute();

        public abstract string GetObjectName();

        public abstract string GetWebComponentArguments();

        public abstract ComponentPosition GetComponentPosition();

        public virtual string GetComponentQualifiedName()
        {
            // The name is qualified against the module of the components element's parent object,
            // unlike the TabbedView link, which uses GetCalledObjectModule.
            return ModuleHelper.GetQualifiedName(GetComponentsElement().Instance.ParentObject, GetObjectName());
        }
        public EntityManagerElement EntityManagerElement
        {
			get
			{
				return GetComponentsElement().GetEntityManager();
			}
        }
        public abstract ComponentsElement GetComponentsElement();

        public bool HasTitle()
        {
            return HasDynamicTitle() || !String.IsNullOrEmpty(this.GetDescription());
        }

        public bool HasDynamicTitle()
        {
            return !String.IsNullOrEmpty(this.GetTitleExpression()) || this.GetTitleAttribute() != null;
        }
        public abstract Transaction GetRelatedTransaction();

        public string GetLoadComponentCondition()
        {
            // Holds at most two parts. For example, security condition "&IsAuthorized" and code
            // "Orders" give "&IsAuthorized and &ConditionFlag_Orders". With neither part the
            // result is empty, and callers then emit no If.
            List<string> conditions = new List<string>(2);
            string securityCondition = GetSecurityCondition();
            if (!String.IsNullOrEmpty(securityCondition))
            {
                conditions.Add(securityCondition);
            }
            if (IsConditional)
            {
                conditions.Add("&" + GetConditionFlagVariableName());
            }
            return String.Join(" and ", conditions);
        }

        public void AppendLoadTabVariableCode(StringBuilder sb)
        {
            // The condition is computed once so that the If written here and the EndIf written at
            // the end are either both present or both absent.
            string condition = GetLoadComponentCondition();


            if (!String.IsNullOrEmpty(condition))
            {
                sb.AppendLine("If " + condition);
            }
            
            // Only under "DefinedInComponents" is the code also added to the available-components
            // collection, inside the same condition as the tab.
            if (GetComponentsElement().GetEntityManager().GetComponentsUIGenerationEffectiveValue() == "DefinedInComponents")
            {
                sb.AppendLine("&" + this.EntityManagerElement.GetAvailableComponentsVariableName() + ".Add(!\"" + this.GetCode() + "\")");
            }
            sb.AppendLine("&Tab = new()");
            sb.AppendLine("&Tab.Code = !\"" + this.GetCode() + "\"");

            // A static description is written as a delimited literal. A dynamic title reads the
            // variable declared by DefineVariableForDynamicTitle.
            if (!HasDynamicTitle())
            {
                sb.AppendLine("&Tab.Description = " + LanviRa.Utils.Helpers.Strings.DelimitText(this.GetDescription()));
            }
            else
            {
                sb.AppendLine("&Tab.Description = &" + this.GetDynamicTitleVariableName());
            }
            // Only the "TabbedView" value sets a web component on the tab, qualified with the
            // module from GetCalledObjectModule.
            if (GetComponentsElement().GetEntityManager().GetComponentsUIGenerationEffectiveValue() == "TabbedView")
            {
                sb.AppendLine("&Tab.WebComponent = " + ModuleHelper.GetQualifiedName(GetCalledObjectModule(), this.GetObjectName()) + ".Link(" + this.GetWebComponentArguments() + ")");
            }
            // The tab link points back to the entity manager object itself, with the arguments its
            // ArgumentsHelper generates.
            sb.AppendLine("&Tab.Link = " + this.EntityManagerElement.ObjectName + ".Link(" + EntityManagerElement.ArgumentsHelper.GenerateArguments(true) + ")");
            sb.AppendLine("&Tab.ComponentType = K2BComponentType." + this.GetComponentType());
            Transaction trn = this.GetRelatedTransaction();
            if (trn != null)
            {
                sb.AppendLine("&Tab.RelatedTransaction = !\"" + trn.QualifiedName + "\"");
            }
            sb.AppendLine("&Tabs.Add(&Tab)");
            if (!String.IsNullOrEmpty(condition))
            {
                sb.AppendLine("EndIf");
            }
        }

        protected virtual Module GetCalledObjectModule()
        {
            return EntityManagerElement.Instance.ParentObject.Module;
        }

        public virtual void AppendLoadComponentSubroutineCode(StringBuilder sb)
        {
            // With the "LinkList" distribution no subroutine is written at all.
            if (GetComponentsElement().ComponentDistribution != "LinkList")
            {
                bool hasConditions = AppendLoadComponentSubroutineStart(sb);

                // In insert mode the container is hidden and no web component is created.
                sb.AppendLine("If &Mode <> K2BTrnMode.Insert");
                sb.AppendLine(GetComponentContainerControlName() + ".Visible = True");
                bool isIncludedInGXTabs = AppendLazyLoadCodeStart(sb);
                // Every "&Mode" in the argument text is replaced. For example, "&Mode,
                // &CustomerId" becomes "K2BTrnMode.Display, &CustomerId", so the embedded
                // component always opens in display mode.
                sb.AppendLine(GetComponentWCControlName() + ".Object = " + GetComponentQualifiedName() + ".Create(" + GetWebComponentArguments().Replace("&Mode", "K2BTrnMode.Display") + ")");
                AppendLazyLoadCodeEnd(sb, isIncludedInGXTabs);
                sb.AppendLine("Else");
                sb.AppendLine(GetComponentContainerControlName() + ".Visible = False");
                sb.AppendLine("EndIf");
                AppendLoadComponentSubroutineEnd(sb, hasConditions);
            }
        }

        /// <summary>
        /// The flag comes from AppendLazyLoadCodeStart, which also returns true for a collapsible
        /// card, so both cases close the same way. The loaded flag is set in the inner If, the Else
        /// puts in a placeholder object, and the two EndIf lines close the inner If and then "If
        /// not &amp;IsLoaded_…".
        /// </summary>
        protected void AppendLazyLoadCodeEnd(StringBuilder sb, bool isIncludedInGXTabs)
        {
            if(isIncludedInGXTabs)
            {
                sb.AppendLine("&" + GetIsLoadedVariableName()+ " = True");
                sb.AppendLine("Else");
                sb.AppendLine(GetComponentWCControlName() + ".Object = LanviRaComponentPlaceHolder.Create()");
                sb.AppendLine("EndIf");//End if first if
                sb.AppendLine("EndIf");//End of the tabpage selected control or card open
            }
        }

        protected bool AppendLazyLoadCodeStart(StringBuilder sb)
        {
            bool isIncludedInGXTabs = IsIncludedInGXTabs();
            bool isCollapsibleCard = IsCollapsibleCard();
            // Lazy loading applies only inside GX tabs or a collapsible card. Otherwise nothing is
            // opened and false tells the End method to write nothing.
            if (isIncludedInGXTabs || isCollapsibleCard)
            {
                sb.AppendLine("If not &" + GetIsLoadedVariableName());
                if (isIncludedInGXTabs)
                {
                    var tabTuples = GetParentTabCodes();
                    // Each enclosing tab control contributes one clause that holds when its active
                    // page is this component's page or still empty. Two levels give
                    // "(A.ActivePageControlName = !"P1" or A.ActivePageControlName = "") and
                    // (B…)".
                    string selectedTabCondition = string.Join(" and ", tabTuples.Select(tabCode => "(" + tabCode.Parent + ".ActivePageControlName = !\"" + tabCode.ParentTabPageControlName + "\" or " + tabCode.Parent + ".ActivePageControlName = \"\")"));
                    sb.AppendLine("If " + selectedTabCondition);
                    // Inside that If, each enclosing tab control's active page is set to the page
                    // on the path to this component.
                    foreach (var pair in tabTuples)
                    {
                        sb.AppendLine(pair.Parent + ".ActivePageControlName = !\"" + pair.ParentTabPageControlName + "\"");
                    }
                }
                else if (isCollapsibleCard)
                {
                    sb.AppendLine("If " + GetComponentContainerControlName() + ".Open = True");
                }
                return true;
            }
            return false;
        }

        internal void DefineVariableForDynamicTitle(IDictionary<string, string> varDefinitions)
        {
            // The dynamic title variable is declared as character with length 20.
            Helper.AddVariable(varDefinitions, GetDynamicTitleVariableName(), Artech.Genexus.Common.Helpers.Variables.Basic(GetDynamicTitleVariableName(), LanviRa.Utils.Variables.DefaultDescription, eDBType.CHARACTER, 20));
        }

        internal bool IsCollapsibleCard()
        {
            var containersParent = GetComponentsElement();
            // A collapsible card additionally requires IsCollapsible. IsCard checks only the
            // distribution and grouping.
            return containersParent.ComponentDistribution == "Cards" && containersParent.TableGrouping == "IndependentSections" && IsCollapsible();
        }

        private bool IsCard()
        {
            var containersParent = GetComponentsElement();
            return containersParent.ComponentDistribution == "Cards" && containersParent.TableGrouping == "IndependentSections";
        }

        /// <summary>
        /// The hasConditions flag comes from AppendLoadComponentSubroutineStart. When it is set,
        /// the Else branch hides the container whenever the load condition fails.
        /// </summary>
        protected void AppendLoadComponentSubroutineEnd(StringBuilder sb, bool hasConditions)
        {
            if (hasConditions)
            {
                sb.AppendLine("Else");
                sb.AppendLine(GetComponentContainerControlName() + ".Visible = False");
                sb.AppendLine("EndIf");
            }
            sb.AppendLine("EndSub");
        }

       protected bool AppendLoadComponentSubroutineStart(StringBuilder sb)
        {
            sb.AppendLine("Sub " + GetLoadComponentSubroutineName());
            string condition = GetLoadComponentCondition();
            if (!String.IsNullOrEmpty(condition))
            {
                sb.AppendLine("If " + condition);
            }
            // The code is left out of the available-components list only for the "Tabs"
            // distribution with the tab code included in the URL.
            if (GetComponentsElement().ComponentDistribution != "Tabs" || !GetComponentsElement().TabCodeIncludedInURL)
            {
                sb.AppendLine("&" + this.EntityManagerElement.GetAvailableComponentsVariableName() + ".Add(!\"" + this.GetCode() + "\")");
            }
            return !String.IsNullOrEmpty(condition);
        }

        internal void AppendVariableForComponentDynamicTitleInitializationCode(StringBuilder sb)
        {
            // A title expression takes precedence. Otherwise GetTitleAttribute is dereferenced, so
            // this is meant for components where HasDynamicTitle is true. A non-string attribute
            // is converted with ToString().
            if (!String.IsNullOrEmpty(GetTitleExpression()))
            {
                sb.AppendLine("&" + GetDynamicTitleVariableName() + " = " + GetTitleExpression());
            }
            else if (GetTitleAttribute().IsStringITypedObject())
            {
                sb.AppendLine("&" + GetDynamicTitleVariableName() + " = " + GetTitleAttribute().Name);
            }
            else
            {
                sb.AppendLine("&" + GetDynamicTitleVariableName() + " = " + GetTitleAttribute().Name + ".ToString()");
            }
        }

        internal void AppendDynamicTitleUpdateCode(StringBuilder sb)
        {
            // Only cards get their Title replaced, and an empty dynamic value leaves the existing
            // title in place.
            if (IsCard())
            {
            sb.AppendLine("If not &" + GetDynamicTitleVariableName() + ".IsEmpty()");
            sb.AppendLine(GetComponentContainerControlName() + ".Title = &" + GetDynamicTitleVariableName());
            sb.AppendLine("EndIf");
            }
        }

        /// <summary>
        /// The walk starts at this component's own container and moves up through parents that are
        /// ComponentsElement, so tuples are ordered innermost first. The first tuple uses this
        /// component's code. Each later tuple names an ancestor tab control and takes the page name
        /// from the child element with the child's own code. Index is the position in the parent's
        /// Items and is -1 if absent.
        /// </summary>
        internal List<(string Parent, string ParentTabPageControlName, int Index)> GetParentTabCodes()
        {
            var tuples = new List<(string Parent, string ParentTabPageControlName, int Index)>();
            var currentContainersElement = GetComponentsElement();
            if (currentContainersElement.IsGXTabs())
            {
                tuples.Add((currentContainersElement.GetControlNameForGXTabs(), currentContainersElement.GetTabPageControlName(this.GetCode()), currentContainersElement.Items.IndexOf(this as IGarroTixInstanceElement)));
            }
            while (currentContainersElement.Parent is ComponentsElement parentContainersElement)
            {
                if (parentContainersElement.IsGXTabs())
                {
                    tuples.Add((parentContainersElement.GetControlNameForGXTabs(), currentContainersElement.GetTabPageControlName(currentContainersElement.Code), parentContainersElement.Items.IndexOf(currentContainersElement)));
                }
                currentContainersElement = parentContainersElement;
            }
            return tuples;
        }

        internal bool IsIncludedInGXTabs()
        {
            var currentContainersElement = GetComponentsElement();
            // Stops at the first tab container found or when a Parent is not a ComponentsElement.
            while (currentContainersElement != null)
            {
                if (currentContainersElement.IsGXTabs())
                {
                    return true;
                }
                currentContainersElement = currentContainersElement.Parent as ComponentsElement;
            }
            return false;
        }

        public string GetLoadComponentSubroutineName()
        {
            // Every name is built from the code. Code "Orders" gives 'LoadComponent_Orders' here,
            // and ComponentContainer_Orders, ConditionFlag_Orders, IsLoaded_Orders,
            // DynamicTitle_Orders and ComponentLink_Orders below.
            return "'LoadComponent_" + GetCode() + "'";
        }

        public string GetComponentWCControlName()
        {
            return ControlNames.ComponentWebComponent(GetCode());
        }

        public string GetComponentContainerControlName()
        {
            return "ComponentContainer_" + GetCode();
        }
        public string GetConditionFlagVariableName()
        {
            return "ConditionFlag_" + GetCode();
        }
        public string GetIsLoadedVariableName()
        {
            return "IsLoaded_" + GetCode();
        }

        public abstract string GetComponentType();

        public string GetDynamicTitleVariableName()
        {
            return "DynamicTitle_" + GetCode();
        }

        public string GetLinkTextBlockControlName()
        {
            return "ComponentLink_" + GetCode();
        }

        public abstract bool IsCollapsible();

        public abstract bool GetStartCollapsed();

        public abstract Image GetComponentIconImage();
    }
}
