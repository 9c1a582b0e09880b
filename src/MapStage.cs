/*
 * A data-only component: its public fields are serialized by Unity, and it defines no methods.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapStage : MonoBehaviour {

	public int level;
	public Button play;
	public GameObject door;
	public GameObject shadow;
	public GameObject doorDestroyed;
	public GameObject guy;
	public Image gem_1;
	public Image gem_2;
	public Image gem_3;
}
