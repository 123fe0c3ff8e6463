/*
 * Reads speed and orbit type from projectile rows, and logs an error and returns 0 when the id is
 * absent.
 */
using Jalsato.Master;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterMilitaryProjectile : MasterWrapperBase<MilitaryProjectile, MilitaryProjectile.Element, int>
	{
		/// <summary>
		/// A caller gets 0 both for a missing row and for a row whose speed is 0; only the error
		/// log tells them apart.
		/// </summary>
		public static int GetSpeed(int projectileId)
		{
			MilitaryProjectile.Element militaryProjectile = Get(projectileId);
			if (militaryProjectile == null)
			{
				Debug.LogError("Data Not Found: projectile_Id: " + projectileId);
				return 0;
			}
			return militaryProjectile.speed;
		}

		/// <summary>
		/// Uses the same lookup and fallback as GetSpeed but reads orbitType.
		/// </summary>
		public static int GetOrbitType(int projectileId)
		{
			MilitaryProjectile.Element militaryProjectile = Get(projectileId);
			if (militaryProjectile == null)
			{
				Debug.LogError("Data Not Found: projectile_Id: " + projectileId);
				return 0;
			}
			return militaryProjectile.orbitType;
		}
	}
}
