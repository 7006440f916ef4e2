/*
 * Migrates the web panels of a model that the web panel designer generator produces and that still
 * use a non-responsive web form. It freezes a backup version first and skips any panel whose form
 * root is GxMultiForm. Every other panel goes through six passes: four comment out event and rule
 * lines that touch certain control properties, one swaps empty line separators for groups, and one
 * marks forms with user regions dirty. A panel is saved only if some pass reports a change, and a
 * failed save writes a debug text file. At the end the modified and failed panels are listed.
 */
using Artech.Architecture.Common.Helpers;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Artech.Udm.Framework;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace LanviRa.KBUtilities.MigrationUtils
{
	/// <summary>
	/// Converts the non-responsive web panels of a model and reports per panel what changed or
	/// failed in the shared SELDAZOOutput section.
	/// </summary>
	static public class MigrationFromHTMLUtils
	{

		/// <summary>
		/// Convenience overload that gives the migration a fresh error list the caller never sees,
		/// so only the returned flag tells whether any panel failed.
		/// </summary>
		public static bool ExecuteMigrationFromNonResponsiveKB(KBModel model)
		{
			List<KBObject> panelsWithErrors = new List<KBObject>();
			return ExecuteMigrationFromNonResponsiveKB(model, panelsWithErrors);
		}

		/// <summary>
		/// Returns true when panelsWithErrors is non-empty at the end, so true means failure. The
		/// caller-owned list is only appended to, never cleared, so entries it held before the call
		/// also make the result true.
		/// </summary>
		public static bool ExecuteMigrationFromNonResponsiveKB(KBModel model, List<KBObject> panelsWithErrors)
		{
			List<EntityKey> migratedPanels = new List<EntityKey>();
			SELDAZOOutput.Clear();
			SELDAZOOutput.StartSection("Migration from non responsive KB");
			var backupName = $"Migrate from non RWD KB Backup - {DateTime.Now}";
			SELDAZOOutput.Message("Creating current version backup. Backup name: " + backupName);
			// The freeze runs before any panel is touched, so the backup version holds the state
			// from before the migration.
			KBVersionHelper.FreezeModel(backupName, "Freeze automatico", Context.ActiveKbVersion);
			SELDAZOOutput.Message("Backup completed");

			foreach (KBObject webPanel in FormDesignerPart.GetObjects(Constants.WebPanelDesignerGeneratorGUID, model))
			{
				try
				{
					WebPanel wp = webPanel as WebPanel;
					XmlDocument doc = new XmlDocument();
					doc.LoadXml(wp.WebForm.EditableContent);
					// A GxMultiForm root marks the panel as responsive already, so it is left
					// unchanged and does not count as migrated or failed.
					if (doc.DocumentElement.Name == "GxMultiForm")
					{
						SELDAZOOutput.Message($"{webPanel.QualifiedName} contains a responsive web form, skipping");
					}
					else
					{
						bool actionsPerformed = false;
						SELDAZOOutput.Message($"{webPanel.QualifiedName} contains a non-responsive web form, processing...");
						// Each pass is called before the `||`, so all six always run; writing
						// `actionsPerformed || Pass(wp)` would short-circuit and skip the later
						// passes once one of them reports a change.
						actionsPerformed = CheckLabelTextblocksUsageInEventsAndRules(wp) || actionsPerformed;
						actionsPerformed = GetColumnsReferenceUsageInEventsAndRules(wp) || actionsPerformed;
						actionsPerformed = CheckPagingControlReferencesInEventsAndRules(wp) || actionsPerformed;
						actionsPerformed = UpdateEmptyLineSeparatorNodes(wp) || actionsPerformed;
						actionsPerformed = ForceSaveForPanelsWithUCs(wp) || actionsPerformed;
						actionsPerformed = CheckDefaultNamedControlsReferences(wp) || actionsPerformed;

						if (actionsPerformed)
						{
							try
							{
								// The save happens only after all passes, so events, rules and
								// form changes are written together. A failure here is handled by
								// the inner catch, so the panel is added to the error list once
								// and a debug file is written.
								wp.Save();
								migratedPanels.Add(wp.Key);
							}
							catch (Exception e)
							{
								SELDAZOOutput.Error($"Could not save {webPanel.QualifiedName}");
								SELDAZOOutput.Error(e);
								panelsWithErrors.Add(wp);
								SaveWebPanelConversionDebugInfo(wp, e);
							}
						}
						else
						{
							SELDAZOOutput.Message($"{webPanel.QualifiedName} was not modified, no further actions are necessary.");
						}
					}
				}
				catch (Exception e)
				{
					SELDAZOOutput.Error($"Could not process {webPanel.QualifiedName}");
					SELDAZOOutput.Error(e);
					panelsWithErrors.Add(webPanel);
				}
			}

			if (migratedPanels.Any())
			{
				// Keys were stored, so each object is fetched again from the model to get its name
				// for the summary.
				SELDAZOOutput.Message($"Modified panels: {string.Join(", ", migratedPanels.Select(k => KBObject.Get(model, k).QualifiedName))}");
			}
			if (panelsWithErrors.Any())
			{
                SELDAZOOutput.Error($"Panels with error: {string.Join(", ", panelsWithErrors.Select(k => k.QualifiedName))}");
			}
			SELDAZOOutput.EndSection();
			return panelsWithErrors.Any();
		}

		private static bool CheckDefaultNamedControlsReferences(WebPanel w) 
		{ 
			bool actionsPerformed = false;
			FormDesignerPart part = w.Parts.Get<FormDesignerPart>();
			// Builds 60 candidate names, Table0..Table29 and Textblock0..Textblock29, and keeps
			// only those that no node in the form uses as its InternalName. The query is deferred,
			// so the form nodes are read again each time the sequence is enumerated.
			IEnumerable<string> columnReferencesToComment = Enumerable.Range(0, 30).SelectMany(i => new string[] { $"Table{i}", $"Textblock{i}" })
				.Where(s => part.GetNodesCollection(true).All(n => n.InternalName != s));

			// Events and rules share one flag through ref. The helper only ever sets it to true,
			// so a hit in either source marks the panel as changed.
			w.Events.Source = CommentDefaultNamedControlReferencesInSource(w, ref actionsPerformed, columnReferencesToComment, w.Events.Source);
			w.Rules.Source = CommentDefaultNamedControlReferencesInSource(w, ref actionsPerformed, columnReferencesToComment, w.Rules.Source);
			return actionsPerformed; 
		}

		private static string CommentDefaultNamedControlReferencesInSource(WebPanel w, ref bool actionsPerformed, IEnumerable<string> columnReferencesToComment, string source)
		{
			// The case-insensitive pre-check avoids running the regexes and logging a warning when
			// no candidate property is mentioned. Because of it, the flag is set even when the
			// only matches are on lines that are already commented out.
			if (columnReferencesToComment.Any(t => source.IndexOf(t + ".Visible", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				source.IndexOf(t + ".Align", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				source.IndexOf(t + ".Caption", StringComparison.InvariantCultureIgnoreCase) >= 0))
			{
				foreach (string t in columnReferencesToComment)
				{
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Visible") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Align") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Caption") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}
				actionsPerformed = true;
				SELDAZOOutput.Warning($"{w.QualifiedName} contained references default named controls in event code, they were commented. A developer should test/check this web panel after migration.");
			}
			return source;
		}

		/// <summary>
		/// Dumps the form, events and rules that failed to save, plus the exception when one is
		/// given, to a text file in the KB folder named after the panel. An existing file with that
		/// name is overwritten.
		/// </summary>
		private static void SaveWebPanelConversionDebugInfo(WebPanel w, Exception e)
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("Debug information for the conversion of web panel " + w.QualifiedNameString);
			sb.AppendLine();
			sb.AppendLine("Tried to save the object with the contents shown below.");
			sb.AppendLine("WebForm:");
			sb.AppendLine(w.WebForm.EditableContent);
			sb.AppendLine();
			sb.AppendLine("Events:");
			sb.AppendLine(w.Events.Source);
			sb.AppendLine();
			sb.AppendLine("Rules:");
			sb.AppendLine(w.Rules.Source);

			if (e != null)
			{
                sb.AppendLine("Exception:");
                sb.AppendLine(e.Message);
				sb.AppendLine(e.StackTrace);
			}
			SELDAZOOutput.Warning("Could not save object " + w.QualifiedNameString + ". Debug info saved in " + Path.Combine(w.Model.KB.Location, "K2BConversion_" + w.QualifiedNameString + ".txt"));
			File.WriteAllText(Path.Combine(w.Model.KB.Location, "K2BConversion_" + w.QualifiedNameString + ".txt"), sb.ToString());
		}

		/// <summary>
		/// Returns true whenever the form has any UserRegion node, even if no source was changed.
		/// Setting Dirty makes the later Save write the form part as well. Only event source is
		/// searched here, and only for .Visible references.
		/// </summary>
		private static bool ForceSaveForPanelsWithUCs(WebPanel w)
		{
			//check for user region nodes & mentions in the events and rules
			if (w.Parts.Get<FormDesignerPart>().SelectElements("//UserRegion").Any())
			{
				IEnumerable<string> columnReferencesToComment = w.Parts.Get<FormDesignerPart>().SelectElements("//UserRegion")
					.Select(n => n.InternalName);

				if (columnReferencesToComment.Any(t => w.Events.Source.IndexOf(t + ".Visible", StringComparison.InvariantCultureIgnoreCase) >= 0))
				{
					string source = w.Events.Source;
					foreach (string t in columnReferencesToComment)
					{
						source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Visible") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					}
					w.Events.Source = source;
					SELDAZOOutput.Warning($"{w.QualifiedName} contains references to user regions in event code. They were commented and should be checked manually.");
				}
				//force part save, since we may not change it
				w.Parts.Get<FormDesignerPart>().Dirty = true;
				SELDAZOOutput.Warning($"{w.QualifiedName} contains user region nodes. Their contents were migrated, but they should be checked manually.");
				return true;
			}
			return false;
		}


		private static bool UpdateEmptyLineSeparatorNodes(WebPanel w)
		{
			bool actionsPerformed = false;
			FormDesignerPart frmPart = w.Parts.Get<FormDesignerPart>();
			// The empty-child test decides the replacement: separators that have children are left
			// as they are.
			foreach (LineSeparatorNode node in frmPart.SelectElements("//LineSeparator").OfType<LineSeparatorNode>())
			{
				if (!node.Children.Any())
				{
					//node is empty, replace it by a group (which we will set up empty)
					BaseDesignerNode parent = node.Parent;
					// The replacement keeps the separator's internal name, so code that refers to
					// the control by name still resolves. It also takes the separator's label as
					// its caption.
					GroupNode repl = new GroupNode(parent, frmPart);
					repl.InternalName = node.InternalName;
					repl.Caption = node.Label;

					// The index is read before the removal so the group is inserted at the
					// position the separator held.
					int index = node.Index;
					parent.RemoveChild(node);
					parent.AddNewChild(repl, index, true);
					SELDAZOOutput.Warning($"{w.QualifiedName} contained an empty Line Separator node ({node.InternalName}), it was replaced by a Group node. A developer should test/check this web panel after migration.");
					actionsPerformed = true;
				}
			}

			return actionsPerformed;
		}

		private static bool GetColumnsReferenceUsageInEventsAndRules(WebPanel w)
		{
			bool actionsPerformed = false;

			//Get all the columns internal names

			IEnumerable<string> columnReferencesToComment = w.Parts.Get<FormDesignerPart>().SelectElements("//Columns")
				.Select(n => n.InternalName);


			w.Events.Source = CommentColumnReferencesInSource(w, ref actionsPerformed, columnReferencesToComment, w.Events.Source);
			w.Rules.Source = CommentColumnReferencesInSource(w, ref actionsPerformed, columnReferencesToComment, w.Rules.Source);
			return actionsPerformed;
		}

		private static string CommentColumnReferencesInSource(WebPanel w, ref bool actionsPerformed, IEnumerable<string> columnReferencesToComment, string source)
		{
			if (columnReferencesToComment.Any(t => source.IndexOf(t + ".Visible", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				source.IndexOf(t + ".Align", StringComparison.InvariantCultureIgnoreCase) >= 0))
			{
				foreach (string t in columnReferencesToComment)
				{
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*)" + Regex.Escape(t + ".Visible"), "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//${2}" + t + "_MainColumnsTable.Visible", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*)" + Regex.Escape(t + ".Align"), "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//${2}" + t + "_MainColumnsTable.Align", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}
				actionsPerformed = true;
				SELDAZOOutput.Warning($"{w.QualifiedName} contained references to columns in event code, they were commented. A developer should test/check this web panel after migration.");
			}
			return source;
		}

		private static bool CheckLabelTextblocksUsageInEventsAndRules(WebPanel w)
		{
			bool actionsPerformed = false;
			//Get all the textblocks names to evaluate

			IEnumerable<string> textblocksReferencesToComment = w.Parts.Get<FormDesignerPart>().SelectElements("//Attribute | //Variable | //SDTVariable")
				.Select(n => "TextBlock_var_" + n.InternalName);

			w.Events.Source = CommentTextblocksMentionsInSource(w, ref actionsPerformed, textblocksReferencesToComment, w.Events.Source);
			w.Rules.Source = CommentTextblocksMentionsInSource(w, ref actionsPerformed, textblocksReferencesToComment, w.Rules.Source);
			return actionsPerformed;

		}

		private static string CommentTextblocksMentionsInSource(WebPanel w, ref bool actionsPerformed, IEnumerable<string> textblocksToComment, string source)
		{
			if (textblocksToComment.Any(t => source.IndexOf(t + ".Visible", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				source.IndexOf(t + ".Caption", StringComparison.InvariantCultureIgnoreCase) >= 0))
			{
				foreach (string t in textblocksToComment)
				{
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Visible") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Caption") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}
				actionsPerformed = true;
				SELDAZOOutput.Warning($"{w.QualifiedName} contained references to textblocks in event code, they were commented. A developer should test/check this web panel after migration.");
			}
			return source;
		}

		private static bool CheckPagingControlReferencesInEventsAndRules(WebPanel w)
		{
			bool actionsPerformed = false;
			//Get all the paging control names to evaluate

			IEnumerable<string> textblocksReferencesToComment = w.Parts.Get<FormDesignerPart>().SelectElements("//Grid | //FreeStyleGrid")
				.SelectMany(n => new string[] {
					"I_PagingFirstCtrol_" + n.InternalName,
					"I_PagingPreviousCtrol_" + n.InternalName,
					"I_PagingNextCtrol_" + n.InternalName,
					"I_PagingLastCtrol_" + n.InternalName,
					"I_PageCountTextBlock_" + n.InternalName,
					"&CurrentPage_" + n.InternalName});

			w.Events.Source = CommentPagingControlsMentionsInSource(w, ref actionsPerformed, textblocksReferencesToComment, w.Events.Source);
			w.Rules.Source = CommentPagingControlsMentionsInSource(w, ref actionsPerformed, textblocksReferencesToComment, w.Rules.Source);
			return actionsPerformed;

		}

		private static string CommentPagingControlsMentionsInSource(WebPanel w, ref bool actionsPerformed, IEnumerable<string> textblocksToComment, string source)
		{
			if (textblocksToComment.Any(t => source.IndexOf(t + ".Visible", StringComparison.InvariantCultureIgnoreCase) >= 0 ||
				source.IndexOf(t + ".Caption", StringComparison.InvariantCultureIgnoreCase) >= 0))
			{
				foreach (string t in textblocksToComment)
				{
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Visible") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
					source = Regex.Replace(source, @"^([ \t]*)(?![ \t]|//)([^\r\n]*" + Regex.Escape(t + ".Caption") + ")", "$1// TODO: Following line modified in migration to RWD. Check if further actions are necessary.\n//$2", RegexOptions.IgnoreCase | RegexOptions.Multiline);
				}
				actionsPerformed = true;
				SELDAZOOutput.Warning($"{w.QualifiedName} contained references to paging textblocks in event code, they were commented. A developer should test/check this web panel after migration.");
			}
			return source;
		}

	}
}
