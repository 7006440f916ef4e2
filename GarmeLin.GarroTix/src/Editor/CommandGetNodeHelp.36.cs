/*
 * Turns the currently selected pattern element into a help link and opens it. Both Query and Exec
 * pass this.BaseElement to GetNodePageId, which maps the element's Type string to a numeric page
 * id, with -1 meaning no help page. Query enables the command only when an id exists. Exec asks
 * LanviRaPatternsConstants.WikiLinks.GetLinkForPageId for the link and hands it to Process.Start.
 */
using System;
using Jalnora.Packages.Patterns.Custom;
using System.CodeDom;
using System.Diagnostics;
using Jalnora.Common.Framework.Commands;
using Jalnora.Common.Framework.Selection;
using Jalnora.SELDAZO.Common.Helpers;


namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Editor command that offers help for the selected node; it keeps no state of its own and
	/// recomputes the page id from BaseElement on every call.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		public override string Text 
		{
			get
			{
				return GarmeLin.GarroTix.Resources.Messages.CmdGetNodeHelp;
			}
		}

		/// <summary>
		/// Each read calls ToBitmap on the help icon, so every access yields a new Bitmap rather
		/// than a cached one.
		/// </summary>
		public override System.Drawing.Image Image
		{
			get
			{
				return Jalnora.SELDAZO.Common.Resources.HelpIcon.ToBitmap();
			}
		}


		/// <summary>
		/// The command is Enabled only when the selected element's type has a page id; -1 from
		/// GetNodePageId leaves it Disabled.
		/// </summary>
		public override void Query(CommandData cmdData, CommandStatus status)
		{
            int pageId = this.GetNodePageId(this.BaseElement);
			status.State = (pageId != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		public override void Exec(CommandData cmdData)
		{
            // The id is looked up again here rather than reused from Query, so this method depends
            // only on the current BaseElement.
            int pageId = this.GetNodePageId(this.BaseElement);
            // The -1 check is repeated so that a call made while the command is disabled does
            // nothing instead of building a link for a missing page.
            if (pageId != -1)
            {
                Process.Start(LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(pageId));
            }
		}

        /// <summary>
        /// Chooses the result from baseElement.Type alone, except for "Attribute", which also reads
        /// the parent's Type. Any type not listed, and the ControlInfo value types, return -1.
        /// </summary>
        private int GetNodePageId(Jalnora.Packages.Patterns.Objects.PatternInstanceElement baseElement)
        {
            String elementType = baseElement.Type;

            switch (elementType)
            {
                case "Instance":
                    return 20477;
                case "Arguments":
                    return 20414;
                case "Argument":
                    return 20430;

                // Several types share a page: "Action" and "ActionInCombo" both give 20556, while
                // "ComboAction" gets its own id.
                case "Action":
                    return 20556;
                case "ActionInCombo":
                    return 20556;
                case "ComboAction":
                    return 20557;
                case "Actions":
                    return 20544;

                // The same "Attribute" type gives different pages depending on context. Under a
                // parent of type "Attributes" it returns 20007; under any other parent, for
                // example "Filter", it returns 19988.
                case "Attribute":
                    {
                        String parentType = baseElement.Parent.Type;
                        if (parentType == "Attributes")
                            return 20007;
                        else
                            return 19988;
                    }
                case "Attributes":
                    return 20551;
                case "ControlInfo":
                    return 20028;
                // These two types fall through to -1 and are treated exactly like an unknown type,
                // so the command is disabled for them.
                case "ControlInfoValues":
                case "ControlInfoValue":
                    return -1;

                case "Filter":
                    return 20000;
                case "FilterAttribute":
                    return 20008;
                case "PromptInItem":
                    return 20481;
                // Each plain layout type and its "...Filters" counterpart share one page. For
                // example, "Tab" and "TabFilter" both give 19978.
                case "Group":
                case "GroupFilters":
                    return 19922;
                case "Tabs":
                case "TabsFilters":
                    return 19924;
                case "Tab":
                case "TabFilter":
                    return 19978;
                case "Columns":
                case "ColumnsFilters":
                    return 19923;
                case "Column":
                case "ColumnFilter":
                    return 19990;
                case "FixedData":
                    return 20485;
                case "Link":
                    return 20492;
                case "Modes":
                    return 20496;
                case "TabularModes":
                    return 20500;
                case "Order":
                    return 20011;
                case "Orders":
                    return 20002;
                case "OrderAttribute":
                    return 20056;
                case "Parameter":
                    return 20506;
                case "Parameters":
                    return 20505;
                case "VariablesDefinition":
                    return 20520;
                case "SDTItemDefinition":
                    return 20526;
                case "BusinessComponentDefinition":
                    return 20524;
                case "VariableDefinition":
                    return 20522;
                case "SDTDefinition":
                    return 20525;
                case "WorkWith":
                    return 20446;
                case "SubWorkWith":
                    return 20479;
                case "DataSelector":
                    return 20507;
                case "General":
                    return 20480;
                case "ParalelTransaction":
                    return 20501;
                case "UserDefined":
                    return 20541;
                case "Components":
                    return 20540;
                case "Transaction":
                    return 20435;
                case "EntityManager":
                    return 20448;
                case "Variable":
                    return 20006;
                case "Rule":
                    return 20511;
                case "Rules":
                    return 20510;
                case "Event":
                    return 20516;
                case "Events":
                    return 20513;
                case "FormSection":
                    return 20527;
                case "WebComponent":
                    return 20530;
                case "AttributesSection":
                    return 20582;
                case "LayoutAttributes":
                case "AttributesInFormSection":
                    return 19925;
                case "VariableInFormSection":
                    return 19986;
                case "LineSeparatorFilters":
                case "LineSeparator":
                    return 19917;
                case "GeneXus90ErrorToFixInConversion":
                case "GeneXus90WaringInConversion":
                    return 20504;
                case "AdvancedFilters":
                    return 20593;
                case "SimpleOrder":
                    return 21037;
                case "LayoutContent":
                    return 20896;
                case "LayoutVariable":
                    return 20899;
                case "BusinessAnalysisView":
                    return 21393;
                case "QueryObject":
                    return 21394;
                case "PopOver":
                    return 21604;
                case "EntitySummary":
                    return 21605;

                // Any type string not matched above, including a case or spelling difference,
                // yields -1, which disables the command.
                default:
                    return -1;
            }
        }

	}
}
