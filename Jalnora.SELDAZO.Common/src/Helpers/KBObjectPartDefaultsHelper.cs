/*
 * Finds parts of a knowledge base object whose content differs from the default the platform can
 * calculate, then reports them as output warnings, lists them, or resets them to default and saves
 * the object. A part counts only when it is not default and its default can be calculated, so
 * parts without a calculable default are never flagged or reset. The web panel and procedure
 * arrays give a second, fixed test that checks just those part types. ApplyDefaultAllParts is the
 * only member that changes and saves the object.
 */
using Artech.Architecture.Common.Descriptors;
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Parts;
using LanviRa.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.Helpers
{
	public static class KBObjectPartDefaultsHelper
	{
		/// <summary>
		/// Part types checked by HasNonDefaultPart for a web panel; other parts of a web panel are
		/// ignored by that method.
		/// </summary>
		static readonly Guid[] webPanelDefaults = new Guid[]
		{ PartType.WebForm, PartType.Rules, PartType.Events, PartType.Variables, PartType.Conditions };

		/// <summary>
		/// Part types checked by HasNonDefaultPart for a procedure.
		/// </summary>
		static readonly Guid[] procedureDefaults = new Guid[]
		{ PartType.Procedure, PartType.Rules, PartType.Variables};

		/// <summary>
		/// Adds one warning per qualifying part to the shared output, each positioned on the part
		/// and with a second position pointing to a help page.
		/// </summary>
		public static void PrintWarningLinesForNonDefaultParts(this KBObject obj)
		{
			foreach (KBObjectPart part in obj.Parts)
			{
				if (!part.IsDefault && part.Default.CanCalculateDefault())
				{
					OutputError message = new OutputError(
						string.Format(LanviRa.Resources.Messages.ObjectIsNotInDefaultVersion, obj.Name, part.Name),
						MessageLevel.Warning,
						new IPosition[] { new Artech.Architecture.Common.Location.KBObjectPosition(part), new UrlPosition("http://wiki.example/docs/servlet/hwikibypageid?20288", LanviRa.Resources.Messages.MoreInformation) }
					);
					Artech.Architecture.Common.Services.CommonServices.Output.Add(message);
				}
			}
		}

		/// <summary>
		/// Returns type descriptor names, not part names, of parts that are non-default here but
		/// default in the version whose VersionId equals the object's own.
		/// </summary>
		public static List<string> GetNonDefaultParts(KBObject obj)
		{
			List<string> nonDefaultParts = new List<string>();
			// Looks up the stored version matching the current version id; if none is found the
			// result is an empty list.
			KBObject documentedObject = obj.GetVersions().FirstOrDefault(o => o.VersionId == obj.VersionId);
			if (documentedObject != null)
			{
				foreach (KBObjectPart part in obj.Parts)
				{
					if (!part.IsDefault && part.Default.CanCalculateDefault() && documentedObject.Parts.Values.First(p => p.TypeDescriptor.Id == part.TypeDescriptor.Id).IsDefault)
					{
						nonDefaultParts.Add(part.TypeDescriptor.Name);
					}
				}
			}
			return nonDefaultParts;
		}

		/// <summary>
		/// Unlike the other members this checks only the fixed part types in the arrays above,
		/// without asking whether a default can be calculated; any object that is neither a web
		/// panel nor a procedure returns false.
		/// </summary>
		public static bool HasNonDefaultPart(KBObject o)
		{
			if (o is WebPanel)
			{
				return webPanelDefaults.Any(p => !o.Parts.IsDefault(p));
			}
			else if (o is Procedure)
			{
				return procedureDefaults.Any(p => !o.Parts.IsDefault(p));
			}

			return false;
		}

		/// <summary>
		/// Returns true when nothing needed changing or the save succeeded; errorMessage is filled
		/// only for validation failures, and other exceptions are logged with errorMessage left
		/// empty.
		/// </summary>
		public static bool ApplyDefaultAllParts(KBObject o, out string errorMessage)
		{
			errorMessage = string.Empty;
			try
			{
				bool savingNeeded = false;
				// Puts the variables part ahead of the rest so it is reset first; Union drops its
				// second occurrence from the object's parts, so it is handled once.
				var partCollection = new KBObjectPart[] { o.Parts.Get<VariablesPart>() }.Union(o.Parts);
				foreach (var part in partCollection)
				{
					if (!part.IsDefault && part.Default.CanCalculateDefault())
					{
						savingNeeded = true;
						part.IsDefault = true;
					}
				}
				// Saving happens only when at least one part was switched, so an object already at
				// its defaults is not saved.
				if (savingNeeded)
				{
					try
					{
						o.Save();
					}
					catch (Artech.Common.Diagnostics.ValidationException ex)
					{
						// Validation failures are logged and their full message handed back so the
						// caller can show it.
						ErrorHandler.ExceptionToAllLogs(ex.FullMessage, ex, o.Model);
						errorMessage = ex.FullMessage;

						return false;
					}
				}
				return true;
			}
			catch (Exception ex)
			{
				// The null-conditional guards the model lookup in case the failure came from a
				// null object.
				ErrorHandler.ExceptionToAllLogs(ex, o?.Model);
				return false;
			}
		}
	}
}
