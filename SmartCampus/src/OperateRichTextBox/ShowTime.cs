/*
 * Chooses whether shown times come from the local clock or the server.
 */
namespace SmartCampus.OperateRichTextBox
{
    public enum ShowTime
    {
        Current = 0,
        Server = 1
    }
}
