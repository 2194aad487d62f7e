/// <summary>
/// A video player as VideoManager drives it; positions are in milliseconds.
/// </summary>
public interface IVideoHandler {
	void Load();
	bool IsReady();
	bool IsPlaying { get; }
	void Play();
	void Pause();
	void Stop();
	void Goto(int msec);
	int CurrentSeek();
	void Unload();
}
