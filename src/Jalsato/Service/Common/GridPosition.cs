/*
 * Holds an integer grid cell and converts it to Unity vectors two ways: GridCoordinateToPosition
 * places it on a skewed layout where x minus y sets horizontal offset and x plus y sets both
 * height and depth, while ToWorldPosition lays it flat on the XZ plane.
 * ToGridCoordinateFromHitPoint reverses only the flat mapping.
 */
using UnityEngine;

namespace Jalsato.Service.Common
{
	//------------------------------------------------
	public struct GridPosition
	{
		private const float FLASH_MESH_SCALE = 0.01f;
		private const float RENDERED_GRID_COUNT_HORIZON = 38;
		private const float RENDERED_GRID_COUNT_VERTICAL = 33;
		private const float RENDERED_GRID_PIXEL_HORIZON = 1453;
		private const float RENDERED_GRID_PIXEL_VERTICAL = 937;
		public const float MAP_SLOPE_ANGLE = 28;
		public const float MAP_SLOPE_COS_ANGLE = 0.88294756f; //Mathf.Cos(Mathf.PI * (MAP_SLOPE_ANGLE / 180))
		public const float MAP_SLOPE_SIN_ANGLE = 0.46947157f; //Mathf.Sin(Mathf.PI * (MAP_SLOPE_ANGLE / 180))

		public const float MAP_GRID_WIDTH = 0.19118421f;
		public const float MAP_GRID_HEIGHT = 0.08975555f;
		private const float OFFSET_X = 0;
		private const float OFFSET_Y = 0;
		public const float MAP_GRID_Z_MARGIN = 0.16880563f;
		public const float MAP_GRID_Z_MAX = 33.761127f;
		public const float MAP_SCALE = 1.0f;
		public const float MAP_SCALE_2D = 3.6985626f;
		public const float MAP_SCALE_2D_INV = 0.2703753f;

		public int x;
		public int y;

		public GridPosition(int gridX, int gridY)
		{
			x = gridX;
			y = gridY;
		}
		public static Vector3 ToGridCoordinateFromHitPoint(Vector3 position)
		{
			// Undoes ToWorldPosition, keeping fractional cell values, with world z becoming grid
			// y.
			return new Vector3(position.x / MAP_SCALE, position.z / MAP_SCALE, OFFSET_Y);
		}

		public Vector3 ToPosition()
		{
			return GridCoordinateToPosition(x, y);
		}

		public Vector3 ToWorldPosition()
		{
			return (new Vector3(x, 0, y)) * MAP_SCALE;
		}

		/// <summary>
		/// For cell (2,1): x is 1 * 0.19118421, about 0.191; y is 3 * 0.08975555, about 0.269; z is
		/// 3 * 0.16880563, about 0.506.
		/// </summary>
		public static Vector3 GridCoordinateToPosition(float gridX, float gridY, float offsetX = OFFSET_X, float offsetY = OFFSET_Y)
		{
			return new Vector3(
				(gridX - gridY) * MAP_GRID_WIDTH + offsetX,
				(gridX + gridY) * MAP_GRID_HEIGHT + offsetY,
				(gridX + gridY) * MAP_GRID_Z_MARGIN);
		}

		public Vector3 ToCenterPosition()
		{
			Vector3 pos = ToPosition();
			// Adds one grid height, the vertical step between neighbouring diagonals where x plus
			// y differs by one.
			pos.y += MAP_GRID_HEIGHT;
			return pos;
		}

		public bool Equals(GridPosition gp)
		{
			return (x == gp.x && y == gp.y);
		}

		public override string ToString()
		{
			return string.Format("({0},{1})", x, y);
		}
	}
}
