/*
 * Builds a sort modal at runtime. Init destroys buttons cloned by a previous Init, clones the
 * hidden sortItem template once per type and label pair, and wires the ascending and descending
 * buttons. sortType and sortOrder hold the current choice and are reported through onSort.
 * Choosing a different type reports it and then calls onClose. Choosing an order reports it
 * without closing. UpdateButtons keeps the visible controls in line with both values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class ModalWindowSSortWidget : Jalsato.Service.Common.Widget
	{
		/// <summary>
		/// Pairs a cloned button with the sort type it selects.
		/// </summary>
		private class SortButton
		{
			public int sortType;

			public CommonButtonWidget button;
		}

		public CommonButtonWidget sort12;

		public CommonButtonWidget sort11;

		public CommonButtonWidget sort10;

		public CommonButtonWidget sort9;

		public CommonButtonWidget sort8;

		public CommonButtonWidget sort7;

		public CommonButtonWidget sort6;

		public CommonButtonWidget sort5;

		public CommonButtonWidget sort4;

		public CommonButtonWidget sort3;

		public CommonButtonWidget sort2;

		public CommonButtonWidget sort1;

		public RectTransform buttons;

		public Jalsato.Service.Common.UIText ascendingTitle;

		public Jalsato.Service.Common.UIButton ascendingButton;

		public Jalsato.Service.Common.UIText descendingTitle;

		public Jalsato.Service.Common.UIButton descendingButton;

		public CommonButtonWidget sortItem;

		/// <summary>
		/// Buttons cloned by this widget, destroyed at the start of the next Init.
		/// </summary>
		private List<ModalWindowSSortWidget.SortButton> sortButtons = new List<ModalWindowSSortWidget.SortButton>();

		public int sortType
		{
			get;
			private set;
		}

		public int sortOrder
		{
			get;
			private set;
		}

		public void OnEntryAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("ShowStart");
		}

		public void OnExitAnimation()
		{
			base.GetComponent<UnityEngine.Animator>().Play("HideStart");
		}

		public void Init(int initSortType, int initSortOrder, int[] sortTypes, string[] sortLebels, System.Action<int, int> onSort, System.Action onClose)
		{
			this.sortType = initSortType;
			this.sortOrder = initSortOrder;
			// The template stays hidden, and each clone is activated on its own.
			this.sortItem.gameObject.SetActive(false);
			for (int i = 0; i < this.sortButtons.Count; i++)
			{
				UnityEngine.Object.Destroy(this.sortButtons[i].button.gameObject);
			}
			this.sortButtons.Clear();
			for (int j = 0; j < sortTypes.Length; j++)
			{
				// Buttons are created only up to the shorter of the two arrays. For example, 5
				// types with 3 labels give 3 buttons.
				if (j < sortTypes.Length && j < sortLebels.Length)
				{
					CommonButtonWidget commonButtonWidget = UnityEngine.Object.Instantiate<CommonButtonWidget>(this.sortItem);
					commonButtonWidget.transform.SetParent(this.buttons.transform, false);
					commonButtonWidget.gameObject.SetActive(true);
					ModalWindowSSortWidget.SortButton sortButton = new ModalWindowSSortWidget.SortButton();
					sortButton.button = commonButtonWidget;
					sortButton.sortType = sortTypes[j];
					sortButton.button.buttonLabel.text = sortLebels[j];
					// sortButton is declared inside the loop, so each closure keeps its own entry.
					// Pressing the type that is already selected does not call onSort and only
					// refreshes the buttons.
					sortButton.button.button.onUpAction = delegate
					{
						if (this.sortType != sortButton.sortType)
						{
							this.sortType = sortButton.sortType;
							onSort(this.sortType, this.sortOrder);
							onClose();
						}
						this.UpdateButtons();
					};
					this.sortButtons.Add(sortButton);
				}
			}
			// Sets sortOrder to 1 and reports it with the current type.
			this.ascendingButton.onUpAction = delegate
			{
				this.sortOrder = 1;
				onSort(this.sortType, this.sortOrder);
				this.UpdateButtons();
			};
			// Sets sortOrder to 0 and reports it with the current type.
			this.descendingButton.onUpAction = delegate
			{
				this.sortOrder = 0;
				onSort(this.sortType, this.sortOrder);
				this.UpdateButtons();
			};
			this.UpdateButtons();
		}

		private void UpdateButtons()
		{
			// Only one order button is visible at a time. With order 0 the ascending button is
			// shown, and pressing it sets 1; with 1 the descending button is shown, and pressing
			// it sets 0.
			if (this.sortOrder == 0)
			{
				this.ascendingButton.gameObject.SetActive(true);
				this.descendingButton.gameObject.SetActive(false);
			}
			else
			{
				this.ascendingButton.gameObject.SetActive(false);
				this.descendingButton.gameObject.SetActive(true);
			}
			for (int i = 0; i < this.sortButtons.Count; i++)
			{
				// The current type's button is disabled so it cannot be picked again, and all
				// others are enabled.
				if (this.sortButtons[i].sortType == this.sortType)
				{
					this.sortButtons[i].button.Disable(false);
				}
				else
				{
					this.sortButtons[i].button.Enable(false);
				}
			}
		}
	}
}
