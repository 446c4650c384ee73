// Stand-in for Unity's UnityEngine.UI.SpriteState (the engine is not here): the sprites a Selectable swaps to; a value type.
namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }
}
