// Stand-in for the Unity engine's Animator and Animation: no poses are computed. An Animator has the
// clips the host gives it with AddClip (stand-in-only, as the editor would set up the controller):
// entering a state sends the clip's animation event to the object after the clip's length of scaled time.
// SetTrigger is recorded in `triggers` and enters the state of that name if it has a clip.
// An Animation keeps a speed for each clip name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        private class Clip
        {
            public string state;
            public float length;
            public string eventFunction;
        }

        public List<string> triggers = new List<string>();
        private List<Clip> clips = new List<Clip>(); // a list, so that Instantiate copies it
        private string state = "";
        private float stateTime;
        private bool eventDue;

        // state "" is the default state, entered whenever the animator is enabled.
        public void AddClip(string state, float length, string eventFunction)
        {
            clips.RemoveAll(c => c.state == state);
            clips.Add(new Clip { state = state, length = length, eventFunction = eventFunction });
            if (state == this.state)
            {
                Enter(state);
            }
        }

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (Find(name) != null)
            {
                Enter(name);
            }
        }

        private void Enter(string name)
        {
            state = name;
            stateTime = 0f;
            eventDue = Find(name) != null;
        }

        private Clip Find(string name)
        {
            return clips.Find(c => c.state == name);
        }

        private void OnEnable()
        {
            Enter("");
        }

        private void Update()
        {
            if (!eventDue)
            {
                return;
            }
            stateTime += Time.deltaTime;
            Clip clip = Find(state);
            if (stateTime >= clip.length)
            {
                eventDue = false;
                gameObject.SendMessage(clip.eventFunction);
            }
        }
    }

    public class AnimationState
    {
        public float speed = 1f;
    }

    public class Animation : Behaviour
    {
        private Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public AnimationState this[string name]
        {
            get
            {
                AnimationState animationState;
                if (!states.TryGetValue(name, out animationState))
                {
                    animationState = new AnimationState();
                    states[name] = animationState;
                }
                return animationState;
            }
        }
    }
}
