/// <summary>
/// Adds no members; all behaviour is inherited from Window.
/// </summary>
public class PrivacyWindow : Window
{
}
