using UnityEngine;

/// <summary>
/// The game's numbers: statuses, numeral mode, hint times, points, coins, timer, freeze,
/// tortoise, ads, Facebook and store pack values.
/// </summary>
public class GameData
{
    public const string STATUS_PLAYING = "PLAYING";
    public const string STATUS_PAUSE = "PAUSE";

    public const string NUMBER_MODE_MAYAN = "Mayan";
    public const string NUMBER_MODE_ARABIGO = "Arabigo";
    public static string NUMBER_MODE = NUMBER_MODE_ARABIGO;

    // Seconds without a move before the hint shows.
    public const float TIME_HINT_DEFAULT = 5f;
    public const float TIME_HINT_HELP = 3f;
    public static float TIME_HINT = TIME_HINT_DEFAULT;

    // Points
    public const int POINTS_PER_GEM = 10;
    public const int MAX_VALUE_POINTS = 250;
    public const int MM_SECONDS = 10;
    public const int MM_MANA = 2;
    public const int FREEZE_FULL = 100;
    public const int TORTOISE_FULL = 100;
    public const int MAX_POINT_TRAINING_MODE = 250;

    // Coins earned
    public const float COIN_BY_POINTS_PERCENT = 0.01f;
    public const int COIN_GEM_EARN = 5;
    public const int COIN_TREASURE_EARN_FIRSTTIME = 100;
    public const int COIN_TREASURE_EARN = 25;
    public const int COIN_XTRA_FOR_CONTINUES = 10;
    public const int COINS_MAYAN_LEVEL = 5;

    // Timer (seconds)
    public const int CLOCK_ADD_FIRSTSTAGES = 10;
    public const int MAX_TIMER_PLAY = 90;
    public const int SECONDS_BY_TREASURE = 5;
    public const int TIMEISUP_TIME = 10;
    public const int TIMEISUP_10 = 10;
    public const int TIMEISUP_30 = 30;
    // Coins per stage number for the extra seconds.
    public const int TIMEISUP_COINS_10SEC = 50;
    public const int TIMEISUP_COINS_30SEC = 120;

    // Seconds the freezer takes to recharge (the market sets it from the stage time).
    public static int FREEZE_RECHARGE = 25;

    // Seconds the golden tortoise takes to fill.
    public const int SECONDS_GOLDEN_TURTLE = 15;

    // Gems to explode before each treasure gem of the Mayan level.
    public const int TOTAL_NEXTGEMS_MAYANMODE = 10;

    // Ads: none up to this level, then one every MAX_COUNTER_ADS games.
    public const int STAGES_NO_ADS = 6;
    public const int MAX_COUNTER_ADS = 3;
    public const int ADS_EARNED_COINS = 100;

    // Facebook
    public const int FACEBOOK_SHARE_COINS = 100;
    public const int FACEBOOK_SHARE_FRIENDS = 10;
    public const int FACEBOOK_SHARE_FRIENDS_COINS = 20;

    // Store packs
    public const int COINS_PACK1 = 1000;
    public const int COINS_PACK2 = 3000;
    public const int COINS_PACK3 = 5000;
    public const int STARTER_PACK_COINS = 5000;
}
