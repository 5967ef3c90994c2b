// Stand-in for the Blend SDK library System.Windows.Interactivity, written from the project's calls.
namespace System.Windows.Interactivity
{
    /// <summary>Kind of designer editor for a property; only read by design tools.</summary>
    public enum CustomPropertyValueEditor
    {
        Element,
        Storyboard,
        StateName,
        ElementBinding,
        PropertyBinding
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class CustomPropertyValueEditorAttribute : Attribute
    {
        public CustomPropertyValueEditorAttribute(CustomPropertyValueEditor customPropertyValueEditor)
        {
            CustomPropertyValueEditor = customPropertyValueEditor;
        }

        public CustomPropertyValueEditor CustomPropertyValueEditor { get; private set; }
    }
}
