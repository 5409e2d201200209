/*
 * Base for movable level pieces. Subclasses override Init, OnEnable and OnDisable, and Unity calls
 * the overrides as the usual enable and disable messages.
 */
using UnityEngine;

[System.Serializable]
public class InteractPrimitive : MonoBehaviour
{
    public enum Mode
    {
        Static = 0,
        HorizontalMove = 1,
        VerticalMove = 2,
        BreakRight = 3,
    }

    protected void Start()
    {
    }
    virtual public void Init() {}
    virtual public void OnEnable() {}
    virtual public void OnDisable() {}
}
