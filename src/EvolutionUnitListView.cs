/*
 * Shows one of two camera-driven scrolling lists, units or billets, depending on the stored troops
 * selection. On page-in it places the visible list at the origin and moves the hidden one 640 to
 * the side. It then rebuilds the unit sort list by rarity, descending, and sizes each list from
 * the MenuGameData ID counts. On page-out it empties both lists.
 */
using UnityEngine;
using System.Collections.Generic;


public class EvolutionUnitListView : SubPageContent
{
    [SerializeField] private MyRoomTop _MyRoomTop;
    [SerializeField] private MenuBackgroundController _MenuBackground;

    [SerializeField] private GameObject _UnitsUIRoot;
    [SerializeField] private CameraListView _UnitsCameraListView;
    [SerializeField] private GameObject _BilletsUIRoot;
    [SerializeField] private CameraListView _BilletsCameraListView;


    override public void BeginPageIn(WinMoniker thisMoniker)
    {
        // A TroopsUnitSelect of 0 shows the units list, and any other value shows billets; the
        // hidden list is offset right (billets) or left (units).
        if (MenuGameData.GetInstance().TroopsUnitSelect == 0)
        {
            _UnitsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);
            _BilletsCameraListView.transform.localPosition = new Vector3(640f, 0f, 0f);

            _UnitsUIRoot.SetActive(true);
            _UnitsCameraListView.gameObject.SetActive(true);
            _BilletsUIRoot.SetActive(false);
            _BilletsCameraListView.gameObject.SetActive(false);
        }
        else
        {
            _UnitsCameraListView.transform.localPosition = new Vector3(-640f, 0f, 0f);
            _BilletsCameraListView.transform.localPosition = new Vector3(0f, 0f, 0f);

            _UnitsUIRoot.SetActive(false);
            _UnitsCameraListView.gameObject.SetActive(false);
            _BilletsUIRoot.SetActive(true);
            _BilletsCameraListView.gameObject.SetActive(true);
        }

		// The sort list must be built before the ResetScrollArea calls below, because they read
		// the UnitIDs and BilletIDs counts.
		List<Unit> sorted = UnitListOrderManager.CreateUnits(SortMaskUnit.DefaultALL, SortOrder.Desc, SortType.Rarity);
		MenuGameData.GetInstance().InitUnitSortList(sorted.ToArray(), null);

        print("MenuGameData.GetInstance().UnitIDs " + MenuGameData.GetInstance().UnitIDs.Count);
        print("MenuGameData.GetInstance().BilletIDs " + MenuGameData.GetInstance().BilletIDs.Count);

        // Both lists are sized here, including the hidden one, so switching between them needs no
        // further reset.
        _UnitsCameraListView.ResetScrollArea(MenuGameData.GetInstance().UnitIDs.Count);
        _BilletsCameraListView.ResetScrollArea(MenuGameData.GetInstance().BilletIDs.Count);
    }

    override public void EndPageIn(WinMoniker thisMoniker)
    {
    }

    override public void BeginPageOut(WinMoniker thisMoniker)
    {
    }

    override public void EndPageOut(WinMoniker thisMoniker)
    {
        // A size of 0 clears both lists on exit, and the next BeginPageIn sizes them again.
        _UnitsCameraListView.ResetScrollArea(0);
        _BilletsCameraListView.ResetScrollArea(0);
    }

    public void OnChangeTroopsSelectMode()
    {
	}

    public void OnEnterEvolutionClick()
    {
		print("+++++ OnEnterEvolutionClick");
    }
	
}
