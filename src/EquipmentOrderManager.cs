/*
 * Builds, filters, groups and orders the player's weapon and armour lists for the equipment menu,
 * reading owned items through Player and stat rows through the MstWeapon, MstAvatar and
 * MstEquipmentLevel tables. The list builders turn a SortMaskEquip bit mask into weapon and armour
 * type filters and fetch items from MenuGameData. They count identities and can keep only
 * unequipped, duplicated or below-max-level items. They fold matching items together with
 * GetCompressionListItem and unfold them again with GetThawingListItem unless the compressed view
 * is asked for, then sort weapons and armour separately and join them weapons first. Each comparer
 * rebuilds an ElementParams snapshot per item through GetParams, so the keys come from current
 * levels and the unit whose ID MenuGameData holds as FocusUnitID. That same focused unit drives
 * the equipped-first and series-based reorders.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentOrderManager
{
    /// <summary>
    /// Flat snapshot of one list item's sortable numbers, filled by GetParams. The weapon branch
    /// fills attack and terrain fields, and the armour branch fills defence, resist and terrain
    /// fields. Any field a branch does not set stays 0, so a weapon compares as 0 under the resist
    /// sorts and an armour piece compares as 0 under the Attack sort.
    /// </summary>
    public class ElementParams
    {
        /// <summary>
        /// Master ID of the item; nearly every comparer falls back to it when the main key ties.
        /// </summary>
        public int mst_id;
        public int level;
        public int rarity;          //! レア度
        public int cost;
        public int acquisition;     //! 入手
        public int attack;         //! 攻撃力
        public int defense;        //! 防御力
        public int meleeResist;     //! 近接耐性
        public int rangeResist;     //! 遠隔耐性
        public int areaResist;      //! 範囲耐性
        public int plain;          //! 平原適正
        public int wasteland;      //! 荒地適正
        public int desert;         //! 砂漠適正
        public int water;          //! 水上適正
        public int bush;           //! 茂み適正
        public int air;            //! 空中適正
        
        /// <summary>
        /// Set only for armour, through GetAvaterParam_DefEx, so it reflects the focused unit; the
        /// Defense sorts read this field, not defense.
        /// </summary>
        public int defense_extra;      //! 防御経験値計算
        /// <summary>
        /// Set only for weapons, through GetWeaponAtk, so it may be halved for the focused unit;
        /// the Attack sorts read this field, not attack.
        /// </summary>
        public int attack_extra;       //! 攻撃経験値計算

        /// <summary>
        /// Copied from the list item, so the count sort sees whatever compression and thawing left
        /// on it.
        /// </summary>
        public int PossessionCount;           //! 所有数
    }
	

    public static bool _SortCostDownStart;
    /// <summary>
    /// make sort cost sequence
    /// コスト順番ソートを行う
    /// </summary>
    /// <param name="_baselist">Base list.</param>
    /// <param name="_avatertype">avatarタイプ</param>
    public static List<EquipmentListItem> GetClothCostDownSort (List<EquipmentListItem> _baselist,AvatarType _avatertype)
    {
        /*******
         * 
         * 装着していない装備を優先的にベースリストにする作業
         * 
         * ********/
        Debug.Log("!!Cloth_CostDownSort!!");

        // Works on a copy so the caller's _baselist keeps its order and contents.
        List<EquipmentListItem> tempList = new List<EquipmentListItem>();
        tempList.AddRange(_baselist);
        long avatarID = MenuGameData.GetInstance().FocusUnitID;
        Unit avatarUnit = Player.SearchUnit(avatarID);

        List<EquipmentListItem> sortList = new List<EquipmentListItem>();
        List<EquipmentListItem> exSortList = new List<EquipmentListItem>();

        foreach (EquipmentListItem list in tempList) {

            Cloth cloth = Player.SearchCloth(list.clothID);

            // The default-avatar check runs first, so such an item goes to the front even when its
            // series ID is 0.
            if (EquipmentManager.CheckDefaultAvatar (avatarUnit.mst_id, cloth.mst_id)) {
                exSortList.Add (list);
                continue;
            }

            MstAvatar.Param mstAvaterParam = MstAvatar.instance.Search(cloth.mst_id);
            // An item whose master row has seriesId 0 skips the selection check entirely and goes
            // to the back group.
            if(mstAvaterParam.seriesId == 0) {
                sortList.Add (list);
                continue;
            }

            //選択中の防具のマスターIDを取得
            int [] seatClothMstId = new int[3];
            // The array is rebuilt for every item from the current selection and has three slots.
            // Unfilled slots stay 0, and a selected ID that does not resolve is skipped without
            // taking a slot. For example, if the selection holds two IDs and the first does not
            // resolve, slot 0 gets the second cloth's mst_id and slots 1 and 2 stay 0.
            int i =0;
            int n =0;
            foreach(long clothID in MenuGameData.GetInstance().SelectionCloths.Selects()) {
                // The selection yields long IDs; each one is narrowed to int before the cloth
                // lookup.
                n = (int)clothID;
                Cloth select = Player.SearchCloth(n);
                if(select == null) {
                    continue;
                }
                seatClothMstId[i] = select.mst_id;
                ++i;
            }

            //セットしない防具は、後ろに並べる
            if (EquipmentManager.CheckAvatarSeriesId (cloth.mst_id,seatClothMstId)) {
                exSortList.Add (list);
                continue;
            }

            sortList.Add (list);
        }


        // Reassembles front group then back group; e.g. input [A back, B front, C back] comes out
        // as [B, A, C].
        tempList.Clear ();
        tempList.AddRange (exSortList);
        tempList.AddRange (sortList);
        exSortList.Clear();
        sortList.Clear();
        return tempList;
    }



    /// <summary>
    /// Creates the equipment list.
    /// </summary>
    /// <returns>The equipment list.</returns>
    public static List<EquipmentListItem> CreateAllEquipmentList (
        SortMaskEquip mask, 
        SortOrder order,
        SortType type
    )
    {
        // Builds the combined weapon-then-armour list for the given mask and returns it. The steps
        // run in a fixed order: filter by type, optionally keep only unequipped items, count
        // identities, compress, optionally thaw, then sort. Compression and thawing must come
        // before sorting, because both rebuild the list order.
        Debug.Log("mask: " + mask + " type: " + type + " order: " + order);
        List<EquipmentListItem> listUpElementsWeapon = new List<EquipmentListItem>();
        List<WeaponType> _typeList = new List<WeaponType>();
        // A mask of 0 selects every weapon type; otherwise each set bit adds one type. For
        // example, Sword|Bow gives [Sword, Bow].
        if (mask == 0 || 0 != (mask & SortMaskEquip.Sword))
        {
            _typeList.Add (WeaponType.Sword	);			// 剣
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.LargeSword))
        {
            _typeList.Add (WeaponType.LargeSword); 		// 大剣
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Knife))
        {
            _typeList.Add (WeaponType.Knife);				// 投げナイフ
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Club))
        {
            _typeList.Add (WeaponType.Club );				// 棍棒
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Spear))
        {
            _typeList.Add (WeaponType.Spear );			// 槍
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Bow))
        {
            _typeList.Add (WeaponType.Bow) ;				// 弓
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Wand))
        {
            _typeList.Add (WeaponType.Wand);				// ワンド
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.LongBow))
        {
            _typeList.Add (WeaponType.LongBow);			// 長弓
        }
        // With no weapon bits set and a nonzero mask, no weapon fetch happens here and the weapon
        // list stays empty.
        if (_typeList.Count > 0)
        {
            listUpElementsWeapon = MenuGameData.GetInstance().CreateWeaponEquipmentList(_typeList.ToArray());
        }

        List<EquipmentListItem> listUpElementsCloth = new List<EquipmentListItem>();
        List<ArmorType> _armorTypeList = new List<ArmorType>();
        List<AvatarType> _avatarTypeList = new List<AvatarType>();
        // Each armour bit adds ArmorType.Heavy and one avatar type at the same index, so the two
        // arrays stay parallel. For example, Head|Whole gives [Heavy, Heavy] and [Head, Whole].
        if (mask == 0 || 0 != (mask & SortMaskEquip.Head))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Head);			// 頭
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Upper))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Upper); 		// 身体
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Downer))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Downer);				// 足
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Whole))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Whole );			// 全身
        }

        if (_avatarTypeList.Count > 0)
        {
            listUpElementsCloth = MenuGameData.GetInstance().CreateClothEquipmentList(
                _armorTypeList.ToArray(),
                _avatarTypeList.ToArray()
            );
        }

        // With the NonEquip bit, both lists are fetched again from the same type arrays and then
        // cut down to items whose unit_id is 0 or below. The results replace whatever was fetched
        // above.
        if ((mask & SortMaskEquip.NonEquip) != 0) {
            listUpElementsWeapon = MenuGameData.GetInstance().CreateWeaponEquipmentList(_typeList.ToArray());
            listUpElementsCloth = MenuGameData.GetInstance().CreateClothEquipmentList(
                _armorTypeList.ToArray(),
                _avatarTypeList.ToArray()
            );
            listUpElementsWeapon = GetNonEquipItemList(listUpElementsWeapon.ToArray());
            listUpElementsCloth = GetNonEquipItemList(listUpElementsCloth.ToArray());
        }

        /////////////////////////////////////////////////////////////////////////////////
        // 個体数をカウント
        foreach(EquipmentListItem one in listUpElementsWeapon)
        {
            // Each item is handed a snapshot array of its own list only, so weapons are counted
            // against weapons and armour against armour.
            one.IdentityID_Count(listUpElementsWeapon.ToArray());
        }
        foreach(EquipmentListItem one in listUpElementsCloth)
        {
            one.IdentityID_Count(listUpElementsCloth.ToArray());
        }

        /////////////////////////////////////////////////////////////////////////////////
        // 圧縮表示の場合は、圧縮しておく

        listUpElementsWeapon = GetCompressionListItem (listUpElementsWeapon.ToArray ());
        // Compression always runs, folding same-master, same-level items that are neither equipped
        // nor locked into one head entry with a raised PossessionCount.
        listUpElementsCloth = GetCompressionListItem (listUpElementsCloth.ToArray ());

        // Without the CompressionView bit the folded items are unfolded again. The net effect is
        // that every member of a group carries its head's raised PossessionCount, even though each
        // item is listed on its own again.
        if ((mask & SortMaskEquip.CompressionView) == 0) {
            listUpElementsWeapon = GetThawingListItem (listUpElementsWeapon.ToArray ());			//Upを解凍する
            listUpElementsCloth = GetThawingListItem (listUpElementsCloth.ToArray ());		//Upを解凍する
        }


        /////////////////////////////////////////////////////////////////////////////////
        // ソートする
        SortEquipmentListItem(listUpElementsWeapon, order, type);
        // Weapons and armour are sorted separately, so the joined list is ordered within each part
        // but not across the boundary between them.
        SortEquipmentListItem(listUpElementsCloth, order, type);

        // listUpElements is the weapon list object itself; AddRange appends the armour after the
        // weapons in place.
        List<EquipmentListItem> listUpElements = listUpElementsWeapon;
        listUpElements.AddRange(listUpElementsCloth);

        Debug.Log("listUpElements :" + listUpElements.Count);

        return listUpElements;
    }
	
	/// <summary>
    /// Inits the equipment list.
    /// </summary>
    /// <param name="mask">Mask.</param>
    /// <param name="order">Order.</param>
    /// <param name="type">Type.</param>
    public static void InitAllEquipmentList (
        SortMaskEquip mask, 
        SortOrder order, 
        SortType type,
        bool flagOverlapOnly = false
    )
    {
        // Runs the same pipeline as CreateAllEquipmentList, plus an optional duplicates-only
        // filter, and passes the result to MenuGameData.InitEquipmentList instead of returning it.
        Debug.Log("mask: " + mask + " type: " + type + " order: " + order);
        List<EquipmentListItem> listUpElementsWeapon = new List<EquipmentListItem>();
        List<WeaponType> _typeList = new List<WeaponType>();
        // A mask of 0 selects every weapon type; otherwise each set bit adds one type.
        if (mask == 0 || 0 != (mask & SortMaskEquip.Sword))
        {
            _typeList.Add (WeaponType.Sword	);			// 剣
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.LargeSword))
        {
            _typeList.Add (WeaponType.LargeSword); 		// 大剣
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Knife))
        {
            _typeList.Add (WeaponType.Knife);				// 投げナイフ
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Club))
        {
            _typeList.Add (WeaponType.Club );				// 棍棒
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Spear))
        {
            _typeList.Add (WeaponType.Spear );			// 槍
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Bow))
        {
            _typeList.Add (WeaponType.Bow) ;				// 弓
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Wand))
        {
            _typeList.Add (WeaponType.Wand);				// ワンド
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.LongBow))
        {
            _typeList.Add (WeaponType.LongBow);			// 長弓
        }
        if (_typeList.Count > 0)
        {
            listUpElementsWeapon = MenuGameData.GetInstance().CreateWeaponEquipmentList(_typeList.ToArray());
        }

        List<EquipmentListItem> listUpElementsCloth = new List<EquipmentListItem>();
        List<ArmorType> _armorTypeList = new List<ArmorType>();
        List<AvatarType> _avatarTypeList = new List<AvatarType>();
        // Each armour bit pairs ArmorType.Heavy with one avatar type at the same index of the two
        // arrays.
        if (mask == 0 || 0 != (mask & SortMaskEquip.Head))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Head);			// 頭
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Upper))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Upper); 		// 身体
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Downer))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Downer);				// 足
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Whole))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Whole );			// 全身
        }

        if (_avatarTypeList.Count > 0)
        {
            listUpElementsCloth = MenuGameData.GetInstance().CreateClothEquipmentList(
                _armorTypeList.ToArray (),
                _avatarTypeList.ToArray()
            );
        }

        // With the NonEquip bit, both lists are fetched again and then cut down to unequipped
        // items, replacing the fetches above.
        if ((mask & SortMaskEquip.NonEquip) != 0) {
            listUpElementsWeapon = MenuGameData.GetInstance().CreateWeaponEquipmentList(_typeList.ToArray());
            listUpElementsCloth = MenuGameData.GetInstance().CreateClothEquipmentList(
                _armorTypeList.ToArray(),
                _avatarTypeList.ToArray()
            );
            listUpElementsWeapon = GetNonEquipItemList(listUpElementsWeapon.ToArray());
            listUpElementsCloth = GetNonEquipItemList(listUpElementsCloth.ToArray());
        }

        /////////////////////////////////////////////////////////////////////////////////
        // 個体数をカウント
        foreach(EquipmentListItem one in listUpElementsWeapon)
        {
            one.IdentityID_Count(listUpElementsWeapon.ToArray());
        }
        foreach(EquipmentListItem one in listUpElementsCloth)
        {
            one.IdentityID_Count(listUpElementsCloth.ToArray());
        }

        /////////////////////////////////////////////////////////////////////////////////
        // 重複要素だけ抽出する場合
        if (flagOverlapOnly) {
            // Keeps only items whose mst_id is shared by at least one other item with a different
            // instance ID. For example, weapons with IDs 1, 2 and 3 and mst_ids 7, 7 and 9 keep 1
            // and 2 and drop 3. The inner scan is quadratic in list length.
            List<EquipmentListItem> duplicateWeapons = new List<EquipmentListItem>();
            List<EquipmentListItem> duplicateCloths = new List<EquipmentListItem>();
            foreach (EquipmentListItem start in listUpElementsWeapon) {
                foreach (EquipmentListItem end in listUpElementsWeapon) {
                    // Entries with the same weaponID are passed over, so an item is never counted
                    // as a duplicate of itself.
                    if(start.weaponID == end.weaponID) {
                        continue;
                    }
                    if(start.mst_id == end.mst_id) {
                        // The break ensures each item is added once, however many partners it has.
                        duplicateWeapons.Add (start);
                        break;
                    }
                }
            }
            // The same duplicate test for armour, keyed on clothID instead of weaponID.
            foreach (EquipmentListItem start in listUpElementsCloth) {
                foreach (EquipmentListItem end in listUpElementsCloth) {
                    if(start.clothID == end.clothID) {
                        continue;
                    }
                    if(start.mst_id == end.mst_id) {
                        duplicateCloths.Add (start);
                        break;
                    }
                }
            }
            // The filter runs before compression, so only duplicated items can be grouped
            // afterwards.
            listUpElementsWeapon = duplicateWeapons;
            listUpElementsCloth = duplicateCloths;
        }


        /////////////////////////////////////////////////////////////////////////////////
        // 圧縮表示の場合は、圧縮しておく

        listUpElementsWeapon = GetCompressionListItem (listUpElementsWeapon.ToArray ());
        listUpElementsCloth = GetCompressionListItem (listUpElementsCloth.ToArray ());

        if ((mask & SortMaskEquip.CompressionView) == 0) {
            listUpElementsWeapon = GetThawingListItem (listUpElementsWeapon.ToArray ());			//Upを解凍する
            listUpElementsCloth = GetThawingListItem (listUpElementsCloth.ToArray ());		//Upを解凍する
        }


        /////////////////////////////////////////////////////////////////////////////////
        // ソートする
        SortEquipmentListItem(listUpElementsWeapon, order, type);
        SortEquipmentListItem(listUpElementsCloth, order, type);

        List<EquipmentListItem> listUpElements = listUpElementsWeapon;
        listUpElements.AddRange(listUpElementsCloth);

        Debug.Log("listUpElements :" + listUpElements.Count);

        // The finished list goes to MenuGameData as an array; nothing is returned to the caller.
        MenuGameData.GetInstance().InitEquipmentList(listUpElements.ToArray());
    }
	
	/// <summary>
    /// Creates the weapon equipment list.
    /// </summary>
    /// <param name="weaponType">Weapon type.</param>
    /// <param name="order">Order.</param>
    /// <param name="type">Type.</param>
    public static List<EquipmentListItem> InitWeaponEquipmentList (
        WeaponType weaponType,
        SortOrder order, 
        SortType type
    )
    {
        // Builds the sorted list for one weapon type. If the focused unit resolves, it then moves
        // weapons that cost 0 for that unit to the front, keeping the sorted order inside both
        // groups.
        long avatarID = MenuGameData.GetInstance().FocusUnitID;
        Unit avatarUnit = Player.SearchUnit(avatarID);

        // This path has no mask, no compression and no unequipped filter; it takes the type's full
        // list as MenuGameData gives it.
        List<EquipmentListItem> listUpElements = MenuGameData.GetInstance().CreateWeaponEquipmentList(weaponType);
        
        /////////////////////////////////////////////////////////////////////////////////
        // 個体数をカウント
        foreach(EquipmentListItem one in listUpElements)
        {
            one.IdentityID_Count(listUpElements.ToArray());
        }
      

        /////////////////////////////////////////////////////////////////////////////////
        // ソートする
        SortEquipmentListItem(listUpElements, order, type);

        // With no focused unit the sorted list is returned as is, and no cost lookups happen.
        if (avatarUnit == null) {
            return listUpElements;
        }
        /*******
         * 
         * 装着していない装備を優先的にベースリストにする作業
         * 
         * ********/
        List<EquipmentListItem> sortList = new List<EquipmentListItem>();
        List<EquipmentListItem> exSortList = new List<EquipmentListItem>();

        foreach(EquipmentListItem list in listUpElements) {
            Weapon weapon = Player.SearchWeapon(list.weaponID);
            //コストが0はすでに装備してあるという意味
            if (EquipmentManager.GetWeaponCost (avatarUnit, weapon) == 0) {
                exSortList.Add (list);
                continue;
            }
            sortList.Add (list);
        }

        // The same list object is cleared and refilled, so the returned reference is the one
        // MenuGameData created, now reordered.
        listUpElements.Clear ();
        listUpElements.AddRange (exSortList);
        listUpElements.AddRange (sortList);
        exSortList.Clear();
        sortList.Clear();


        return listUpElements;
    }

    /// <summary>
    /// Gets the init avatar type list.
    /// 部位ごとの防具リストを取得する
    /// </summary>
    public static List<EquipmentListItem> GetInitAvatarTypeList(
        long unit_id,
        SortOrder order, 
        SortType type,
        AvatarType avatartype)
    {
        // Picks the armour list for one body part and unit. Only Head, Downer and Upper fetch
        // anything; any other avatar type, Whole included, leaves the list empty, and the
        // remaining steps then return an empty list.
        List<EquipmentListItem> listUpElements = new List<EquipmentListItem>();
        switch (avatartype)
        {
        case AvatarType.Head:
            listUpElements = MenuGameData.GetInstance().CreateHeadEquipmentList(unit_id);
            break;
        case AvatarType.Downer:
            listUpElements = MenuGameData.GetInstance().CreateDownerEquipmentList(unit_id);
            break;
        case AvatarType.Upper:
            listUpElements = MenuGameData.GetInstance().CreateUpperEquipmentList(unit_id);
            break;
        }
		
		/////////////////////////////////////////////////////////////////////////////////
		// 個体数をカウント
		foreach(EquipmentListItem one in listUpElements)
        {
			// Each item is counted against a snapshot of the whole part list.
			one.IdentityID_Count(listUpElements.ToArray());
		}
		
		/////////////////////////////////////////////////////////////////////////////////
		// ソートする
		SortEquipmentListItem(listUpElements , order , type);

        /////////////////////////////////////////////////////////////////////////////////
        //  コスト順の並び替えを行う
        listUpElements = GetClothCostDownSort (listUpElements, AvatarType.Head);

        // The returned list is the new one built by GetClothCostDownSort. The sort above still
        // holds within its front and back groups.
        return listUpElements;
    }

    /// <summary>
    /// Sorts the equipment list item.
    /// アイテムリストを並び替える処理
    /// </summary>
    /// <param name="listUpElements">List up elements.</param>
    /// <param name="order">Order.</param>
    /// <param name="type">Type.</param>
    private static  void  SortEquipmentListItem(List<EquipmentListItem> listUpElements , SortOrder order , SortType type) {

        // The list is sorted in place with List<T>.Sort. Any order value other than Asc is treated
        // as descending, and a SortType not listed here leaves the list unchanged. List<T>.Sort is
        // not stable, so items equal in both key and mst_id can come out in either order.
        if (order == SortOrder.Asc)
        {
            if (type == SortType.ID)
            {
                listUpElements.Sort(CompareID_Asc);
                
            }
            else if (type == SortType.Level)
            {
                listUpElements.Sort(CompareLevel_Asc);
            }
            else if (type == SortType.Rarity)
            {
                listUpElements.Sort(CompareRarity_Asc);
            }
            else if (type == SortType.Cost)
            {
                listUpElements.Sort(CompareCost_Asc);
            }
            else if (type == SortType.Attack)
            {
                listUpElements.Sort(CompareAttack_Asc);
            }
            else if (type == SortType.Defense)
            {
                listUpElements.Sort(CompareDefense_Asc);
            }
            else if (type == SortType.MeleeResist)
            {
                listUpElements.Sort(CompareMeleeResist_Asc);
            }
            else if (type == SortType.RangeResist)
            {
                listUpElements.Sort(CompareRangeResist_Asc);
            }
            else if (type == SortType.AreaResist)
            {
                listUpElements.Sort(CompareAreaResist_Asc);
            }
            else if (type == SortType.Plain)
            {
                listUpElements.Sort(ComparePlain_Asc);
            }
            else if (type == SortType.Wasteland)
            {
                listUpElements.Sort(CompareWasteland_Asc);
            }
            else if (type == SortType.Desert)
            {
                listUpElements.Sort(CompareDesert_Asc);
            }
            else if (type == SortType.Water)
            {
                listUpElements.Sort(CompareWater_Asc);
            }
            else if (type == SortType.Bush)
            {
                listUpElements.Sort(CompareBush_Asc);
            }
            else if (type == SortType.Air)
            {
                listUpElements.Sort(CompareAir_Asc);
            }
            else if (type == SortType.PossessionCount)
            {
                listUpElements.Sort(ComparePossessionCount_Asc);
            }
        }
        else
        {
            // The descending branch mirrors the ascending one, pairing each SortType with its
            // _Desc comparer.
            if (type == SortType.ID)
            {
                listUpElements.Sort(CompareID_Desc);
            }
            else if (type == SortType.Level)
            {
                listUpElements.Sort(CompareLevel_Desc);
            }
            else if (type == SortType.Rarity)
            {
                listUpElements.Sort(CompareRarity_Desc);
            }
            else if (type == SortType.Cost)
            {
                listUpElements.Sort(CompareCost_Desc);
            }
            else if (type == SortType.Attack)
            {
                listUpElements.Sort(CompareAttack_Desc);
            }
            else if (type == SortType.Defense)
            {
                listUpElements.Sort(CompareDefense_Desc);
            }
            else if (type == SortType.MeleeResist)
            {
                listUpElements.Sort(CompareMeleeResist_Desc);
            }
            else if (type == SortType.RangeResist)
            {
                listUpElements.Sort(CompareRangeResist_Desc);
            }
            else if (type == SortType.AreaResist)
            {
                listUpElements.Sort(CompareAreaResist_Desc);
            }
            else if (type == SortType.Plain)
            {
                listUpElements.Sort(ComparePlain_Desc);
            }
            else if (type == SortType.Wasteland)
            {
                listUpElements.Sort(CompareWasteland_Desc);
            }
            else if (type == SortType.Desert)
            {
                listUpElements.Sort(CompareDesert_Desc);
            }
            else if (type == SortType.Water)
            {
                listUpElements.Sort(CompareWater_Desc);
            }
            else if (type == SortType.Bush)
            {
                listUpElements.Sort(CompareBush_Desc);
            }
            else if (type == SortType.Air)
            {
                listUpElements.Sort(CompareAir_Desc);
            }
            else if (type == SortType.PossessionCount)
            {
                listUpElements.Sort(ComparePossessionCount_Desc);
            }
        }
    }



    /// <summary>
    /// 渡されたリストから「装着済み」のアイテムだけの新しいリストを作成して返す
    /// </summary>
    /// <returns>The equip item list.</returns>
    /// <param name="list">List.</param>
    public static List<EquipmentListItem> GetEquipItemList(EquipmentListItem[] list) {
        // Keeps items whose weapon or cloth is attached to a unit, shown by unit_id > 0, in a new
        // list; the input array is left as it is. weaponID is tested first, so an item with a
        // positive weaponID is judged only as a weapon. Items with no positive ID, or whose record
        // is not found, are left out.
        List<EquipmentListItem> returnList = new List<EquipmentListItem>();

        foreach (EquipmentListItem one in list) {
            // 武器の場合
            if (0 < one.weaponID) {
                Weapon w = Player.SearchWeapon(one.weaponID);
                if (w != null && w.unit_id > 0) {
                    returnList.Add(one);
                }
            }
            // 防具の場合
            else if (0 < one.clothID) {
                Cloth c = Player.SearchCloth(one.clothID);
                if (c != null && c.unit_id > 0) {
                    returnList.Add(one);
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// 渡されたリストから「未装着」のアイテムだけの新しいリストを作成して返す
    /// </summary>
    /// <returns>The not equip item list.</returns>
    /// <param name="list">List.</param>
    public static List<EquipmentListItem> GetNonEquipItemList(EquipmentListItem[] list) {
        // The mirror of GetEquipItemList, keeping unit_id of 0 or below. Both methods drop items
        // whose record is not found, so such an item appears in neither result.
        List<EquipmentListItem> returnList = new List<EquipmentListItem>();

        foreach (EquipmentListItem one in list) {
            // 武器の場合
            if (0 < one.weaponID) {
                Weapon w = Player.SearchWeapon(one.weaponID);
                if (w != null && w.unit_id <= 0) {
                    returnList.Add(one);
                }
            }
            // 防具の場合
            else if (0 < one.clothID) {
                Cloth c = Player.SearchCloth(one.clothID);
                if (c != null && c.unit_id <= 0) {
                    returnList.Add(one);
                }
            }
        }
        return returnList;
    }

    /// <summary>
    /// Gets the compression list item. 圧縮されたリストアイテムを返す。
    /// </summary>
    /// <returns>The compression list item.</returns>
    /// <param name="list">List.</param>
    public static List<EquipmentListItem> GetCompressionListItem(EquipmentListItem[] list)
    {

        Debug.Log("GetCompressionListItem()");

        // Folds items into head entries in input order. A later item merges into the first earlier
        // head that is neither equipped nor locked, is the same kind (weapon or armour), and
        // shares its mst_id and level. Merged items leave the result and are stored on the head's
        // List, which GetThawingListItem reads back.
        List<EquipmentListItem> returnList = new List<EquipmentListItem>();

        foreach (EquipmentListItem one in list) {
            // The first item is kept before the equipped and locked checks. If it is equipped or
            // locked, the scan below passes over it and nothing merges into it.
            if (returnList.Count == 0) {
                returnList.Add (one);
                continue;
            }

            //装備中のものは無条件で追加する
            if (one.Equiped) {
                Debug.Log ("Equip:id:" + one.mst_id);
                returnList.Add (one);
                continue;
            }

            if (one.IsLock) {
                Debug.Log ("Lock:id:" + one.mst_id);
                returnList.Add (one);
			    continue;
			}

            bool add_fail = false;

            foreach (EquipmentListItem check in returnList) {

                if (check.Equiped) {
                    continue;
                }

                if (check.IsLock) {
                    continue;
                }

                // Both entries must be weapons, or both armour, with equal mst_id and level. For
                // example, A(mst 5, lv 3), B(mst 5, lv 3) and C(mst 5, lv 4) give [A with B
                // inside, C]: A's PossessionCount is up by one and C stays separate because of its
                // level.
                if (check.weaponID != 0 && one.weaponID != 0) {
                    if(check.mst_id == one.mst_id && check.level == one.level)
                    {
                        // Each merged item adds exactly one to the head's PossessionCount on top
                        // of whatever value the head already held.
                        check.PossessionCount++;
                        check.List.Add(one);
                        add_fail = true;
                        break;
                    }

                } else if (check.clothID != 0 && one.clothID != 0) {
                    if(check.mst_id == one.mst_id && check.level == one.level)
                    {
                        check.PossessionCount++;
                        check.List.Add(one);
                        add_fail = true;
                        break;
                    }
                }
            }
            // add_fail set means the item was merged, so only unmerged items become entries of the
            // result.
            if (add_fail ==false) {
                returnList.Add (one);
            }
        }
        return returnList;
    }

    /// <summary>
    /// Thawings the list of the equipment icon item. 装備アイコンリストリストを解凍する。
    /// </summary>
    /// <returns>The list item.</returns>
    /// <param name="list">List.</param>
    public static List<EquipmentListItem> GetThawingListItem(EquipmentListItem[] list)
    {
        Debug.Log("GetThawingListItem()");

        List<EquipmentListItem> returnList = new List<EquipmentListItem>();

        // Each head is followed by its merged members, which take the head's PossessionCount. For
        // example, head A holding 3 with List [B, C] becomes [A, B, C], with B and C also holding
        // 3. Items with an empty List pass through unchanged.
        foreach (EquipmentListItem one in list) {
            returnList.Add (one);
            if (one.List.Count > 0) {
                foreach (EquipmentListItem equips in one.List) {
                    equips.PossessionCount = one.PossessionCount;
                    returnList.Add (equips);
                }
                // Clearing the head's List means a second thaw adds nothing twice and a later
                // compression starts from empty groups.
                one.List.Clear ();
            }
        }

        return returnList;
    }



    /// <summary>
    /// Gets the params.
    /// 武器防具の全パラメータを取得 
    /// </summary>
    /// <returns>The params.</returns>
    /// <param name="a">List item.</param>
    private static ElementParams GetParams(EquipmentListItem a)
    {
        // Builds a fresh snapshot on every call, so comparers read current levels and the current
        // focused unit. weaponID is tested before clothID. When the lookup finds nothing, every
        // field but PossessionCount stays 0.
        ElementParams temp = new ElementParams();

        if (a.weaponID > 0)
        {
            Weapon weapon = Player.SearchWeapon(a.weaponID);
            if (weapon != null)
            {
                MstWeapon.Param param = MstWeapon.instance.Search(weapon.mst_id);
                temp.mst_id = weapon.mst_id;
                temp.level = weapon.level;
                temp.rarity = param.rarity;
                // Cost comes from EquipmentManager using the master ID and the current level.
                temp.cost = EquipmentManager.GetWeaponCost(weapon.mst_id, weapon.level);
                temp.attack = EquipmentManager.GetWeaponAttack(param, weapon.level);
                temp.defense = EquipmentManager.GetWeaponAttack(param, weapon.level);
                temp.plain = param.plain;
                temp.wasteland = param.wasteland;
                temp.desert = param.desert;
                temp.water = param.water;
                temp.bush = param.bush;
                temp.air = param.air;
                // attack_extra goes through GetWeaponAtk, so it depends on the focused unit while
                // attack does not.
                temp.attack_extra = GetWeaponAtk (param, weapon.level);
            }
        }
        else if (a.clothID > 0)
        {
            Cloth cloth = Player.SearchCloth(a.clothID);
            if (cloth != null)
            {
                MstAvatar.Param param = MstAvatar.instance.Search(cloth.mst_id);
                temp.mst_id = cloth.mst_id;
                temp.level = cloth.level;
                temp.rarity = param.rarity;
                // Armour cost, attack and defence come from EquipmentManager using the master row
                // or master ID and the current level.
                temp.cost = EquipmentManager.GetAvatarCost(cloth.mst_id, cloth.level);
                temp.attack = EquipmentManager.GetAvatarAttack(param, cloth.level);
                temp.defense = EquipmentManager.GetAvatarDefense(param, cloth.level);
                temp.meleeResist = param.meleeResist;
                temp.rangeResist = param.rangeResist;
                temp.areaResist = param.areaResist;
                temp.plain = param.plain;
                temp.wasteland = param.wasteland;
                temp.desert = param.desert;
                temp.water = param.water;
                temp.bush = param.bush;
                temp.air = param.air;
                // defense_extra goes through GetAvaterParam_DefEx, so it depends on the focused
                // unit while defense does not.
                temp.defense_extra = GetAvaterParam_DefEx (param, cloth.level);
            }
        }
        // Copied in every case, including when no weapon or cloth record is found.
        temp.PossessionCount = a.PossessionCount;

        return temp;
    }

    /// <summary>
    /// Gets the avater (cloth) param_ def ex.
    /// </summary>
    /// <returns>The avater param_ def ex.</returns>
    /// <param name="_targetParam">Target param.</param>
    /// <param name="avatarLevel">Avatar level.</param>
    static int GetAvaterParam_DefEx(MstAvatar.Param _targetParam,int avatarLevel)
    {
        // Without a focused unit the defence comes from the master row and level alone. With one,
        // the overload that also takes the unit's master ID and the armour's ID is used.
        long avatarID = MenuGameData.GetInstance().FocusUnitID;
        Unit avatarUnit = Player.SearchUnit(avatarID);
        if (avatarUnit == null) {
            return EquipmentManager.GetAvatarDefense(_targetParam, avatarLevel);
        }
        return EquipmentManager.GetAvatarDefense (avatarUnit.mst_id, _targetParam.id, avatarLevel );
    }

    static int GetWeaponAtk(MstWeapon.Param _targetParam,int weaponLevel)
    {
        // Starts from the level-based attack and halves it with integer division when
        // CheckWeaponAtkDown holds for the focused unit and this weapon. For example, 15 becomes
        // 7. With no focused unit the attack is returned unhalved.
        long unitID = MenuGameData.GetInstance().FocusUnitID;
        Unit unit = Player.SearchUnit (unitID);
        int attack = EquipmentManager.GetWeaponAttack (_targetParam, weaponLevel);
        if (unit == null) {
            return attack;
        }
        if (EquipmentManager.CheckWeaponAtkDown (unit.mst_id, _targetParam.id)) {
            return attack / 2;
        }
        return attack;
    }


    /// <summary>
    /// nmber Compare，番号比較（降順）b - a
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareID_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // A negative result puts a before b; b minus a orders larger master IDs first. ID sorts
        // have no tie-breaker.
        return GetParams(b).mst_id - GetParams(a).mst_id; ;
    }

    /// <summary>
    /// 番号比較（昇順）
    /// number Compare，番号比較（昇順）a - b
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareID_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        return GetParams(a).mst_id - GetParams(b).mst_id; ;
    }

    /// <summary>
    /// レベル比較（降順）
    /// Level Compare，Level比較（降順）b - a
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareLevel_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // On equal levels it falls back to ascending mst_id even in this descending sort. For
        // example, levels 5 and 5 with mst_ids 12 and 8 put 8 first, while levels 6 and 5 put 6
        // first. GetParams runs again for every operand, with two lookups each time.
        if(GetParams(b).level - GetParams(a).level == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).level - GetParams(a).level;
    }

    /// <summary>
    /// レベル比較（昇順）
    /// Level Compare，Level比較（昇順）a - b
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareLevel_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        // On equal levels the ascending mst_id tie-break matches the descending comparer, so only
        // the level order flips between the two.
        if(GetParams(a).level - GetParams(b).level == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).level - GetParams(b).level; ;
    }

    /// <summary>
    /// レアリティ比較（降順）
    /// Rarity Compare，Rarity比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareRarity_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // Rarity comes from the master row, so items of the same master always tie here and fall
        // back to mst_id.
        if(GetParams(b).rarity - GetParams(a).rarity == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).rarity - GetParams(a).rarity; ;
    }

    /// <summary>
    /// レアリティ比較（昇順）
    /// Rarity Compare，Rarity比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareRarity_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).rarity - GetParams(b).rarity == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).rarity - GetParams(b).rarity; ;
    }

    /// <summary>
    /// コスト比較（降順）
    /// Cost Compare，Cost比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareCost_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).cost - GetParams(a).cost == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).cost - GetParams(a).cost; ;
    }

    /// <summary>
    /// コスト比較（昇順）
    /// Cost Compare，Cost比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareCost_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).cost - GetParams(b).cost == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).cost - GetParams(b).cost; ;
    }

    /// <summary>
    /// 攻撃比較（降順）
    /// Attack Compare，Attack比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareAttack_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // Compares attack_extra, so weapons are ranked with the focused unit's halving applied,
        // and armour, which leaves it at 0, sits together at one end.
        if(GetParams(b).attack_extra - GetParams(a).attack_extra == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).attack_extra - GetParams(a).attack_extra; ;
    }

    /// <summary>
    /// 攻撃比較（昇順）
    /// Attack Compare，Attack比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareAttack_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).attack_extra - GetParams(b).attack_extra == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).attack_extra - GetParams(b).attack_extra; ;
    }

    /// <summary>
    /// 防御比較（降順）
    /// Defense Compare，Defense比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareDefense_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // Compares defense_extra, so armour is ranked with the focused unit applied, and weapons,
        // which leave it at 0, sit together at one end.
        if(GetParams(b).defense_extra - GetParams(a).defense_extra == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).defense_extra - GetParams(a).defense_extra; ;
    }
    
    /// <summary>
    /// 防御比較（昇順）
    /// Defense Compare，Defense比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareDefense_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).defense_extra - GetParams(b).defense_extra == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).defense_extra - GetParams(b).defense_extra; ;
    }

    /// <summary>
    /// 近距離防御比較（降順）
    /// Melee Resist Compare，Melee比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareMeleeResist_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // The three resist keys are filled only for armour; weapons compare as 0 under them.
        if(GetParams(b).meleeResist - GetParams(a).meleeResist == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).meleeResist - GetParams(a).meleeResist; ;
    }
    
    /// <summary>
    /// 近距離防御比較（昇順）
    /// Melee resist Compare，Melee比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareMeleeResist_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).meleeResist - GetParams(b).meleeResist == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).meleeResist - GetParams(b).meleeResist; ;
    }

    /// <summary>
    /// 遠距離防御比較（降順）
    /// Range Resist Compare，Range比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareRangeResist_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).rangeResist - GetParams(a).rangeResist == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).rangeResist - GetParams(a).rangeResist; ;
    }
    
    /// <summary>
    /// 遠距離防御比較（昇順）
    /// Range resist Compare，Range比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareRangeResist_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).rangeResist - GetParams(b).rangeResist == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).rangeResist - GetParams(b).rangeResist; ;
    }

    /// <summary>
    /// 範囲防御比較（降順）
    /// AreaResist Compare，AreaResist比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareAreaResist_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).areaResist - GetParams(a).areaResist == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).areaResist - GetParams(a).areaResist; ;
    }
    
    /// <summary>
    /// 範囲防御比較（昇順）
    /// area resist Compare，AreaResist比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareAreaResist_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).areaResist - GetParams(b).areaResist == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).areaResist - GetParams(b).areaResist; ;
    }


    /// <summary>
    /// 平原属性比較（降順）
    /// Plain Compare，Plain比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int ComparePlain_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        // The terrain keys come straight from the master rows and are filled for both weapons and
        // armour.
        if(GetParams(b).plain - GetParams(a).plain == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).plain - GetParams(a).plain; ;
    }
    
    /// <summary>
    /// 平原属性比較（昇順）
    /// plain Compare，Plain比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int ComparePlain_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).plain - GetParams(b).plain == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).plain - GetParams(b).plain; ;
    }

    /// <summary>
    /// 荒地属性比較（降順）
    /// Wasteland Compare，Wasteland比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareWasteland_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).wasteland - GetParams(a).wasteland == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).wasteland - GetParams(a).wasteland; ;
    }
    
    /// <summary>
    /// 荒地属性比較（昇順）
    /// Wasteland Compare，Wasteland比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareWasteland_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).wasteland - GetParams(b).wasteland == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).wasteland - GetParams(b).wasteland; ;
    }

    /// <summary>
    /// 砂漠属性比較（降順）
    /// Desert Compare，Desert比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareDesert_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).desert - GetParams(a).desert == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).desert - GetParams(a).desert; ;
    }
    
    /// <summary>
    /// 砂漠属性比較（昇順）
    /// Desert Compare，Desert比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareDesert_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).desert - GetParams(b).desert == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).desert - GetParams(b).desert; ;
    }

    /// <summary>
    /// 水上属性比較（降順）
    /// Water Compare，Water比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareWater_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).water - GetParams(a).water == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).water - GetParams(a).water; ;
    }
    
    /// <summary>
    /// 水上属性比較（昇順）
    /// Water Compare，Water比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareWater_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).water - GetParams(b).water == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).water - GetParams(b).water; ;
    }

    /// <summary>
    /// 茂み属性比較（降順）
    /// Bush Compare，Bush比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareBush_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).bush - GetParams(a).bush == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).bush - GetParams(a).bush; ;
    }
    
    /// <summary>
    /// 茂み属性比較（昇順）
    /// Bush Compare，Bush比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareBush_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).bush - GetParams(b).bush == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).bush - GetParams(b).bush; ;
    }

    /// <summary>
    /// 空中属性比較（降順）
    /// Air Compare，Air比較（降順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareAir_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).air - GetParams(a).air == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(b).air - GetParams(a).air; ;
    }
    
    /// <summary>
    /// 空中属性比較（昇順）
    /// Air Compare，Air比較（昇順）
    /// </summary>
    /// <returns>The comparison result.</returns>
    /// <param name="a">The first item.</param>
    /// <param name="b">The second item.</param>
    public static int CompareAir_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).air - GetParams(b).air == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).air - GetParams(b).air; ;
    }

    /// <summary>
    /// On equal counts this comparer falls back to descending mst_id, while the other comparers use
    /// ascending mst_id as the tie-break.
    /// </summary>
    public static int ComparePossessionCount_Desc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(b).PossessionCount - GetParams(a).PossessionCount == 0)
        {
            return GetParams(b).mst_id - GetParams(a).mst_id; ;
        }
        return GetParams(b).PossessionCount - GetParams(a).PossessionCount; ;
    }
    
    /// <summary>
    /// The counts compared are the ones compression and thawing left on each item, copied over by
    /// GetParams.
    /// </summary>
    public static int ComparePossessionCount_Asc(EquipmentListItem a, EquipmentListItem b)
    {
        if(GetParams(a).PossessionCount - GetParams(b).PossessionCount == 0)
        {
            return GetParams(a).mst_id - GetParams(b).mst_id; ;
        }
        return GetParams(a).PossessionCount - GetParams(b).PossessionCount; ;
    }

    /// <summary>
    /// レベルマックスになっていない装備リストを作成して初期化する
    /// </summary>
    /// <param name="mask">Mask.</param>
    /// <param name="order">Order.</param>
    /// <param name="type">Type.</param>
    public static void  InitAllEquipmentList_LevelMaxNoEntry (
        SortMaskEquip mask,
        SortOrder order, 
        SortType type
    )
    {
        // Runs the same steps as CreateAllEquipmentList, with no duplicates-only option. It then
        // drops items already at the max level for their rarity and passes what remains to
        // MenuGameData.InitEquipmentList.
        Debug.Log("mask: " + mask + " type: " + type + " order: " + order);
        List<EquipmentListItem> listUpElementsWeapon = new List<EquipmentListItem>();
        List<WeaponType> _typeList = new List<WeaponType>();
        // A mask of 0 selects every weapon type; otherwise each set bit adds one type.
        if (mask == 0 || 0 != (mask & SortMaskEquip.Sword))
        {
            _typeList.Add (WeaponType.Sword );            // 剣
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.LargeSword))
        {
            _typeList.Add (WeaponType.LargeSword);         // 大剣
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Knife))
        {
            _typeList.Add (WeaponType.Knife);             // 投げナイフ
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Club))
        {
            _typeList.Add (WeaponType.Club );             // 棍棒
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Spear))
        {
            _typeList.Add (WeaponType.Spear );          // 槍
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Bow))
        {
            _typeList.Add (WeaponType.Bow) ;              // 弓
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Wand))
        {
            _typeList.Add (WeaponType.Wand);              // ワンド
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.LongBow))
        {
            _typeList.Add (WeaponType.LongBow);         // 長弓
        }
        if (_typeList.Count > 0)
        {
            listUpElementsWeapon = MenuGameData.GetInstance().CreateWeaponEquipmentList(_typeList.ToArray());
        }

        List<EquipmentListItem> listUpElementsCloth = new List<EquipmentListItem>();
        List<ArmorType> _armorTypeList = new List<ArmorType>();
        List<AvatarType> _avatarTypeList = new List<AvatarType>();
        // Each armour bit pairs ArmorType.Heavy with one avatar type at the same index of the two
        // arrays.
        if (mask == 0 || 0 != (mask & SortMaskEquip.Head))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Head);           // 頭
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Upper))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Upper);          // 身体
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Downer))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Downer);             // 足
        }
        if (mask == 0 || 0 != (mask & SortMaskEquip.Whole))
        {
            _armorTypeList.Add (ArmorType.Heavy);
            _avatarTypeList.Add (AvatarType.Whole );         // 全身
        }

        if (_avatarTypeList.Count > 0)
        {
            listUpElementsCloth = MenuGameData.GetInstance().CreateClothEquipmentList(
                _armorTypeList.ToArray(),
                _avatarTypeList.ToArray()
            );
        }

        // With the NonEquip bit, both lists are fetched again and cut down to unequipped items,
        // replacing the fetches above.
        if ((mask & SortMaskEquip.NonEquip) != 0) {
            listUpElementsWeapon = MenuGameData.GetInstance().CreateWeaponEquipmentList(_typeList.ToArray());
            listUpElementsCloth = MenuGameData.GetInstance().CreateClothEquipmentList(
                _armorTypeList.ToArray(),
                _avatarTypeList.ToArray()
            );
            listUpElementsWeapon = GetNonEquipItemList(listUpElementsWeapon.ToArray());
            listUpElementsCloth = GetNonEquipItemList(listUpElementsCloth.ToArray());
        }

        /////////////////////////////////////////////////////////////////////////////////
        // 個体数をカウント
        foreach(EquipmentListItem one in listUpElementsWeapon)
        {
            // Weapons are counted against weapons only and armour against armour only.
            one.IdentityID_Count(listUpElementsWeapon.ToArray());
        }
        foreach(EquipmentListItem one in listUpElementsCloth)
        {
            one.IdentityID_Count(listUpElementsCloth.ToArray());
        }
        /////////////////////////////////////////////////////////////////////////////////
        // 圧縮表示の場合は、圧縮しておく

        listUpElementsWeapon = GetCompressionListItem (listUpElementsWeapon.ToArray ());
        listUpElementsCloth = GetCompressionListItem (listUpElementsCloth.ToArray ());

        // Without the CompressionView bit the groups are unfolded again, with members carrying the
        // head's count.
        if ((mask & SortMaskEquip.CompressionView) == 0) {
            listUpElementsWeapon = GetThawingListItem (listUpElementsWeapon.ToArray ());            //Upを解凍する
            listUpElementsCloth = GetThawingListItem (listUpElementsCloth.ToArray ());      //Upを解凍する
        }

        /////////////////////////////////////////////////////////////////////////////////
        // ソートする
        SortEquipmentListItem(listUpElementsWeapon, order, type);
        SortEquipmentListItem(listUpElementsCloth, order, type);

        // The weapon list object is reused, with armour appended after the weapons; each part was
        // sorted on its own.
        List<EquipmentListItem> listUpElements = listUpElementsWeapon;
        listUpElements.AddRange(listUpElementsCloth);


        // レベルマックス判定
        List<EquipmentListItem> belowMaxLevel = new List<EquipmentListItem>();
        foreach (EquipmentListItem start in listUpElements) {
            // The lookup uses the list item's own rarity and level fields, not the GetParams
            // snapshot.
            MstEquipmentLevel.Param eParam = MstEquipmentLevel.instance.Search (start.rarity);
            // An item whose rarity has no MstEquipmentLevel row is dropped too, because only this
            // branch adds to the result.
            if (eParam != null) {
                // An item is dropped only when its level equals the max level recorded
                // for its rarity. For example, with maxLevel 10 an item at level 10 is left out,
                // and one at level 9 is kept.
                if (eParam.maxLevel == start.level) {
                    continue;
                }
                belowMaxLevel.Add (start);
            }
        }
        // Logs the count before and after the max-level filter.
        Debug.Log("listUpElements :" + listUpElements.Count + ", listupDammy:" + belowMaxLevel.Count);

        // Only the below-max items reach MenuGameData, in the order left by the sort.
        MenuGameData.GetInstance().InitEquipmentList(belowMaxLevel.ToArray());
    }

    public static void EquipmentList_LockItemRemove()
    {

    }
}
