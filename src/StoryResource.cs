/*
 * Names the kinds of story asset, and whether a story collection is an episode or generic.
 */
namespace Jalsato.Service.Noraneco {
    public enum StoryResourceType
    {
        Sprite,
        CharacterTalkSprite,
        BGM,
        SE,
        Voice,
    }
    public enum StoryCollectionType {
        Episode,
        Generic
    }
}
