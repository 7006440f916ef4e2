/*
 * Part of an abstract partial class that gives fixed answers to the description, label, text,
 * theme and help members of its form-generation interfaces, so the node renders with no label,
 * caption, side text or contextual help and is always included in the form. Only the table
 * container name can be changed by a derived node. The three-argument GetAbstractWebForm drops the
 * label settings and forwards to the one-argument overload, which does the real work.
 */
using Jalnora.Common.Properties;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Util;
using Jalnora.SELDAZO.WebPanelBuilderGen.Commands;
using Jalnora.Common.Helpers;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.Genexus.Common.Helpers;
using LanviRa.DesignerServices;
using LanviRa.Resources;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Jalnora.Common.Diagnostics;
using Jalnora.Architecture.UI.Framework.Helpers;
using Jalnora.Core.UI;
using Jalnora.Genexus.Common.Helpers;
using Jalnora.Genexus.Common.Collections;
using LanviRa.DebugServices;
using Jalnora.Architecture.Common.Objects;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Jalnora.Genexus.Common;
using Jalnora.Udm.Framework;
using Jalnora.SELDAZO.WebPanelBuilderGen.Utils;
using Jalnora.Common.Variables;
using Jalnora.SELDAZO.ObjectDesigner.Converters;
using System.ComponentModel.Design;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.Properties;
using Jalnora.SELDAZO.ObjectDesigner.Validation;
using Jalnora.Common.Serializer;
using Jalnora.SELDAZO.ObjectDesigner.System.BuiltIn;
using Jalnora.SELDAZO.ObjectDesigner.Gen.Migration;
using Jalnora.Genexus.Common.Parts;
using Jalnora.Genexus.Common.DynamicBlocks;
using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;
using Jalnora.SELDAZO.Common;
using LanviRa.Utils;
using LanviRa.Utils.UI;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
	public abstract partial class NoSkipAction: BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator
	{
		/// <summary>
		/// Every label-related text is empty and Required is false, so nothing around the control
		/// is generated; DescriptionLayout is the only non-empty text, and its "Left" has no
		/// visible effect while the description stays empty.
		/// </summary>
		public bool Visible => true;
		public string Description => string.Empty;
		public string LeftText => string.Empty;
		public string RightText => string.Empty;
		public bool Required => false;
		public string DescriptionLayout => "Left";
		public string GenerateWebDescription => string.Empty;
		public bool ForceGenerateSeparateDescription => false;
		public bool IsVariableControl => false;
		/// <summary>
		/// Returns true unconditionally, so no property of the node can leave it out of the form.
		/// </summary>
		public bool ShouldBeIncludedInForm() => true;
		public String GetDescriptionTheme() => null;
		/// <summary>
		/// The only virtual getter here: a derived node may supply a table container name, while
		/// the label, text and help control names stay null.
		/// </summary>
		public virtual string GetTableContainerControlName() => null;
		public String GetLabelControlName() => null;
		public String GetLeftTextControlName() => null;
		public String GetRightTextControlName() => null;
		public String GetLeftTextTheme() => null;
		public String GetRightTextTheme() => null;
		public String GetContextualHelpValue() => string.Empty;
		public String GetContextualHelpImageControlName() => null;
		/// <summary>
		/// The width is discarded because this node never produces a label to size.
		/// </summary>
		public void SetLabelWidth(string width) { }
		/// <summary>
		/// labelPosition and labelWidth are ignored, so every caller gets the same markup as the
		/// one-argument overload.
		/// </summary>
		public string GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
		{
			return GetAbstractWebForm(webFormPart);
		}
	}
}
