/*
 * Sample view that fills an InfiniteScrollList with five elements from a prefab. It shows the
 * list's current index every frame and forwards next and previous requests to the list.
 */
using UnityEngine;

public class InfiniteScrollView : MonoBehaviour
{
    [SerializeField]
    InfiniteScrollList _ScrollList;

    [SerializeField]
    GameObject _ElementPrefab;

    [SerializeField]
    UILabel _CurrentIndex;

    void Start()
    {
        int x_pos = 0;
        // The five elements match the 0 to 4 indices the list wraps over. They start 640 apart,
        // the same cell spacing the list uses.
        for (int i = 0; i < 5; ++i) {
            CreateScrollInstance(this.gameObject, _ElementPrefab, x_pos, i);
            x_pos += 640; // Cell Width + space だよ
        }
    }

    void Update()
    {
        _CurrentIndex.text = _ScrollList.GetCurrentIndex().ToString();
    }

    void CreateScrollInstance(GameObject owner, GameObject elementPrefab, int x_pos, int index)
    {
        if (elementPrefab != null)
        {
            // Elements are parented under the list's transform, so their localPosition is relative
            // to it.
            GameObject ob = Util.Instantiate(elementPrefab, _ScrollList.transform);
            if (ob != null)
            {
                // 初期配置
                ob.transform.localPosition = new Vector3(x_pos, 0, 0);

                var sample = ob.GetComponent<InfiniteSampleElement>();
				// Element i is initialised with the one-based value i + 1 and registered with the
				// list.
				sample.Init(index + 1);

                _ScrollList.SetElement(sample.gameObject, false);
            }
        }
    }
    /// <summary>
    /// Logs the current index when the current element changes.
    /// </summary>
    public void OnChangeCurrent(GameObject obj)
    {
        print("change current child : " + _ScrollList.GetCurrentIndex());
    }
    public void OnMoveNextElement()
    {
        print("OnMoveNextElement");
		_ScrollList.MoveNextElement();
    }
    public void OnMovePrevElement()
    {
        print("OnMovePrevElement");
        _ScrollList.MovePrevElement();
    }
}
