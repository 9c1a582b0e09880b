/*
 * The same data-only pattern, with just a level, play button and guy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapStageMayan : MonoBehaviour {

	public int level;
	public Button play;
	public GameObject guy;
}
