using UnityEngine;

// On the explosion prefabs (Anim/Explotion, Anim/ExplotionMayan, Anim/Rock, Anim/RockGreen):
// the clip's last animation event tells the game that the gem it is under has exploded.
public class OnExplotionAnim : MonoBehaviour
{
    public void OnCompleteExplotion()
    {
        if (transform.parent == null)
        {
            return;
        }

        GemClass gem = transform.parent.GetComponent<GemClass>();
        if (gem != null)
        {
            Messenger<GemClass>.Broadcast(GemClass.EventOnCompleteExplotion, gem);
        }
    }
}
