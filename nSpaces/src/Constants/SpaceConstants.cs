namespace nSpaces.Constants {
	/// <summary>
	/// What Space.save does with a space: write it, or remove its file.
	/// </summary>
	public class SpaceConstants {
		public const int ACTION_NONE = 0;
		public const int ACTION_DELETED = 1;

		SpaceConstants() {}
	}
}
