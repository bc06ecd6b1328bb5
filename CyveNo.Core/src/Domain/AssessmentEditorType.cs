/*
 * Two editor kinds, numeric and text area. They are numbered from one, so zero names neither.
 */
namespace CyveNo.Core.Domain
{
    public enum AssessmentEditorType
    {
        NumericEditor = 1,
        TextAreaEditor = 2,

        NumericInput = NumericEditor,
        TextBox = NumericEditor,
        Text = TextAreaEditor,
        Dropdown = TextAreaEditor,
    }
}
