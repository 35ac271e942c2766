namespace Common.Classes
{
    /// <summary>
    /// A wave file played on the device's speaker. This machine has no audio device, so Play
    /// plays nothing.
    /// </summary>
    public class Sound
    {
        readonly string _fileName;

        public Sound(string fileName)
        {
            _fileName = fileName;
        }

        public void Play(int times)
        {
        }
    }
}
