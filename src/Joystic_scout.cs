/// <summary>
/// The scout bird's own left and right sticks; they behave as Joystick does.
/// </summary>
public class Joystic_scout : Joystick
{
}
