/*
 * Converts field coordinates to integer grid cells by flooring, and back. For example, (2.7, -0.2)
 * becomes (2, -1), and ToPosition returns (2, -1, 0), which is the cell's lower-left corner rather
 * than its centre.
 */
using UnityEngine;

namespace Jalsato.Service.Noraneco.Map
{
	public struct Grid
	{
		public int col;
		public int row;

		/// <summary>
		/// フィールド座標からグリッドに変換
		/// </summary>
		/// <param name="x">フィールド座標X</param>
		/// <param name="y">フィールド座標Y</param>
		/// <returns>グリッド座標</returns>
		public static Grid ToGrid(float x, float y)
		{
			return new Grid() { col = Mathf.FloorToInt(x), row = Mathf.FloorToInt(y) };
		}

		/// <summary>
		/// フィールド座標からグリッドに変換
		/// </summary>
		/// <param name="position">フィールド座標</param>
		/// <returns>グリッド座標</returns>
		public static Grid ToGrid(Vector3 position)
		{
			return ToGrid(position.x, position.y);
		}
		public static Grid ToGrid(Vector2 position)
		{
			return ToGrid(position.x, position.y);
		}

		public static Vector3 ToPosition(Grid grid)
		{
			return new Vector3(grid.col, grid.row, 0f);
		}

		public override string ToString()
		{
			return "(" + col + "," + row + ")";
		}
	}
}
