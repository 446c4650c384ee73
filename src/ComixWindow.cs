using UnityEngine.UI;

/// <summary>
/// A tutorial comix ("Windows/Comix0".."Comix3"), shown by MainGUI.ShowComixN outside the window
/// queue. A tap on it closes it: it removes itself, so MainGUI.IsComixNClosed turns true, gives
/// the GUI back through MainGUI.OnComixClose and lets the tutorial go on.
/// </summary>
public class ComixWindow : Window
{
    public Button closeButton;

    void Start()
    {
        closeButton.onClick.AddListener(() => closeWindow());
    }

    public override void emptySpaceTap()
    {
        closeWindow();
    }

    public override void closeWindow(bool immediately = false)
    {
        // Destroy only takes effect at the end of the frame, so the comix is also detached and
        // stops being found by name at once.
        Destroy(gameObject);
        transform.SetParent(null);

        GameManager.instance.GUI.OnComixClose();
        GameManager.instance.TutorialEngine.Process();
    }
}
