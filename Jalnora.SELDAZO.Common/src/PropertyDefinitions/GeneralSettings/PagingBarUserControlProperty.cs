/*
 * Besides the default lookup, ValidateSelectedUserControl checks the chosen control against
 * RequiredProperties and then RequiredEvents. Two helpers decide at generation time whether the
 * configured control is used and whether it offers a GoToPage event. Both helpers read
 * PagingBarUserControl from the model's general settings and resolve it again on each call.
 */
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Common.Location;
using Artech.Common.Properties;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Objects;
using Artech.Genexus.Common.Properties;
using Artech.Genexus.Common.Resolvers;
using LanviRa.Resources;
using LanviRa.Utils;
using System.Linq;
using Messages = LanviRa.Resources.Messages;
using OutputError = Artech.Common.Diagnostics.OutputError;

namespace Jalnora.SELDAZO.Common.PropertyDefinitions.GeneralSettings
{
	/// <summary>
	/// A reference to the user control that draws the grid paging bar. It defaults to
	/// LanviRa.Controls.PagingBar if present.
	/// </summary>
	public class PagingBarUserControlProperty : Property<KBObjectReference>
	{
		#region PropertyName
		public const string PropertyName = "PagingBarUserControl";
		#endregion

		#region Constructors
		private PagingBarUserControlProperty() : base(PropertyName, PropertyName)
		{
			ObjectTypes = new[] { ObjClass.UserControl };

			DefaultResolver = new LocalDefaultResolver();
		}
		#endregion

		#region Properties
		public static readonly PagingBarUserControlProperty Instance = new PagingBarUserControlProperty();

		public static readonly string[] RequiredProperties = new string[]
		{
			"LastPageNumber",
			"HasNextPage",
			"CurrentPageNumber",
			"HideIfOnePage",
		};

		/// <summary>
		/// Events the control must declare. GoToPage is not among them; only
		/// ShouldGenerateGoToPageEvent checks for it.
		/// </summary>
		public static readonly string[] RequiredEvents = new string[]
		{
			"FirstPage",
			"PreviousPage",
			"NextPage",
			"LastPage",
		};
		#endregion

		#region Methods
		public static bool ValidateSelectedUserControl(KBObjectReference r, KBModel model, OutputMessages messages, IPosition position)
		{
			var uc = r?.GetKBObject(model) as UserControl;

			if (uc == null)
			{
				// A missing selection, or a reference that does not resolve to a UserControl,
				// counts as valid.
				return true;
			}

			// Check properties
			{
				var missingProperties = RequiredProperties.Where(p => uc.GetDefinition().GetPropertiesDefinition().All(prop => prop.Name != p));

				if (missingProperties.Any())
				{
					messages.Add(new OutputError(string.Format(Messages.PagingBarUserControlMustContainProperties, string.Join(", ", missingProperties), uc.QualifiedNameString), MessageLevel.Error, position));

					// Returning here skips the event check, so at most one error is added per
					// call. Missing events show up only after the properties are fixed.
					return false;
				}
			}

			// Check events
			{
				var missingEvents = RequiredEvents.Where(evName => uc.GetDefinition().GetEvents().All(ev => ev.Name != evName));

				if (missingEvents.Any())
				{
					// Worked case: a control that has all four properties but lacks LastPage gets
					// an error naming just "LastPage".
					messages.Add(new OutputError(string.Format(Messages.PagingBarUserControlMustContainEvents, string.Join(", ", missingEvents), uc.QualifiedNameString), MessageLevel.Error, position));

					return false;
				}
			}

			return true;
		}

		public static bool ShouldUseUserControlPagingBar(KBModel model, bool isGeneratingResponsive)
		{
			// Outside responsive generation the user control bar is never used, whatever the
			// settings hold.
			if (isGeneratingResponsive)
			{
				var pagingBarUC = Entities.SELDAZOGeneralSettings.Get(model).PagingBarUserControl?.GetKBObject(model) as UserControl;

				return pagingBarUC != null;
			}

			return false;
		}

		public static bool ShouldGenerateGoToPageEvent(KBModel model, bool isGeneratingResponsive)
		{
			if (ShouldUseUserControlPagingBar(model, isGeneratingResponsive))
			{
				// ShouldUseUserControlPagingBar returned true only after this same lookup found a
				// UserControl, so pagingBarUC is non-null here.
				var pagingBarUC = Entities.SELDAZOGeneralSettings.Get(model).PagingBarUserControl?.GetKBObject(model) as UserControl;

				// GoToPage is optional: a control without it still passes validation and simply
				// gets false here.
				return pagingBarUC.GetDefinition().Events.Contains("GoToPage");
			}

			return false;
		}
		#endregion

		#region LocalDefaultResolver
		private class LocalDefaultResolver : IDefaultResolver
		{
			#region IDefaultResolver members
			public bool GetDefaultValue(IPropertyBag properties, out object value)
			{
				value = null;

				var defaultUserControl = UserControl.Get(ResolverHelper.GetModel(properties), new QualifiedName("LanviRa.Controls.PagingBar"));

				if (defaultUserControl != null)
				{
					value = new KBObjectReference(defaultUserControl);
				}

				// Returns false when the model has no such control, so the property then has no
				// resolved default.
				return value != null;
			}

			public string[] GetDependencies()
			{
				return new string[] { };
			}
			#endregion
		}
		#endregion
	}
}
