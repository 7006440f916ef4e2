/*
 * Abstract base giving derived results a settable KBObject and InteractionType, with no
 * validation.
 */
using Artech.Architecture.Common.Objects;

namespace LanviRa.Utils.UI.HtmlWizard.PredefinedOptions
{
	public abstract class Result
	{
		public KBObject BaseObject
		{
			get;
			set;
		}

		public InteractionType Interaction
		{
			get;
			set;
		}
	}
}
