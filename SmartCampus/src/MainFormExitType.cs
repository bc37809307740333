/*
 * Names the three ways the main form can be left: close, logout, exit.
 */
namespace SmartCampus
{
    public enum MainFormExitType
    {
        Close,
        Logout,
        Exit
    }
}
