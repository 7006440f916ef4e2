using System.Drawing.Design;

namespace SELDAZO.Packages.Editors.UI.Editor
{
    // Written for the build: LanviRaEditorsUIPackage registers this editor for EnumValuesPills, but
    // no file of the project declares it. Its only caller needs the editor type; the editing dialog
    // itself is not in the sources, so it keeps UITypeEditor's own behaviour.
    public class EnumValuesPillsEditor : UITypeEditor
    {
    }
}
