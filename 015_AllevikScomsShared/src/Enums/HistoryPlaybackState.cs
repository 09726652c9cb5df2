/*
 * Playback states Idle, Playing, Paused and Completed, numbered 0 to 3; Idle is the default.
 */
namespace Allevik.Scoms.Shared.Enums
{
    public enum HistoryPlaybackState
    {
        Idle,
        Playing,
        Paused,
        Completed
    }

}
