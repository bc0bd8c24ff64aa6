using UnityEngine;

/// <summary>
/// A grid cell as column and row; the column is the world x and the row the world z.
/// </summary>
public class ColumnRow {
	public int column;
	public int row;

	public ColumnRow(int column, int row) {
		this.column = column;
		this.row = row;
	}

	public Vector2 ToVec2() {
		return new Vector2(column, row);
	}

	public Vector3 ToVec3(float y) {
		return new Vector3(column, y, row);
	}

	/// <summary>
	/// A path entry: x, 0, z and a step cost of 0.
	/// </summary>
	public Vector4 ToVec4() {
		return new Vector4(column, 0f, row, 0f);
	}
}
