/*
 * Turns one spawn point row into a list of object id and count pairs. The row holds sixteen fixed
 * slot pairs. TryGetSpawnObjectInfos feeds each pair to AddSpawnObjectInfo, which keeps only the
 * filled slots and builds an Objects entry from the battle data namespace for each one.
 */
using System.Collections.Generic;

using Jalsato.Master;
using Jalsato.Service.Noraneco.GameData.Battle;

namespace Jalsato.Service.Noraneco.Master
{
	public class MasterSpawnPoint : MasterWrapperBase<SpawnPoint, SpawnPoint.Element, int>
	{
		private static void AddSpawnObjectInfo(ref List<Objects> infos, int masterObjectId, int number)
		{
			// A slot counts as filled only if both its id and its number are positive, so id 100
			// with number 0 is dropped.
			if(masterObjectId <= 0 || number <= 0) return;

			Objects objectInfo = new Objects();

			objectInfo.id = masterObjectId;
			objectInfo.number = number;

			infos.Add(objectInfo);
		}

		public static bool TryGetSpawnObjectInfos(int id, out List<Objects> infos)
		{
			// The list is allocated before the lookup, so callers get an empty list, never null,
			// even when the method returns false.
			infos = new List<Objects>();
			SpawnPoint.Element element = Get(id);
			if (element == null)
			{
				Debug.LogError("MasterSpawnPoint:Data Not Found: id: " + id);
				return false;
			}

			// Slots are read from 1 to 16 in order, so the list follows slot order: id1 100 with
			// num1 3 and an empty slot 2 give one entry.
			AddSpawnObjectInfo(ref infos, element.masterObjectId1, element.num1);
			AddSpawnObjectInfo(ref infos, element.masterObjectId2, element.num2);
			AddSpawnObjectInfo(ref infos, element.masterObjectId3, element.num3);
			AddSpawnObjectInfo(ref infos, element.masterObjectId4, element.num4);
			AddSpawnObjectInfo(ref infos, element.masterObjectId5, element.num5);
			AddSpawnObjectInfo(ref infos, element.masterObjectId6, element.num6);
			AddSpawnObjectInfo(ref infos, element.masterObjectId7, element.num7);
			AddSpawnObjectInfo(ref infos, element.masterObjectId8, element.num8);
			AddSpawnObjectInfo(ref infos, element.masterObjectId9, element.num9);
			AddSpawnObjectInfo(ref infos, element.masterObjectId10, element.num10);
			AddSpawnObjectInfo(ref infos, element.masterObjectId11, element.num11);
			AddSpawnObjectInfo(ref infos, element.masterObjectId12, element.num12);
			AddSpawnObjectInfo(ref infos, element.masterObjectId13, element.num13);
			AddSpawnObjectInfo(ref infos, element.masterObjectId14, element.num14);
			AddSpawnObjectInfo(ref infos, element.masterObjectId15, element.num15);
			AddSpawnObjectInfo(ref infos, element.masterObjectId16, element.num16);

			return true;
		}
	}
}
