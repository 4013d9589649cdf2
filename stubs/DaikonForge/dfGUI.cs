// Stand-in for the Daikon Forge GUI library (the df* types): controls keep their visibility,
// enabled state, z-order, text and values, and nothing is drawn; the host prints them. A click or
// hover from the host on a visible, enabled control raises its Click or MouseHover event and sends
// OnClick or OnMouseHover to the components on its GameObject, as the library does.
using System;
using System.Linq;
using UnityEngine;

public class dfControl : MonoBehaviour
{
	static int topZOrder;
	bool isVisible = true;
	bool isEnabled = true;

	public int ZOrder;
	public float Opacity = 1;

	public event MouseEventHandler Click;
	public event MouseEventHandler MouseHover;

	dfControl Parent
	{
		get { return transform.parent == null ? null : transform.parent.GetComponent<dfControl>(); }
	}

	/// <summary>A control shows only while every control above it shows.</summary>
	public bool IsVisible
	{
		get { return isVisible && (Parent == null || Parent.IsVisible); }
		set { isVisible = value; }
	}

	public bool IsEnabled
	{
		get { return isEnabled && (Parent == null || Parent.IsEnabled); }
		set { isEnabled = value; }
	}

	public void Show() { IsVisible = true; }
	public void Hide() { IsVisible = false; }
	public void Enable() { IsEnabled = true; }
	public void Disable() { IsEnabled = false; }
	public void BringToFront() { ZOrder = ++topZOrder; }

	/// <summary>Host API: the mouse clicks the control. Returns false when it cannot take the click.</summary>
	public bool DoClick()
	{
		if (!IsVisible || !IsEnabled) return false;
		OnClicked();
		Raise(Click, "OnClick");
		return true;
	}

	/// <summary>Host API: the mouse moves over the control.</summary>
	public bool DoHover()
	{
		if (!IsVisible || !IsEnabled) return false;
		Raise(MouseHover, "OnMouseHover");
		return true;
	}

	protected virtual void OnClicked() { }

	void Raise(MouseEventHandler handler, string message)
	{
		var args = new dfMouseEventArgs(this);
		if (handler != null) handler(this, args);
		foreach (Component c in gameObject.components.ToArray())
			Player.Send(c, message, this, args);
	}
}

public class dfPanel : dfControl { }
public class dfLabel : dfControl { public string Text = ""; }
public class dfButton : dfControl { public string Text = ""; }
public class dfSprite : dfControl { }
public class dfRadialSprite : dfSprite { public float FillAmount = 1; }
public class dfProgressBar : dfControl { public float Value; }

public class dfCheckbox : dfControl
{
	public string Text = "";
	public bool IsChecked;

	protected override void OnClicked() { IsChecked = !IsChecked; }
}

public class dfMouseEventArgs
{
	public readonly dfControl Source;
	public dfMouseEventArgs(dfControl source) { Source = source; }
}

public abstract class dfTweenPlayableBase : MonoBehaviour
{
	public abstract void Play();
}

/// <summary>Moves the target control's Opacity from StartValue to EndValue over Length seconds.</summary>
public class dfTweenFloat : dfTweenPlayableBase
{
	public dfControl Target;
	public float StartValue;
	public float EndValue = 1;
	public float Length = 1;
	float elapsed = -1;

	public override void Play()
	{
		elapsed = 0;
		Target.Opacity = StartValue;
	}

	void Update()
	{
		if (elapsed < 0) return;
		elapsed += Time.deltaTime;
		Target.Opacity = Mathf.Lerp(StartValue, EndValue, elapsed / Length);
		if (elapsed >= Length) elapsed = -1;
	}
}

// Types that dfControlHost.cs names and the scripts do not use.
public class dfList<T> { }
public class dfRenderData { }
public class dfTouchInfo { }
public class dfGestureBase { }
public class dfTouchEventArgs { }
public class dfDragEventArgs { }
public class dfFocusEventArgs { }
public class dfKeyEventArgs { }

public class dfEventCategoryAttribute : Attribute
{
	public dfEventCategoryAttribute(string category) { }
}
