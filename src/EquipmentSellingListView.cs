/*
 * Shows the equipment picked for sale with its total selling price, then confirms and carries out
 * the sale. BeginPageIn sums the prices and rebuilds the scroll list. OnSellClick opens a warning,
 * and routes through EquipedConf first when a picked item is assigned to a unit.
 * OnSellEquipmentsOK calls SellEquipments, which posts the IDs; the server reply queues a panel
 * animation whose callback, FinishRegroup, shows the result dialog. The dialog callbacks are
 * passed by name as strings, so these method names must stay in step with those strings.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentSellingListView : SubPageContent
{
	/// <summary>
	/// MyRoomTop
	/// </summary>
	[SerializeField]
	MyRoomTop				m_MyRoomTop;

	/// <summary>
	/// 各ページ共通
	/// </summary>
	[SerializeField]
	MenuBackgroundController	_MenuBackground;

	/// <summary>
	/// button topなどに付いているMenuUIRoot。オブジェクトごと非アクティブにする。
	/// </summary>
	[SerializeField]
	GameObject				m_UIRoot;

	/// <summary>
	/// CameraListView
	/// </summary>
	[SerializeField]
	CameraListView			m_CameraListView;

	/// <summary>
	/// 売却額テキスト
	/// </summary>
	[SerializeField]
	UILabel					_SellValue;
	/// <summary>
	/// Both are set in the sale response callback and read only by FinishRegroup for the result
	/// message.
	/// </summary>
	int						_ResSaleZec;
	int						_SellItemCount;

	/// <summary>
	/// 開始
	/// </summary>
	public override void BeginPageIn( WinMoniker thisMoniker )
	{
		// OnClick()防止用コライダー起動
		m_UIRoot.SetActive( true );
		m_CameraListView.gameObject.SetActive( true );

		// 売却値金額
		int cost = 0;
		foreach( EquipmentListItem item in MenuGameData.GetInstance().PickupEquipmentItems )
		{
			// A positive weaponID prices the item as a weapon; otherwise its clothID is looked up
			// as a cloth. For example, weapons selling for 100 and 200 plus one cloth for 50 show
			// 350.
			if( 0 < item.weaponID )
			{
				int mst_id = Player.SearchWeapon( item.weaponID ).mst_id;
				MstWeapon.Param param = MstWeapon.instance.Search( mst_id );
				cost += param.sellingPrice;
			}
			else
			{
				int mst_id = Player.SearchCloth( item.clothID ).mst_id;
				MstAvatar.Param param = MstAvatar.instance.Search( mst_id );
				cost += param.sellingPrice;
			}
		}
		// OnSellClick reuses this label text as the Price in its warning, so the total must be set
		// here before the sell button is used.
		_SellValue.text = cost.ToString();

		// 背景ぼかしFilter開始
		_MenuBackground.BackgroundFilterEffectStart();

		// スクロールビューを再生成
		m_CameraListView.ResetScrollArea( MenuGameData.GetInstance().PickupEquipmentItems.Count );
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void EndPageIn( WinMoniker thisMoniker )
	{
	}


	/// <summary>
	/// 開始
	/// </summary>
	public override void BeginPageOut( WinMoniker thisMoniker )
	{
		// 前のページモニカー確保
		MenuGameData.GetInstance().PrevMoniker = thisMoniker;

		// 背景ぼかしFilter終了
		_MenuBackground.BackgroundFilterEffectEnd();
	}

	/// <summary>
	/// 終了
	/// </summary>
	public override void EndPageOut( WinMoniker thisMoniker )
	{
		// DragPanelの削除
		m_CameraListView.DeleteScrollArea();
		// Clears the scroll area and its stock as the page leaves, so the next BeginPageIn
		// rebuilds the list from the current picks.
		m_CameraListView.DeleteStock();

		// OnClick()防止用コライダー終了
		m_UIRoot.SetActive( false );
		m_CameraListView.gameObject.SetActive( false );
	}

	/// <summary>
	/// ボタンクリックによる売却実行処理 OK 
	/// </summary>
	void SellEquipments()
	{
		print( "----- !! SellEquipments" );

		// 全列のDepth変更
		var panels = new List<GameObject>();
		var list = m_CameraListView.lists;
		// Each non-null list content is collected for the sale animation, and those with an
		// EquipmentListContent get a depth offset of 20.
		for ( int i = 0 ; i < list.Count ; i++ ) {
			if ( list[i].content != null ) {
				EquipmentListContent t = list[i].content.GetComponent<EquipmentListContent>();
				if( t != null ) t.DelpthOffset( 20 );
				panels.Add( list[i].content );
			}
		}

		// API売却リスト作成
		var sellList = new List<long>();
		foreach ( EquipmentListItem item in MenuGameData.GetInstance().PickupEquipmentItems ) {
			// Uses the same rule as the pricing: a weaponID of 0 or less sends the clothID
			// instead.
			sellList.Add( (item.weaponID <= 0) ? item.clothID : item.weaponID );
		}

		// API 売却開始
		if ( 0 < sellList.Count ) {
			// With no picked items nothing is posted, and no animation or dialog follows; the
			// reply delegate captures sellList and panels.
			MenuNetworkManager.PostEquipmentSale( this.gameObject
				, sellList.ToArray() , delegate(JsonRpc.EquipmentSaleRes res) {

				// 画面アニメーション開始
				_ResSaleZec = res.sale_zec;
				// The count comes from the request list rather than the response, while the price
				// comes from the server's sale_zec.
				_SellItemCount = sellList.Count;
				WaitingAnimation.instance.PushTask( new WaitingAnimationTopPan( panels.ToArray(), 1f ) );
				WaitingAnimation.instance.SetCallback( FinishRegroup );

			} );
		}
	}

	/// <summary>
	/// API 売却 完了後の処理
	/// </summary>
	void FinishRegroup()
	{
		// Empties the list view once the sale animation has finished.
		m_CameraListView.ResetScrollArea( 0 );
		var title = MessageManager.GetTitle( 10022 , null );
		var message = MessageManager.GetMessage( 10022 , new Dictionary<string,string>() {
			{ "Count" , _SellItemCount.ToString() } , { "Price" , _ResSaleZec.ToString() } } );
		MessageDialog.OpenOK( title , message , 1.0f , this.gameObject , "OnSellingFinished" );
	}

	/// <summary>
	/// 売却処理が終了したら、部隊画面に戻る
	/// </summary>
	void OnSellingFinished()
	{
		// Clears the pickup, weapon and cloth selections so the sold items are not still selected
		// when the troop equipment list reopens.
		MenuGameData.GetInstance().SelectionPickupEquips.ClearSelects();
		MenuGameData.GetInstance().SelectionWeapons.ClearSelects();
		MenuGameData.GetInstance().SelectionCloths.ClearSelects();
		m_MyRoomTop.OnTroopsEquipmentListClick();
	}

	/// <summary>
	/// ボタンイベント（売却）
	/// </summary>
	public void OnSellClick()
	{
		// Message 10008 is the plain warning; it switches to 10009 once any picked item has a
		// rarity above 2.
		int messageId = 10008;
		bool is_equiped = false;	// 装備済み品

		// 装備済み、レア３以上の警告の設定
		foreach ( EquipmentListItem item in MenuGameData.GetInstance().PickupEquipmentItems ) {
			if ( 0 < item.weaponID ) {
				var weapon = Player.SearchWeapon( item.weaponID );
				int mst_id = weapon.mst_id;
				// The scan ends early only once both a rarity above 2 and an equipped item have
				// been seen, so the in-use confirmation is not skipped.
				if ( 0 < weapon.unit_id ) is_equiped = true;
				MstWeapon.Param param = MstWeapon.instance.Search( mst_id );
				if ( 2 < param.rarity ) {
					messageId = 10009;
					if ( is_equiped ) break;
				}
			}
			else {
				var cloth = Player.SearchCloth( item.clothID );
				int mst_id = cloth.mst_id;
				if ( 0 < cloth.unit_id ) is_equiped = true;
				MstAvatar.Param param = MstAvatar.instance.Search( mst_id );
				if ( 2 < param.rarity ) {
					messageId = 10009;
					if ( is_equiped ) break;
				}
			}
		}

		// 警告文の表示
		int count = MenuGameData.GetInstance().PickupEquipmentItems.Count;
		// The Count and Price placeholders are filled from the pick count and the total shown in
		// _SellValue.
		string message = MessageManager.GetMessage( messageId , "Count", count.ToString(), "Price", _SellValue.text );

		// 売却開始
		if ( is_equiped ) {
			// When any picked item is equipped, the OK button leads to one more confirmation in
			// EquipedConf before the sale.
			MessageDialog.Open(
				MessageManager.GetTitle( messageId , null ), message, 0.2f,	// 時間調整
				gameObject, "EquipedConf", "");
		}
		else {
			MessageDialog.Open(
				MessageManager.GetTitle( messageId , null ), message, 0.2f,	// 時間調整
				gameObject, "OnSellEquipmentsOK", "");
		}
	}

	/// <summary>
	/// 編成メンバーの売却最終確認
	/// </summary>
	void EquipedConf()
	{
		int messageId = 10600;
		// This built-in text is used only when MstMessage has no entry 10600.
		string title = "確認（テスト）";
		string message = "(テスト)\n装備中のアイテムを売却しようとしています。\nよろしいですか？";
		if ( MstMessage.instance.Search( messageId ) != null ) {
			title = MstMessage.instance.Search( messageId ).title;
			message = MstMessage.instance.Search( messageId ).message;
		}

		// 売却確認ダイアログ起動
		MessageDialog.Open(
			title, message, 0.2f,	// 時間調整
			gameObject, "OnSellEquipmentsOK", "");
	}

	/// <summary>
	/// 売却OKのコールバック
	/// </summary>
	void OnSellEquipmentsOK()
	{
		SellEquipments();
	}

	/// <summary>
	/// ボタンイベント（戻る）
	/// </summary>
	public void OnPageBackClick()
	{
		// PrevMoniker holds the moniker saved by the last page that began leaving, as BeginPageOut
		// here does. Troops group 18 returns to the equipment list; anything else returns to the
		// detail view.
		print( "PrevMonikerGroopID : " + MenuGameData.GetInstance().PrevMoniker.Group );

		// 編成中のばあい、部隊の制作リストへ戻る
		if ( MenuGameData.GetInstance().PrevMoniker.IsEqual( MonikerIndex.Troops , 18 ) )
		{
			m_MyRoomTop.OnTroopsEquipmentListClick();
		}
		else
		{
			m_MyRoomTop.OnTroopsEquipmentDetailViewClick();
		}
	}
}
