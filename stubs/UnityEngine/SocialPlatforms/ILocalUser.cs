// Stand-in for Unity's UnityEngine.SocialPlatforms.ILocalUser (the engine is not here): the signed-in player.
namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        string userName { get; }
    }
}
