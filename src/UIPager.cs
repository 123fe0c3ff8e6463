/*
 * Tracks the current page over a list with a fixed page size. Init sets the start page and page
 * size and assumes one page until Update supplies the list and count. Update and Sub work out the
 * page count by rounding up and clamp the current page into range. GetItemsRange yields the
 * current page's slice, and Next and Prev move by one page, clamped at both ends.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Jalsato.Service.Noraneco
{
	public class UIPager<Type>
	{
		/// 現在の表示ページ数

		public int currentPage { get; private set; }
		public int maxPage
		{
			get { return maxPage_; }
			// Values of zero or less become 1, so an empty list still has one page and page 0 is
			// both first and last.
			private set { maxPage_ = (value <= 0) ? 1 : value; }
		}
		public bool isFirstPage
		{
			get { return (currentPage == 0); }
		}
		public bool isLastPage
		{
			get { return (currentPage == maxPage - 1); }
		}

		/// リスト要素数
		private int itemCount;
		/// 一ページあたりの要素表示数
		private int itemLimit;
		/// 表示リスト
		private IList<Type> itemList;
		/// 最大ページ数
		private int maxPage_;
		/// <summary>
		/// ページ管理初期化
		/// </summary>
		/// <param name="startPage">初期時表示ページ</param>
		/// <param name="itemLimit">1ページに配置してある項目数</param>
		public void Init(int startPage, int itemLimit)
		{
			// A negative start page becomes 0; a start page that is too large is clamped on the
			// next Update or Sub.
			currentPage = Mathf.Max(0, startPage);
			this.itemLimit = itemLimit;
			maxPage = 1;
		}

		/// <summary>
		/// 個数の減少
		/// </summary>
		/// <param name="num">減らす数</param>
		public void Sub(int num)
		{
			this.itemCount -= num;
			// Rounds up: 10 items at 4 per page give 3 pages, and Sub(3) leaves 7 items and 2
			// pages, pulling page 2 back to page 1.
			maxPage = Mathf.CeilToInt((float)this.itemCount / (float)this.itemLimit);
			currentPage = Check(currentPage);
		}
		/// <summary>
		/// 更新
		/// </summary>
		/// <param name="itemCount">数</param>
		public void Update(int itemCount, IList<Type> list)
		{
			// The count is taken as given; the page math uses it, while the yield methods stop at
			// the list's real length.
			this.itemCount = itemCount;
			itemList = list;
			maxPage = Mathf.CeilToInt((float)itemCount / (float)itemLimit);
			currentPage = Check(currentPage);
		}

		/// <summary>
		/// 表示IDリスト取得
		/// </summary>
		/// <returns>表示IDリスト</returns>
		public IEnumerable<Type> GetItems()
		{
			// Yields the first itemLimit entries whatever the current page is; GetItemsRange is
			// the page-aware version.
			for (int i = 0; i < itemLimit; ++i)
			{
				if (itemList.Count <= i) break;
				yield return itemList[i];
			}
		}
		/// <summary>
		/// 表示IDリスト取得
		/// </summary>
		/// <returns>表示IDリスト</returns>
		public IEnumerable<Type> GetItemsRange()
		{
			// Page 2 with 4 per page yields indices 8 to 11, stopping early at the end of the
			// list.
			int offset = currentPage * this.itemLimit;
			for (int i = offset; i < offset + this.itemLimit; ++i)
			{
				if (itemList.Count <= i) break;
				yield return itemList[i];
			}
		}


		/// <summary>
		/// 次ページへ
		/// </summary>
		public void Next()
		{
			// On the last page, Next leaves the page unchanged; at page 0, Prev does the same.
			currentPage = Check(currentPage + 1);
		}
		/// <summary>
		/// 前のページへ
		/// </summary>
		public void Prev()
		{
			currentPage = Check(currentPage - 1);
		}

		/// <summary>
		/// ページのチェック
		/// </summary>
		/// <param name="page"></param>
		/// <returns></returns>
		private int Check(int page)
		{
			// maxPage is never below 1, so the upper clamp gives at least 0 before the lower check
			// runs.
			if (maxPage <= page) page = maxPage - 1;				/// 大きすぎたら戻す
			if (page < 0) page = 0;                                 /// 小さすぎたら戻す
			return page;
		}
	}
}
