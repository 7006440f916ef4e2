/*
 * Uses GridLayoutValidator's section list and checks unchanged and adds no controls, variables,
 * subroutines or events of its own. Its public constructor lets it be created directly as well as
 * through GetInstance.
 */
using Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator; 
using Artech.Architecture.Common.Objects;
using Artech.Common.Diagnostics;
using Artech.Genexus.Common.Objects;

namespace Jalnora.SELDAZO.Common.Helpers.WebLayoutValidator
{ 
	internal class PromptLayoutValidator : GridLayoutValidator
	{ 
		#region Singleton Implementation
		private static PromptLayoutValidator _PromptLayoutValidator = null;
		public static PromptLayoutValidator GetInstance()
		{
			if (_PromptLayoutValidator == null)
			{
				return new PromptLayoutValidator();
			}
			else
			{
				return _PromptLayoutValidator;
			}
		}
		public PromptLayoutValidator()
		{
		}
		#endregion
	} 
}
