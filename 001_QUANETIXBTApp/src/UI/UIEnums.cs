using System;

namespace QUANETIX.UI
{
    /// <summary>
    /// Colour theme of a form or control. Custom keeps the colours set on it; the message dialogs
    /// take the others by name.
    /// </summary>
    public enum UIStyle
    {
        Custom,
        Blue,
        Red,
        Gray,
        Info,
        Warn
    }

    /// <summary>Colour scheme of a menu; Custom keeps the colours set on it.</summary>
    public enum UIMenuStyle
    {
        Custom
    }

    /// <summary>Corners drawn rounded; None draws square corners, as plain Windows Forms does.</summary>
    [Flags]
    public enum UICornerRadiusSides
    {
        None = 0
    }
}
