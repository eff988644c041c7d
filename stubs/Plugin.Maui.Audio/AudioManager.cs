// Stand-in for Plugin.Maui.Audio, which no registry here serves: the device has no speaker, so a
// player takes its sound and plays nothing.
namespace Plugin.Maui.Audio;

public class AudioManager
{
    public static AudioManager Current { get; } = new AudioManager();

    public AudioPlayer CreatePlayer(Stream audioStream)
    {
        return new AudioPlayer(audioStream);
    }
}

public class AudioPlayer
{
    readonly Stream audioStream;

    public AudioPlayer(Stream audioStream)
    {
        this.audioStream = audioStream;
    }

    public double Volume { get; set; }

    public void Play()
    {
        audioStream.Dispose();
    }
}
