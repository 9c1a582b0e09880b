/*
 * Plain data record for a bomb: face id, name, and a state that starts at 1.
 */
using UnityEngine;

public class GemBomb {
	public int faceID;
	public string name;
	public int state = 1;
}
