/// <summary>
/// Chooses between two image formats: Tga as 0, Jpg as 1.
/// </summary>
public enum IMGFormat
{
	Tga = 0,
	Jpg = 1,
}
