/*
 * Finds a tutorial mini-serif row by its masterTipsId with a linear scan, returning the first
 * match in enumeration order, or null when no row matches.
 */
using Jalsato.Master;
using Jalsato.Service.Noraneco.Master;

namespace Jalsato.Service.Noraneco.Master
{
    public class MasterTutorialMiniSerif : MasterWrapperBase<TutorialMiniSerif, TutorialMiniSerif.Element, int> {
	
        public static TutorialMiniSerif.Element Find(int masterTipsId)
        {
            foreach (var i in MasterTutorialMiniSerif.instance)
            {
                if(i.masterTipsId == masterTipsId)
                {
                    return i;
                }
            }
            return null;
        }
    }
}
