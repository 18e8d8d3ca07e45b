/*
 * A PageSpreadSetup subclass that adds only an empty public constructor.
 */
using UnityEngine;

class GamePageSpreadSetup : PageSpreadSetup {
	public GamePageSpreadSetup() {}
}
