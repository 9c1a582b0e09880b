/*
 * Shows the sprite for the current language on the object's UI Image or, if it has none, its
 * SpriteRenderer, refreshing on Awake and every time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class LangImage : MonoBehaviour
{

    /// <summary>
    /// Must be ordered EN, ES, PT like Lang.Languages, with at least three entries.
    /// </summary>
    public Sprite[] spritesLang;
    private Image image;

    private SpriteRenderer imageSP;


    void Awake()
    {
        image = GetComponent<Image>();
        if(image == null)
        {
            imageSP = GetComponent<SpriteRenderer>();
        }
        Change();
    }

    void OnEnable()
    {
        Change();
    }


    public void Change()
    {
        int id = (int)Lang.LANGUAGE_DEFAULT;
        if(image != null)
        {
            image.sprite = spritesLang [id];
        }
        else
        {
            imageSP.sprite = spritesLang [id];
        }
    }
}
