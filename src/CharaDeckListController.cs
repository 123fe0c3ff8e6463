/*
 * Drives the character picker for one deck slot, with a status panel for the character currently
 * placed there (charaBefore). Init or InitForExpedition stores the sort settings, callbacks and
 * mode, wires the sort and detail buttons, then calls Refresh. Refresh rebuilds both the status
 * panel and the list from that stored state. Sort replaces only the sort settings and rebuilds
 * only the list. In normal mode a pick is recorded in charaAfter before onSelect runs. In
 * expedition mode onSelect goes straight to the list widget, so charaAfter stays null.
 */
using System;
using System.Collections.Generic;

namespace Jalsato.Service.Noraneco
{
	
	public class CharaDeckListController : NoranecoViewController
	{
		public CharaDeckListCharaStatusWidget charaStatusWidget;
		public CharaDeckListListWidget charaListWidget;

		private int unitNumber;
		private CharaSortType sortType;
		private SortOrder sortOrder;
		private bool removable;
		private bool isExpedition;
		/// <summary>
		/// Only InitForExpedition sets this; normal mode never reads it.
		/// </summary>
		private List<GameData.ICharacter> selections;
		private Action<GameData.ICharacter> onSelect;
		private Action<GameData.ICharacter> onCharaDetail;

		public GameData.ICharacter charaAfter { get; private set; }
		public GameData.ICharacter charaBefore { get; private set; }

		public void Init(
			CharaSortType sortType,
			SortOrder sortOrder,
			int unitNumber,
			GameData.ICharacter charaBefore,
			bool removable,
			Action<GameData.ICharacter> onSelect,
			Action<GameData.ICharacter> onCharaDetail,
			Action<GameData.IWeapon> onWeaponDetail,
			Action onSort
		)
		{
			this.unitNumber = unitNumber;
			this.charaBefore = charaBefore;
			// Cleared on each init so a pick from an earlier use is not reported.
			this.charaAfter = null;
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.removable = removable;
			this.onSelect = onSelect;
			this.onCharaDetail = onCharaDetail;
			isExpedition = false;

			charaListWidget.sort.button.onUpAction = onSort;

			// Both handlers capture the charaBefore argument. The weapon handler reads its weapon,
			// so charaBefore must be non-null when that icon is pressed.
			charaStatusWidget.charaDetail.onUpAction = ()=>{ onCharaDetail(charaBefore); };
			charaStatusWidget.weaponIcon.button.onUpAction = ()=>{ onWeaponDetail(charaBefore.weapon); };

			Refresh();
		}

		public void InitForExpedition(
			CharaSortType sortType,
			SortOrder sortOrder,
			GameData.ICharacter charaBefore,
			List<GameData.ICharacter> selections,
			bool removable,
			Action<GameData.ICharacter> onSelect,
			Action<GameData.ICharacter> onCharaDetail,
			Action<GameData.IWeapon> onWeaponDetail,
			Action onSort
		)
		{
			// Expedition mode has no unit number; Refresh also passes 0 to the status widget in
			// this mode.
			this.unitNumber = 0;
			this.charaBefore = charaBefore;
			this.charaAfter = null;
			this.sortType = sortType;
			this.sortOrder = sortOrder;
			this.removable = removable;
			this.selections = selections;
			this.onSelect = onSelect;
			this.onCharaDetail = onCharaDetail;
			isExpedition = true;

			charaListWidget.sort.button.onUpAction = onSort;

			// The cost display is hidden here. Init never reactivates it, so it stays hidden on
			// this object after an expedition init.
			charaStatusWidget.costLabel.gameObject.SetActive(false);
			charaStatusWidget.costValue.gameObject.SetActive(false);

			charaStatusWidget.charaDetail.onUpAction = ()=>{ onCharaDetail(charaBefore); };
			charaStatusWidget.weaponIcon.button.onUpAction = ()=>{ onWeaponDetail(charaBefore.weapon); };

			Refresh();
		}

		public void Refresh()
		{
			// The mode flag set by the last init call picks which list setup runs.
			if (isExpedition)
			{
				charaStatusWidget.Init(0, charaBefore);
				charaListWidget.InitForExpedition(
					charaBefore,
					selections,
					onSelect,
					sortType,
					sortOrder,
					removable,
					onCharaDetail
				);
			}
			else
			{
				charaStatusWidget.Init(unitNumber, charaBefore);
				charaListWidget.Init(
					unitNumber,
					charaBefore,
					sortType,
					sortOrder,
					removable,
					chara =>
					{
						// The pick is recorded first, so onSelect can already read charaAfter.
						this.charaAfter = chara;
						onSelect(chara);
					},
					onCharaDetail
				);
			}
		}

		/// <summary>
		/// The status panel is not rebuilt, since sorting does not change charaBefore.
		/// </summary>
		public void Sort(CharaSortType sortType, SortOrder sortOrder)
		{
			this.sortType = sortType;
			this.sortOrder = sortOrder;

			if (isExpedition)
			{
				charaListWidget.InitForExpedition(
					charaBefore,
					selections,
					onSelect,
					sortType,
					sortOrder,
					removable,
					onCharaDetail
				);
			}
			else
			{
				charaListWidget.Init(
					unitNumber,
					charaBefore,
					sortType,
					sortOrder,
					removable,
					chara =>
					{
						charaAfter = chara;
						onSelect(chara);
					},
					onCharaDetail
				);
			}
		}
	}
}
