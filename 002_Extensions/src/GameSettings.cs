/// <summary>
/// Player settings read by the camera controllers.
/// </summary>
public class GameSettings
{
    public static GameSettings Instance { get; } = new GameSettings();

    public float LookSensitivity = 1f;
    public bool InvertMouseLook = false;
}
