/*
 * Plain data record for a help gem, with status defaulting to "HELP" and type to "GEM".
 */
using UnityEngine;

public class GemHelp {
	public int face;
	public string name;
	public string status = "HELP";
	public string type = "GEM";
}
