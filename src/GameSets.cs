using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// The state of the current session (not saved): stage, earnings of the stage and flags shared by
/// the game, its panels and the gems.
/// </summary>
public class GameSets
{
    private static GameSets instance;
    public static GameSets Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new GameSets();
            }
            return instance;
        }
    }

    public int stage;
    public int coins;
    public int score;
    public int time;
    public bool isMayanLevel;
    public bool breakWhileSharing;
    public bool isForceHelp;
    public bool cancelPause;
    public Image gemTreasure;
    public Image gemTreasureAnim_1;
    public Image gemTreasureAnim_2;
    public List<Tweener> ListFalling = new List<Tweener>();
}
