/*
 * Page selector with previous and next buttons and labels for the current and last page. _Index is
 * the zero-based current page and _Max the zero-based last page, so each label shows its value
 * plus one. Initialize sets both values and the button visibility. Next and Prev each step one
 * page, report whether they moved and update the buttons.
 */
using UnityEngine;

public class ListFilter : MonoBehaviour
{
    [SerializeField]
    GameObject _NextButton;
    [SerializeField]
    GameObject _PrevButton;
    [SerializeField]
    UILabel _CurrentPage;
    [SerializeField]
    UILabel _MaxPage;

    int _Index;
    public int Index { get { return _Index; } }

    int _Max = 3;
    public int Max { get { return _Max; } }

    void SetCurrentPage()
    {
        if (_CurrentPage != null)
        {
            _CurrentPage.text = (_Index + 1).ToString();
        }
    }

    public void Initialize(int index, int max)
    {
        _Max = max;
        if (_MaxPage != null)
        {
            _MaxPage.text = (_Max + 1).ToString();
        }

        _Index = index;
        SetCurrentPage();
        if (_Index > 0)
        {
            _PrevButton.SetActive(true);
        }
        else
        {
            _PrevButton.SetActive(false);
        }
        // Example: Initialize(0, 2) shows page "1" of "3", hides Prev and shows Next; with a max
        // of 0, Next is hidden.
        if (_Max >= 1 && _Index < _Max)
        {
            _NextButton.SetActive(true);
        }
        else
        {
            _NextButton.SetActive(false);
        }
    }

    public bool Next()
    {
        // Moves only while _Index is below _Max, so from page 2 with a max of 2 it returns false.
        // Next is hidden once the last page is reached.
        bool result = ((_Index > _Max - 1) ? false : true);
        _Index = result ? _Index + 1 : _Index;
        SetCurrentPage();
        _PrevButton.SetActive(true);
        if (_Index >= _Max)
        {
            _NextButton.SetActive(false);
        }
        return result;
    }

    public bool Prev()
    {
        // Stops at 0 and returns false there. The Next button is shown again afterwards, and Prev
        // is hidden on the first page.
        bool result = ((_Index > 0) ? true : false);
        _Index = (_Index > 0) ? _Index - 1 : 0;
        SetCurrentPage();
        _NextButton.SetActive(true);
        if (_Index == 0)
        {
            _PrevButton.SetActive(false);
        }
        return result;
    }
}
