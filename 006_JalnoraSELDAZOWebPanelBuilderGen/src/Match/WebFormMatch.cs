using Artech.Architecture.Common.Objects;
using Artech.Architecture.UI.Framework.Helpers;
using Artech.Architecture.Common.Collections;

using Jalnora.SELDAZO.ObjectDesigner.Commands;
using Jalnora.SELDAZO.ObjectDesigner.UDM;
using Jalnora.SELDAZO.ObjectDesigner.Match;
using Jalnora.SELDAZO.ObjectDesigner.Match.Matchers;

using Jalnora.SELDAZO.WebPanelBuilderGen.Nodes;

namespace Jalnora.SELDAZO.WebPanelBuilderGen.Match
{
}
