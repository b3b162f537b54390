/*
 * Lays out GameObjects in a horizontal row and lets the user drag, fling or tap to scroll between
 * them, with a fractional scroll position measured in element indices. FingerGestures callbacks
 * only record touch state, and each Update then runs UpdateFinger (apply the drag delta or spring
 * toward a target index), MoveTargetIndexElement (consume a pending start index) and
 * AdjustElementPositions (place every element and work out which one is current). The current
 * element, the one nearest the scroll position, is tracked apart from the selection. In
 * single-select mode the selected element carries the shared _Selecter object as a child, while
 * multi-select gives each selected element its own marker instance. Callers register delegates to
 * hear about current or selection changes and to veto tap selection.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(BoxCollider))]
public class ScrollList : MonoBehaviour
{
    public delegate void DelegateChangeElementMessage(GameObject obj);
    public delegate bool DelegateIsSelectableElement(GameObject obj);
    public delegate bool DelegateSearchElement(GameObject obj);

    /// <summary>
    /// Horizontal distance in local units between neighbouring elements, and also the divisor that
    /// turns a screen-space drag into a change in index.
    /// </summary>
    [SerializeField]
	float							_CellWidth				= 200.0f;
    /// <summary>
    /// Passed to NGUIMath.SpringLerp as the strength; larger values reach the target index sooner.
    /// </summary>
    [SerializeField]
	float							_SpringStrength			= 2.5f;
    /// <summary>
    /// Single-select highlight that is reparented under whichever element is selected, and hidden
    /// and detached when nothing is.
    /// </summary>
    [SerializeField]
	GameObject						_Selecter;
    [SerializeField]
	Camera							_RaycastCamera;
    /// <summary>
    /// The mask is inverted in FingerPickObject, so the raycast hits every layer except these.
    /// </summary>
    [SerializeField]
	LayerMask						_IgnoreRaycastLayers;
    [SerializeField]
	bool							_TapSelect				= true;
    /// <summary>
    /// When true, a tap selects an element only if it is already current, so the first tap scrolls
    /// to it and a second tap selects it; it also lets reselecting the same element fire the
    /// callback again.
    /// </summary>
    [SerializeField]
	bool							_TapCurrentSelect;
    [SerializeField]
	bool							_MultiSelect;
    [SerializeField]
	bool							_CullingByCollider		= true;
    [SerializeField]
	GameObject						_PrefabMultiSelecter;
    /// <summary>
    /// Limits a release fling to at most one element in either direction.
    /// </summary>
    [SerializeField]
	bool							_StepByStep;
    /// <summary>
    /// While set, drags and spring motion leave the scroll position unchanged, and an active spring
    /// is cancelled.
    /// </summary>
    [SerializeField]
	bool							_ScrollLock;

    // リストは唯一並び替えが発生しうる
    [SerializeField]
	List<GameObject>				_ScrollListElements		= new List<GameObject>();

    // 計算用
    protected float					_ScrollPosition			= 0.0f;
    /// <summary>
    /// Whole index the spring heads toward while _Scrolling is true.
    /// </summary>
    protected float					_ScrollTargetPosition	= 0.0f;
    protected bool					_Scrolling				= false;
    /// <summary>
    /// Element at the rounded scroll position; updated only by AdjustElementPositions and the
    /// add/release calls.
    /// </summary>
    protected GameObject			_CurrentElement			= null;
 
    Vector2							_FingerPos				= Vector2.zero;
    Vector2							_FingerPosOld			= Vector2.zero;
    Vector2							_FingerMove				= Vector2.zero;
    Vector2							_FingerVelocity			= Vector2.zero;
    GameObject						_SelectElement;
    /// <summary>
    /// Dirty flag telling AdjustElementPositions to run on the next Update; many members set it
    /// instead of laying out immediately.
    /// </summary>
    protected bool					_AdjustPosition;
    bool							_IsFingerDown;
    /// <summary>
    /// Finger down and tap are ignored until UpdateFinger has run once; ReleaseElements clears it
    /// again.
    /// </summary>
    bool							_IsUpdateFinger;
    /// <summary>
    /// Maps each multi-selected element to the marker instance created under it.
    /// </summary>
    Dictionary<GameObject, GameObject> _MultiSelectElements	= new Dictionary<GameObject, GameObject>();
    /// <summary>
    /// Written by the tap callback and consumed, then cleared, by the next UpdateFinger.
    /// </summary>
    GameObject						_TappedElement			= null;
    DelegateChangeElementMessage	_OnChangeElementSelect	= null;
    DelegateChangeElementMessage	_OnChangeElementCurrent	= null;
    DelegateIsSelectableElement		_IsSelectableElement	= null;
    BoxCollider						_BoxCollider			= null;

	/// <summary>
	/// -1 means no pending jump; any other value is consumed once by MoveTargetIndexElement.
	/// </summary>
	int								_ScrollList_StartIndex	= -1;
	public void Set_ScrollList_StartIndex( int _index ) { _ScrollList_StartIndex = _index; }

    protected List<GameObject>		ScrollListElements { get { return _ScrollListElements; } }
    public float CellWidth { get { return _CellWidth; } }
	public bool IsScrolling { get { return _Scrolling; } }
	public bool ScrollLock { get { return _ScrollLock; } set { _ScrollLock = value; } }
	public Camera RaycastCamera { get { return _RaycastCamera; } set { _RaycastCamera = value; } }

    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps the static FingerGestures events from
    /// calling a disabled list.
    /// </summary>
    void OnEnable()
    {
        OnFingerEnable();
    }

    void OnDisable()
    {
        OnFingerDisable();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    void Start()
    {
        _BoxCollider    = GetComponent<BoxCollider>();		// カリング用に必要
    }

    /// <summary>
    /// Input is applied first so the scroll position is current, then a pending start index can
    /// retarget the spring, and only then are elements positioned.
    /// </summary>
    void Update()
    {
        UpdateFinger();
		MoveTargetIndexElement();
        AdjustElementPositions();
    }

    #region Finger...
    void OnFingerEnable()
    {
        FingerGestures.OnFingerDown += OnFingerDown;
        FingerGestures.OnFingerMove += OnFingerMove;
        FingerGestures.OnFingerUp += OnFingerUp;
        FingerGestures.OnFingerTap += OnFingerTap;
    }

    /// <summary>
    /// Returns the nearest collider under the screen point, or null when no camera is assigned or
    /// nothing is hit.
    /// </summary>
    GameObject FingerPickObject(Vector2 fingerPos)
    {
        if (_RaycastCamera == null)
        {
            return null;
        }

        Ray ray = _RaycastCamera.ScreenPointToRay(fingerPos);

        RaycastHit hit;

        if (Physics.Raycast(ray, out hit, float.MaxValue, ~(int)_IgnoreRaycastLayers))
        {
            return hit.collider.gameObject;
        }

        return null;
    }

    void OnFingerDown(int fingerIndex, Vector2 fingerPos)
    {
        if (!_IsUpdateFinger)
        {
            return;
        }

        GameObject obj = FingerPickObject(fingerPos);

        if (obj == null)
        {
            return;
        }

        // A drag starts only when the touch lands on the list's own collider or on one of its
        // elements. Old and new positions are set equal so the first frame's delta is zero.
        if (obj == gameObject || _ScrollListElements.Contains(obj))
        {
            _IsFingerDown = true;
            _FingerPos = fingerPos;
            _FingerPosOld = fingerPos;
            _FingerMove = Vector2.zero;
            return;
        }
    }

    /// <summary>
    /// Only the latest position is stored; the per-frame delta is worked out in UpdateFinger.
    /// </summary>
    void OnFingerMove(int fingerIndex, Vector2 fingerPos)
    {
        if (!_IsFingerDown)
        {
            return;
        }

        _FingerPos = fingerPos;
    }

    /// <summary>
    /// Turns the last frame's velocity into a fling target. For example, a velocity.x of -600 px/s
    /// with a 200 cell width gives move = 3, or 1 with _StepByStep.
    /// </summary>
    void OnFingerUp(int fingerIndex, Vector2 fingerPos, float timeHeldDown)
    {
        if (!_IsFingerDown)
        {
            return;
        }

        _IsFingerDown = false;

        // The sign is flipped because dragging left moves the content left, which raises the
        // index.
        float move = -_FingerVelocity.x / _CellWidth * 1.0f;

        if (_StepByStep)
        {
            move = Mathf.Clamp(move, -1.0f, 1.0f);
        }

        _ScrollTargetPosition = CalcFingerMoveScrollTargetPosition(move);
        _Scrolling = true;
    }
    /// <summary>
    /// Rounds to a whole index and clamps it to the list, so a fling always ends on an element. For
    /// example, position 2.4 plus move 3 gives 5, clamped to Count-1.
    /// </summary>
    protected virtual float CalcFingerMoveScrollTargetPosition(float move)
    {
        float result = Mathf.Round(_ScrollPosition + move);
        return Mathf.Clamp(result, 0.0f, _ScrollListElements.Count - 1);
    }

    /// <summary>
    /// Only records the tapped element for the next UpdateFinger. A hit on something outside the
    /// list clears it, but a miss leaves the earlier value.
    /// </summary>
    void OnFingerTap(int fingerIndex, Vector2 fingerPos)
    {
        if (!_IsUpdateFinger)
        {
            return;
        }

        GameObject obj = FingerPickObject(fingerPos);

        if (!obj)
        {
            return;
        }

        if (_ScrollListElements.Contains(obj))
        {
            _TappedElement = obj;
        }
        else
        {
            _TappedElement = null;
        }
    }

    void OnFingerDisable()
    {
        FingerGestures.OnFingerDown -= OnFingerDown;
        FingerGestures.OnFingerMove -= OnFingerMove;
        FingerGestures.OnFingerUp -= OnFingerUp;
        FingerGestures.OnFingerTap -= OnFingerTap;
    }
    #endregion

    /// <summary>
    /// Each frame this handles a pending tap, then either applies the active drag or advances the
    /// spring toward the target.
    /// </summary>
    void UpdateFinger()
    {
        _IsUpdateFinger = true;

        if (_TappedElement != null)
        {
            // A tap scrolls the tapped element to the centre, whether or not it then becomes
            // selected.
            _ScrollTargetPosition = _ScrollListElements.IndexOf(_TappedElement);
            _Scrolling = true;

            if (_TapSelect)
            {
                if (!_TapCurrentSelect || _CurrentElement == _TappedElement)
                {
                    if (_IsSelectableElement == null || _IsSelectableElement(_TappedElement))
                    {
                        ChangeSelectElement(_TappedElement, true);
                    }
                }
            }
        }

        _TappedElement = null;

        if (_IsFingerDown)
        {
            // Only horizontal motion counts. For example, the finger moving 50 px left with a cell
            // width of 200 gives scrollDelta = +0.25.
            _FingerMove = _FingerPos - _FingerPosOld;
            _FingerMove.y = 0;
            float scrollDelta = (-_FingerMove.x / _CellWidth);
            if (!_ScrollLock)
            {
                _ScrollPosition += scrollDelta;
            }
            _FingerPosOld = _FingerPos;
            // Velocity comes from the last frame's movement alone; OnFingerUp reads it when the
            // finger is released.
            _FingerVelocity = _FingerMove / Time.deltaTime;
            _AdjustPosition = true;
        }
        else if(_Scrolling)
        {
            if (!_ScrollLock)
            {
                //スクロールポジションを計算で補充
                _ScrollPosition = CalcScrollPosition();

                // SpringLerp takes deltaTime, so the easing speed does not depend on frame rate.
                _ScrollPosition = NGUIMath.SpringLerp(_ScrollPosition, _ScrollTargetPosition, _SpringStrength, Time.deltaTime);

                // Snaps once within 0.001 of the target, otherwise the spring would only approach
                // it and _Scrolling would never turn false.
                if (Mathf.Abs(_ScrollPosition - _ScrollTargetPosition) <= 0.001f)
                {
                    _ScrollPosition = _ScrollTargetPosition;
                    _Scrolling = false;
                }
            }
            else
            {
                _Scrolling = false;
            }
            _AdjustPosition = true;
        }
    }
    /// <summary>
    /// Hook for subclasses to correct the scroll position before each spring step; the base returns
    /// it unchanged.
    /// </summary>
    protected virtual float CalcScrollPosition()
    {
        return _ScrollPosition;
    }

    /// <summary>
    /// Places every element at (index - scroll position) * cell width and then updates the current
    /// element; only x is changed.
    /// </summary>
    protected virtual void AdjustElementPositions()
    {
        if (!_AdjustPosition)
        {
            return;
        }

        Vector3 boxCenter   = _BoxCollider.center;
        Vector3 boxSize     = _BoxCollider.size;

        for (int i = 0; i < _ScrollListElements.Count; ++i)
        {
            GameObject element = _ScrollListElements[i];

            if (element != null)
            {
                // For example, scroll position 1.5 with width 200 puts element 0 at -300, element
                // 1 at -100 and element 2 at 100.
                float x         = ((float)i - _ScrollPosition) * _CellWidth;

                Vector3 pos     = element.transform.localPosition;

                pos.x           = x;

                element.transform.localPosition = pos;
            }
        }

        // The nearest element becomes current; for example, position 1.4 makes index 1 current.
        int currentIndex   = Mathf.RoundToInt(_ScrollPosition);

        currentIndex        = Mathf.Clamp(currentIndex, 0, _ScrollListElements.Count - 1);

        if (_ScrollListElements != null && 0 < _ScrollListElements.Count && currentIndex< _ScrollListElements.Count)
        {
            GameObject element  = _ScrollListElements[currentIndex];

            // Fires the current-change callback, which ChangeCurrentElement suppresses when the
            // element is unchanged.
            ChangeCurrentElement(element, true);
        }

        _AdjustPosition = false;
    }

    /// <summary>
    /// In multi-select mode this only records the last tapped element and notifies the caller.
    /// Markers in _MultiSelectElements are not touched here, and _Selecter is only hidden when
    /// clearing.
    /// </summary>
    private void ChangeSelectElement(GameObject element, bool changedCall)
    {
        if (_MultiSelect)
        {
			_SelectElement	= element;
			if( _SelectElement != null ){
				if( changedCall && _OnChangeElementSelect != null ){
					_OnChangeElementSelect( _SelectElement.gameObject );
				}
			}
			else{
				if( _Selecter != null ){
					GameObjectUtility.ChangeParent( _Selecter, null );
					_Selecter.SetActive( false );
				}

				if( changedCall && _OnChangeElementSelect != null ){
					_OnChangeElementSelect( null );
				}
			}
        }
        else
        {
            // Without _TapCurrentSelect, reselecting the same element does nothing, so the
            // callback fires once per change.
            if (!_TapCurrentSelect && _SelectElement == element)
            {
                return;
            }

            _SelectElement = element;
            
            if (_SelectElement != null)
            {
                if (_Selecter != null)
                {
                    GameObjectUtility.ChangeParent(_Selecter, _SelectElement.gameObject.transform);
                    _Selecter.SetActive(true);
                    // After reparenting, the NGUI widgets under the selecter are flagged as
                    // changed so they are rebuilt in their new place.
                    UIWidget[] changedWidgets = _Selecter.GetComponentsInChildren<UIWidget>();
                    foreach (UIWidget w in changedWidgets)
                    {
                        if (w != null)
                        {
                            w.MarkAsChanged();
                        }
                    }

                }

                if (changedCall && _OnChangeElementSelect != null)
                {
                    _OnChangeElementSelect(_SelectElement.gameObject);
                }
            }
            else
            {
                if (_Selecter != null)
                {
                    GameObjectUtility.ChangeParent(_Selecter, null);
                    _Selecter.SetActive(false);
                }

                if (changedCall && _OnChangeElementSelect != null)
                {
                    _OnChangeElementSelect(null);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing when the element is unchanged, so callers can call it every layout pass.
    /// </summary>
    protected void ChangeCurrentElement(GameObject element, bool changedCall)
    {
        if (_CurrentElement == element)
        {
            return;
        }

        _CurrentElement = element;
        
        if (changedCall && _OnChangeElementCurrent != null)
        {
			if( _CurrentElement != null ){
				_OnChangeElementCurrent( _CurrentElement.gameObject );
			}
			else{
				_OnChangeElementCurrent( null );
			}
        }
    }

    /// <summary>
    /// Each setter replaces the previous delegate; only one listener per event is held.
    /// </summary>
    public void SetDelegateChangeSelectElement(DelegateChangeElementMessage elementMessage)
    {
        _OnChangeElementSelect      = elementMessage;
    }
    
    public void SetDelegateChangeCurrentElement(DelegateChangeElementMessage elementMessage)
    {
        _OnChangeElementCurrent     = elementMessage;
    }

    public void SetDelegateIsSelectableElement(DelegateIsSelectableElement isSelectableElement)
    {
        _IsSelectableElement         = isSelectableElement;
    }

    /// <summary>
    /// Creates the element under this transform and appends it. With selected in single-select mode
    /// it selects it and makes it current without callbacks, then jumps the scroll position, with
    /// no animation, to its index, which equals the count before the add.
    /// </summary>
    public GameObject AddElement(GameObject prefab, bool selected)
    {
        int currentCount    = _ScrollListElements.Count;

        GameObject element  = GameObjectUtility.CreateObject(prefab, transform);

        _ScrollListElements.Add(element);

        if (selected)
        {
            if (_MultiSelect)
            {
                // Multi-select only adds a marker; scroll position and current element stay as
                // they were.
                GameObject multiSelecter    = GameObjectUtility.CreateObject(_PrefabMultiSelecter, element.transform);
                _MultiSelectElements.Add(element, multiSelecter);
            }
            else
            {
                ChangeSelectElement(element, false);
                ChangeCurrentElement(element, false);
                _ScrollPosition             = currentCount;
                _ScrollTargetPosition       = _ScrollPosition;
                _Scrolling                  = false;
            }
        }
        _AdjustPosition             = true;

        return element;
    }

    /// <summary>
    /// Appends an existing instance without reparenting it. A selected element always goes through
    /// the single-select path, even when multi-select is on.
    /// </summary>
    public void SetElement(GameObject prefabInstance, bool selected = false)
    {
        int currentCount    = _ScrollListElements.Count;

        _ScrollListElements.Add(prefabInstance);

        if (selected)
        {
            ChangeSelectElement(prefabInstance, false);
            ChangeCurrentElement(prefabInstance, false);
            _ScrollPosition             = currentCount;
            _ScrollTargetPosition       = _ScrollPosition;
            _Scrolling                  = false;
        }
        _AdjustPosition             = true;
    }

    /// <summary>
    /// A null comparison still forces a relayout. Selection and current element follow the objects,
    /// not their indices.
    /// </summary>
    public void SortElements(System.Comparison<GameObject> comparison)
    {
        if (comparison != null)
        {
            _ScrollListElements.Sort(comparison);
        }
        _AdjustPosition     = true;
    }

    /// <summary>
    /// Clears selection and current without callbacks, destroys every element and resets all scroll
    /// and finger state. _IsUpdateFinger is reset, so touches are ignored until the next Update.
    /// </summary>
    public void ReleaseElements()
    {
        ChangeSelectElement(null, false);
        ChangeCurrentElement(null, false);

        foreach (GameObject element in _ScrollListElements)
        {
            Destroy(element);
        }

        _ScrollListElements.Clear();

        _ScrollPosition         = 0.0f;
        _ScrollTargetPosition   = 0.0f;
        _Scrolling              = false;
        _AdjustPosition         = false;
        _IsFingerDown           = false;
        _FingerPos              = Vector2.zero;
        _FingerPosOld           = Vector2.zero;
        _FingerMove             = Vector2.zero;
        _FingerVelocity         = Vector2.zero;
        _IsUpdateFinger         = false;
    }

    /// <summary>
    /// Deselects first so no marker or selecter is destroyed along with it. The target is clamped
    /// to the shorter list; for example, with 5 elements and target 4, removing one gives target 3,
    /// and an empty list gives 0.
    /// </summary>
    public void RemoveElement(GameObject obj)
    {
        if (obj == null || !_ScrollListElements.Contains(obj))
        {
            return;
        }

        if (IsSelectedElement(obj))
        {
            SetSelectElement(obj, false);
        }

        _ScrollListElements.Remove(obj);
        Destroy(obj);

        _ScrollTargetPosition       = Mathf.Clamp(_ScrollTargetPosition, 0.0f, Mathf.Max(0.0f, _ScrollListElements.Count - 1));
        _Scrolling                  = true;
    }

    /// <summary>
    /// Returns false for anything not in the list, even if it was selected earlier.
    /// </summary>
    public bool IsSelectedElement(GameObject obj)
    {
        if (obj == null || !_ScrollListElements.Contains(obj))
        {
            return false;
        }

        if (_MultiSelect)
        {
            return _MultiSelectElements.ContainsKey(obj);
        }
        else
        {
            return _SelectElement == obj;
        }
    }

    /// <summary>
    /// Changes selection without firing callbacks. In multi-select mode it adds or removes the
    /// marker, and duplicate selects or unselects do nothing.
    /// </summary>
    public void SetSelectElement(GameObject obj, bool selected)
    {
        if (obj == null || !_ScrollListElements.Contains(obj))
        {
            return;
        }

        if (_MultiSelect)
        {
            if (selected)
            {
                if (!_MultiSelectElements.ContainsKey(obj))
                {
                    GameObject element = GameObjectUtility.CreateObject(_PrefabMultiSelecter, obj.transform);
                    _MultiSelectElements.Add(obj, element);
                }
            }
            else
            {
                GameObject element;
                if (_MultiSelectElements.TryGetValue(obj, out element))
                {
                    Destroy(element);
                    _MultiSelectElements.Remove(obj);
                }
            }
        }
        else
        {
            if (selected)
            {
                if (_SelectElement != obj)
                {
                    _SelectElement = obj;

                    if (_Selecter != null)
                    {
                        GameObjectUtility.ChangeParent(_Selecter, _SelectElement.transform);
                        _Selecter.SetActive(true);
                        UIWidget[] changedWidgets = _Selecter.GetComponentsInChildren<UIWidget>();
                        foreach (UIWidget w in changedWidgets)
                        {
                            if (w != null)
                            {
                                w.MarkAsChanged();
                            }
                        }
                    }
                }
            }
            else if (_SelectElement == obj)
            {
                if (_Selecter != null)
                {
                    GameObjectUtility.ChangeParent(_Selecter, null);
                    _Selecter.SetActive(false);
                }

                _SelectElement  = null;
            }
        }
    }

    /// <summary>
    /// Returns the live list, so changes a caller makes affect layout and indices directly.
    /// </summary>
    public List<GameObject> GetElements()
    {
        return _ScrollListElements;
    }

	/// <summary>
	/// Returns null for an index at or past the end.
	/// </summary>
	public GameObject	GetElement( int index )
	{
		if( _ScrollListElements.Count <= index ){
			return null;
		}
		return _ScrollListElements[ index ];
	}

    public GameObject GetSelectElement()
    {
        if (_SelectElement == null)
		{
            return null;
        }

        return _SelectElement.gameObject;
    }

    public GameObject GetCurrentElement()
    {
        if (_CurrentElement == null)
        {
            return null;
        }
        
        return _CurrentElement.gameObject;
    }

    /// <summary>
    /// Jumps immediately with no spring. An object not in the list gives IndexOf -1, which is
    /// clamped to 0; the current element updates on the next layout.
    /// </summary>
    public void SetCurrentElement(GameObject obj)
    {
        if (obj != null)
        {
            int index               = _ScrollListElements.IndexOf(obj);
            
            int currentIndex        = Mathf.Clamp(index, 0, _ScrollListElements.Count - 1);

            _ScrollPosition         = currentIndex;

            _AdjustPosition         = true;
        }
    }

    /// <summary>
    /// Like SetCurrentElement, but animates with the spring and ignores objects outside the list.
    /// </summary>
    public void MoveElement(GameObject obj)
    {
        if (obj == null || !_ScrollListElements.Contains(obj))
        {
            return;
        }

        int index               = _ScrollListElements.IndexOf(obj);

        int currentIndex        = Mathf.Clamp(index, 0, _ScrollListElements.Count - 1);

        _ScrollTargetPosition   = currentIndex;
        _Scrolling              = true;
    }
	
	/// <summary>
	/// Runs every Update, but waits until a current element exists, which means the first layout
	/// has happened. It then clamps the pending index to the last element, starts the spring, and
	/// resets to -1 so it fires once.
	/// </summary>
	public void MoveTargetIndexElement()
	{
		if( _CurrentElement == null ){
			return;
		}

		if( _ScrollList_StartIndex < 0 ){
			return;
		}
		int currentIndex	= _ScrollList_StartIndex;

		int lastIndex      = _ScrollListElements.Count - 1;
		if (currentIndex > lastIndex) {
			currentIndex = lastIndex;
		}

		Debug.Log ("MoveTargetIndexElement:Target = " + _ScrollList_StartIndex + " | lastIndex = " + lastIndex);

		_ScrollTargetPosition   = currentIndex;
		_Scrolling              = true;
		_ScrollList_StartIndex	= -1;
	}
    
    /// <summary>
    /// Targets the element after the current one, clamped at the last; it does nothing until there
    /// is a current element.
    /// </summary>
    public virtual void MoveNextElement()
    {
        if (_CurrentElement == null)
        {
            return;
        }

        int index               = _ScrollListElements.IndexOf(_CurrentElement) + 1;
        
        int currentIndex        = index;

        int lastIndex           = _ScrollListElements.Count - 1;

        if (currentIndex > lastIndex)
        {
            currentIndex        = lastIndex;
        }

        _ScrollTargetPosition   = currentIndex;
        _Scrolling              = true;
    }

    /// <summary>
    /// Targets the element before the current one, clamped at 0.
    /// </summary>
    public virtual void MovePrevElement()
    {
        if (_CurrentElement == null)
        {
            return;
        }
        
		int index               = _ScrollListElements.IndexOf(_CurrentElement) - 1;
        
        int currentIndex        = index;
        
        if (currentIndex < 0)
        {
            currentIndex        = 0;
        }
        
        _ScrollTargetPosition   = currentIndex;
        _Scrolling              = true;
    }

    /// <summary>
    /// Returns -1 when there is no current element.
    /// </summary>
    public int GetCurrentIndex()
    {
        return _ScrollListElements.IndexOf(_CurrentElement);
    }

    public int GetElementCount()
    {
        return _ScrollListElements.Count;
    }

    /// <summary>
    /// Returns the first element, in list order, for which func returns true, or null if none does.
    /// </summary>
    public GameObject SearchElement(DelegateSearchElement func)
    {
        foreach (GameObject element in _ScrollListElements)
        {
            if (func(element))
            {
                return element;
            }
        }

        return null;
    }
}
