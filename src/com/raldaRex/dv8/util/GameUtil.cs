using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;
using Sfs2X.Entities.Data;
using com.raldaRex.dv8.core;
using com.raldaRex.dv8.game;
using com.raldaRex.dv8.vo;

namespace com.raldaRex.dv8.util {
	/// <summary>
	/// Shared helpers of the game. Grid conventions: one world unit per tile; grid x is world x,
	/// grid y is world z, and the height is world y. Tile (x, y) is centred on world (x, h, y) and
	/// covers half a unit around it, so a world point belongs to the tile Floor(v + 0.5). Column is
	/// grid x and row is grid y. The map grid (attack border included) runs from 0 to
	/// GameSettings.mapSizeX/Y - 1. Tile rectangles are in tile indices: a rect (x, y, w, h) covers
	/// the tiles x to x + w - 1 and y to y + h - 1.
	/// </summary>
	public static class GameUtil {

		// ---------------- RANDOM & NUMBERS ----------------

		/// <summary>
		/// Random whole number from min to max, both included.
		/// </summary>
		public static int GetRandom(int min, int max) {
			return UnityEngine.Random.Range(min, max + 1);
		}

		/// <summary>
		/// Random float from min to max.
		/// </summary>
		public static float GetRandom(float min, float max) {
			return UnityEngine.Random.Range(min, max);
		}

		/// <summary>
		/// Floors, allowing for float error just under a whole number (e.g. 99.99999 gives 100).
		/// </summary>
		public static int FloorToInt(this float value) {
			return Mathf.FloorToInt(value + 0.0001f);
		}

		/// <summary>
		/// Moves from towards to by at most step, without passing it.
		/// </summary>
		public static float Approach(float from, float to, float step) {
			if (from < to) {
				return Mathf.Min(from + step, to);
			}
			return Mathf.Max(from - step, to);
		}

		/// <summary>
		/// Moves from towards to by at most step, without passing it.
		/// </summary>
		public static Vector3 Approach(Vector3 from, Vector3 to, float step) {
			Vector3 delta = to - from;
			float distance = delta.magnitude;
			if (distance <= step || distance == 0f) {
				return to;
			}
			return from + delta / distance * step;
		}

		/// <summary>
		/// Wraps value into the range [min, max).
		/// </summary>
		public static float Wrap(float value, float min, float max) {
			float range = max - min;
			return value - range * Mathf.Floor((value - min) / range);
		}

		/// <summary>
		/// The smallest power of two that is at least value.
		/// </summary>
		public static int NextPOT(int value) {
			int pot = 1;
			while (pot < value) {
				pot <<= 1;
			}
			return pot;
		}

		public static int StringToInt(string value) {
			int result;
			int.TryParse(value, out result);
			return result;
		}

		/// <summary>
		/// Splits comma-separated values, trimmed, leaving out empty entries.
		/// </summary>
		public static string[] SafeCVS(string values) {
			List<string> list = new List<string>();
			if (values != null) {
				foreach (string value in values.Split(',')) {
					string trimmed = value.Trim();
					if (trimmed.Length > 0) {
						list.Add(trimmed);
					}
				}
			}
			return list.ToArray();
		}

		/// <summary>
		/// Returns a new array with item added, at the front when atStart is set.
		/// </summary>
		public static T[] AddToArray<T>(T[] array, T item, bool atStart = false) {
			List<T> list = array == null ? new List<T>() : new List<T>(array);
			if (atStart) {
				list.Insert(0, item);
			} else {
				list.Add(item);
			}
			return list.ToArray();
		}

		// ---------------- GRID & WORLD ----------------

		/// <summary>
		/// Grid position to world position at the given height.
		/// </summary>
		public static Vector3 XYToWorld(this Vector2 position, float height = 0f) {
			return new Vector3(position.x, height, position.y);
		}

		public static Vector3 XYToWorld(float x, float y, float height) {
			return new Vector3(x, height, y);
		}

		/// <summary>
		/// World position to grid position (x and z), not rounded.
		/// </summary>
		public static Vector2 WorldToXY(this Vector3 position) {
			return new Vector2(position.x, position.z);
		}

		/// <summary>
		/// Path entry (x, 0, y, cost) to grid position.
		/// </summary>
		public static Vector2 WorldToXY(this Vector4 position) {
			return new Vector2(position.x, position.z);
		}

		/// <summary>
		/// The tile index of a grid coordinate.
		/// </summary>
		private static int ToTile(float value) {
			return Mathf.FloorToInt(value + 0.5f);
		}

		public static ColumnRow ToColRow(int x, int y) {
			return new ColumnRow(x, y);
		}

		public static ColumnRow ToColRow(this Vector2 position) {
			return new ColumnRow(ToTile(position.x), ToTile(position.y));
		}

		public static ColumnRow ToColRow(Vector3 worldPosition) {
			return new ColumnRow(ToTile(worldPosition.x), ToTile(worldPosition.z));
		}

		/// <summary>
		/// Path entry (x, 0, y, cost) to column and row.
		/// </summary>
		public static ColumnRow ToColRow(Vector4 pathPosition) {
			return new ColumnRow(ToTile(pathPosition.x), ToTile(pathPosition.z));
		}

		/// <summary>
		/// Whether both grid positions are on the same tile.
		/// </summary>
		public static bool Same(this Vector2 a, Vector2 b) {
			return Vector2i.Same(a, b);
		}

		/// <summary>
		/// Whether the tile at this grid position lies outside the map.
		/// </summary>
		public static bool IsOutOfRange(this Vector2 position) {
			return IsOutOfRange(position.x, position.y);
		}

		public static bool IsOutOfRange(float x, float y) {
			int col = ToTile(x);
			int row = ToTile(y);
			return col < 0 || row < 0 || col >= GameSettings.Read.mapSizeX || row >= GameSettings.Read.mapSizeY;
		}

		/// <summary>
		/// Whether the tile at this grid position is on the map, within the attack border.
		/// </summary>
		public static bool IsPositionInBorder(this Vector2 position) {
			if (IsOutOfRange(position)) {
				return false;
			}
			int col = ToTile(position.x);
			int row = ToTile(position.y);
			int border = GameSettings.Read.borderSize;
			return col < border || row < border
				|| col >= GameSettings.Read.mapSizeX - border
				|| row >= GameSettings.Read.mapSizeY - border;
		}

		/// <summary>
		/// The grid position under a screen point: where the main camera's ray through that point
		/// (taken through two depths) meets the ground plane at world height 0.
		/// </summary>
		public static Vector2 ScreenPointToWorldXY(Vector2 screenPosition) {
			Camera camera = Camera.main;
			Vector3 near = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, camera.nearClipPlane));
			Vector3 far = camera.ScreenToWorldPoint(new Vector3(screenPosition.x, screenPosition.y, camera.nearClipPlane + 1f));
			Vector3 direction = far - near;
			Vector3 point = near + direction * (-near.y / direction.y);
			return new Vector2(point.x, point.z);
		}

		public static float Distance(this Vector2 a, Vector2 b) {
			return Vector2.Distance(a, b);
		}

		public static float Distance(Vector3 a, Vector3 b) {
			return (a - b).magnitude;
		}

		// ---------------- RECTANGLES ----------------

		/// <summary>
		/// The rectangle (position, cols, rows) turned by angle degrees (counter-clockwise in grid
		/// space, which is a negated engine yaw) around pivot, as the rectangle that bounds it.
		/// </summary>
		public static Rect GetRotatedRect(Vector2 position, Vector2 pivot, float cols, float rows, float angle) {
			float radians = angle * Mathf.Deg2Rad;
			float cos = Mathf.Cos(radians);
			float sin = Mathf.Sin(radians);

			float xMin = float.MaxValue;
			float yMin = float.MaxValue;
			float xMax = float.MinValue;
			float yMax = float.MinValue;

			for (int i = 0; i < 4; i++) {
				float cx = (i == 1 || i == 2) ? position.x + cols : position.x;
				float cy = (i >= 2) ? position.y + rows : position.y;
				float dx = cx - pivot.x;
				float dy = cy - pivot.y;
				// Rounded so quarter turns land exactly on tile edges.
				float rx = RoundEdge(pivot.x + dx * cos - dy * sin);
				float ry = RoundEdge(pivot.y + dx * sin + dy * cos);

				xMin = Mathf.Min(xMin, rx);
				yMin = Mathf.Min(yMin, ry);
				xMax = Mathf.Max(xMax, rx);
				yMax = Mathf.Max(yMax, ry);
			}

			return new Rect(xMin, yMin, xMax - xMin, yMax - yMin);
		}

		private static float RoundEdge(float value) {
			return Mathf.Round(value * 1000f) / 1000f;
		}

		/// <summary>
		/// Whether the rectangles share any area (touching edges do not overlap).
		/// </summary>
		public static bool DoRectsOverlap(Rect a, Rect b) {
			return a.xMin < b.xMax && b.xMin < a.xMax && a.yMin < b.yMax && b.yMin < a.yMax;
		}

		/// <summary>
		/// Whether inner lies wholly within outer.
		/// </summary>
		public static bool DoesRectContain(Rect outer, Rect inner) {
			return inner.xMin >= outer.xMin && inner.xMax <= outer.xMax && inner.yMin >= outer.yMin && inner.yMax <= outer.yMax;
		}

		/// <summary>
		/// The tiles a tile rectangle covers; cutCorners leaves out its four corner tiles.
		/// </summary>
		public static List<Vector2> TileRectToVec2s(Rect rect, bool cutCorners = false) {
			List<Vector2> tiles = new List<Vector2>();
			int x0 = Mathf.RoundToInt(rect.x);
			int y0 = Mathf.RoundToInt(rect.y);
			int x1 = Mathf.RoundToInt(rect.xMax) - 1;
			int y1 = Mathf.RoundToInt(rect.yMax) - 1;

			for (int x = x0; x <= x1; x++) {
				for (int y = y0; y <= y1; y++) {
					if (cutCorners && (x == x0 || x == x1) && (y == y0 || y == y1)) {
						continue;
					}
					tiles.Add(new Vector2(x, y));
				}
			}
			return tiles;
		}

		// ---------------- PATHS & ANGLES ----------------

		/// <summary>
		/// The furthest tile of the path, at most maxSteps along, where the traveller can stop:
		/// from that entry back towards the start, the first tile whose objects all let it walk
		/// there. Null when there is none.
		/// </summary>
		public static Vector2? BackTrackFromPath(TravellingObject traveller, List<Vector4> path, int maxSteps) {
			for (int i = Mathf.Min(maxSteps, path.Count - 1); i >= 0; i--) {
				Vector2 position = path[i].WorldToXY();
				ColumnRow colRow = ToColRow(position);
				List<GridObject> objects = MapManager.GetObjectsAtPos(colRow.column, colRow.row);
				bool canStop = true;

				if (objects != null) {
					foreach (GridObject other in objects) {
						if (other != traveller && !traveller.CanWalkOn(other)) {
							canStop = false;
							break;
						}
					}
				}

				if (canStop) {
					return new Vector2(colRow.column, colRow.row);
				}
			}
			return null;
		}

		/// <summary>
		/// Point at t (0 to 1) on the quadratic Bezier curve from start through control to end.
		/// </summary>
		public static Vector3 Bezier(Vector3 start, Vector3 control, Vector3 end, float t) {
			float u = 1f - t;
			return start * (u * u) + control * (2f * u * t) + end * (t * t);
		}

		public static float GetAxis(this Vector3 vector, Axis axis) {
			switch (axis) {
			case Axis.X: return vector.x;
			case Axis.Y: return vector.y;
			case Axis.Z: return vector.z;
			}
			return 0f;
		}

		/// <summary>
		/// The vector with one axis replaced; Axis.None leaves it unchanged.
		/// </summary>
		public static Vector3 SetAxis(this Vector3 vector, Axis axis, float value) {
			switch (axis) {
			case Axis.X: vector.x = value; break;
			case Axis.Y: vector.y = value; break;
			case Axis.Z: vector.z = value; break;
			}
			return vector;
		}

		/// <summary>
		/// Euler angles (pitch, yaw, 0) in degrees, from 0 to 360, of a look from one point to the
		/// other; a positive pitch looks down.
		/// </summary>
		public static Vector3 EulerAnglesBetween(this Vector3 from, Vector3 to) {
			Vector3 direction = to - from;
			float horizontal = Mathf.Sqrt(direction.x * direction.x + direction.z * direction.z);
			float yaw = Mathf.Atan2(direction.x, direction.z) * Mathf.Rad2Deg;
			float pitch = -Mathf.Atan2(direction.y, horizontal) * Mathf.Rad2Deg;
			return new Vector3(Mathf.Repeat(pitch, 360f), Mathf.Repeat(yaw, 360f), 0f);
		}

		/// <summary>
		/// The rotation about the up axis that faces from the transform towards target, ignoring
		/// height.
		/// </summary>
		public static Quaternion GetUpAngleBetween(Transform from, Vector3 target) {
			Vector3 position = from.position;
			float yaw = Mathf.Atan2(target.x - position.x, target.z - position.z) * Mathf.Rad2Deg;
			return Quaternion.Euler(0f, yaw, 0f);
		}

		// ---------------- TEXT & COSTS ----------------

		/// <summary>
		/// Seconds as "1d 2h 3m 4s", leaving out units that are zero; without showSeconds the
		/// seconds are left out once there is a minute or more. Zero or less gives "0s".
		/// </summary>
		public static string GetTimeLeftText(double seconds, bool showSeconds = true) {
			int total = Math.Max(0, (int)Math.Ceiling(seconds));
			int days = total / 86400;
			int hours = (total / 3600) % 24;
			int minutes = (total / 60) % 60;
			int secs = total % 60;

			List<string> parts = new List<string>();
			if (days > 0) parts.Add(days + "d");
			if (hours > 0) parts.Add(hours + "h");
			if (minutes > 0) parts.Add(minutes + "m");
			if (secs > 0 && (showSeconds || total < 60)) parts.Add(secs + "s");

			if (parts.Count == 0) {
				return "0s";
			}
			return string.Join(" ", parts.ToArray());
		}

		/// <summary>
		/// Amounts of a thousand and more shortened with K, M or B and one decimal (1500 gives
		/// "1.5K"); a colour tag, when given, colours the letter.
		/// </summary>
		public static string ToShortAmountString(int amount, string colorTag = null) {
			double value = amount;
			string suffix = string.Empty;
			if (Math.Abs(value) >= 1000000000) {
				value /= 1000000000;
				suffix = "B";
			} else if (Math.Abs(value) >= 1000000) {
				value /= 1000000;
				suffix = "M";
			} else if (Math.Abs(value) >= 1000) {
				value /= 1000;
				suffix = "K";
			}

			string text = (Math.Floor(value * 10) / 10).ToString("0.#", System.Globalization.CultureInfo.InvariantCulture);
			if (suffix.Length > 0 && !string.IsNullOrEmpty(colorTag)) {
				return text + colorTag + suffix + "[-]";
			}
			return text + suffix;
		}

		/// <summary>
		/// The share of cost still to pay for a timed task that started at startTime and lasts
		/// duration seconds, at the current server time, rounded up. A finished task costs 0.
		/// </summary>
		public static int ScaleCost(int cost, int startTime, int duration) {
			if (duration <= 0) {
				return 0;
			}
			int remaining = duration - (GameManager.GetTime() - startTime);
			float fraction = Mathf.Clamp01((float)remaining / duration);
			return Mathf.CeilToInt(cost * fraction);
		}

		/// <summary>
		/// The cost of the band whose min and max hold amount (the last band reached, above them
		/// all), rounded up; nothing to pay costs 0.
		/// </summary>
		public static int GetBoundedCost(BoundedCostVO[] rates, int amount) {
			return Mathf.CeilToInt(BoundedCost(rates, amount));
		}

		/// <summary>
		/// The base cash price of an amount of resources, from the setup's conversion bands.
		/// </summary>
		public static float ResourcesToCash(int resources) {
			return BoundedCost(GameManager.SetupData.resourceConversionRates, resources);
		}

		private static float BoundedCost(BoundedCostVO[] rates, int amount) {
			if (rates == null || amount <= 0) {
				return 0f;
			}
			BoundedCostVO found = null;
			foreach (BoundedCostVO rate in rates) {
				if (amount >= rate.min && (found == null || rate.min >= found.min)) {
					found = rate;
					if (amount <= rate.max) {
						break;
					}
				}
			}
			return found == null ? 0f : found.cost;
		}

		public static string MD5Hash(string input, bool upperCase = false) {
			byte[] hash;
			using (MD5 md5 = MD5.Create()) {
				hash = md5.ComputeHash(Encoding.UTF8.GetBytes(input));
			}
			StringBuilder builder = new StringBuilder();
			foreach (byte b in hash) {
				builder.Append(b.ToString(upperCase ? "X2" : "x2"));
			}
			return builder.ToString();
		}

		/// <summary>
		/// "RRGGBB" or "RRGGBBAA", with or without '#'.
		/// </summary>
		public static Color HexToColor(string hex) {
			hex = hex.TrimStart('#');
			float r = Convert.ToInt32(hex.Substring(0, 2), 16) / 255f;
			float g = Convert.ToInt32(hex.Substring(2, 2), 16) / 255f;
			float b = Convert.ToInt32(hex.Substring(4, 2), 16) / 255f;
			float a = hex.Length >= 8 ? Convert.ToInt32(hex.Substring(6, 2), 16) / 255f : 1f;
			return new Color(r, g, b, a);
		}

		/// <summary>
		/// "RRGGBB", followed by "AA" when includeAlpha is set.
		/// </summary>
		public static string ColorToHex(Color color, bool includeAlpha = true) {
			string hex = ToHexByte(color.r) + ToHexByte(color.g) + ToHexByte(color.b);
			if (includeAlpha) {
				hex += ToHexByte(color.a);
			}
			return hex;
		}

		private static string ToHexByte(float value) {
			return Mathf.RoundToInt(Mathf.Clamp01(value) * 255f).ToString("X2");
		}

		public static string ToClientId(string type, string id) {
			return type + id;
		}

		public static void Error(string text) {
			DBG.Error(text);
		}

		public static void Warning(string text) {
			DBG.Warning(text);
		}

		public static bool IsUnserialized(FieldInfo info) {
			return info.IsDefined(typeof(UnserializedAttribute), true);
		}

		// ---------------- FILES ----------------

		private static string GetFilePath(string fileName) {
			return Path.Combine(Application.persistentDataPath, fileName);
		}

		/// <summary>
		/// Writes the object to a file under the persistent data folder, as JSON that keeps every
		/// value's SFSDataType code: an object is {key: [code, value]}, an array [[code, value]].
		/// </summary>
		public static void SaveSFS(ISFSObject data, string fileName) {
			File.WriteAllText(GetFilePath(fileName), MiniJSON.Json.Serialize(EncodeObject(data)));
		}

		/// <summary>
		/// Reads a file written by SaveSFS; null when there is none or it cannot be read.
		/// </summary>
		public static SFSObject LoadSFS(string fileName) {
			string path = GetFilePath(fileName);
			if (!File.Exists(path)) {
				return null;
			}
			try {
				Dictionary<string, object> root = MiniJSON.Json.Deserialize(File.ReadAllText(path)) as Dictionary<string, object>;
				return root == null ? null : DecodeObject(root);
			} catch (Exception e) {
				Warning("GameUtil.LoadSFS: cannot read " + fileName + ": " + e.Message);
				return null;
			}
		}

		public static void ClearFile(string fileName) {
			string path = GetFilePath(fileName);
			if (File.Exists(path)) {
				File.Delete(path);
			}
		}

		private static Dictionary<string, object> EncodeObject(ISFSObject obj) {
			Dictionary<string, object> result = new Dictionary<string, object>();
			foreach (string key in obj.GetKeys()) {
				result[key] = EncodeValue(obj.GetData(key).Data);
			}
			return result;
		}

		private static List<object> EncodeArray(ISFSArray array) {
			List<object> result = new List<object>();
			for (int i = 0; i < array.Count; i++) {
				result.Add(EncodeValue(array.GetElementAt(i)));
			}
			return result;
		}

		private static List<object> EncodeValue(object value) {
			SFSDataType type = TypeOf(value);
			object encoded;
			switch (type) {
			case SFSDataType.SFS_OBJECT: encoded = EncodeObject((ISFSObject)value); break;
			case SFSDataType.SFS_ARRAY: encoded = EncodeArray((ISFSArray)value); break;
			case SFSDataType.FLOAT: encoded = (double)(float)value; break;
			case SFSDataType.BOOL_ARRAY:
			case SFSDataType.BYTE_ARRAY:
			case SFSDataType.SHORT_ARRAY:
			case SFSDataType.INT_ARRAY:
			case SFSDataType.LONG_ARRAY:
			case SFSDataType.FLOAT_ARRAY:
			case SFSDataType.DOUBLE_ARRAY:
			case SFSDataType.UTF_STRING_ARRAY:
				List<object> items = new List<object>();
				foreach (object item in (Array)value) {
					items.Add(item is float ? (double)(float)item : item);
				}
				encoded = items;
				break;
			default: encoded = value; break;
			}
			return new List<object> { (int)type, encoded };
		}

		private static SFSDataType TypeOf(object value) {
			if (value == null) return SFSDataType.NULL;
			if (value is bool) return SFSDataType.BOOL;
			if (value is byte) return SFSDataType.BYTE;
			if (value is short) return SFSDataType.SHORT;
			if (value is int) return SFSDataType.INT;
			if (value is long) return SFSDataType.LONG;
			if (value is float) return SFSDataType.FLOAT;
			if (value is double) return SFSDataType.DOUBLE;
			if (value is string) return SFSDataType.UTF_STRING;
			if (value is bool[]) return SFSDataType.BOOL_ARRAY;
			if (value is byte[]) return SFSDataType.BYTE_ARRAY;
			if (value is short[]) return SFSDataType.SHORT_ARRAY;
			if (value is int[]) return SFSDataType.INT_ARRAY;
			if (value is long[]) return SFSDataType.LONG_ARRAY;
			if (value is float[]) return SFSDataType.FLOAT_ARRAY;
			if (value is double[]) return SFSDataType.DOUBLE_ARRAY;
			if (value is string[]) return SFSDataType.UTF_STRING_ARRAY;
			if (value is ISFSArray) return SFSDataType.SFS_ARRAY;
			if (value is ISFSObject) return SFSDataType.SFS_OBJECT;
			return SFSDataType.CLASS;
		}

		private static SFSObject DecodeObject(Dictionary<string, object> data) {
			SFSObject obj = new SFSObject();
			foreach (KeyValuePair<string, object> pair in data) {
				List<object> entry = (List<object>)pair.Value;
				SFSDataType type = (SFSDataType)Convert.ToInt32(entry[0]);
				object value = entry[1];
				switch (type) {
				case SFSDataType.NULL: obj.PutNull(pair.Key); break;
				case SFSDataType.BOOL: obj.PutBool(pair.Key, Convert.ToBoolean(value)); break;
				case SFSDataType.BYTE: obj.PutByte(pair.Key, Convert.ToByte(value)); break;
				case SFSDataType.SHORT: obj.PutShort(pair.Key, Convert.ToInt16(value)); break;
				case SFSDataType.INT: obj.PutInt(pair.Key, Convert.ToInt32(value)); break;
				case SFSDataType.LONG: obj.PutLong(pair.Key, Convert.ToInt64(value)); break;
				case SFSDataType.FLOAT: obj.PutFloat(pair.Key, Convert.ToSingle(value)); break;
				case SFSDataType.DOUBLE: obj.PutDouble(pair.Key, Convert.ToDouble(value)); break;
				case SFSDataType.UTF_STRING: obj.PutUtfString(pair.Key, (string)value); break;
				case SFSDataType.BOOL_ARRAY: obj.PutBoolArray(pair.Key, DecodeList<bool>(value)); break;
				case SFSDataType.BYTE_ARRAY: obj.PutByteArray(pair.Key, DecodeList<byte>(value)); break;
				case SFSDataType.SHORT_ARRAY: obj.PutShortArray(pair.Key, DecodeList<short>(value)); break;
				case SFSDataType.INT_ARRAY: obj.PutIntArray(pair.Key, DecodeList<int>(value)); break;
				case SFSDataType.LONG_ARRAY: obj.PutLongArray(pair.Key, DecodeList<long>(value)); break;
				case SFSDataType.FLOAT_ARRAY: obj.PutFloatArray(pair.Key, DecodeList<float>(value)); break;
				case SFSDataType.DOUBLE_ARRAY: obj.PutDoubleArray(pair.Key, DecodeList<double>(value)); break;
				case SFSDataType.UTF_STRING_ARRAY: obj.PutUtfStringArray(pair.Key, DecodeList<string>(value)); break;
				case SFSDataType.SFS_ARRAY: obj.PutSFSArray(pair.Key, DecodeArray((List<object>)value)); break;
				case SFSDataType.SFS_OBJECT: obj.PutSFSObject(pair.Key, DecodeObject((Dictionary<string, object>)value)); break;
				}
			}
			return obj;
		}

		private static SFSArray DecodeArray(List<object> data) {
			SFSArray array = new SFSArray();
			foreach (object item in data) {
				List<object> entry = (List<object>)item;
				SFSDataType type = (SFSDataType)Convert.ToInt32(entry[0]);
				object value = entry[1];
				switch (type) {
				case SFSDataType.NULL: array.AddNull(); break;
				case SFSDataType.BOOL: array.AddBool(Convert.ToBoolean(value)); break;
				case SFSDataType.BYTE: array.AddByte(Convert.ToByte(value)); break;
				case SFSDataType.SHORT: array.AddShort(Convert.ToInt16(value)); break;
				case SFSDataType.INT: array.AddInt(Convert.ToInt32(value)); break;
				case SFSDataType.LONG: array.AddLong(Convert.ToInt64(value)); break;
				case SFSDataType.FLOAT: array.AddFloat(Convert.ToSingle(value)); break;
				case SFSDataType.DOUBLE: array.AddDouble(Convert.ToDouble(value)); break;
				case SFSDataType.UTF_STRING: array.AddUtfString((string)value); break;
				case SFSDataType.BOOL_ARRAY: array.AddBoolArray(DecodeList<bool>(value)); break;
				case SFSDataType.BYTE_ARRAY: array.AddByteArray(DecodeList<byte>(value)); break;
				case SFSDataType.SHORT_ARRAY: array.AddShortArray(DecodeList<short>(value)); break;
				case SFSDataType.INT_ARRAY: array.AddIntArray(DecodeList<int>(value)); break;
				case SFSDataType.LONG_ARRAY: array.AddLongArray(DecodeList<long>(value)); break;
				case SFSDataType.FLOAT_ARRAY: array.AddFloatArray(DecodeList<float>(value)); break;
				case SFSDataType.DOUBLE_ARRAY: array.AddDoubleArray(DecodeList<double>(value)); break;
				case SFSDataType.UTF_STRING_ARRAY: array.AddUtfStringArray(DecodeList<string>(value)); break;
				case SFSDataType.SFS_ARRAY: array.AddSFSArray(DecodeArray((List<object>)value)); break;
				case SFSDataType.SFS_OBJECT: array.AddSFSObject(DecodeObject((Dictionary<string, object>)value)); break;
				}
			}
			return array;
		}

		private static T[] DecodeList<T>(object value) {
			List<object> items = (List<object>)value;
			T[] result = new T[items.Count];
			for (int i = 0; i < items.Count; i++) {
				result[i] = (T)Convert.ChangeType(items[i], typeof(T), System.Globalization.CultureInfo.InvariantCulture);
			}
			return result;
		}

		// ---------------- OBJECTS ----------------

		/// <summary>
		/// The component T on the child found at path under root; null when either is missing.
		/// </summary>
		public static T FindComponent<T>(this Transform root, string path) where T : Component {
			Transform child = root.Find(path);
			return child == null ? null : child.GetComponent<T>();
		}

		public static T FindComponent<T>(this GameObject root, string path) where T : Component {
			return FindComponent<T>(root.transform, path);
		}

		/// <summary>
		/// A copy that keeps the original's name (no "(Clone)").
		/// </summary>
		public static GameObject InstantiateKeepName(GameObject original) {
			GameObject copy = UnityEngine.Object.Instantiate(original);
			copy.name = original.name;
			return copy;
		}

		public static void SetLayerRecursive(GameObject gameObject, int layer) {
			gameObject.layer = layer;
			Transform transform = gameObject.transform;
			for (int i = 0; i < transform.childCount; i++) {
				SetLayerRecursive(transform.GetChild(i).gameObject, layer);
			}
		}

		/// <summary>
		/// Sets the start colour of every particle system on the object and its children.
		/// </summary>
		public static void SetParticleColor(GameObject gameObject, Color color) {
			foreach (ParticleSystem system in gameObject.GetComponentsInChildren<ParticleSystem>(true)) {
				system.startColor = color;
			}
		}

		/// <summary>
		/// Shows or hides the direct children of the object.
		/// </summary>
		public static void ShowChildren(GameObject gameObject, bool show) {
			Transform transform = gameObject.transform;
			for (int i = 0; i < transform.childCount; i++) {
				transform.GetChild(i).gameObject.SetActive(show);
			}
		}

		/// <summary>
		/// Whether parent is above the object in the hierarchy.
		/// </summary>
		public static bool HasParent(GameObject gameObject, GameObject parent) {
			Transform current = gameObject.transform.parent;
			while (current != null) {
				if (current.gameObject == parent) {
					return true;
				}
				current = current.parent;
			}
			return false;
		}

		/// <summary>
		/// Fades the object's renderers out over time seconds, then destroys it.
		/// </summary>
		public static void FadeToRemove(this GameObject gameObject, float time) {
			Renderer[] renderers = gameObject.GetComponentsInChildren<Renderer>();
			float startTime = Time.time;
			Timer timer = null;
			timer = new Timer(0, 0, () => {
				if (gameObject == null) {
					timer.Remove();
					return;
				}
				float alpha = time > 0f ? 1f - (Time.time - startTime) / time : 0f;
				if (alpha <= 0f) {
					timer.Remove();
					UnityEngine.Object.Destroy(gameObject);
					return;
				}
				foreach (Renderer renderer in renderers) {
					if (renderer != null) {
						Color color = renderer.material.color;
						color.a = alpha;
						renderer.material.color = color;
					}
				}
			}, TimerType.SMOOTH);
		}

		/// <summary>
		/// Of the objects on a tile, the one the gesture touched (see GridObject.IsTouchValid), else
		/// the first that is not a floor tile, else the first.
		/// </summary>
		public static GridObject GetPickableObject(List<GridObject> objects, Gesture gesture) {
			return GetPickableObject(objects, gesture, null);
		}

		/// <summary>
		/// As above, for the objects on the tile under a grid position (fromData as in
		/// MapManager.GetObjectsAtPos), keeping only those that pass filter when one is given.
		/// </summary>
		public static GridObject GetPickableObject(Vector2 position, bool fromData, Gesture gesture, Func<GridObject, bool> filter = null) {
			ColumnRow colRow = ToColRow(position);
			return GetPickableObject(MapManager.GetObjectsAtPos(colRow.column, colRow.row, fromData), gesture, filter);
		}

		private static GridObject GetPickableObject(List<GridObject> objects, Gesture gesture, Func<GridObject, bool> filter) {
			if (objects == null) {
				return null;
			}
			GridObject firstSolid = null;
			GridObject first = null;
			foreach (GridObject gridObject in objects) {
				if (gridObject == null || (filter != null && !filter(gridObject))) {
					continue;
				}
				if (gesture != null && gridObject.IsTouchValid(gesture)) {
					return gridObject;
				}
				if (first == null) {
					first = gridObject;
				}
				if (firstSolid == null && !gridObject.IsFloorTile()) {
					firstSolid = gridObject;
				}
			}
			return firstSolid != null ? firstSolid : first;
		}
	}
}
