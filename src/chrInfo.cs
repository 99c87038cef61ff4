/// <summary>
/// Sizes of the character / image tables.
/// </summary>
public static class chrInfo
{
	/// <summary>Number of image slots: the length of gameSystem.tex_tbl (Texture2D[510]) and img_load_type.</summary>
	public const int IMG_ALL_MAX = 510;
}
