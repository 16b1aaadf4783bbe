/*
 * Slides a panel horizontally by one panel width using the required RectTweenPosition component.
 * Each public transition sets up the tween, restarts it and activates the panel. It then runs the
 * OnTransitionIn or OnTransitionOut hook right away, not when the tween ends. Transitions out
 * leave the panel active, so callers hide it afterwards, as with DeactivateDelayed.
 */
using UnityEngine;

[RequireComponent(typeof(RectTweenPosition))]
public abstract class MoveablePanel : AbstractPanel
{
    private RectTweenPosition positionTween;

    protected virtual void OnTransitionIn()
    {
    }

    protected virtual void OnTransitionOut()
    {
    }

    protected RectTweenPosition PositionTween {
        get {
            if (!positionTween) {
                positionTween = GetComponent<RectTweenPosition>();
            }
            return positionTween;
        }
    }

    public void TransitionInFromLeft()
    {
        TransitionInFromLeft(App.Options.DefaultTransitionDuration);
    }

    public void TransitionInFromLeft(float duration)
    {
        // Offsets are in rect units: for a panel 720 wide this tweens from (-720, 0) to (0, 0).
        Transition(new Vector2(-RectTransform.rect.width, 0), Vector2.zero, duration);
        OnTransitionIn();
    }

    public void TransitionInFromRight()
    {
        TransitionInFromRight(App.Options.DefaultTransitionDuration);
    }

    public void TransitionInFromRight(float duration)
    {
        Transition(new Vector2(RectTransform.rect.width, 0), Vector2.zero, duration);
        OnTransitionIn();
    }

    public void TransitionOutToLeft()
    {
        TransitionOutToLeft(App.Options.DefaultTransitionDuration);
    }

    public void TransitionOutToLeft(float duration)
    {
        Transition(Vector2.zero, new Vector2(-RectTransform.rect.width, 0), duration);
        OnTransitionOut();
    }

    public void TransitionOutToRight()
    {
        TransitionOutToRight(App.Options.DefaultTransitionDuration);
    }

    public void TransitionOutToRight(float duration)
    {
        Transition(Vector2.zero, new Vector2(RectTransform.rect.width, 0), duration);
        OnTransitionOut();
    }

    /// <summary>
    /// Shared by all four directions, which differ only in their endpoints; an out transition also
    /// calls SetActive(true), so a hidden panel is shown while it slides away.
    /// </summary>
    private void Transition(Vector2 from, Vector2 to, float duration)
    {
        PositionTween.duration = duration;
        PositionTween.from = from;
        PositionTween.to = to;
        PositionTween.ResetAndPlay(true);
        SetActive(true);
    }
}
