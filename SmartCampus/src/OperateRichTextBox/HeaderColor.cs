/*
 * Names the two header colours available for rich-text message headers.
 */
namespace SmartCampus.OperateRichTextBox
{
    public enum HeaderColor
    {
        Blue = 0,
        Green = 1
    }
}
