#pragma warning disable 162
#pragma warning disable 219
#pragma warning disable 414
using System.Collections.Generic;
using System;
namespace Jalsato.Service.Noraneco.Master
{
    public class MasterGachaService : Jalsato.Master.MasterWrapperBase<GachaService, GachaService.Element, int>
    {
        /// <summary>
        /// With no service rows, or with the Once setting, the step comes back unchanged.
        /// </summary>
        public static int CalcPlayCount(GachaSpec.Element masterGachaSpec, int step)
        {
            List<GachaService.Element> list = new List<GachaService.Element>();
            foreach (GachaService.Element current in instance)
            {
                if (current.masterGachaSpecId == masterGachaSpec.id)
                {
                    list.Add(current);
                }
            }
            if (list.Count == 0)
            {
                return step;
            }
            switch (masterGachaSpec.gachaServiceRepeatedly)
            {
            case GachaSpec.GachaServiceRepeatedlyType.Once:
                return step;
            case GachaSpec.GachaServiceRepeatedlyType.Repeatedly:
            {
                int maxStep = 0;
                foreach (GachaService.Element current in list)
                {
                    maxStep = Math.Max(maxStep, current.step);
                }
                if (maxStep != 0)
                {
                    // The step wraps by the largest listed step. With steps 1 to 5, step 7 gives 2
                    // and step 5 gives 0. A maxStep of 0 skips the wrap and avoids dividing by
                    // zero.
                    step %= maxStep;
                }
                return step;
            }
            }
            // Setting values other than Once and Repeatedly fall through here and return step
            // unchanged.
            return step;
        }

        /// <summary>
        /// Returns null when the spec has no service rows, or when no row matches under the
        /// Repeatedly setting.
        /// </summary>
        public static GachaService.Element GetByMasterGachaSpecIdAndCount(GachaSpec.Element masterGachaSpec, int step)
        {
            List<GachaService.Element> list = new List<GachaService.Element>();
            foreach (GachaService.Element current in instance)
            {
                if (current.masterGachaSpecId == masterGachaSpec.id)
                {
                    list.Add(current);
                }
            }
            if (list.Count == 0)
            {
                return null;
            }
            GachaService.Element result = null;
            switch (masterGachaSpec.gachaServiceRepeatedly)
            {
            case GachaSpec.GachaServiceRepeatedlyType.Once:
                foreach (GachaService.Element current in list)
                {
                    // Under Once, a step 0 row is kept as the fallback, and the last one seen wins
                    // if there are several. An exact step match returns at once.
                    if (current.step == 0)
                    {
                        result = current;
                    }
                    if (current.step == step)
                    {
                        return current;
                    }
                }
                return result;
            case GachaSpec.GachaServiceRepeatedlyType.Repeatedly:
            {
                int maxStep = 0;
                foreach (GachaService.Element current in list)
                {
                    // An exact match returns before maxStep is finished. If the loop completes,
                    // maxStep covers every row.
                    if (current.step == step)
                    {
                        return current;
                    }
                    maxStep = Math.Max(maxStep, current.step);
                }
                if (maxStep != 0)
                {
                    // After wrapping, the search runs again. With steps 1, 2 and 3, step 5 wraps
                    // to 2. Step 6 wraps to 0 and needs a step 0 row to return anything.
                    step %= maxStep;
                    foreach (GachaService.Element current in list)
                    {
                        if (current.step == step)
                        {
                            return current;
                        }
                    }
                }
                break;
            }
            }
            return null;
        }
    }
}
#pragma warning restore 162
#pragma warning restore 219
#pragma warning restore 414
