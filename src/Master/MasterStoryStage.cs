using System;
using Jalsato.Service.Noraneco;
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
    /// <summary>
    /// Story stage.
    /// </summary>
    public class MasterStoryStage : MasterWrapperBase<Master.StoryStage, Master.StoryStage.Element, Int32>
    {
    }
}
