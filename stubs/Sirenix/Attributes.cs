// Stand-in for the Odin Inspector attribute pack: the attributes the scripts use, with the
// constructors they call. They only annotate the editor's inspector.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes { Small, Medium, Large, Gigantic }
    public class EnableIfAttribute : Attribute { public EnableIfAttribute(string memberName, object optionalValue) { } }
    public class HideIfAttribute : Attribute { public HideIfAttribute(string memberName, object optionalValue) { } }
    public class MinValueAttribute : Attribute { public MinValueAttribute(double minValue) { } }
    public class ReadOnlyAttribute : Attribute { }
    public class HideLabelAttribute : Attribute { }
    public class HideInEditorModeAttribute : Attribute { }
    public class LabelTextAttribute : Attribute { public LabelTextAttribute(string text) { } }
    public class ButtonAttribute : Attribute { public ButtonAttribute(string name, ButtonSizes buttonSize) { } }
    public class HorizontalGroupAttribute : Attribute { public float Width; public HorizontalGroupAttribute(string group) { } }
    public class ListDrawerSettingsAttribute : Attribute { public bool ShowPaging; public string CustomAddFunction; }
}
