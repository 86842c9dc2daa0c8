/*
 * Shows one typing target: on enable it registers itself in TFE.Words.words, asks TFE.Dictionary
 * for a word of fixed or random length, and when the task completes it writes the text, sizes the
 * background sprite around it, scales both in with DOTween and, if the object is active, draws a
 * Vectrosity line from partPositionT to an edge or corner of the background. The state property is
 * the hub: each transition recolours, re-layers, fires a callback and spawns or despawns the
 * pooled target line. OnChar advances charIndex only while in Rewrite, recolouring typed and
 * current letters with rich-text tags until the last match sets Done. Update keeps the line
 * endpoints and, optionally, the object's X/Z following the anchors.
 */
using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using WelraNo.Extensions;
using SRF.Components;
using UniRx;
using UnityEngine;


public class TFEGPWord : MonoBehaviour
{
	public class Word
	{ 
		public string Text { get; set; }
	}

	/// <summary>
	/// Used only in Mode.Precise; lengthRange is used in Mode.Range, where Random.Range excludes
	/// the upper int bound, so (1, 20) yields lengths 1 to 19.
	/// </summary>
	[Range ( 1, 20 )] public int length = 1;
	public Vector2Int lengthRange = new Vector2Int ( 1, 20 );
	public enum Mode { Precise, Range }
	
	[ReadOnly] public Transform partPositionT;
	[ReadOnly] public Transform wordPositionT;
	[HideInInspector] public float wordDirectionAngle = 0f;
	[Range ( 0f, 1f )] public float inOffset;
	public float yOffset;
	private Vector3 offset = Vector3.zero;
	public float lineWidth;
	[Range ( 0f, 1f )] public float offsetSpeed;
	public enum LineStartingPointAlignment { Top, TopRight, Right, BottomRight, Bottom, BottomLeft, Left, TopLeft }
	public LineStartingPointAlignment lineStartingPointAlignment;
	public RectTransform backgroundRect, startingPointRect;
	private Vectrosity.VectorLine line;

	[HideInInspector] public string word = "";
	public TMPro.TextMeshPro tmp;
	private string colorStart = "<color=#*>";
	private string colorEnd = "</color>";
	public bool updatePositionEveryFrame;
	public SpriteRenderer tmpBackground;
	public Mode mode = Mode.Precise;
	public TFE.WordState initialState;
	[HideInInspector] public bool removed = false;
	[HideInInspector] public bool destroyed = false;
	public Action OnWordReady;
	public Action OnProtected;
	public Action OnActive;
	public Action OnRewrite;
	public Action OnDone;
	public Action OnDestroyed;
	public Action OnReset;
	private bool targeted = false;
	private Transform targetLineT;   

	/// <summary>
	/// Called from the SetWord() completion callback after tmpBackground.size has been set, so the
	/// starting point is placed against the final background size.
	/// </summary>
	private void SetUpLine ()
	{
		backgroundRect.SetSize ( tmpBackground.size );				
		
		Vector2 normalPoint = Vector2.zero;
		switch ( lineStartingPointAlignment )
		{
			case LineStartingPointAlignment.Top: normalPoint = new Vector2 ( 0f, 1f ); break;
			case LineStartingPointAlignment.TopRight: normalPoint = new Vector2 ( 1f, 1f ); break;
			case LineStartingPointAlignment.Right: normalPoint = new Vector2 ( 1f, 0f ); break;
			case LineStartingPointAlignment.BottomRight: normalPoint = new Vector2 ( 1f, -1f ); break;
			case LineStartingPointAlignment.Bottom: normalPoint = new Vector2 ( 0f, -1f ); break;
			case LineStartingPointAlignment.BottomLeft: normalPoint = new Vector2 ( -1f, -1f ); break;
			case LineStartingPointAlignment.Left: normalPoint = new Vector2 ( -1f, 0f ); break;
			case LineStartingPointAlignment.TopLeft: normalPoint = new Vector2 ( -1f, 1f ); break;
		}
		// Vector2 multiplication is per component, so for size (4, 2), TopRight and inOffset 0.2
		// the point lands at (1,1)*(4,2)*0.8/2 = (1.6, 0.8); inOffset 0 puts it on the edge or
		// corner, 1 at the centre.
		startingPointRect.localPosition = normalPoint * tmpBackground.size * ( 1f - inOffset ) / 2f;

		// Kept in a field because UpdateLine re-applies the same lift to the first point every
		// frame.
		offset = Vector3.up * yOffset;
		
		var linePoints = new List < Vector3 > ();
		linePoints.Add ( partPositionT.position + offset );
		linePoints.Add ( startingPointRect.position );
		
		line = new Vectrosity.VectorLine ( "3DLine", linePoints, lineWidth );
		line.endCap = "Circle";
	    line.textureScale = 1f;
		line.SetColor ( tmpBackground.color );
		// Draw3DAuto makes Vectrosity redraw the line each frame, so UpdateLine only needs to
		// change points3 and properties.
		line.Draw3DAuto ();
	}

	private void UpdateLine ()
	{
		// line is null before the word arrives and after RemoveLine in OnDisable.
		if ( line == null ) return;

		line.points3 [ 0 ] = partPositionT.position + offset;
		line.points3 [ 1 ] = startingPointRect.position;
		// Scrolls the line texture by offsetSpeed per second.
		line.textureOffset += offsetSpeed * Time.deltaTime;
		line.lineWidth = lineWidth;
	}

	private void RemoveLine ()
	{
		Vectrosity.VectorLine.Destroy ( ref line );
	}
	
	private void MoveBackward4 () { MovePosition ( 0.4f, wordDirectionAngle + 180f ); }
	private void MoveBackward2 () { MovePosition ( 0.2f, wordDirectionAngle + 180f ); }
	private void MoveBackward1 () { MovePosition ( 0.1f, wordDirectionAngle + 180f ); }
	private void MoveForward1 () { MovePosition ( 0.1f, wordDirectionAngle ); }
	private void MoveForward2 () { MovePosition ( 0.2f, wordDirectionAngle ); }
	private void MoveForward4 () { MovePosition( 0.4f, wordDirectionAngle ); }

	public void MovePosition ( float distance ) { MovePosition ( distance, wordDirectionAngle ); }

	/// <summary>
	/// Angles are degrees in the XZ plane, 0 pointing along +X and 90 along +Z; with
	/// wordDirectionAngle 90, MoveBackward2 uses 270 and moves wordPositionT by (0, 0, -0.2).
	/// </summary>
	private void MovePosition ( float distance, float angle )
	{
		angle *= Mathf.Deg2Rad;
		wordPositionT.position += new Vector3 ( Mathf.Cos ( angle ), 0f, Mathf.Sin ( angle ) ) * distance;
		// Only X and Z follow the anchor; the object keeps its own height.
		transform.position = new Vector3 ( wordPositionT.position.x, transform.position.y, wordPositionT.position.z );
		// Called with false whatever the move direction, so partPositionT always steps 0.125 along
		// wordDirectionAngle.
		AdjustLineCenter ( false );
	}

	public void AdjustLineCenter ( bool inverted )
	{
		float angle = ( wordDirectionAngle + ( inverted ? 180 : 0 ) ) * Mathf.Deg2Rad;
		partPositionT.position += new Vector3 ( Mathf.Cos ( angle ), 0f, Mathf.Sin ( angle ) ) * 0.125f;
	}

	private void UpdatePosition ()
	{
		if ( !updatePositionEveryFrame ) return;
		// Same X/Z copy as MovePosition, but repeated each frame when updatePositionEveryFrame is
		// set.
		transform.position = new Vector3 ( wordPositionT.position.x, transform.position.y, wordPositionT.position.z );
	}

	private void OnDrawGizmos ()
	{
		// Copies the opposite way from UpdatePosition: the object's X/Z is pushed into
		// wordPositionT, so dragging the object in the editor moves the anchor with it.
		wordPositionT.position = new Vector3 ( transform.position.x, wordPositionT.position.y, transform.position.z );

		float size = 0.05f;

		Gizmos.color = Color.yellow;
		Gizmos.DrawSphere ( partPositionT.position, size );

		Gizmos.color = Color.red;
		Gizmos.DrawSphere ( wordPositionT.position, size );

		Gizmos.color = Color.white;
		Gizmos.DrawLine ( partPositionT.position, wordPositionT.position );
	}

	/// <summary>
	/// Effects run only when the value changes, and they run before _state is stored, so callbacks
	/// reading state still see the previous value; values outside the four cases are just stored.
	/// </summary>
	public TFE.WordState state
    {
        get { return _state; }

        set
        {
            if ( _state != value )
            {
				switch ( value )
				{
					case TFE.WordState.Protected:
						tmp.sortingLayerID = TFESettings.instance.textNormalSortingLayerId;
						tmpBackground.sortingLayerID = TFESettings.instance.textNormalSortingLayerId;
						tmpBackground.color = TextBackgroundColorProtected ();
						line?.SetColor ( TextBackgroundColorProtected () );
						OnProtected?.Invoke ();
						StateChanged ( false );
					break;
					
					case TFE.WordState.Active:
						// Entering Active restarts typing and replaces the tagged text with the
						// plain word, which is also how Reset clears partial progress.
						charIndex = 0;
						tmp.text = word;
						tmp.sortingLayerID = TFESettings.instance.textNormalSortingLayerId;
						tmpBackground.sortingLayerID = TFESettings.instance.textNormalSortingLayerId;
						tmpBackground.color = TextBackgroundColorActive ();
						line?.SetColor ( TextBackgroundColorActive () );
						OnActive?.Invoke ();
						StateChanged ( false );
					break;
					
					case TFE.WordState.Rewrite:
						tmp.sortingLayerID = TFESettings.instance.textFocusedSortingLayerId;
						tmpBackground.sortingLayerID = TFESettings.instance.textFocusedSortingLayerId;
						tmpBackground.color = TextBackgroundColorRewrite ();
						line?.SetColor ( TextBackgroundColorRewrite () );
						OnRewrite?.Invoke ();
						// Only Rewrite counts as targeted, so only that state holds a pooled
						// target line.
						StateChanged ( true );
					break;

					case TFE.WordState.Done:
						tmpBackground.color = TextBackgroundColorDone ();
						line?.SetColor ( TextBackgroundColorDone () );
						// Clearing word makes OnChar and SetText ignore further input.
						word = tmp.text = "";
						// The destroyed flag picks which callback fires and is cleared once it has
						// been consumed.
						if ( !destroyed ) OnDone?.Invoke ();
						else
						{
							OnDestroyed?.Invoke ();
							destroyed = false;
						}
						StateChanged ( false );
                    break;
                }

				_state = value;
            }
        }
    }

	private float TextFontSize ()
    {
		return TFESettings.instance.fontSize;
	}

	private DG.Tweening.Ease TextEaseIn ()
    {
		return TFESettings.instance.textEaseIn;
	}

	private DG.Tweening.Ease TextBackgroundEaseIn ()
    {
		return TFESettings.instance.textBackgroundEaseIn;
	}

	private DG.Tweening.Ease TextEaseOut ()
    {
		return TFESettings.instance.textEaseOut;
	}

	private DG.Tweening.Ease TextBackgroundEaseOut ()
    {
		return TFESettings.instance.textBackgroundEaseOut;
	}

	private float TextBackgroundPaddingX ()
    {
		return TFESettings.instance.textBackgroundPadding.x;
	}

	private float TextBackgroundPaddingY ()
    {
		return TFESettings.instance.textBackgroundPadding.y;
	}

	private string TextDoneColor ()
    {
		// Fills the "*" in the opening tag with the hex of the configured colour, giving a
		// TextMeshPro rich-text colour tag closed by colorEnd.
		return colorStart.Replace ( "*", TFESettings.instance.textDoneColor.ToHex () );
	}

	private string TextActiveColor ()
    {
		return colorStart.Replace ( "*", TFESettings.instance.textActiveColor.ToHex () );
	}

	private Color TextBackgroundColorProtected ()
    {
		return TFESettings.instance.textProtectedBgColor;
	}

	private Color TextBackgroundColorActive ()
    {
		return TFESettings.instance.textActiveBgColor;
	}

	private Color TextBackgroundColorRewrite ()
    {
		return TFESettings.instance.textRewriteBgColor;
	}

	private Color TextBackgroundColorDone ()
    {
		return TFESettings.instance.textDoneBgColor;
	}

	private TFEGPProjectile projectileComponent
    {
        get
        {
			// Looked up once and cached; if no parent component exists the lookup repeats on every
			// access.
			if ( _projectileComponent == null ) _projectileComponent = GetComponentInParent < TFEGPProjectile > ();
			return _projectileComponent;
        }
    }

	private TFEGPShip shipComponent
    {
        get
        {
			if ( _shipComponent == null ) _shipComponent = GetComponentInParent < TFEGPShip > ();
			return _shipComponent;
        }
    }

	/// <summary>
	/// Acts only on a change of the targeted flag: entering spawns a target line for this
	/// transform, leaving despawns the stored one into the "TargetLines" pool.
	/// </summary>
	private void StateChanged ( bool targeted )
	{
		if ( this.targeted != targeted )
		{
			if ( targeted ) targetLineT = SRSingleton < TFEGPSpawningManager >.Instance.SpawnTargetLine ( transform );
			else PathologicalGames.PoolManager.Pools [ "TargetLines" ].Despawn ( targetLineT );
		}
		this.targeted = targeted;
	}

	private void OnEnable ()
	{
		SetWord ();
	}

	private void SetWord ()
    {
		// On re-enable from the pool this replays initialState's effects only if it differs from
		// the state left behind.
		state = initialState;
		removed = false;
		if ( !TFE.Words.words.Contains ( this ) ) TFE.Words.words.Add ( this );
		tmp.fontSize = TextFontSize ();
		tmp.text = "";
		tmp.transform.localScale = Vector3.zero;
		tmpBackground.transform.localScale = Vector3.zero;

		// GetWord runs asynchronously, so text, size, protection check, scale-in and line all wait
		// for the Subscribe callback.
		task = TFE.Dictionary.GetWord ( mode == Mode.Precise ? length : UnityEngine.Random.Range ( lengthRange.x, lengthRange.y ) );
		task.ToObservable ().Subscribe ( s =>
		{			
			word = tmp.text = TFESettings.instance.toUpperCase ? s.ToUpper () : s;
			wordLength = tmp.text.Length;
			tmpBackground.size = new Vector2 ( tmp.preferredWidth + TextBackgroundPaddingX (), tmp.preferredHeight + TextBackgroundPaddingY () );

			// Words on a ship, but not on a projectile, start Protected while the ship's shield is
			// on, except the shield part's own word.
			if ( !projectileComponent && shipComponent )
		    {
				if ( shipComponent.isShieldOn && shipComponent.shieldPart && shipComponent.shieldPart.word != this )
				{
					state = TFE.WordState.Protected;
				}
		    }

			In ();
			// Avoids creating a line when the task completes after the object was deactivated.
			if ( gameObject.activeSelf ) SetUpLine ();
		} );
		
		// Runs right after subscribing, usually before the word arrives.
		charIndex = 0;
    }

	/// <summary>
	/// Swaps the text in place without touching state or the line; only the new word and its
	/// scale-in happen.
	/// </summary>
	public void SetWord ( int newLength )
	{
		if ( ForieroSettings.instance.debug ) Debug.Log ( newLength );
		if ( !TFE.Words.words.Contains ( this ) ) TFE.Words.words.Add ( this );
		tmp.fontSize = TextFontSize ();
		tmp.text = "";
		tmp.transform.localScale = Vector3.zero; 
		tmpBackground.transform.localScale = Vector3.zero;

		task = TFE.Dictionary.GetWord ( newLength);
		task.ToObservable ().Subscribe ( s =>
		{
			word = tmp.text = TFESettings.instance.toUpperCase ? s.ToUpper () : s;
			wordLength = tmp.text.Length;
			tmpBackground.size = new Vector2 ( tmp.preferredWidth + TextBackgroundPaddingX (), tmp.preferredHeight + TextBackgroundPaddingY () );
			In ();
		} );

		charIndex = 0;
	}
	

	void Start () {}

	private void OnDisable ()
	{
		RemoveLine ();
		// Returns a held target line to the pool before the object is disabled.
		StateChanged ( false );
		removed = true;
		paused = false;
    }

	private void OnDestroy ()
	{
		removed = true;
	}

	private void In ()
    {		
		// OnWordReady fires again on every UnPause because both paths go through In.
		OnWordReady?.Invoke ();
		tmp.transform.DOScale ( Vector3.one, 0.2f ).SetEase ( TextEaseIn () );
		tmpBackground.transform.DOScale ( Vector3.one, 0.2f ).SetEase ( TextBackgroundEaseIn () );
	}

	public void Out ()
	{
		tmp.transform.DOScale ( Vector3.zero, 0.2f ).SetEase ( TextEaseOut () );
		tmpBackground.transform.DOScale ( Vector3.zero, 0.2f ).SetEase ( TextBackgroundEaseOut () );
	}

	public void Pause ()
	{
		paused = true;
		Out ();
	}

	public void UnPause ()
	{
		paused = false;	
		In ();
    }

	/// <summary>
	/// Exact, case-sensitive char match; a wrong key is ignored without resetting progress.
	/// </summary>
	public void OnChar ( char c )
	{
		if ( state != TFE.WordState.Rewrite ) return;
		if ( charIndex >= word.Length ) return;
		if ( word [ charIndex ] == c ) Next ();
	}

	private void SetText ()
	{		
		// tmp.text includes the colour tags after the first call, so this bound is at least the
		// word length.
		if ( charIndex < 0 || charIndex >= tmp.text.Length ) return;
		
		string doneText = TextDoneColor () + word.Substring ( 0, charIndex ) + colorEnd;
		string nowText = TextActiveColor () + word.Substring ( charIndex, 1 ) + colorEnd;
		// For "CAT" at charIndex 1 the result is done-colour "C", active-colour "A", then plain
		// "T".
		string rest = word.Substring ( charIndex + 1, word.Length - charIndex - 1 );
		
		tmp.text = doneText + nowText + rest;
	}

	private void Next ()
	{
		++charIndex;			
		// The final correct character skips SetText and sets Done, which clears the text.
		if ( charIndex < word.Length ) SetText ();
        else state = TFE.WordState.Done;
	}

	public void Reset ()
    {		
        // Only a word being typed can be reset; the state change happens before OnReset fires.
        if ( state == TFE.WordState.Rewrite )
        {
            charIndex = 0;
            state = TFE.WordState.Active;
            OnReset?.Invoke ();
        }
	}
	
	public int wordLength;
	[HideInInspector] public bool paused = false;
    private TFEGPProjectile _projectileComponent;
    private TFEGPShip _shipComponent;
    private TFE.WordState _state;
	private UniTask < string > task;
    public int charIndex;

    void Update ()
	{
		UpdateLine ();
		UpdatePosition ();
	}

	/// <summary>
	/// After Done charIndex equals the word length, so this returns 0 until a new word is set.
	/// </summary>
	public int CharactersLeft () { return wordLength - charIndex; }
}
