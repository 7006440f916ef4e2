/*
 * Carries the details of one theme import: the theme and master page names, a Version, an xpz
 * location, a preview path and the styles to remove. The constructor sets all six values once, and
 * the private setters keep them from being changed from outside afterwards. No argument is
 * checked, so any of the properties may be null.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Jalnora.SELDAZO.Common.ThemesManagment
{
    public class ThemeToImport
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ThemeToImport(string themeName, string masterPageName, Version version, string xpzLocation, string previewPath, IEnumerable<String> stylesToRemove)
        {
            ThemeName = themeName;
            Version = version;
            XpzLocation = xpzLocation;
            PreviewPath = previewPath;
            MasterPageName = masterPageName;
            // The sequence is stored by reference, not copied into a list. A lazy query passed in
            // runs again on each enumeration of StylesToRemove, and later changes to an underlying
            // collection show through.
            StylesToRemove = stylesToRemove;
        }

        private string _themeName;
        public string ThemeName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _themeName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _themeName = value; }
        }
        private string _masterPageName;
        public string MasterPageName
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _masterPageName; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _masterPageName = value; }
        }
        private Version _version;
        public Version Version
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _version; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _version = value; }
        }
        private string _xpzLocation;
        public string XpzLocation
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _xpzLocation; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _xpzLocation = value; }
        }
        private string _previewPath;
        public string PreviewPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _previewPath; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _previewPath = value; }
        }
        private IEnumerable<String> _stylesToRemove;
        public IEnumerable<String> StylesToRemove
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return _stylesToRemove; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { _stylesToRemove = value; }
        }
    }
}
