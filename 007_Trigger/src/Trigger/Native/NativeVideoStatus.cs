/*
 * Playback states reported by the native video player and read by VideoView.
 */
namespace Trigger.Native
{
  public enum NativeVideoStatus
  {
    ReachedEnd,
    Paused,
    Stopped,
    Playing,
    Ready,
    NotReady,
    Error
  };
}
