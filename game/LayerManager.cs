using UnityEngine;

/// <summary>
/// The project's layers by the names in Constants.Layers, the masks the ball's physics queries use,
/// and what a collider belongs to: the ball, the ground, a wall.
/// </summary>
public static class LayerManager
{
	public static int Water { get { return LayerMask.NameToLayer(Constants.Layers.WATER); } }
	public static int Ball { get { return LayerMask.NameToLayer(Constants.Layers.BALL); } }
	public static int IgnoreCollisionWithBall { get { return LayerMask.NameToLayer(Constants.Layers.IGNORE_COLLISION_WITH_BALL); } }
	public static int BookMenu { get { return LayerMask.NameToLayer(Constants.Layers.MENU_BOOK_UI); } }

	/// <summary>
	/// Everything the ball can hit: the raycast layers without the ball, water, feathers, input
	/// colliders, the UI and the book, and what ignores the ball.
	/// </summary>
	public static int RealLayers
	{
		get
		{
			return Physics.DefaultRaycastLayers & ~Mask(
				Constants.Layers.BALL,
				Constants.Layers.WATER,
				Constants.Layers.FEATHER,
				Constants.Layers.BALL_INPUT_COLLIDER,
				Constants.Layers.IGNORE_COLLISION_WITH_BALL,
				Constants.Layers.UI,
				Constants.Layers.MENU_BOOK_UI,
				Constants.Layers.MENU_BOOK_RENDER_TEXTURE);
		}
	}

	public static int RealLayersAndWater
	{
		get { return RealLayers | Mask(Constants.Layers.WATER); }
	}

	public static bool IsBall(GameObject go)
	{
		return go.layer == Ball;
	}

	/// <summary>
	/// Level ground: the default and the visual ground layers.
	/// </summary>
	public static bool IsGround(GameObject go)
	{
		return go.layer == LayerMask.NameToLayer(Constants.Layers.DEFAULT) || go.layer == LayerMask.NameToLayer(Constants.Layers.VISUAL_GROUND);
	}

	public static bool IsWall(GameObject go)
	{
		return go.tag == Constants.Tags.WALL;
	}

	/// <summary>
	/// Layers the project does not have add nothing.
	/// </summary>
	static int Mask(params string[] layerNames)
	{
		int mask = 0;
		foreach (string name in layerNames)
		{
			int layer = LayerMask.NameToLayer(name);
			if (layer >= 0)
			{
				mask |= 1 << layer;
			}
		}
		return mask;
	}
}
