/// <summary>
/// Implementers supply a single parameterless OnClick method.
/// </summary>
public interface IExtendedBuilding
{
    void OnClick();
}
