/*
 * View controller derived from NoranecoViewController that adds nothing beyond an empty
 * parameterless constructor.
 */
using Jalsato.Service.Common;
using Jalsato.Service.Noraneco.Master;
using Jalsato.Service.Noraneco.GameData;
using Jalsato.Service.Noraneco;

namespace Jalsato.Service.Noraneco
{
    public class CommonController : NoranecoViewController
    {
        public CommonController()
        {
        }
    }
}
