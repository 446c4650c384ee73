/// <summary>
/// The speed-up panel shown for a growing building, a fed animal or an extension being built.
/// </summary>
public class SpeedUpPanel : Panel
{
    public void Init(Animal animal)
    {
        Init((Building)null);
        Animal = animal;
    }

    public void Init(Extension extension)
    {
        Init((Building)null);
    }
}
