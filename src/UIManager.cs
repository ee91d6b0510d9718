/*
 * Keeps one static stack of UI states shared by all screens, with Current set to the state on top
 * after each change. Pop never removes the last remaining entry, and an empty stack reads as
 * UIState.NullError.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIManager : MonoBehaviour {

    private static Stack<UIState> stateStack = new Stack<UIState>();

    public static UIState Current { get; private set; }

    public static void Push(UIState state) {
        Current = state;
        stateStack.Push(state);
    }

    /// <summary>
    /// Needs at least two entries, so the base state always stays; with one entry the call does
    /// nothing.
    /// </summary>
    public static void Pop() {
        if (stateStack.Count > 1) {
            stateStack.Pop();
            Current = Peek();
        }
    }

    public static UIState Peek() {
        if (stateStack.Count > 0) {
            return stateStack.Peek();
        } else {
            return UIState.NullError;
        }
    }

    public static void Clear() {
        stateStack.Clear();
        Current = UIState.NullError;
    }

    public static int Count {
        get {
            return stateStack.Count;
        }
    }
}
