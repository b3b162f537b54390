/*
 * Scroll list that wraps around five elements, indices 0 to 4, so scrolling past the last returns
 * to the first and the reverse. Finger moves and next/previous calls pick a wrapped target index.
 * CalcScrollPosition shifts the current position by five when the target jumps across the seam, so
 * the animation keeps its direction. AdjustElementPositions lays elements out by index and moves
 * the two elements nearest the seam to the other side, placing them with a fixed 640-unit cell.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class InfiniteScrollList : ScrollList
{
    float _LastScrollTargetPosition = 0f;

    protected override float CalcFingerMoveScrollTargetPosition(float move)
    {
        // The target is rounded to the nearest whole index and then wrapped: 4.3 + 0.4 rounds to 5
        // and becomes 0, and -0.6 rounds to -1 and becomes 4.
        float predictPos = Mathf.Round(_ScrollPosition + move);
		if (predictPos > 4f) {
			predictPos = 0f;
		} else if (predictPos < 0f) {
			predictPos = 4f;
		}
        return predictPos;
    }

    protected override float CalcScrollPosition()
    {
		// When the target jumps 4 → 0, the position moves by -5 (4.0 becomes -1.0) so it keeps
		// moving forward to 0. When it jumps 0 → 4, 5 is added (0.0 becomes 5.0) so it moves back
		// down to 4.
		if (Mathf.RoundToInt(_LastScrollTargetPosition) == 4 &&
			Mathf.RoundToInt(_ScrollTargetPosition) == 0) {
			_ScrollTargetPosition = 0f;
			_ScrollPosition -= 5f;
		}
		else if (Mathf.RoundToInt(_LastScrollTargetPosition) == 0 &&
			Mathf.RoundToInt(_ScrollTargetPosition) == 4) {
			_ScrollTargetPosition = 4f;
			_ScrollPosition += 5f;
		}
		_LastScrollTargetPosition = _ScrollTargetPosition;
        return _ScrollPosition;
    }

    protected override void AdjustElementPositions()
    {
        // Runs only while _AdjustPosition is set, and clears it at the end.
        if (_AdjustPosition == false) { return; }

		foreach (GameObject node in ScrollListElements) {
			InfiniteScrollNode element = node.GetComponent<InfiniteScrollNode>();

			if (node != null) {
				// By default, x is the element's distance from the scroll position, measured in
				// cells.
				float adjustX = (element.Index - _ScrollPosition) * CellWidth;

				// Near the start, elements 3 and 4 sit two cells and one cell left of element 0.
				// For example, at position -0.5 element 4 goes to -640 × 0.5 = -320. Near the end,
				// elements 0 and 1 sit one and two cells right of element 4.
				if (element.Index == 3 &&_ScrollPosition > -1f && _ScrollTargetPosition <= 0f) {
					adjustX = -640f * (2f + _ScrollPosition);
				}
				if (element.Index == 4 &&_ScrollPosition > -1f && _ScrollTargetPosition <= 1f) {
					adjustX = -640f * (1f + _ScrollPosition);
				}
				if (element.Index == 0 &&_ScrollTargetPosition > 2f) {
					adjustX = 640f * (5f - _ScrollPosition);
				}
				if (element.Index == 1 &&_ScrollTargetPosition > 3f) {
					adjustX = 640f * (6f - _ScrollPosition);
				}

				Vector3 v = node.transform.localPosition;
				v.x = adjustX;
				node.transform.localPosition = v;
			}
		}

        // The element under the rounded position, clamped to the list bounds, becomes the current
        // element.
        int scrollPos = Mathf.RoundToInt(_ScrollPosition);
        scrollPos = Mathf.Clamp(scrollPos, 0, ScrollListElements.Count - 1);

		if (0 < ScrollListElements.Count && scrollPos < ScrollListElements.Count) {
			var element = ScrollListElements [scrollPos].GetComponent<InfiniteScrollNode> ();
			ChangeCurrentElement (element.gameObject, true);
		}

        _AdjustPosition = false;
    }

    public override void MoveNextElement()
    {
        if (_CurrentElement == null) { return; }

        // Next wraps from the last index to 0, and previous wraps from 0 to the last. Both only
        // set a target and start scrolling.
        int next_index = ScrollListElements.IndexOf(_CurrentElement) + 1;
        int max_index = ScrollListElements.Count - 1;
        if (next_index > max_index) {
            next_index = 0;
        }

        _ScrollTargetPosition = next_index;
        print("nextIndex: " + _ScrollTargetPosition);
        _Scrolling = true;
    }
    public override void MovePrevElement()
    {
        if (_CurrentElement == null) {
            print("_CurrentElement null");
            return;
        }

        int prev_index = ScrollListElements.IndexOf(_CurrentElement) - 1;
        int max_index = ScrollListElements.Count - 1;
        if (prev_index < 0) {
            prev_index = max_index;
        }

        _ScrollTargetPosition = prev_index;
        print("nextIndex: " + _ScrollTargetPosition);
        _Scrolling = true;
    }
}
