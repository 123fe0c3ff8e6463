/*
 * Fills FTMeshPool with new mesh field objects, at most poolSpeed per Pooling call, until the pool
 * holds poolNumber objects.
 */
namespace Jalsato.Service.Noraneco.Map
{
	public class FTMeshPooler : AssetPooler
	{
		protected override void SetPoolMaxNumber(int num)
		{
			if (FTMeshPool.GetInstance() != null)
			{
				FTMeshPool.GetInstance().SetLimitPoolNumber(num);
			}
		}

		protected override void Pooling()
		{
			if (!(FTMeshPool.GetInstance() != null))
			{
				return;
			}
			// The count is taken again on each call, so objects removed from the pool in the
			// meantime are made up. Example: with target 400, speed 2 and a count of 397, one call
			// reaches 399 and the next reaches 400 and calls Stop.
			currentPoolNumber = FTMeshPool.GetInstance().GetPoolCount();
			if (poolNumber <= currentPoolNumber)
			{
				Stop();
				return;
			}
			int num = poolSpeed;
			while (num > 0)
			{
				MeshFieldObject meshFieldObject = Factory<MeshFieldObject>.Create("MeshObject", MapRootObject.Instance.gameObject);
				meshFieldObject.InitCommon();
				FTMeshPool.GetInstance().Retain(meshFieldObject);
				currentPoolNumber++;
				if (poolNumber <= currentPoolNumber)
				{
					Stop();
					break;
				}
				num--;
			}
		}
	}
}
