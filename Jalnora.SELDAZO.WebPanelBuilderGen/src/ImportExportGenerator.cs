/*
 * Turns a grid's import/export action into generated objects and web-panel code.
 * ImportExportGenerator supplies the action's markup, visibility code and event code.
 * ImportExportProcedureGenerator wraps a CollectionProcessingObject so it can be emitted as a
 * Procedure. The generator's CollectionProcessingObject is found again on every read by
 * enumerating GetGeneratedObjects and taking the first procedure wrapper. Every procedure wrapper
 * takes its ShouldGenerateObject answer from the owning generator, so the wrapped procedures are
 * generated or skipped together.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common.Objects;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.Common.Entities;
using Jalnora.SELDAZO.Common.Interop;
using Jalnora.SELDAZO.Common.Report;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using LanviRa.Utils;

namespace Jalnora.SELDAZO.WebPanelBuilderGen
{
	/// <summary>
	/// Adapts a CollectionProcessingObject to IObjectGenerator with the Procedure class; name,
	/// rules, source, variables and properties are all forwarded to it.
	/// </summary>
	public class ImportExportProcedureGenerator : IObjectGenerator 
	{
		internal readonly CollectionProcessingObject CollectionProcessingObject;
		/// <summary>
		/// Back-reference read only by ShouldGenerateObject.
		/// </summary>
		private readonly ImportExportGenerator Generator;

		public string Id { get; }

		public ImportExportProcedureGenerator(CollectionProcessingObject collectionProcessingObject, string id, ImportExportGenerator generator)
		{
			CollectionProcessingObject = collectionProcessingObject;
			Generator = generator;
			Id = id;
		}

		public System.Guid GetObjectClass()
		{
			return Artech.Genexus.Common.ObjClass.Procedure;
		}

		public string GetObjectName()
		{
			return CollectionProcessingObject.ObjectName;
		}

		public virtual string GetRules()
		{
			return CollectionProcessingObject.GetRules();
		}

		public virtual string GetSource()
		{
			return CollectionProcessingObject.GetSource();
		}

		public virtual void SetProperties(KBObject generatedObject)
		{
			CollectionProcessingObject.SetProperties(generatedObject);
		}

		/// <summary>
		/// A procedure has no web form, so null is returned.
		/// </summary>
		public virtual string GetWebForm()
		{
			return null;
		}

		public virtual IEnumerable<VariableDefinition> GetVariables()
		{
			return CollectionProcessingObject.GetVariablesDefinition();
		}

		/// <summary>
		/// Explicit implementation, so it is reached only through an IObjectGenerator reference;
		/// the answer is the owning generator's ShouldBeGenerated.
		/// </summary>
		bool IObjectGenerator.ShouldGenerateObject()
		{
			return Generator.ShouldBeGenerated;
		}
	}

	public abstract class ImportExportGenerator : IWebFormAction, IWebFormGenerator, IAbstractWebFormGenerator
	{
		protected readonly IGrid iGrid;
		/// <summary>
		/// Read through CollectionProcessingObject, so every access enumerates GetGeneratedObjects
		/// again.
		/// </summary>
		protected ISecurity m_ISecurity => CollectionProcessingObject.Security;
		private IBaseReportHelper m_BaseReportHelper;
		public abstract IEnumerable<IObjectGenerator> GetGeneratedObjects();
		public abstract ReportTypes Id { get; }
		public abstract string GetObjectName();
		public abstract string Position { get; }
		public abstract bool ShouldBeGenerated { get; }
		public abstract string ControlId { get; }
		public abstract string EventId { get; }
		public abstract string Condition { get; }
		protected abstract IBaseReportHelper GetExportHelper();
		/// <summary>
		/// Takes the first ImportExportProcedureGenerator in yield order and skips other generators
		/// such as the preview panel; it is null when none is yielded.
		/// </summary>
		public CollectionProcessingObject CollectionProcessingObject => GetGeneratedObjects().Where(i => i is ImportExportProcedureGenerator).Cast<ImportExportProcedureGenerator>().FirstOrDefault()?.CollectionProcessingObject;
		public IActionBase CollectionProcessingAction { get; }

		public ImportExportGenerator(IGrid gridNode, IActionBase collectionProcessingAction)
		{
			iGrid = gridNode;
			CollectionProcessingAction = collectionProcessingAction;
		}

		public virtual string GetEventCode() => CollectionProcessingObject.CallerObjectEventCode();
		/// <summary>
		/// The interface Id is the enum's name, e.g. ReportTypes.ImportFromCsv becomes
		/// "ImportFromCsv".
		/// </summary>
		string IWebFormAction.Id => Id.ToString();

		/// <summary>
		/// GetExportHelper runs on the first read and its result is cached; a null result is not
		/// cached, so it is requested again on the next read.
		/// </summary>
		public IBaseReportHelper BaseReportHelper
		{
			get
			{
				if (m_BaseReportHelper == null)
					m_BaseReportHelper = GetExportHelper();
				return m_BaseReportHelper;
			}
		}

		public virtual Region_Enum Region
		{
			get { return Region_Enum.Left; }
		}

		public virtual IEnumerable<(VariableDefinition Variable, bool Output)> CallerObjectVariables => CollectionProcessingObject.CallerObjectVariables;

		/// <summary>
		/// The action defaults to a button with ButtonClass. When an Image is set, it becomes an
		/// image action with ImageClass, falling back to "Image_Action" when that class is empty.
		/// Control and event ids go through the grid's actual-name mapping, so the markup uses the
		/// same control name as the visibility code.
		/// </summary>
		public string GetAbstractWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			ActionTypeEnum actionType = ActionTypeEnum.Button;
			string buttonClass = CollectionProcessingAction.ButtonClass;
			if (CollectionProcessingAction.Image != null)
			{
				actionType = ActionTypeEnum.Image;
				buttonClass = CollectionProcessingAction.ImageClass;
				if (string.IsNullOrEmpty(buttonClass))
					buttonClass = "Image_Action";
			}

			return ActionNode.GenerateActionOutsideGrid(actionType,
														buttonClass,
                                                        CollectionProcessingAction.Image,
														iGrid.GetControlActualName(ControlId),
														"",
                                                        CollectionProcessingAction.Caption,
														iGrid.GetEventActualName(EventId),
                                                        CollectionProcessingAction.Tooltip,
                                                        CollectionProcessingAction.AlternateText,
                                                        CollectionProcessingAction.ShowInExtraSmall,
                                                        CollectionProcessingAction.ShowInSmall,
                                                        CollectionProcessingAction.ShowInMedium,
                                                        CollectionProcessingAction.ShowInLarge);
		}

        public string GetVisibilityCheckCondition()
        {
			// E.g. an actual control name N gives "N.Visible = True".
			return iGrid.GetControlActualName(ControlId) + ".Visible" + " = True";
		}

		/// <summary>
		/// Markup for this action comes from GetAbstractWebForm, so this returns empty.
		/// </summary>
		public string GetWebForm(Artech.Genexus.Common.Parts.WebFormPart webFormPart)
		{
			return string.Empty;
		}

		/// <summary>
		/// Tests the same two sources ActionVisibilityCode uses, so it is true exactly when that
		/// method returns code.
		/// </summary>
		public bool HasConditionalVisibility()
		{
			return CollectionProcessingObject.CallSecurityProcedure() || !string.IsNullOrEmpty(Condition);
		}

		/// <summary>
		/// The security condition comes first, then Condition in parentheses, joined with And. E.g.
		/// security S and Condition "&amp;A &gt; 0" give "If S And (&amp;A &gt; 0)", with Visible
		/// set True, else False. The method returns null when neither applies.
		/// </summary>
		public string ActionVisibilityCode()
		{
			List<string> conditions = new List<string>();
			if (CollectionProcessingObject.CallSecurityProcedure())
				conditions.Add(CollectionProcessingObject.SecurityCondition());
			if (!string.IsNullOrEmpty(Condition))
				conditions.Add("(" + Condition + ")");
			if (conditions.Count > 0)
			{
				StringBuilder builder = new StringBuilder();
				builder.AppendLine("If " + string.Join(" And ", conditions));
				builder.AppendLine(iGrid.GetControlActualName(ControlId) + ".Visible = True");
				builder.AppendLine("Else");
				builder.AppendLine(iGrid.GetControlActualName(ControlId) + ".Visible = False");
				builder.AppendLine("EndIf");
				return builder.ToString();
			}
			return null;
		}
	}

	public class ImportFromCsvGenerator : ImportExportGenerator
	{
		private readonly ImportFromCsv ImportFromCsv;
		private readonly ImportFromCsvPreview ImportFromCsvPreview;

		private readonly ImportFromCsvPreviewPanelGenerator ImportFromCsvPreviewPanelGenerator;
		/// <summary>
		/// The constructor takes only a GridNode, so this cast holds.
		/// </summary>
		private GridNode gridNode => (GridNode)iGrid;
		/// <summary>
		/// Action settings come from the model's standard import-from-CSV action; Position reads
		/// its Layout from the same source.
		/// </summary>
		public ImportFromCsvGenerator(GridNode gridNode) : base(gridNode, GlobalSettings.GetImportFromCsvStandardAction(gridNode.Model))
		{
			ImportFromCsv = new ImportFromCsv(gridNode, new ImportFromCsvObject(gridNode), gridNode.Model);
			ImportFromCsvPreview = new ImportFromCsvPreview(gridNode, new ImportFromCsvPreviewObject(gridNode), gridNode.Model);
			// The preview panel gets its own ImportFromCsvObject, separate from the one held by
			// ImportFromCsv.
			ImportFromCsvPreviewPanelGenerator = new ImportFromCsvPreviewPanelGenerator(gridNode, new ImportFromCsvObject(gridNode), gridNode.Model);
		}

		/// <summary>
		/// The import procedure must be yielded first, because CollectionProcessingObject, and with
		/// it security, event code and the report helper, resolves to the first procedure wrapper.
		/// </summary>
		public override IEnumerable<IObjectGenerator> GetGeneratedObjects()
		{
			yield return new ImportExportProcedureGenerator(ImportFromCsv, ReportTypes.ImportFromCsv.ToString(), this);
			yield return new ImportExportProcedureGenerator(ImportFromCsvPreview, "ImportFromCSVPreview", this);
			yield return ImportFromCsvPreviewPanelGenerator;
		}

		public override ReportTypes Id
		{
			get { return ReportTypes.ImportFromCsv; }
		}

		public override string GetObjectName()
		{
			return gridNode.ImportFromCsvGeneratedObjectName;
		}

		public override string Position => GlobalSettings.GetImportFromCsvStandardAction(gridNode.Model).Layout;


		/// <summary>
		/// Both the import flag and the grid's export support are required.
		/// </summary>
		public override bool ShouldBeGenerated =>
			gridNode.ImportFromCsvEnabled && gridNode.IsExportSupported();
        
		public override string ControlId
		{
			get { return "ImportFromCsvCtl"; }
		}

		public override string EventId
		{
			get { return "ImportFromCsv"; }
		}

		public override string Condition
		{
			// With no condition, visibility depends only on the security check.
			get { return null; }
		}

		/// <summary>
		/// The helper comes from the import procedure's processing object, the first one yielded.
		/// </summary>
		protected override IBaseReportHelper GetExportHelper()
		{
			return CollectionProcessingObject.BaseReportHelper;
		}
	}
}
