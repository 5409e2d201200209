// Stand-in for MonsterLove.StateMachine (the MonsterLove state machine plugin): calls <State>_Exit on
// the old state and <State>_Enter on the new one by name on the component, then raises Changed.
using System;
using System.Collections;
using System.Reflection;
using UnityEngine;

namespace MonsterLove.StateMachine
{
    public class StateMachine<T> where T : struct, Enum
    {
        private readonly MonoBehaviour component;
        private bool entered;

        public T State { get; private set; }
        public T LastState { get; private set; }

        public event Action<T> Changed;

        private StateMachine(MonoBehaviour component)
        {
            this.component = component;
        }

        public static StateMachine<T> Initialize(MonoBehaviour component)
        {
            return new StateMachine<T>(component);
        }

        public void ChangeState(T newState)
        {
            if (entered && State.Equals(newState))
            {
                return;
            }
            if (entered)
            {
                Call(State, "Exit");
            }
            LastState = State;
            State = newState;
            entered = true;
            Call(newState, "Enter");
            Changed?.Invoke(newState);
        }

        /// <summary>
        /// Only _Enter and _Exit are looked up in this stub; MonsterLove also drives per-state
        /// methods such as &lt;State&gt;_Update and &lt;State&gt;_Finally.
        /// </summary>
        private void Call(T state, string step)
        {
            var method = component.GetType().GetMethod(state + "_" + step,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (method == null)
            {
                return;
            }
            if (method.Invoke(component, BindingFlags.DoNotWrapExceptions, null, null, null) is IEnumerator routine)
            {
                component.StartCoroutine(routine);
            }
        }
    }
}
