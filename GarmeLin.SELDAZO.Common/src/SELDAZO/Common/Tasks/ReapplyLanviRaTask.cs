/*
 * Runs as a build task that reapplies LanviRa to a model inside one batch operation. It optionally
 * switches the design system family, then updates designer panels for all generators, then
 * reapplies pattern instances, in that order. The string inputs are parsed as booleans or enum
 * names at run time, and only the designer step can make the task report failure.
 */
using System;
using System.Linq;

using Artech.Architecture.Common;
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Events;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Common;
using Artech.Common.Collections;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using Artech.Genexus.Common.Parts.SDT;
using Artech.Genexus.Common.Services;
using Artech.Genexus.Common.Types;
using Artech.Udm.Framework;
using Artech.Udm.Framework.References;

using Microsoft.Build.Framework;
using LanviRa.Utils;
using System.Security.Cryptography;
using System.Threading;
using Artech.Packages.Patterns.Objects;
using Artech.Common.Helpers;
using Jalnora.SELDAZO.Common;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.Common.Entities;
using LanviRa.Resources;
using Messages = LanviRa.Resources.Messages;


namespace GarmeLin.SELDAZO.Common.Tasks
{
	public class ReapplyLanviRaTask : LanviRa.Utils.Task
	{
		[Required]
		public string UpdateDesigner { get; set; }

		private bool m_applyInstancesNow;
		[Required]
		public string UpdatePatterns { get; set; }

		public string UXConfiguration { get; set; }

		/// <summary>
		/// Boolean.Parse accepts only "True" or "False" in any letter case, allowing surrounding
		/// spaces; other text or null throws at assignment. The parsed flag is what the pattern
		/// step receives.
		/// </summary>
		public string ApplyInstancesNow
		{
			get { return m_applyInstancesNow.ToString(); }
			set { m_applyInstancesNow = Boolean.Parse(value); }
		}

		private bool hasError = false;

		public override bool Execute(KBModel model)
		{
			// Reset so that a failure from an earlier Execute on the same instance is not reported
			// again.
			hasError = false;
			using (BatchOperationManager.ScopedBatchOperation(model))
			{
				CommonServices.Output.StartSection("Reapply LanviRa");
				if (!String.IsNullOrEmpty(UXConfiguration))
				{
					CommonServices.Output.AddLine("Changing UX configuration to: " + UXConfiguration);

					LanviRa.Utils.Context.ChangeCurrentModel(model);
					SELDAZOGeneralSettings settings = SELDAZOGeneralSettings.Get(model);
					// Enum.Parse throws if UXConfiguration is not a name of DesignSystemFamily,
					// and in that case the settings are not saved.
					settings.SetPropertyValue("DesignSystemFamily", Enum.Parse(typeof(LanviRa.Utils.PropertiesDefinition.DesignSystemFamily), UXConfiguration));
					settings.Save();
				}

				// UpdateDesigner and UpdatePatterns are parsed only here. A value other than True
				// or False throws after any UX change has already been saved.
				if (Boolean.Parse(UpdateDesigner))
				{
					if (!ApplyDesigner(model))
						hasError = true;
				}

				if (Boolean.Parse(UpdatePatterns))
				{
					LanviRaUpdateInstancesService.ApplyLanviRaInstances(model, m_applyInstancesNow);
				}

				CommonServices.Output.EndSection("Reapply LanviRa", true);
			}
			return !hasError;
		}

		private readonly AutoResetEvent designer_workerDoneEvent = new AutoResetEvent(false);
		private readonly AutoResetEvent pattern_workerDoneEvent = new AutoResetEvent(false);

		private static bool ApplyDesigner(KBModel currentModel)
		{
			Jalnora.SELDAZO.ObjectDesigner.Package a_package = Jalnora.SELDAZO.ObjectDesigner.Package.GetPackage;

			BaseCollection<string> outFailedTransactionObjects = new BaseCollection<string>();
			// Names of failed objects collected by the package are printed one per line under a
			// single error message. Success needs both a true result and an empty list.
			bool b = a_package.UpdatePanelsForAllGenerators(currentModel, outFailedTransactionObjects);

			if (outFailedTransactionObjects.Count > 0)
				CommonServices.Output.AddErrorLine(Messages.ApplyingLanviRaToSomeObjectsFailed + Environment.NewLine + string.Join(Environment.NewLine, outFailedTransactionObjects.ToArray()) + Environment.NewLine);

			return b && outFailedTransactionObjects.Count == 0;
		}
	}
}
