namespace Jalsato.Service.Noraneco.Map
{
	/// <summary>
	/// Shader settings of the models.
	/// </summary>
	public static class OrgShaderManager
	{
		/// <summary>
		/// Render queues of the model materials, from MapRootObject3D.RenderQueueMaster.
		/// </summary>
		public enum RenderQueue
		{
			OPAQUE = (int)MapRootObject3D.RenderQueueMaster.Normal,
			TRANSPARENT_WEAPON = (int)MapRootObject3D.RenderQueueMaster.Fadeout,
		}
	}
}
