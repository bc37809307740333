/*
 * Names the stages a download moves through, plus an error state.
 */
namespace SmartCampus
{
    public enum DownStatus
    {
        Start = 0,
        GetLength = 1,
        DownLoad = 2,
        End = 3,
        Error = 4,
    }


}
