/*
 * Holds this window's saved login account record, the Config that the load and save methods share.
 */
namespace SmartCampus
{
    public partial class Login 
    {
        SmartCampusModel.Config _accounts = null;
    }
}
