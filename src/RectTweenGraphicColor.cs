/*
 * Tweens the color of a UI Graphic on the same object between from and to. The Graphic is not a
 * required component, so every access checks for it and falls back to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectTweenGraphicColor : RectTweenBase
{
	Graphic graphic;
	public Graphic Graphic { get { if(!graphic) { graphic = GetComponent<Graphic>(); } return graphic; } }

	public Color from = Color.white;
	public Color to = Color.white;

	public Color Value { get { return Graphic.color; } set { Graphic.color = value; } }

	//--------------------------------------------------------------------------------
	protected override void OnUpdate(float factor)
	{
		// With no Graphic present, the update is skipped instead of failing on a missing
		// component.
		if(Graphic)
		{
			Value = TweenMath.LerpUnclamped(from, to, factor);
		}
	}

	//--------------------------------------------------------------------------------
	protected override void Reset()
	{
		// Without a Graphic both ends become white, which matches the field defaults.
		from = to = Graphic ? Graphic.color : Color.white;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'From' To Current Value")]
	public override void SetFromToCurrentValue()
	{
		// Each capture method uses the same white fallback when no Graphic is found.
		from = Graphic ? Graphic.color : Color.white;
	}

	//--------------------------------------------------------------------------------
	[ContextMenu("Set 'To' To Current Value")]
	public override void SetToToCurrentValue()
	{
		to = Graphic ? Graphic.color : Color.white;
	}
}
