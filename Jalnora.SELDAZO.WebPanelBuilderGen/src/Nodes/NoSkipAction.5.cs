/*
 * Gives a designer node fixed answers for every relative-position member: it is always visible and
 * included in the form, never required, and has no description, side texts or contextual help. Its
 * description layout is "Left", and every control-name and theme getter returns null, so no label
 * or side-text controls are named. The three-argument abstract web form call forwards to the
 * one-argument GetAbstractWebForm overload.
 */
using System.ComponentModel.Design;
using System.ComponentModel;
using Jalnora.Udm.Framework;
using Jalnora.Udm.Framework.Attributes;
using Jalnora.Udm.Framework.Navigation;
using Jalnora.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.Common.Helpers;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public abstract partial class NoSkipAction : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator
	{
		#region IElementRelativePosition Members
		public bool Visible
		{
			get { return true; }
		}

		public string Description
		{
			get { return string.Empty; }
		}

		public string LeftText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}

		public string RightText
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}

		public bool Required
		{
			get { return false; }
		}

		/// <summary>
		/// "Left" is the only non-empty string value among these members.
		/// </summary>
		public string DescriptionLayout
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return "Left"; }
		}

		public string GenerateWebDescription
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return string.Empty; }
		}

		public bool ForceGenerateSeparateDescription
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		public bool IsVariableControl
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			get { return false; }
		}

		public bool ShouldBeIncludedInForm()
		{
			return true;
		}

		public string GetDescriptionTheme()
		{
			return null;
		}

		/// <summary>
		/// This is the only virtual member here. Derived nodes can override it to name a container
		/// table, while the base answer stays null.
		/// </summary>
		public virtual string GetTableContainerControlName()
		{ 
			return null; 
		}

		public string GetLabelControlName()
		{
			return null;
		}

		public string GetLeftTextControlName()
		{
			return null;
		}

		public string GetRightTextControlName()
		{
			return null;
		}

		public string GetLeftTextTheme()
		{
			return null;
		}

		public string GetRightTextTheme()
		{
			return null;
		}

		public string GetContextualHelpValue()
		{
			return string.Empty;
		}

		public string GetContextualHelpImageControlName()
		{
			return null;
		}

		/// <summary>
		/// The width is discarded and nothing is stored, so calling this has no effect on any later
		/// result.
		/// </summary>
		public void SetLabelWidth(string width)
		{
		}
		#endregion

		#region IAbstractWebFormGenerator Members
		/// <summary>
		/// labelPosition and labelWidth are dropped. The result is the same whatever label layout
		/// the caller asks for.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			return GetAbstractWebForm(webFormPart);
		}
		#endregion
	}
}
