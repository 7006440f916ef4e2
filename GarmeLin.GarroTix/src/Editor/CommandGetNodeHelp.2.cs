/*
 * Decides which help page to open for the pattern-instance element the editor command is acting
 * on. The element's Type string is mapped to a numeric page id, or to -1 when the type has no
 * page. Query and Exec each call GetNodePageId on the current BaseElement, so the command is
 * enabled exactly when a mapping exists. Running it turns the id into a link through the WikiLinks
 * helper and passes that link to Process.Start. The mapping keeps no state, so both calls agree as
 * long as the element's Type, and for attributes its parent's Type, stay the same between them.
 */
using System.Runtime.CompilerServices;
using Artech.Common.Framework.Commands;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Helpers;
using Artech.Packages.Patterns.Custom;
using Artech.Packages.Patterns.Objects;
using GarmeLin.GarroTix.Resources;

namespace GarmeLin.GarroTix.Editor
{
	/// <summary>
	/// Keeps no fields of its own; on every call it reads the element to work on from the inherited
	/// BaseElement.
	/// </summary>
	internal class CommandGetNodeHelp : PatternEditorCommand
	{
		/// <summary>
		/// The caption comes from the Messages resources rather than from a literal in code.
		/// </summary>
		public override string Text
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return Messages.CmdGetNodeHelp; }
		}

		#region Overrides

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Query(CommandData cmdData, CommandStatus status)
		{
			// The lookup is repeated on each status query, so the enabled state follows whatever
			// element is current at that moment; -1 is the only value that means no help page.
			int id = GetNodePageId(BaseElement);
			status.State = (id != -1) ? CommandState.Enabled : CommandState.Disabled;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public override void Exec(CommandData cmdData)
		{
			// Exec does not depend on Query having run first: it computes the id again and does
			// nothing when the id is -1.
			int id = GetNodePageId(BaseElement);

			if (id != -1)
			{
				// The page id becomes a link through the WikiLinks helper, and that string goes
				// directly to Process.Start, which hands it to the shell to open.
				string urlHelp = LanviRaPatternsConstants.WikiLinks.GetLinkForPageId(id);
				System.Diagnostics.Process.Start(urlHelp);
			}
		}

		#endregion

		#region Private Methods

		/// <summary>
		/// Maps an element type name to a help page id in two steps: a switch on the string length,
		/// then a switch on one character at a position chosen per length. A full, case-sensitive
		/// comparison is the only thing that returns an id, so a name that merely shares the length
		/// and key character falls through to -1. Several names share one id, for example Tab and
		/// TabFilter, or Columns and ColumnsFilters.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private int GetNodePageId(PatternInstanceElement baseElement)
		{
			string ipe = baseElement.Type;

			// A null Type skips all matching and yields -1.
			if (ipe != null)
			{
				int len = ipe.Length;
				char c;

				switch (len)
				{
					// Tab is the only three-letter name, so no character switch is needed at this
					// length.
					case 3:
						if (ipe == "Tab")
						{
							return 19978;
						}
						break;
					case 4:
						c = ipe[0];
						switch (c)
						{
							case 'L':
								if (ipe == "Link")
								{
									return 20492;
								}
								break;
							case 'R':
								if (ipe == "Rule")
								{
									return 20511;
								}
								break;
							case 'T':
								if (ipe == "Tabs")
								{
									return 19924;
								}
								break;
						}
						break;
					case 5:
						c = ipe[0];
						switch (c)
						{
							case 'E':
								if (ipe == "Event")
								{
									return 20516;
								}
								break;
							case 'G':
								if (ipe == "Group")
								{
									return 19922;
								}
								break;
							case 'M':
								if (ipe == "Modes")
								{
									return 21984;
								}
								break;
							case 'O':
								if (ipe == "Order")
								{
									return 20011;
								}
								break;
							case 'R':
								if (ipe == "Rules")
								{
									return 20510;
								}
								break;
						}
						break;
					case 6:
						c = ipe[0];
						switch (c)
						{
							case 'A':
								if (ipe == "Action")
								{
									return 20556;
								}
								break;
							case 'C':
								if (ipe == "Column")
								{
									return 19990;
								}
								break;
							case 'E':
								if (ipe == "Events")
								{
									return 20513;
								}
								break;
							case 'F':
								if (ipe == "Filter")
								{
									return 20000;
								}
								break;
							case 'O':
								if (ipe == "Orders")
								{
									return 20002;
								}
								break;
						}
						break;
					case 7:
						c = ipe[0];
						switch (c)
						{
							case 'A':
								if (ipe == "Actions")
								{
									return 20544;
								}
								break;
							case 'C':
								if (ipe == "Columns")
								{
									return 19923;
								}
								break;
							case 'G':
								if (ipe == "General")
								{
									return 20480;
								}
								break;
							case 'P':
								if (ipe == "PopOver")
								{
									return 21604;
								}
								break;
						}
						break;
					case 8:
						c = ipe[0];
						switch (c)
						{
							case 'A':
								if (ipe == "Argument")
								{
									return 20430;
								}
								break;
							case 'C':
								if (ipe == "Calendar")
								{
									return 22536;
								}
								break;
							case 'I':
								if (ipe == "Instance")
								{
									return 20477;
								}
								break;
							case 'V':
								if (ipe == "Variable")
								{
									return 20006;
								}
								break;
							case 'W':
								if (ipe == "WorkWith")
								{
									return 20446;
								}
								break;
						}
						break;
					case 9:
						// Nine-letter names are told apart by the character at index 2, because
						// Attribute and Arguments share a first letter: 'Attribute'[2] is 't' and
						// 'Arguments'[2] is 'g'.
						c = ipe[2];
						switch (c)
						{
							case 'b':
								if (ipe == "TabFilter")
								{
									return 19978;
								}
								break;
							case 'g':
								if (ipe == "Arguments")
								{
									return 20414;
								}
								break;
							case 'r':
								if (ipe == "Parameter")
								{
									return 20506;
								}
								break;
							case 't':
								if (ipe == "Attribute")
								{
									// Attribute is the only type whose page depends on its
									// position in the tree. If the parent's Type is Attributes it
									// gets one id; any other parent gives a second id. The parent
									// is read through BaseElement rather than baseElement, and
									// both callers pass BaseElement, so the two name the same
									// element.
									if (BaseElement.Parent.Type == "Attributes")
									{
										return 20007;
									}
									return 19988;
								}
								break;
							case 'x':
								if (ipe == "FixedData")
								{
									return 20485;
								}
								break;
						}
						break;
					case 10:
						c = ipe[0];
						switch (c)
						{
							case 'A':
								if (ipe == "Attributes")
								{
									return 20551;
								}
								break;
							case 'C':
								if (ipe == "Components")
								{
									return 20540;
								}
								break;
							case 'P':
								if (ipe == "Parameters")
								{
									return 20505;
								}
								break;
						}
						break;
					case 11:
						// Eleven-letter names are keyed on index 3. UserDefined and QueryObject
						// both have 'r' there, so that branch tries both strings in turn.
						c = ipe[3];
						switch (c)
						{
							case 'W':
								if (ipe == "SubWorkWith")
								{
									return 20479;
								}
								break;
							case 'i':
								if (ipe == "ActionGroup")
								{
									return 20557;
								}
								break;
							case 'r':
								if (ipe == "UserDefined")
								{
									return 20541;
								}
								if (ipe == "QueryObject")
								{
									return 21394;
								}
								break;
							case 'm':
								if (ipe == "FormSection")
								{
									return 20527;
								}
								break;
							case 't':
								if (ipe == "ControlInfo")
								{
									return 20028;
								}
								break;
							case 's':
								if (ipe == "TabsFilters")
								{
									return 19924;
								}
								break;
							case 'n':
								if (ipe == "Transaction")
								{
									return 20435;
								}
								break;
							case 'p':
								if (ipe == "SimpleOrder")
								{
									return 21037;
								}
								break;
						}
						break;
					case 12:
						// Twelve-letter names are keyed on index 5, for example 'GroupFilters'[5]
						// is 'F' and 'CalendarView'[5] is 'd'.
						c = ipe[5];
						switch (c)
						{
							case 'F':
								if (ipe == "GroupFilters")
								{
									return 19922;
								}
								break;
							case 'a':
								if (ipe == "TabularModes")
								{
									return 20500;
								}
								break;
							case 'd':
								if (ipe == "CalendarView")
								{
									return 22535;
								}
								break;
							case 'e':
								if (ipe == "DataSelector")
								{
									return 20507;
								}
								break;
							case 'm':
								if (ipe == "WebComponent")
								{
									return 20530;
								}
								break;
							case 'n':
								if (ipe == "ColumnFilter")
								{
									return 19990;
								}
								break;
							case 't':
								if (ipe == "PromptInItem")
								{
									return 20481;
								}
								break;
						}
						break;
					case 13:
						// Thirteen-letter names are keyed on index 6: 'LayoutContent'[6] is 'C',
						// 'EntityManager'[6] is 'M' and 'SDTDefinition'[6] is 'i'.
						c = ipe[6];
						switch (c)
						{
							case 'C':
								if (ipe == "LayoutContent")
								{
									return 20896;
								}
								break;
							case 'M':
								if (ipe == "EntityManager")
								{
									return 20448;
								}
								break;
							case 'S':
								if (ipe == "EntitySummary")
								{
									return 21605;
								}
								break;
							case 'i':
								if (ipe == "SDTDefinition")
								{
									return 20525;
								}
								break;
							case 'p':
								if (ipe == "LineSeparator")
								{
									return 19917;
								}
								break;
						}
						break;
					case 14:
						c = ipe[0];
						switch (c)
						{
							case 'C':
								if (ipe == "ColumnsFilters")
								{
									return 19923;
								}
								break;
							case 'L':
								if (ipe == "LayoutVariable")
								{
									return 20899;
								}
								break;
							case 'O':
								if (ipe == "OrderAttribute")
								{
									return 20056;
								}
								break;
						}
						break;
					case 15:
						c = ipe[0];
						switch (c)
						{
							case 'A':
								if (ipe == "AdvancedFilters")
								{
									return 20593;
								}
								break;
							case 'F':
								if (ipe == "FilterAttribute")
								{
									return 20008;
								}
								break;
						}
						break;
					case 16:
						if (ipe == "LayoutAttributes")
						{
							return 19925;
						}
						break;
					case 17:
						c = ipe[0];
						switch (c)
						{
							case 'A':
								if (ipe == "AttributesSection")
								{
									return 20582;
								}
								break;
							case 'S':
								if (ipe == "SDTItemDefinition")
								{
									return 20526;
								}
								break;
						}
						break;
					case 18:
						c = ipe[0];
						switch (c)
						{
							case 'P':
								if (ipe == "ParalelTransaction")
								{
									return 20501;
								}
								break;
							case 'V':
								if (ipe == "VariableDefinition")
								{
									return 20522;
								}
								break;
						}
						break;
					case 19:
						if (ipe == "VariablesDefinition")
						{
							return 20520;
						}
						break;
					case 20:
						c = ipe[0];
						switch (c)
						{
							case 'B':
								if (ipe == "BusinessAnalysisView")
								{
									return 21393;
								}
								break;
							case 'L':
								if (ipe == "LineSeparatorFilters")
								{
									return 19917;
								}
								break;
						}
						break;
					case 21:
						if (ipe == "VariableInFormSection")
						{
							return 19986;
						}
						break;
					case 23:
						if (ipe == "AttributesInFormSection")
						{
							return 19925;
						}
						break;
					case 27:
						c = ipe[0];
						switch (c)
						{
							case 'B':
								if (ipe == "BusinessComponentDefinition")
								{
									return 20524;
								}
								break;
							case 'G':
								// This name and the 31-letter name in the next case both map to
								// the same page id.
								if (ipe == "GeneXus90WaringInConversion")
								{
									return 20504;
								}
								break;
						}
						break;
					case 31:
						if (ipe == "GeneXus90ErrorToFixInConversion")
						{
							return 20504;
						}
						break;
				}
			}

			// Reached for a null Type, for a length with no case, for a key character with no
			// case, or when the full comparison fails; both callers treat -1 as no help page.
			return -1;
		}

		#endregion Private Methods
	}
}
