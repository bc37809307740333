/*
 * Declares the handler signature for reporting a mouse entering or leaving.
 */
namespace SmartCampus.ClassInfo
{
    public delegate void MouseEnterNotifyStatusChangedHandel(object sender, bool isEnter);
}
