/*
 * Sort and filter panel holding three groups of toggle elements: unit-type masks, sort keys and
 * sort orders. The getters read the toggles: the mask ORs together every enabled type, while sort
 * type and sort order return the first enabled entry. Each Update makes sure every group keeps at
 * least one choice by re-enabling the last remembered one. Start sets the defaults (every mask
 * except Favorite, ID, ascending), and the clear button sets every mask except Favorite, Rarity
 * and descending. Opening and closing fade the alpha over 0.25 seconds, and the panel is
 * deactivated once the fade-out ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnitListOrderPanel : SortOrderPanel
{
    [SerializeField]
	List<SortMaskUnitElement>		_MaskList;
    [SerializeField]
	List<SortTypeElement>			_SortList;
    [SerializeField]
	List<SortOrderElement>			_OrderList;

    SortMaskUnit					_MaskType_LastSelect;
    SortType						_SortType_LastSelect;
    SortOrder						_OrderType_LastSelect;

    // SortMaskNow で全種類とみなすビットの組み合わせ
    const int						AllUnitMaskBits			= 1 | 2 | 4 | 8 | 16 | 64 | 128 | 256 | 1024;
    const int						ExtraUnitMaskBit		= 2048;

    public List<SortMaskUnitElement> MaskList { get { return _MaskList; } }
    public List<SortTypeElement> SortList { get { return _SortList; } }
    public List<SortOrderElement> OrderList { get { return _OrderList; } }

    /// <summary>
    /// True if any element of the given mask type is enabled.
    /// </summary>
    public bool IsEnabled(SortMaskUnit mask)
    {
        foreach (SortMaskUnitElement element in _MaskList)
        {
            if (element.Type == mask && element.IsEnabled())
            {
                return true;
            }
        }

        return false;
    }

    public SortMaskUnit GetMask()
    {
        SortMaskUnit result = SortMaskUnit.None;

        foreach (SortMaskUnitElement element in _MaskList)
        {
            if (element.IsEnabled())
            {
                result |= element.Type;
            }
        }

        return result;
    }

    /// <summary>
    /// Returns true when any of the nine bits in AllUnitMaskBits is missing from the enabled mask,
    /// or when the extra bit is set. For example, all nine bits without 2048 gives false.
    /// </summary>
    public bool SortMaskNow()
    {
        int mask = (int)GetMask();

        if ((mask & AllUnitMaskBits) != AllUnitMaskBits)
        {
            return true;
        }

        return (mask & ExtraUnitMaskBit) > 0;
    }

    /// <summary>
    /// Only the first enabled entry counts; None if none is enabled.
    /// </summary>
    public SortType GetSortType()
    {
        foreach (SortTypeElement element in _SortList)
        {
            if (element.IsEnabled())
            {
                return element.Type;
            }
        }

        return SortType.None;
    }

    public SortOrder GetSortOrder()
    {
        foreach (SortOrderElement element in _OrderList)
        {
            if (element.IsEnabled())
            {
                return element.Type;
            }
        }

        return SortOrder.None;
    }

    /// <summary>
    /// Sets the default toggles for each group; no selection is remembered until the first Update.
    /// </summary>
    void Start()
    {
        foreach (SortMaskUnitElement element in _MaskList)
        {
            element.SetEnabled(element.Type != SortMaskUnit.Favorite);
        }

        foreach (SortTypeElement element in _SortList)
        {
            element.SetEnabled(element.Type == SortType.ID);
        }

        foreach (SortOrderElement element in _OrderList)
        {
            element.SetEnabled(element.Type == SortOrder.Asc);
        }
    }

    public override void OpenPanel(GameObject owner)
    {
        _Owner = owner;
        gameObject.SetActive(true);
        TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.25f, 1.0f);
        tween.from = 0.0f;
    }

    /// <summary>
    /// The panel stays active during the fade, and OnCloseAnimationEnd is called by name when the
    /// tween finishes.
    /// </summary>
    public override void ClosePanel()
    {
        TweenAlpha tween = TweenAlpha.Begin(gameObject, 0.25f, 0.0f);
        tween.from = 1.0f;
        tween.eventReceiver = gameObject;
        tween.callWhenFinished = "OnCloseAnimationEnd";
    }

    void OnCloseAnimationEnd()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Every element is reset before the defaults are enabled, so earlier choices do not carry
    /// over. Each order element is disabled before Desc is enabled.
    /// </summary>
    public override void OnClearClicked()
    {
        Debug.Log("OnClearClicked");

        foreach (SortMaskUnitElement element in _MaskList)
        {
            element.Reset();
        }

        foreach (SortTypeElement element in _SortList)
        {
            element.Reset();
        }

        foreach (SortOrderElement element in _OrderList)
        {
            element.Reset();
        }

        foreach (SortMaskUnitElement element in _MaskList)
        {
            if (element.Type != SortMaskUnit.Favorite)
            {
                element.SetEnabled(true);
            }
        }

        foreach (SortTypeElement element in _SortList)
        {
            if (element.Type == SortType.Rarity)
            {
                element.SetEnabled(true);
            }
        }

        foreach (SortOrderElement element in _OrderList)
        {
            element.SetEnabled(false);
            if (element.Type == SortOrder.Desc)
            {
                element.SetEnabled(true);
            }
        }
    }

    /// <summary>
    /// Runs every frame so that clearing the last toggle in a group is undone on the next frame.
    /// </summary>
    public void Update()
    {
        MaskList_Update();
        SortTypeList_Update();
        SortOrderList_Update();
    }

    // 何も選択されていなければ最後に選択していたものを選択し直す
    public bool MaskList_Update()
    {
        foreach (SortMaskUnitElement element in _MaskList)
        {
            if (element.Type == SortMaskUnit.Gun)
            {
                continue;
            }

            if (element.IsEnabled() && element.Type != SortMaskUnit.Favorite)
            {
                _MaskType_LastSelect = element.Type;
                return true;
            }
        }

        foreach (SortMaskUnitElement element in _MaskList)
        {
            if (element.Type == _MaskType_LastSelect)
            {
                element.SetEnabled(true);
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns true and remembers the first enabled sort type; otherwise it re-enables the
    /// remembered one and returns false.
    /// </summary>
    public bool SortTypeList_Update()
    {
        foreach (SortTypeElement element in _SortList)
        {
            if (element.IsEnabled())
            {
                _SortType_LastSelect = element.Type;
                return true;
            }
        }

        foreach (SortTypeElement element in _SortList)
        {
            if (element.Type == _SortType_LastSelect)
            {
                element.SetEnabled(true);
                return false;
            }
        }

        return false;
    }

    /// <summary>
    /// Same rule for the order group: remember the first enabled order, or restore the last one.
    /// </summary>
    public bool SortOrderList_Update()
    {
        foreach (SortOrderElement element in _OrderList)
        {
            if (element.IsEnabled())
            {
                _OrderType_LastSelect = element.Type;
                return true;
            }
        }

        foreach (SortOrderElement element in _OrderList)
        {
            if (element.Type == _OrderType_LastSelect)
            {
                element.SetEnabled(true);
                return false;
            }
        }

        return false;
    }
}
