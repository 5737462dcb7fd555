// Stand-in for the engine's standard-asset SpriteManager and Sprite: one mesh holding a quad per sprite, written from what LinkedSpriteManager uses plus AddSprite and PlayAnim (the game makes no sprites; tests make them), not the maker's files.
using System.Collections.Generic;
using UnityEngine;

public class SpriteManager : MonoBehaviour
{
	public bool autoUpdateBounds;
	protected List<Sprite> activeBlocks = new List<Sprite>();
	protected List<Sprite> activeBillboards = new List<Sprite>();
	protected internal List<Sprite> playingAnimations = new List<Sprite>();
	protected internal Vector3[] vertices = new Vector3[0];
	protected internal Vector2[] UVs = new Vector2[0];
	protected Color[] colors = new Color[0];
	protected int[] triIndices = new int[0];
	protected Mesh mesh;
	protected int i;
	protected Sprite tempSprite;
	protected float animTimeElapsed;
	protected bool vertCountChanged, uvsChanged, colorsChanged, updateBounds;

	protected void Awake()
	{
		MeshFilter filter = GetComponent<MeshFilter>();
		if (!filter) filter = gameObject.AddComponent<MeshFilter>();
		if (!GetComponent<MeshRenderer>()) gameObject.AddComponent<MeshRenderer>();
		mesh = new Mesh();
		filter.mesh = mesh;
	}

	// Adds a width x height quad centred on client (in its local XY plane, or facing the camera when billboarded).
	public Sprite AddSprite(GameObject client, float width, float height, Vector2 lowerLeftUV, Vector2 uvDimensions, bool billboarded)
	{
		int v = vertices.Length, t = triIndices.Length;
		System.Array.Resize(ref vertices, v + 4);
		System.Array.Resize(ref UVs, v + 4);
		System.Array.Resize(ref colors, v + 4);
		System.Array.Resize(ref triIndices, t + 6);
		for (int k = 0; k < 4; k++) colors[v + k] = Color.white;
		int[] tris = { v, v + 2, v + 1, v + 2, v, v + 3 };
		tris.CopyTo(triIndices, t);
		var s = new Sprite(this, client.transform, width, height, v);
		s.SetUV(lowerLeftUV, uvDimensions);
		if (billboarded) activeBillboards.Add(s);
		else { activeBlocks.Add(s); s.Transform(); }
		vertCountChanged = true;
		return s;
	}
}

public class Sprite
{
	public Transform clientTransform;
	// Corners relative to the client: top-left, bottom-left, bottom-right, top-right.
	public Vector3 v1, v2, v3, v4;
	// Their slots in the manager's vertex array.
	public int mv1, mv2, mv3, mv4;
	readonly SpriteManager manager;
	Vector2 uvSize;
	Vector2[] frames;
	float frameTime, elapsed;
	int frame;
	bool loop;

	internal Sprite(SpriteManager manager, Transform client, float width, float height, int firstVertex)
	{
		this.manager = manager;
		clientTransform = client;
		mv1 = firstVertex; mv2 = mv1 + 1; mv3 = mv1 + 2; mv4 = mv1 + 3;
		float w = width / 2, h = height / 2;
		v1 = new Vector3(-w, h, 0); v2 = new Vector3(-w, -h, 0); v3 = new Vector3(w, -h, 0); v4 = new Vector3(w, h, 0);
	}

	public void Transform()
	{
		manager.vertices[mv1] = clientTransform.TransformPoint(v1);
		manager.vertices[mv2] = clientTransform.TransformPoint(v2);
		manager.vertices[mv3] = clientTransform.TransformPoint(v3);
		manager.vertices[mv4] = clientTransform.TransformPoint(v4);
	}

	internal void SetUV(Vector2 lowerLeft, Vector2 size)
	{
		uvSize = size;
		manager.UVs[mv1] = new Vector2(lowerLeft.x, lowerLeft.y + size.y);
		manager.UVs[mv2] = lowerLeft;
		manager.UVs[mv3] = new Vector2(lowerLeft.x + size.x, lowerLeft.y);
		manager.UVs[mv4] = lowerLeft + size;
	}

	// Shows each lower-left UV in turn at fps frames a second; the manager steps it in LateUpdate.
	public void PlayAnim(Vector2[] lowerLeftUVs, float fps, bool loop)
	{
		frames = lowerLeftUVs; frameTime = 1f / fps; this.loop = loop; frame = 0; elapsed = 0;
		SetUV(frames[0], uvSize);
		if (!manager.playingAnimations.Contains(this)) manager.playingAnimations.Add(this);
	}

	// Advances by dt; false once a non-looping animation has passed its last frame.
	public bool StepAnim(float dt)
	{
		elapsed += dt;
		while (elapsed >= frameTime)
		{
			elapsed -= frameTime;
			if (++frame < frames.Length) continue;
			if (!loop) { frame = frames.Length - 1; return false; }
			frame = 0;
		}
		SetUV(frames[frame], uvSize);
		return true;
	}
}
