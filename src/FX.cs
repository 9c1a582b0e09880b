using System.Collections.Generic;
using UnityEngine;

// The board's effects: the ray effects under rays (handed to exploding gems) and the mana and
// time-freeze effect objects.
public class FX : MonoBehaviour
{
    public Transform rays;
    public GameObject fxMana;
    public GameObject fxManaEmpty;
    public GameObject fxTimeFreeze;

    List<GameObject> effects = new List<GameObject>();

    public void SetEffectList()
    {
        effects.Clear();
        for (int i = 0; i < rays.childCount; i++)
        {
            effects.Add(rays.GetChild(i).gameObject);
        }
        HideAllFx();
    }

    public void AddFxToGem(GemClass gem)
    {
        foreach (GameObject fx in effects)
        {
            if (!fx.activeSelf)
            {
                gem.AddFXToExplode(fx);
                return;
            }
        }
    }

    public void HideAllFx()
    {
        foreach (GameObject fx in effects)
        {
            fx.SetActive(false);
        }
    }

    public void ShowFxMana()
    {
        fxMana.SetActive(true);
        fxManaEmpty.SetActive(false);
    }

    public void ShowFxManaEmpty()
    {
        fxMana.SetActive(false);
        fxManaEmpty.SetActive(true);
    }

    public void HideFxMana()
    {
        fxMana.SetActive(false);
        fxManaEmpty.SetActive(false);
    }

    public void ShowFxTimeFreeze(bool status)
    {
        fxTimeFreeze.SetActive(status);
    }
}
