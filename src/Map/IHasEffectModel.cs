/*
 * Gives what an effect needs from a model: root and part objects, colliders, scale, an effect
 * player, and grid-to-world position mapping.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public interface IHasEffectModel
	{
		bool HasCollider();
		bool HasThisCollider(Collider col);
		GameObject GetRootObject();
		GameObject GetPartsObject(EffectParameter.PlayPartsId partsId);
		Vector3 GridToWorldPosition(Vector3 gridPosition);
		Vector3 GetEffectScale();
		EffectPlayer GetEffectPlayer();
		bool IsPlayersModel();
		bool TryGetCollidePosition(out Vector3 position);
	}
}
