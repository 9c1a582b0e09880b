using UnityEngine;

// The glow of a treasure image in the panels; drives the Animator on the same object.
public class OnGemGlowEffectPanelAnim : MonoBehaviour
{
    public void CreateEffect()
    {
        Animator animator = GetComponent<Animator>();
        animator.enabled = true;
        animator.SetTrigger("Glow");
    }

    public void SetChangeAnimatorByID(int id)
    {
        GetComponent<Animator>().SetTrigger("Gem" + id);
    }
}
