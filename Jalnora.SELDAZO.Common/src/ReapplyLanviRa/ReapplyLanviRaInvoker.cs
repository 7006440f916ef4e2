/*
 * Runs the ReapplyLanviRa MSBuild target for a knowledge base as an external process and tracks
 * the most recently started run in one shared instance. RunReapplyLanviRa builds the command line
 * from the install, KB and product paths, adds an optional theme and database credentials, and
 * starts the runner. When the process exits, ProcessExited reports cancellation or failure, clears
 * the process field and raises Finished with the success flag. IsRunningReapply and CancelReapply
 * both work from that same field, which is cleared once the process stops.
 */
using System;
using System.IO;
using System.Collections.Generic;

using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Services;
using Artech.Architecture.UI.Framework.Services;
using Artech.Common.Helpers;
using Artech.Common.Helpers.IO;
using Artech.Common.Helpers.MSBuild;

using LanviRa.Utils;
using LanviRa.Utils.Helpers;
using LanviRa.Utils.ProcessHandling;

namespace Jalnora.SELDAZO.Common.ReapplyLanviRa
{
	#region Public Classes

	public class ReapplyLanviRaInvoker
	{
		#region Constructors

		/// <summary>
		/// Private, so the static Instance is the only object and its process field is shared by
		/// all callers.
		/// </summary>
		private ReapplyLanviRaInvoker()
		{
		}
		#endregion

		#region Public Static Properties

		public static ReapplyLanviRaInvoker Instance
		{
			get { return m_instance; }
		}
		#endregion

		#region Public Events

		public event EventHandler Finished;
		#endregion

		#region Methods

		/// <summary>
		/// Reads credentials from the in-process bag named TaskInprocBag. Both keys must be
		/// present. A value that is not a string comes out as null.
		/// </summary>
		private bool TryGetCredentials(out string databaseUser, out string databasePassword)
		{
			IDictionary<string, object> bag = InProcessBag.GetBag("TaskInprocBag");
			if (bag.ContainsKey("DatabaseUser") && bag.ContainsKey("DatabasePassword"))
			{
				databaseUser = bag["DatabaseUser"] as string;
				databasePassword = bag["DatabasePassword"] as string;
				return true;
			}

			databaseUser = null;
			databasePassword = null;
			return false;
		}

		/// <summary>
		/// Replaces double quotes with %22 so a value cannot close its quoted MSBuild property
		/// early. Null passes through unchanged.
		/// </summary>
		private static string EscapeQuotes(string value)
		{
			return value == null ? null : value.Replace("\"", "%22");
		}

		public bool IsRunningReapply()
		{
			if (this.m_waitingProcess != null)
			{
				// Drops the reference to a process that has stopped, so later checks and
				// CancelReapply treat nothing as running.
				if (!this.m_waitingProcess.IsRunning)
				{
					this.m_waitingProcess = null;
					return false;
				}
				else return true;
			}
			return false;
		}

		public bool RunReapplyLanviRa(KBModel model, bool updatePatterns, bool updateDesigner)
		{
			string buildFilePath = Path.Combine( PathHelper.PackagesPath, "LanviRa\\ReapplyLanviRa.msbuild" );
			// Boolean flags format as True or False; for example, updatePatterns true becomes
			// /p:UpdatePatterns="True". ProductInfo joins four path-helper values with semicolons
			// inside one quoted argument.
			string arguments = String.Format("\"{0}\" -nologo -verbosity:m " +
				"/t:ReapplyLanviRa " +
				"/p:GXInstall=\"{1}\" " +
				"/p:KBPath=\"{2}\" " +
				"/p:UpdatePatterns=\"{3}\" " +
				"/p:UpdateDesigner=\"{4}\" " +
				"/p:ProductInfo=\"{5};{6};{7};{8}\"",

				buildFilePath,
				PathHelper.NormalizeDirectory(PathHelper.StartupPath, false),
				PathHelper.NormalizeDirectory( model.KB.Location, false ),
				updatePatterns,
				updateDesigner,
				PathHelper.DataPathCompanyName,
				PathHelper.DataPathProductName,
				PathHelper.DataPathProductVersion,
				PathHelper.DataProductFlavor);

			// The theme is appended, without quotes, only when product info is available and names
			// a default style.
			if (UIServices.IsProductInfoAvailable && !String.IsNullOrEmpty(UIServices.ProductInfo.DefaultStyle))
			{
				arguments += " /p:DefaultTheme=" + UIServices.ProductInfo.DefaultStyle;
			}

			string databaseUser, databasePassword;
			// Credentials are added only when both are found in the bag. Otherwise the build runs
			// without them.
			if (TryGetCredentials(out databaseUser, out databasePassword))
			{
				arguments += " /p:DatabaseUser=\"" + EscapeQuotes(databaseUser) + "\"" + " /p:DatabasePassword=\"" + EscapeQuotes(databasePassword) + "\"";
			}

			m_waitingProcess = new ProcessRunner(MSBuildHelper.FullMSBuildExePath(), arguments);
			m_waitingProcess.OutputId = SELDAZOOutput.DefaultWindow;
			m_waitingProcess.Finished += new EventHandler(ProcessExited);

			// If the process cannot start, the reference is dropped so IsRunningReapply reports
			// false and no Finished event is expected.
			if (!m_waitingProcess.Run())
			{
				m_waitingProcess = null;
				return false;
			}
			return true;
		}

		private void ProcessExited(object sender, EventArgs e)
		{
			// Success is captured here because the field is cleared below, before handlers run.
			ReapplyLanviRaFinishedEventArgs args = new ReapplyLanviRaFinishedEventArgs(m_waitingProcess.Success);

			if (m_waitingProcess.Cancelled)
				CommonServices.Output.AddErrorLine(UserMessages.CancelledByTheUser);
			else
				if (!m_waitingProcess.Success)
					CommonServices.Output.AddErrorLine(UserMessages.ProcessFailed);

			// Cleared before Finished is raised, so a handler may check IsRunningReapply or start
			// a new run.
			m_waitingProcess = null;

			if (Finished != null)
				Finished(this, args);
		}

		public void CancelReapply()
		{
			if (IsRunningReapply())
			{
				m_waitingProcess.Cancel();
			}
		}
		#endregion

		#region Non-Public Static Fields

		private static readonly ReapplyLanviRaInvoker m_instance = new ReapplyLanviRaInvoker();
		#endregion

		#region Private Fields
		private ProcessRunner m_waitingProcess;
		#endregion
	}

	/// <summary>
	/// Carries the run's success flag to Finished subscribers. It is false after a failure or a
	/// cancellation.
	/// </summary>
	public class ReapplyLanviRaFinishedEventArgs : EventArgs
	{
		public ReapplyLanviRaFinishedEventArgs(bool success)
		{
			Success = success;
		}

		public bool Success { get; set; }
	}

	#endregion
}
