/*
 * Polls AutoWorkingManager every frame and shows _Target only while IsGetRewardCheck is true.
 * _Target is hidden at Start and left as it is while AutoWorkingManager.Instance is null.
 */
using UnityEngine;
public class WorkRewardCheck : MonoBehaviour
{
    [SerializeField]
    private GameObject _Target = null;

    private void Start()
    {
        _Target.SetActive(false);
    }

    private void Update()
    {
        if (AutoWorkingManager.Instance == null)
        {
            return;
        }

        if (AutoWorkingManager.IsGetRewardCheck == true)
        {
            _Target.SetActive(true);
        }
        else
        {
            _Target.SetActive(false);
        }
    }
}
