/*
 * Loads a UI image by namespace and asset name, from an asset bundle, or from an asset bundle
 * atlas.
 */
namespace Jalsato.Service.Noraneco
{
    public interface IUIImageBase
    {
        void Initialize(string imageNamespace, string assetName, System.Action onFinish = null);
        void LoadImageFromAssetBundle(string bundleName, string assetName);
        void LoadImageFromAssetBundleAtlas(string imageNamespace, string assetName);
    }
}
