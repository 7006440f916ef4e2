/*
 * Supplies fixed layout answers for an abstract designer node that appears in a form without any
 * label of its own. It is always visible, never required, has no description, side texts or
 * contextual help, and is always included in the form. Its label-aware GetAbstractWebForm overload
 * ignores the label settings and forwards to the single-argument overload, so callers that pass
 * label position and width get the same output as those that do not.
 */
using System;
using System.ComponentModel;

using Artech.Common.Framework;
using Artech.Genexus.Common.Parts;
using Jalnora.SELDAZO.ObjectDesigner;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.ObjectDesigner.Generator;
using Jalnora.SELDAZO.ObjectDesigner.Types;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Types.Options;
using Jalnora.SELDAZO.ObjectDesigner.Attributes;
using Artech.Common.Properties;
using Jalnora.SELDAZO.Common.Helpers;
using Jalnora.SELDAZO.Common.Properties;
using Artech.Genexus.Common.Helpers;
using Artech.Genexus.Common;
using Jalnora.SELDAZO.Common.Model;
using Artech.Common.Framework.ObjectEditors;
using Jalnora.SELDAZO.Common;
using Artech.Common.Helpers.Structure;

using Artech.Common;
using Artech.Genexus.Common.Objects;
using Artech.Udm.Framework;
using LanviRa.Utils;

using LanviRa.Resources;
using Artech.Genexus.Common.Exceptions;
using Artech.Common.Properties.CommonProperties;
using System.ComponentModel.Design;
using Artech.Architecture.Common.Objects;
using Artech.Architecture.Common.Descriptors;



namespace Jalnora.SELDAZO.WebPanelBuilderGen.Nodes
{
    public abstract class NoSkipAction : BaseDesignerNode, IElementRelativePosition, IWebFormGenerator, IAbstractWebFormGenerator
    {

        public bool Visible => true;
        public String Description => string.Empty;
        public String LeftText => string.Empty;
        public String RightText => string.Empty;
        public bool Required => false;
        /// <summary>
        /// "Left" is returned even though Description is empty, so a caller that positions a
        /// description still gets a defined layout value.
        /// </summary>
        public String DescriptionLayout => "Left";
        public string GenerateWebDescription => string.Empty;
        public bool ForceGenerateSeparateDescription => false;
        public bool IsVariableControl => false;

        public bool ShouldBeIncludedInForm()
        {
            return true;
        }


        /// <summary>
        /// A null return from this and the other control-name and theme getters here means that no
        /// such control or theme exists for this node.
        /// </summary>
        public string GetDescriptionTheme()
        {
            return null;
        }

        /// <summary>
        /// This is the only virtual getter here, so a derived node may name a container table while
        /// every other answer stays fixed.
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
        /// Does nothing, because the node has no label whose width could change.
        /// </summary>
        public void SetLabelWidth(string width)
        {
        }

        /// <summary>
        /// Both labelPosition and labelWidth are dropped, so the one-argument overload alone
        /// decides the output.
        /// </summary>
        public String GetAbstractWebForm(WebFormPart webFormPart, string labelPosition, string labelWidth)
        {
            return GetAbstractWebForm(webFormPart);
        }
    }
}
