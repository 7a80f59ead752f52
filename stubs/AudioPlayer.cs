// Stand-in for the audio player behind Main.audioPlayer (the preview of a listed file): this
// machine has no sound device, so it keeps the open file and its state, and plays nothing.
namespace DVDVideoSoft.AVConverter
{
	public class AudioPlayer
	{
		public string FileName { get; private set; }

		public bool IsOpen
		{
			get { return FileName != null; }
		}

		public void Open ( string fileName )
		{
			FileName = fileName;
		}

		public void Close ()
		{
			FileName = null;
		}
	}
}
