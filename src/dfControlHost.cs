using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using Debug = UnityEngine.Debug;

/// <summary>
/// Interface that can be used to create distinctions among components when searching
/// the component hierarchy
/// </summary>
public interface IDFControlHost
{
	/// <summary>
	/// The generic form returns the new control already typed as T, which must derive from
	/// dfControl.
	/// </summary>
	T AddControl<T>() where T : dfControl;
	dfControl AddControl(Type controlType);
	void AddControl(dfControl child);
	dfControl AddPrefab( GameObject prefab );
}
/// <summary>
/// Implemented by components that render more than one set of render data
/// </summary>
public interface IDFMultiRender
{
	dfList<dfRenderData> RenderMultiple();
}
/// <summary>
/// Provides touch information to the input system
/// </summary>
public interface IDFTouchInputSource
{

	int TouchCount { get; }

	IList<dfTouchInfo> Touches { get; }

	void Update();

	dfTouchInfo GetTouch( int index );

}
/// <summary>
/// Implemented by tiles that are used in a virtualized scrolling panel
/// </summary>
public interface IDFVirtualScrollingTile
{

	int VirtualScrollItemIndex { get; set; }

	void OnScrollPanelItemVirtualize( object backingListItem );

	dfPanel GetDfPanel();

}
/// <summary>
/// Implemented by components that perform data binding
/// </summary>
public interface IDataBindingComponent
{

	bool IsBound { get; }

	void Bind();

	void Unbind();

}
/// <summary>
/// Interface that allows adding a custom input layer for devices not supported
/// directly by the GUI system. Create a custom layer and use the SetInputAdapter()
/// method to activate it.
/// </summary>
public interface IInputAdapter
{

	bool GetKeyDown( KeyCode key );

	bool GetKeyUp( KeyCode key );

	float GetAxis( string axisName );

	Vector2 GetMousePosition();

	bool GetMouseButton( int button );

	bool GetMouseButtonDown( int button );

	bool GetMouseButtonUp( int button );

}
/// <summary>
/// Exposes a value and whether it has changed
/// </summary>
public interface IObservableValue
{

	object Value { get; }

	bool HasChanged { get; }

}
/// <summary>
/// Implemented by objects that can be returned to a pool
/// </summary>
public interface IPoolable
{
	void Release();
}
public interface IRendersText
{
	void UpdateFontInfo();
}
public interface ISerializer
{

	T DeserializeFromString<T>( string objectData );

	object DeserializeFromString( string objectData, Type type );

	string SerializeToString<T>( T objectToSerialize );

	string SerializeToString( object objectToSerialize, Type type );

	T DeepCopy<T>( T objectToCopy );

	object DeepCopy( object objectToCopy, Type type );

	string Ext { get; }

}
/// <summary>
/// Defines a set of bitwise flags for describing which edges of a parent control should
/// be respected during automatic layout
/// </summary>
[Flags()]
public enum dfAnchorStyle : int
{
	/// <summary>
	/// Each edge is a separate bit so edges combine; for example Top | Left is 1 + 4 = 5.
	/// </summary>
	Top = ( 1 << 0 ),
	Bottom = ( 1 << 1 ),
	Left = ( 1 << 2 ),
	Right = ( 1 << 3 ),

	/// <summary>
	/// All is 15 and covers only the four edges; it never includes the centering or Proportional
	/// bits.
	/// </summary>
	All = Top | Bottom | Left | Right,

	/// <summary>
	/// Bits 4 and 5 are unused, so CenterHorizontal is 64, CenterVertical 128 and Proportional 256.
	/// </summary>
	CenterHorizontal = ( 1 << 6 ),
	CenterVertical = ( 1 << 7 ),
	Proportional = ( 1 << 8 ),

	/// <summary>
	/// None is 0, so (value &amp; None) == None holds for every value; test for None with equality
	/// instead.
	/// </summary>
	None = 0

}
/// <summary>
/// Controls whether controls rendered with clipping will use the built-in
/// scissor clipping (which requires shaders) or the built-in software 
/// clipping (which uses vertex colors and more vertices)
/// </summary>
public enum dfClippingMethod
{
	/// <summary>
	/// Software is listed first and is therefore the default for an unset field.
	/// </summary>
	Software,
	Shader
}
public enum dfControlOrientation
{
	Horizontal,
	Vertical
}
/// <summary>
/// Describes the current drag-and-drop state of a control
/// </summary>
public enum dfDragDropState
{
	/// <summary>
	/// None is listed first, so a state left at its default value is None.
	/// </summary>
	None,
	Dragging,
	Dropped,
	Denied,
	Cancelled,
	CancelledNoTarget
}
/// <summary>
/// Defines the sliding axis. Used for compatibility with Unity's
/// layout system
/// </summary>
public enum dfFillDirection
{
	/// <summary>
	/// Values are fixed explicitly to stay compatible with Unity's layout system; renumbering them
	/// breaks that match.
	/// </summary>
	Horizontal = 0,
	Vertical = 1
}
/// <summary>
/// Handlers can only be declared for gesture types derived from dfGestureBase.
/// </summary>
public delegate void dfGestureEventHandler<T>( T gesture ) where T : dfGestureBase;
/// <summary>
/// Indicates the state of a gesture or a gesture recognizer at a
/// specific point in time of the input lifecycle
/// </summary>
public enum dfGestureState : int
{
	/// <summary>
	/// No state
	/// </summary>
	None = 0,
	
	/// <summary>
	/// Gesture may have been recognized (rarely used)
	/// </summary>
	Possible,

	/// <summary>
	/// Gesture began or was recognized
	/// </summary>
	Began,

	/// <summary>
	/// Updated information about the gesture is available
	/// </summary>
	Changed,

	/// <summary>
	/// Gesture has ended
	/// </summary>
	Ended,

	/// <summary>
	/// Gesture cancelled during a changed state (rarely used)
	/// </summary>
	Cancelled,

	/// <summary>
	/// Gesture recognition failed (rarely used)
	/// </summary>
	Failed

}
public enum dfIntersectionType : int
{
	/// <summary>
	/// None is 0, so a field left at its default reads as no intersection.
	/// </summary>
	None = 0,
	Inside = 1,
	Intersecting = 2
}
/// <summary>
/// Defines language codes that can be used when setting the <see cref="dfControl.Language"/> property
/// of a control.
/// </summary>
public enum dfLanguageCode
{
	/// <summary>
	/// Values are positional from None = 0, so inserting or reordering a code shifts every later
	/// entry's number and breaks any integer already stored.
	/// </summary>
	None,
	AB,
	AA,
	AF,
	SQ,
	AM,
	AR,
	AN,
	HY,
	AS,
	AE,
	AY,
	AZ,
	BA,
	EU,
	BE,
	BN,
	BH,
	BI,
	BS,
	BR,
	BG,
	MY,
	CA,
	CH,
	CE,
	ZH,
	CU,
	CV,
	KW,
	CO,
	HR,
	CS,
	DA,
	DV,
	NL,
	DZ,
	EN,
	EO,
	ET,
	FO,
	FJ,
	FI,
	FR,
	GD,
	GL,
	KA,
	DE,
	EL,
	GN,
	GU,
	HT,
	HA,
	HE,
	HZ,
	HI,
	HO,
	HU,
	IS,
	IO,
	ID,
	IA,
	IE,
	IU,
	IK,
	GA,
	IT,
	JA,
	JV,
	KL,
	KN,
	KS,
	KK,
	KM,
	KI,
	RW,
	KY,
	KV,
	KO,
	KJ,
	KU,
	LO,
	LA,
	LV,
	LI,
	LN,
	LT,
	LB,
	MK,
	MG,
	MS,
	ML,
	MT,
	GV,
	MI,
	MR,
	MH,
	MO,
	MN,
	NA,
	NV,
	ND,
	NR,
	NG,
	NE,
	SE,
	NO,
	NB,
	NN,
	NY,
	OC,
	OR,
	OM,
	OS,
	PI,
	PA,
	FA,
	PL,
	PT,
	PS,
	QU,
	RM,
	RO,
	RN,
	RU,
	SM,
	SG,
	SA,
	SC,
	SH,
	SR,
	SN,
	II,
	SD,
	SI,
	SK,
	SL,
	SO,
	ST,
	ES,
	SU,
	SW,
	SS,
	SV,
	TL,
	TY,
	TG,
	TA,
	TT,
	TE,
	TH,
	BO,
	TI,
	TO,
	TS,
	TN,
	TR,
	TK,
	TW,
	UG,
	UK,
	UR,
	UZ,
	VI,
	VO,
	WA,
	CY,
	FY,
	WO,
	XH,
	YI,
	YO,
	ZA,
	ZU
}
/// <summary>
/// Defines child control event handlers that receive an instance of the parent
/// and child control
/// </summary>
[dfEventCategory("Child Controls")]
public delegate void ChildControlEventHandler( dfControl container, dfControl child );
/// <summary>
/// Defines event callback methods that receive an instance of the control that fired
/// the event
/// </summary>
[dfEventCategory("General")]
public delegate void ControlCallbackHandler( dfControl control );
/// <summary>
/// Event handlers that fire in response to multi-touch user input
/// </summary>
[dfEventCategory("Mouse Input")]
public delegate void ControlMultiTouchEventHandler( dfControl control, dfTouchEventArgs touchData );
/// <summary>
/// Defines control drag and drop event handlers
/// </summary>
[dfEventCategory("Drag and Drop")]
public delegate void DragEventHandler( dfControl control, dfDragEventArgs dragEvent );
/// <summary>
/// Defines event callback methods that receive an instance of the dfFocusEventArgs or
/// the <see cref="dfControl"/> instance that is raising the event
/// </summary>
[dfEventCategory("Focus")]
public delegate void FocusEventHandler( dfControl control, dfFocusEventArgs args );
/// <summary>
/// Defines event callback methods that receive an instance of the dfKeyEventArgs or
/// the <see cref="dfControl"/> instance that is raising the event
/// </summary>
[dfEventCategory("Keyboard Input")]
public delegate void KeyPressHandler( dfControl control, dfKeyEventArgs keyEvent );
/// <summary>
/// Defines event callback methods that receive an instance of the dfMouseEventArgs or
/// the <see cref="dfControl"/> instance that is raising the event
/// </summary>
[dfEventCategory("Mouse Input")]
public delegate void MouseEventHandler( dfControl control, dfMouseEventArgs mouseEvent );
/// <summary>
/// Defines event callback methods that are sent when a public property is changed
/// </summary>
[dfEventCategory("Properties")]
public delegate void PropertyChangedEventHandler<T>( dfControl control, T value );
/// <summary>
/// Defines event callbacks that are used to monitor animation playback
/// </summary>
[dfEventCategory("Animation Events")]
public delegate void TweenNotification( dfTweenPlayableBase sender );
/// <summary>
/// Defines event handlers for data binding value changed events
/// </summary>
[dfEventCategory("Properties")]
public delegate void ValueChangedEventHandler<T>( object sender, T value );
