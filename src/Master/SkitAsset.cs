/*
 * Master row naming an asset and its kind. assetType uses the SkitAssetType enum of balloon,
 * background and city image, and the row is keyed by its int id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class SkitAsset : MasterBase<SkitAsset.Element> {

        public enum SkitAssetType {
            Balloon = 1,
            Background = 2,
            CityImage = 3,
        }


        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public SkitAsset.SkitAssetType assetType;
            public string assetName;

            public int GetKey()
            {
                return id;
            }
        }
    }
}
