using UnityEngine;

/// <summary>
/// Mana spent by tapping special gems, in the bottle's units (bottles hold 50 to 250).
/// </summary>
public class ManaCost
{
    public const int DESTROY_ROCK = 10;
    public const int DISABLE_BOMB = 15;
    public const int USE_MAGIC = 20;
}
