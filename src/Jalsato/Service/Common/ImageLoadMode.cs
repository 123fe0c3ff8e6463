/*
 * Names where an image loads from: resources or an asset bundle, either singly or from an atlas.
 */
namespace Jalsato.Service.Common
{
    public enum ImageLoadMode
    {
        LoadFromResource,
        LoadFromAssetBundle,
        LoadFromResourceAtlas,
        LoadFromAssetBundleAtlas,
    }
}
