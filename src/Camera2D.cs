/// <summary>
/// The design size of the screen in world units: one unit a design pixel, 1024 x 768.
/// </summary>
public static class Camera2D
{
	public static float targetWidth = 1024;
	public static float targetHeight = 768;
}
