// Stand-in for the iTween animation plug-in: ShakePosition only, advanced by UnityEngine.Engine.Ticking.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween
{
    private class Shake
    {
        public Transform transform;
        public Vector3 origin;
        public Vector3 amount;
        public float timeLeft;
    }

    private static readonly List<Shake> shakes = new List<Shake>();

    static iTween()
    {
        Engine.Ticking += Update;
    }

    // Moves the local position by random offsets within "amount" for "time" seconds, then puts it back.
    public static void ShakePosition(GameObject target, Hashtable args)
    {
        Transform tr = target.transform;
        Shake shake = shakes.Find(s => s.transform == tr); // a running shake is restarted, keeping its origin
        if (shake == null)
        {
            shake = new Shake { transform = tr, origin = tr.localPosition };
            shakes.Add(shake);
        }
        shake.amount = (Vector3)args["amount"];
        shake.timeLeft = args.ContainsKey("time") ? (float)args["time"] : 1f;
    }

    private static void Update()
    {
        foreach (Shake s in shakes.ToArray())
        {
            if (s.transform == null)
            {
                shakes.Remove(s);
                continue;
            }
            s.timeLeft -= Time.deltaTime;
            if (s.timeLeft <= 0f)
            {
                s.transform.localPosition = s.origin;
                shakes.Remove(s);
                continue;
            }
            s.transform.localPosition = new Vector3(
                s.origin.x + Random.Range(-s.amount.x, s.amount.x),
                s.origin.y + Random.Range(-s.amount.y, s.amount.y),
                s.origin.z + Random.Range(-s.amount.z, s.amount.z));
        }
    }
}
