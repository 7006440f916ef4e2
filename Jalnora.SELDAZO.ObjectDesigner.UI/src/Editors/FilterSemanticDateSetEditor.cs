/*
 * Supplies the default range sets for the inherited filter semantic date set editor by asking the
 * designer node that owns the edited property. The property must sit in a
 * BaseDesignerNodeAttributes container, and its node must implement
 * IGetDefaultSemanticDateRangeSetCollection. If either check fails, a FormDesignerUIException is
 * thrown instead of a value being returned.
 */
using System.ComponentModel;
using System.Drawing.Design;
using Artech.Architecture.UI.Framework.Services;
using System.Windows.Forms;
using Artech.Genexus.Common.CustomTypes;
using Artech.Architecture.Common.Objects;
using Artech.Genexus.Common;
using Artech.Genexus.Common.Types;
using Artech.Architecture.Common.Descriptors;
using Artech.Common.Properties;
using Artech.Architecture.Common;
using Artech.Genexus.Common.Objects;
using LanviRa.Utils;
using LanviRa.Utils.UI;
using LanviRa.Resources;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Interop;
using Jalnora.SELDAZO.Common.Types;

namespace Jalnora.SELDAZO.ObjectDesigner.UI.Editors
{
    public class FilterSemanticDateSetEditor : global::SELDAZO.Packages.Editors.UI.FilterSemanticDateSetEditor
    {
        protected override DefaultSemanticDateRangeSetCollection GetDefaultRangeSets(ITypeDescriptorContext context)
        {
            if (context.Instance is BaseDesignerNodeAttributes)
            {
                BaseDesignerNode designerNode = ((BaseDesignerNodeAttributes)context.Instance).Node;
                if (designerNode is IGetDefaultSemanticDateRangeSetCollection)
                {
                    return ((IGetDefaultSemanticDateRangeSetCollection)designerNode).GetDefaultSemanticDateRangeSetCollection();
                }
                else
                {
                    // The node's internal name is placed in the message so the failing node can be
                    // identified.
                    throw new FormDesignerUIException(string.Format(LanviRa.Resources.Messages.NodeDoesNotImplementIGetDefaultSemanticDateRangeSetCollection, designerNode.InternalName));
                }
            }
            else
            {
                // Reached when context.Instance is not a node attribute container, including when
                // it is null, since the is test is false for null.
                throw new FormDesignerUIException(LanviRa.Resources.Messages.SemanticDateSetPropertyNotInNodeContainer);
            }
        }
    }
}
