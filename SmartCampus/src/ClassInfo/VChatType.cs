/*
 * Names the video chat modes: point-to-point or multi-party.
 */
namespace SmartCampus.ClassInfo
{
    public enum VChatType
    {
        kP2P = 0,
        kMulti
    };
}
