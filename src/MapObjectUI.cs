using UnityEngine;

/// <summary>
/// Map UI element that follows a GridObject: it is placed over the object's world position, raised
/// by yWorldOffset, and moves with the object every frame.
/// </summary>
public class MapObjectUI : MapBaseUI {
	[Header("Object Settings")]
	public float yWorldOffset;

	protected GridObject _target;

	public virtual void Initialise(GridObject target) {
		_target = target;

		Initialise();
		PositionInWorld();
	}

	public void UpdateOffset(float offset) {
		yWorldOffset = offset;

		if (Initialised) {
			PositionInWorld();
		}
	}

	/// <summary>
	/// Without a target, or once it is destroyed, the last world position is kept.
	/// </summary>
	protected override void PositionInWorld() {
		if (_target != null) {
			Vector3 pos = _target.GetWorldPos();
			pos.y += yWorldOffset;
			_targetPos = pos;
		}

		base.PositionInWorld();
	}

	protected override void Update() {
		base.Update();

		if (Initialised && _target != null) {
			PositionInWorld();
		}
	}
}
