using UnityEngine;

/// <summary>
/// A whole-number grid position. Two positions are equal when x and y are, so == compares values
/// and null only equals null.
/// </summary>
public class Vector2i {
	public int x;
	public int y;

	public Vector2i(int x, int y) {
		this.x = x;
		this.y = y;
	}

	/// <summary>
	/// Rounds to the nearest tile, halves upward, as the grid snaps positions: 2.5 gives 3, -0.5
	/// gives 0.
	/// </summary>
	public static Vector2i From(Vector2 v) {
		return new Vector2i(Mathf.FloorToInt(v.x + 0.5f), Mathf.FloorToInt(v.y + 0.5f));
	}

	/// <summary>
	/// Whether two positions fall on the same tile.
	/// </summary>
	public static bool Same(Vector2 a, Vector2 b) {
		return From(a) == From(b);
	}

	public Vector2 ToFloat() {
		return new Vector2(x, y);
	}

	public static bool operator ==(Vector2i a, Vector2i b) {
		if (ReferenceEquals(a, b)) {
			return true;
		}

		if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) {
			return false;
		}

		return a.x == b.x && a.y == b.y;
	}

	public static bool operator !=(Vector2i a, Vector2i b) {
		return !(a == b);
	}

	public override bool Equals(object obj) {
		return this == (obj as Vector2i);
	}

	public override int GetHashCode() {
		return x * 397 ^ y;
	}
}
