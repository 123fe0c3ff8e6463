/*
 * Pairs an archive key with a mesh key, both set by the constructor.
 */
namespace Jalsato.Service.Noraneco.Map {
	public class MeshAssetKeys {
		public string arcKey									= null;
		public string meshKey									= null;

		public MeshAssetKeys( string arc, string mesh ) {
			arcKey = arc;
			meshKey = mesh;
		}
	}
}
