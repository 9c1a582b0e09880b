/*
 * Maps the five product id strings, the same values AndroidBuy uses, to a number through
 * GetDataByProductStoreId.
 */
using UnityEngine;

public class InAppIOSCodes {
    public const string PACK_1K = "mtc1k";
    public const string PACK_3K = "mtc3k";
    public const string PACK_5K = "mtc5k";
    public const string PACK_STARTER = "mtstarter";
    public const string PACK_GOLDEN = "mtgolden";

    public enum Products {
		PACK_1K,  PACK_3K, PACK_5K,  PACK_STARTER, PACK_GOLDEN
	};

    public static string[] allProducts = {
        	PACK_1K, PACK_3K, PACK_5K, PACK_STARTER, PACK_GOLDEN
	};
	
	/// <summary>
	/// The three packs return GameData.COINS_PACK1 to COINS_PACK3, starter and golden return 1, and
	/// any other id, null included, returns -1.
	/// </summary>
	public static int GetDataByProductStoreId ( string pid ){
        if (pid == PACK_1K) return GameData.COINS_PACK1;
        if (pid == PACK_3K) return GameData.COINS_PACK2;
        if (pid == PACK_5K) return GameData.COINS_PACK3;
        if (pid == PACK_STARTER) return 1;
        if (pid == PACK_GOLDEN) return 1;

        return -1;
    }
	
}
