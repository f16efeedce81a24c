/*
 * The arcade view. pathGroup holds the route's point children.
 */
using UnityEngine;

public class GameArcadeManager : ModeView<GameArcadeManager> {
	public Transform pathGroup;
}
