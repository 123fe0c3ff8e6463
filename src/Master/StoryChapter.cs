/*
 * Master row for a story chapter, keyed by id. It holds a title, a parent part id, a from and end
 * pair, a symbol label, X and Z position and asset name, a page index, an origin chapter id and a
 * quest header id.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class StoryChapter : MasterBase<StoryChapter, StoryChapter.Element, int> {

        [System.Serializable]
        public class Element : IMasterElement<int>
        {
            public int id;
            public string chapterTitle;
            public int masterStoryPartId;
            public int from;
            public int end;
            public string symbolLabel;
            public int symbolPositionX;
            public int symbolPositionZ;
            public string symbolAssetName;
            public int pageIndex;
            public int originChapterId;
            public int questHeaderId;

            public int GetKey()
            {
                return id;
            }
        }
    }
}
