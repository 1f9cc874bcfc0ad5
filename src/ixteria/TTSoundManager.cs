namespace ixteria
{
	/// <summary>
	/// 三消音效: the triple game's sound effects, by Resources path (audios/tt_boom4 ...). The
	/// sounds are blank art and the engine's AudioSource plays nothing, so the manager keeps the
	/// last path played.
	/// </summary>
	public class TTSoundManager {
		public static string lastSound;

		public static void PlaySoundEffect(string path) {
			lastSound = path;
		}
	}
}
