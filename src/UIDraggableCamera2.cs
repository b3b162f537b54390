/*==============================================================================
	項目：UIDraggableCameraを修正
	メモ：スクロールバーの仕様変更と挙動調整
==============================================================================*/
using UnityEngine;

/// <summary>
/// Moves this camera's transform from the press, drag and wheel input that UIDragCamera2 forwards
/// to it. It adds momentum and springs back inside the world bounds of the widgets under
/// rootForBounds. The optional progress bars are kept in sync both ways, and updateNotify is
/// messaged every frame the component updates.
/// </summary>
[RequireComponent(typeof(Camera))]
public class UIDraggableCamera2 : MonoBehaviour
{
	public Transform		rootForBounds;			// クリック範囲に使用するオブジェクトです
	public float			scrollWheelFactor;		// マウスホイールを回したときのスクロールスピードの係数
	public UIProgressBar	horizontalScrollBar;	// 横方向のプログレスバー
	public UIProgressBar	verticalScrollBar;		// 縦方向のプログレスバー
	public GameObject		updateNotify;			// スクロール座標を更新したときに「OnUIDraggableCamera2Update」を呼び出すオブジェクト
	public UIDragCamera2	dragSender;				// ドラッグしている処理の参照です
	
	[HideInInspector]
	public Vector2 scale = Vector2.one;												// プッシュのときから座標を変更していいます
	public UIDragObject.DragEffect	dragEffect = UIDragObject.DragEffect.MomentumAndSpring;		// スムーズな挙動のさせ方
	public bool						smoothDragStart = true;					// スムーズなドラッグスタートをしますか？
	public float					momentumAmount = 35f;					// 押し続けると動く具合。Object＞UIDragObjectっぽい
	
	Camera						mCam;					// 対象のカメラ
	Transform					mTrans;					// 対象のトランス
	bool						mPressed;				// 押し中
	Vector2						mMomentum = Vector2.zero;				// ドラッグした量？
	Bounds						mBounds;					// クリックする範囲
	/// <summary>
	/// Set while this class writes scroll bar values itself, so that the onChange callbacks this
	/// triggers do not feed back into OnScrollBar.
	/// </summary>
	bool						mIgnoreCallbacks = true;		// コレバックを無視する？？
	float						mScroll = 0f;				// スクロール具合
	UIRoot						mRoot;					// UIら座標
	bool						mDragStarted = false;			// ドラッグ始まり具合
	bool						mScrollReset = false;			// スクロール情報をリセットするフラグです
	/// <summary>
	/// Compared each Update to spot when the camera rectangle has changed, which forces the bounds
	/// and scroll bars to be refreshed.
	/// </summary>
	Rect						mPrevCamRect = new Rect(0,0,0,0);	// ワールドがずれたかどうかをチェックするためのモンです
	/// <summary>
	/// Current momentum, exposed just in case it's needed.
	/// </summary>
	public Vector2 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }
	public Camera targetCamera { get { return mCam; } }
	/// <summary>
	/// Helper function that calculates bounds absolutely,
	/// ignoring bounds relative to anything other than self.
	/// </summary>
	static Bounds CalculateAbsoluteWidgetBounds (Transform trans)
	{
		if (trans != null)
		{
			UIWidget[] mWidgets = trans.GetComponentsInChildren<UIWidget>();
			if (mWidgets.Length == 0)
			{
				return new Bounds(trans.position, Vector3.zero);
			}
			
			Vector3 vMin = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
			Vector3 vMax = new Vector3(float.MinValue, float.MinValue, float.MinValue);
			// マスクの範囲を全部計算する
			for( int index = 0, length = mWidgets.Length; index < length; ++index )
			{
				UIWidget widget = mWidgets[index];
				if(!widget.enabled || (widget.panel != null && (widget.panel.clipping == UIDrawCall.Clipping.TextureMask || widget.panel.clipping == UIDrawCall.Clipping.SoftClip)))
					continue;
				Vector3[] vWorldCorners = widget.worldCorners;
				for( int i = 0; i < 4; ++i )
				{
					vMax = Vector3.Max( vWorldCorners[i], vMax );
					vMin = Vector3.Min( vWorldCorners[i], vMin );
				}
			}
			// Min still above max means no widget was counted, because every one was skipped.
			if (vMin.x > vMax.x) return new Bounds(trans.position, Vector3.zero);
			Bounds bounds = new Bounds(vMin, Vector3.zero);
			bounds.Encapsulate(vMax);
			
			return bounds;
		}
		return new Bounds(Vector3.zero, Vector3.zero);
	}

	
	void Start ()
	{
		mCam = GetComponent<Camera>();
		mTrans = transform;
		mRoot = NGUITools.FindInParents<UIRoot>(gameObject);
		
		if (rootForBounds == null)
		{
			Debug.LogError(NGUITools.GetHierarchy(gameObject) + " needs the 'Root For Bounds' parameter to be set", this);
			enabled = false;
		}
		
		if( horizontalScrollBar != null )
		{
			EventDelegate.Add( horizontalScrollBar.onChange, OnScrollBar );
		}
		if( verticalScrollBar != null )
		{
			EventDelegate.Add( verticalScrollBar.onChange, OnScrollBar );
		}
	}
	
	/// <summary>
	/// Returns the world offset by which mBounds pokes past the area this camera currently sees,
	/// using NGUIMath.ConstrainRect. It relies on mBounds having been refreshed beforehand. It
	/// returns zero when rootForBounds has no children, the camera rectangle is empty, or the
	/// camera is under half a pixel in size.
	/// </summary>
	Vector3 CalculateConstrainOffset ()
	{
		if (rootForBounds == null || rootForBounds.childCount == 0) return Vector3.zero;
		
		if (mCam.rect.xMax <= mCam.rect.xMin || mCam.rect.yMax <= mCam.rect.yMin) return Vector3.zero;
		
		if (mCam.pixelWidth <= 0.5f || mCam.pixelHeight <= 0.5f) return Vector3.zero;
		
		// The camera rectangle is normalized, so it is turned into screen pixels with the full
		// screen size before conversion to world space.
		Vector3 min = new Vector3(mCam.rect.xMin * Screen.width, mCam.rect.yMin * Screen.height, 0f);
		Vector3 max = new Vector3(mCam.rect.xMax * Screen.width, mCam.rect.yMax * Screen.height, 0f);
		min = mCam.ScreenToWorldPoint(min);
		max = mCam.ScreenToWorldPoint(max);
		
		Vector2 minRect = new Vector2(mBounds.min.x, mBounds.min.y);
		Vector2 maxRect = new Vector2(mBounds.max.x, mBounds.max.y);
		
		return NGUIMath.ConstrainRect(minRect, maxRect, min, max);
	}
	
	/// <summary>
	/// Update the scroll bars positions and sizes to reflect the data set via SetDragAmount
	/// </summary>
	protected void UpdateScrollbars( UIProgressBar slider, float contentMin, float contentMax, float contentSize, float viewSize, bool inverted )
	{
		if (slider == null) return;

		if ( viewSize < contentSize )
		{
			contentMin = Mathf.Clamp01( contentMin / contentSize );
			contentMax = Mathf.Clamp01( contentMax / contentSize );
		}
		else
		{
			contentMin = Mathf.Clamp01( -contentMin / contentSize );
			contentMax = Mathf.Clamp01( -contentMax / contentSize );
		}

		// Setting slider.value fires onChange; the flag keeps that change from moving the camera.
		mIgnoreCallbacks = true;
		float barSize = contentMin + contentMax;
		slider.value = inverted ? (barSize > 0.001f ? 1f - contentMin / barSize : 0f) : (barSize > 0.001f ? contentMin / barSize : 1);

		UIScrollBar sc = slider as UIScrollBar;
		if (sc != null) sc.barSize = 1f - barSize;
		mIgnoreCallbacks = false;
	}
	
	/// <summary>
	/// Scroll bars should be updated any time the panel changes.
	/// </summary>
	bool UpdateScrollbars()
	{
		if (rootForBounds == null || rootForBounds.childCount == 0) return false;

		if (mCam == null) return false;

		Vector3 min = new Vector3(mCam.rect.xMin * Screen.width, mCam.rect.yMin * Screen.height, 0f);
		Vector3 max = new Vector3(mCam.rect.xMax * Screen.width, mCam.rect.yMax * Screen.height, 0f);

		if (max.x - min.x < 1f || max.y - min.y < 1f) return false;

		min = mCam.ScreenToWorldPoint(min);
		max = mCam.ScreenToWorldPoint(max);

		// Calculate the bounds of the widgets used for UIDraggableCamera and UIScrollView
		Vector2 boundsMin = new Vector2(mBounds.min.x, mBounds.min.y);
		Vector2 boundsMax = new Vector2(mBounds.max.x, mBounds.max.y);

		if (verticalScrollBar != null && boundsMax.y > boundsMin.y)
		{
			float resultMin = Mathf.Min(min.y, max.y) - boundsMin.y;			// 見えている下辺 - マスクの下辺
			float resultMax = Mathf.Max(min.y, max.y) - boundsMin.y;			// 見えている上辺 - マスクの下辺
			float resultSize = resultMax - resultMin;					// 窓の高さ
			float boundsMinY = boundsMin.y -  boundsMin.y;			// たぶん　0
			float boundsMaxY = boundsMax.y - boundsMin.y;			// マスクの高さ
			
			mIgnoreCallbacks = true;
			if ((boundsMaxY - boundsMinY) > resultSize)
				verticalScrollBar.value = 1f - (resultMax - resultSize) / ((boundsMaxY - boundsMinY) - resultSize);
			var sc = verticalScrollBar as UIScrollBar;
			// The bar size is the window height over the content height, so 200 of 1000 gives 0.2.
			if (sc != null) sc.barSize = resultSize / (boundsMaxY - boundsMinY);
			mIgnoreCallbacks = false;
		}
		return true;
	}
	
	/// <summary>
	/// Manually set the drag amount to the specified 0-1 range value.
	/// Horizontal drag amount is 0 on the left, 1 on the right.
	/// Vertical drag amount is 0 on the bottom, 1 on the top.
	/// </summary>
	public void SetDragAmount (float x, float y)
	{
		if (rootForBounds == null || rootForBounds.childCount == 0) return;
		
		Vector3 min = new Vector3(mCam.rect.xMin * Screen.width, mCam.rect.yMin * Screen.height, 0f);
		Vector3 max = new Vector3(mCam.rect.xMax * Screen.width, mCam.rect.yMax * Screen.height, 0f);
		min = mCam.ScreenToWorldPoint( min );
		max = mCam.ScreenToWorldPoint( max );
		
		// Calculate the bounds of the widgets used for UIDraggableCamera and UIScrollView
		Vector2 boundsMin = new Vector2( mBounds.min.x, mBounds.min.y );
		Vector2 boundsMax = new Vector2( mBounds.max.x, mBounds.max.y );
		
		float resultLeft = Mathf.Min( min.x, max.x ) - boundsMin.x;
		float resultDown = Mathf.Min( min.y, max.y ) - boundsMin.y;
		float resultRight = Mathf.Max( min.x, max.x ) - boundsMin.x;
		float resultUP = Mathf.Max( min.y, max.y ) - boundsMin.y;
		
		float resultWidth = resultRight - resultLeft;
		float resultHeight = resultUP - resultDown;
		
		// The offset is always the zero vector, so the travel spans the full bounds size.
		Vector2 offset = boundsMin - boundsMin;
		Vector2 range = boundsMax - boundsMin;
		
		resultRight = ( 1f - x ) * ( range.x - offset.x - resultWidth ) + resultWidth;
		resultUP = ( 1f - y ) * ( range.y - offset.y - resultHeight ) + resultHeight;
		
		Vector3 pos = mTrans.position;
		// With a scale of 1 the window centre jumps straight to the target; smaller scales keep
		// part of the current position.
		pos.x = ( boundsMin.x +  resultRight - resultWidth * 0.5f ) * scale.x + ( pos.x * ( 1f - scale.x ) );
		pos.y = ( boundsMin.y +  resultUP - resultHeight * 0.5f ) * scale.y + ( pos.y * ( 1f - scale.y ) );
		mTrans.position = pos;
	}
	
	/// <summary>
	/// Restrict the camera to be within the bounds of the panel.
	/// </summary>
	public bool ConstrainToBounds (bool immediate)
	{
		if (mTrans != null && rootForBounds != null)
		{
			Vector3 offset = CalculateConstrainOffset();
			
			if (offset.sqrMagnitude > 0f)
			{
				if (immediate)
				{
					mTrans.position -= offset;
				}
				else
				{
					SpringPosition sp = SpringPosition.Begin(gameObject, mTrans.position - Vector3.Scale( offset, new Vector3( scale.x, scale.y, 0 ) ), 13f);
					sp.ignoreTimeScale = true;
					sp.worldSpace = true;
				}
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// プッシュ情報を受けます
	/// </summary>
	public void Press (UIDragCamera2 sender,bool isPressed)
	{
		// データを保持
		if( isPressed )
			dragSender = sender;
		else
			dragSender = null;
		
		// プッシュの時に座標ずれ起こすのが条件で変化しない仕組みにする
		if(isPressed){
			mDragStarted=false;
		}
		
		if(rootForBounds != null){
			// プッシュ中のフラグを変化
			mPressed = isPressed;
			
			if (isPressed)
			{
				// バウンズを更新する
				mBounds = CalculateAbsoluteWidgetBounds(rootForBounds);
				
				// キャンセル
				mMomentum = Vector2.zero;
				mScroll = 0f;
				
				// バネの挙動を殺しておく
				SpringPosition sp = GetComponent<SpringPosition>();
				if (sp != null) sp.enabled = false;
			}
			else if (dragEffect == UIDragObject.DragEffect.MomentumAndSpring)
			{
				// プッシュを解除したら
				// この辺で画面範囲におさまるように戻る挙動を入れる
				ConstrainToBounds(false);
			}
		}
	}
	
	/// <summary>
	/// ドラッグ情報を受けます
	/// </summary>
	public void Drag (UIDragCamera2 sender,Vector2 delta)
	{
		// データを保持
		dragSender = sender;
		
		if(smoothDragStart && !mDragStarted){
			mDragStarted = true;
			return;
		}
		
		// BasedOnDeltaで移動量から判定してクリックイベントの誤爆の防止
		UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
		
		// DPIの取得
		if (mRoot != null) delta *= mRoot.pixelSizeAdjustment;
		
		// UIAnchorを邪魔するかもしれないので現在のポジションに反映する形にしましょう
		Vector2	tmp_pos = Vector2.Scale( delta, -scale );
		mTrans.localPosition = mTrans.localPosition + new Vector3(tmp_pos.x,tmp_pos.y,0);
		
		// 移動量を反映させてやる
		mMomentum = Vector2.Lerp(mMomentum, mMomentum + tmp_pos * (0.01f * momentumAmount), 0.67f);
		// バネを使う以外は開始位置に戻す方法が無いので、ここで戻しておく
		if ((dragEffect != UIDragObject.DragEffect.MomentumAndSpring) && ConstrainToBounds(true))
		{
			mMomentum = Vector2.zero;
			mScroll = 0f;
		}
		
		// スクロールバーを更新する
		UpdateScrollbars();
	}
	
	/// <summary>
	/// マウスホイールの情報を受けます
	/// </summary>
	public void Scroll (UIDragCamera2 sender,float delta)
	{
		dragSender = sender;
		
		// マウスホイールを回したときの処理です
		if (enabled && NGUITools.GetActive(gameObject))
		{
			// Turning the wheel the other way discards the scroll built up so far instead of
			// cancelling it out gradually.
			if (Mathf.Sign(mScroll) != Mathf.Sign(delta)) mScroll = 0f;
			mScroll += delta * scrollWheelFactor;
		}
	}
	
	/// <summary>
	/// While pressed, any spring and wheel scroll are cancelled. Otherwise the wheel feeds
	/// momentum, and momentum above 0.01 moves the camera, refreshes the bounds, constrains it,
	/// updates the bars and returns early. OnUIDraggableCamera2Update is sent on both paths, so it
	/// is sent every frame.
	/// </summary>
	void Update ()
	{
		// カメラのポジションが変わっていたら通知をする
		bool dirty = false;
		if(mCam != null){
			dirty = (mCam.rect != mPrevCamRect);
			mPrevCamRect = mCam.rect;
		}
		
		float delta = RealTime.deltaTime;
		
		if (mPressed)
		{
			// バネの挙動を殺しておく
			SpringPosition sp = GetComponent<SpringPosition>();
			if (sp != null) sp.enabled = false;
				
			mScroll = 0f;
		}
		else
		{
			// マウスホイールの動きを反映
			mMomentum += scale * (mScroll * 20f);
			mScroll = NGUIMath.SpringLerp(mScroll, 0f, 20f, delta);
			
			// フリックによる移動の減衰
			if( mMomentum.magnitude > 0.01f  ){
				
				// mMoumentumで移動して減衰(係数9)
				mTrans.localPosition += (Vector3)NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
				
				// バウンズを更新する
				mBounds = CalculateAbsoluteWidgetBounds(rootForBounds);
				
				// Constrain the UIPanel to be within bounds
				if (!ConstrainToBounds(dragEffect == UIDragObject.DragEffect.None))
				{
					SpringPosition sp = GetComponent<SpringPosition>();
					if (sp != null) sp.enabled = false;
				}
				
				// スクロールバーを更新する
				if(UpdateScrollbars() && mScrollReset){
					OnScrollBar();
					mScrollReset = false;
				}
				
				// 座標の更新を通知する
				if(updateNotify != null){
					updateNotify.SendMessage( "OnUIDraggableCamera2Update", SendMessageOptions.DontRequireReceiver );
				}
				
				// skip out
				return;
			}else{
				mScroll = 0f;
			}
		}
		// The momentum still decays on frames that did not move the camera.
		NGUIMath.SpringDampen(ref mMomentum, 9f, delta);
		
		// A change in the camera rectangle moves the visible area, so the bounds and bars are
		// recomputed even when the camera is still.
		if(dirty){
			// バウンズを更新する
			mBounds = CalculateAbsoluteWidgetBounds(rootForBounds);
			// スクロールバーを更新する
			if(UpdateScrollbars() && mScrollReset){
				OnScrollBar();
				mScrollReset = false;
			}
		}
		
		// 座標の更新を通知する
		if(updateNotify != null){
			updateNotify.SendMessage( "OnUIDraggableCamera2Update", SendMessageOptions.DontRequireReceiver );
		}
	}
	
	/// <summary>
	/// If the object should support the scroll bars, this should be called when the scroll bar has been dragged.
	/// </summary>
	public void OnScrollBar ()
	{
		if (mIgnoreCallbacks) return;
		mIgnoreCallbacks = true;
		
		float x = ( horizontalScrollBar == null ) ? 0f : horizontalScrollBar.value;
		float y = ( verticalScrollBar == null ) ? 0f : verticalScrollBar.value;
		SetDragAmount( x, y );
		
		// 1. プログレスバーはドラッグしている訳では無いので、mMomentumのドラッグ量を殺してあげる
		// 2. プログレスバーを操作しているのにドラッグで動いたら嫌よね？ってことでドラッグを止めてあげる
		mMomentum = Vector2.zero;
		mScroll = 0f;
		SpringPosition sp = GetComponent<SpringPosition>();
		if (sp != null) sp.enabled = false;

		mIgnoreCallbacks = false;
	}
	
	/// <summary>
	/// Refreshes the bounds and bars now, then marks a reset so that the next Update that
	/// successfully refreshes the bars, whether from motion or a camera rectangle change, also runs
	/// OnScrollBar.
	/// </summary>
	public void ResetPosition()
	{
		// バウンズを更新する
		mBounds = CalculateAbsoluteWidgetBounds(rootForBounds);
		// スクロールバーを更新する
		UpdateScrollbars();

		// Scrollの座標を初期位置に戻すフラグを立てておく
		mScrollReset = true;
	}
}
