using System;
using UnityEngine;

/// <summary>
/// Base behaviour that looks up its transform, game object and the common components once
/// and keeps them, instead of asking the engine on every access.
/// </summary>
public abstract class CachedMB : MonoBehaviour
{
	[NonSerialized] private Transform _transform;
	[NonSerialized] private GameObject _gameObject;
	[NonSerialized] private AudioSource _audio;
	[NonSerialized] private Camera _camera;
	[NonSerialized] private Renderer _renderer;
	[NonSerialized] private Animation _animation;
	[NonSerialized] private Rigidbody _rigidbody;
	[NonSerialized] private Collider _collider;

	/// <summary>
	/// The transform of this object, looked up once.
	/// </summary>
	public new Transform transform
	{
		get
		{
			if (_transform == null) _transform = base.transform;
			return _transform;
		}
	}

	/// <summary>
	/// The game object of this component, looked up once.
	/// </summary>
	public new GameObject gameObject
	{
		get
		{
			if (_gameObject == null) _gameObject = base.gameObject;
			return _gameObject;
		}
	}

	/// <summary>
	/// The AudioSource on this object, looked up on first use.
	/// </summary>
	public new AudioSource audio
	{
		get
		{
			if (_audio == null) _audio = GetComponent<AudioSource>();
			return _audio;
		}
	}

	/// <summary>
	/// The Camera on this object, looked up on first use.
	/// </summary>
	public new Camera camera
	{
		get
		{
			if (_camera == null) _camera = GetComponent<Camera>();
			return _camera;
		}
	}

	/// <summary>
	/// The Renderer on this object, looked up on first use.
	/// </summary>
	public new Renderer renderer
	{
		get
		{
			if (_renderer == null) _renderer = GetComponent<Renderer>();
			return _renderer;
		}
	}

	/// <summary>
	/// The Animation on this object, looked up on first use.
	/// </summary>
	public new Animation animation
	{
		get
		{
			if (_animation == null) _animation = GetComponent<Animation>();
			return _animation;
		}
	}

	/// <summary>
	/// The Rigidbody on this object, looked up on first use.
	/// </summary>
	public new Rigidbody rigidbody
	{
		get
		{
			if (_rigidbody == null) _rigidbody = GetComponent<Rigidbody>();
			return _rigidbody;
		}
	}

	/// <summary>
	/// The Collider on this object, looked up on first use.
	/// </summary>
	public new Collider collider
	{
		get
		{
			if (_collider == null) _collider = GetComponent<Collider>();
			return _collider;
		}
	}
}
